/*
 * Describes one entry to extract: its output-relative path, its starting byte offset inside its
 * package, and its byte length.
 */
namespace Gibbed.MirrorsEdge.ExtractMusic
{
    public partial class Extractor
    {
        private class Sound
        {
            public string Name;
            public long Offset;
            public int Size;

            public Sound(string name, long offset, int size)
            {
                this.Name = name;
                this.Offset = offset;
                this.Size = size;
            }
        }
    }
}
