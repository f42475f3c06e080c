/*
 * Runs an Extractor window as the application's main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace Gibbed.MirrorsEdge.ExtractMusic
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Extractor());
        }
    }
}
