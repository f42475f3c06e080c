/*
 * Copies fixed byte ranges out of a set of .upk package files into separate .ogg files, following
 * a hard-coded table. BuildSoundList fills SoundPackages from that table when the form is built,
 * keyed by package file name. Clicking Extract runs OnOpen on the UI thread, which asks where each
 * package is and where to save, opens every package into an ExtractThreadInfo, and hands it to
 * ExtractFiles on a new thread. The worker seeks to each sound and copies its bytes to disk. It
 * reports through Log, SetProgress and EnableButtons, which marshal back to the UI thread with
 * Invoke before touching any control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Gibbed.MirrorsEdge.ExtractMusic
{
    public partial class Extractor : Form
    {
        #region Fields
        /// <summary>
        /// Maps each package file name to the sounds stored in it, and is filled only by AddSound.
        /// OnOpen reads it to know which packages to open, and ExtractFiles reads it to know what
        /// to copy. Both walk Keys, so the order of prompts and the order of extraction follow the
        /// same enumeration.
        /// </summary>
        private readonly Dictionary<string, List<Sound>> SoundPackages
            = new Dictionary<string, List<Sound>>();

        /// <summary>
        /// Holds the worker started by the latest OnOpen, and OnCancel aborts it. It stays null
        /// until the first extraction starts.
        /// </summary>
        private Thread ExtractThread;
        #endregion

        public Extractor()
        {
            // Creates the controls first. BuildSoundList only fills the dictionary, so the table
            // is ready before any click can read it.
            this.InitializeComponent();

            this.BuildSoundList();
        }

        #region Progress Property
        private delegate void SetProgressDelegate(long value);
        /// <summary>
        /// Sets the bar from any thread. When called off the UI thread, it calls itself again
        /// through Invoke, which blocks the worker until the UI thread has applied the value. The
        /// value is a package count no larger than the Maximum set by OnOpen, so the cast to int
        /// loses nothing here.
        /// </summary>
        private void SetProgress(long value)
        {
            if (this.progressBar.InvokeRequired == true)
            {
                SetProgressDelegate d = new SetProgressDelegate(
                    this.SetProgress);
                // Invoke is synchronous, so progress updates are applied in the order the worker
                // sends them.
                this.Invoke(d, new object[] { value, });
            }
            else
            {
                // Runs on the UI thread. ProgressBar throws on a value outside Minimum to Maximum,
                // and the one-step-per-package increment in ExtractFiles stays within that range.
                this.progressBar.Value = (int)value;
            }
        }
        #endregion

        #region Log Functions
        private delegate void LogDelegate(string message);
        /// <summary>
        /// Appends a line to the read-only log box, marshalling to the UI thread the same way
        /// SetProgress does. The first message goes in as is, and every later one is preceded by a
        /// newline, so the box never starts with an empty line.
        /// </summary>
        private void Log(string message)
        {
            if (this.logText.InvokeRequired == true)
            {
                LogDelegate d = new LogDelegate(this.Log);
                this.Invoke(d, new object[] { message, });
            }
            else
            {
                // Example: with the box empty, Log("15 packages.") adds just that text. A
                // following Log() adds only Environment.NewLine, and the next message adds
                // another, which leaves one blank line between them.
                if (this.logText.Text.Length == 0)
                {
                    this.logText.AppendText(message);
                }
                else
                {
                    this.logText.AppendText(Environment.NewLine +
                        message);
                }
            }
        }

        /// <summary>
        /// Shorthand for a blank separator line. On an empty box it adds nothing, because of the
        /// length check in Log(string).
        /// </summary>
        private void Log()
        {
            this.Log("");
        }
        #endregion

        #region Controls Enabling Functions
        private delegate void EnableButtonsDelegate(bool extract);
        /// <summary>
        /// Switches between the idle and running states: true enables Extract and disables Cancel,
        /// and false does the reverse, so exactly one of the two buttons is enabled afterwards. It
        /// is called on the UI thread by OnOpen and on the worker by ExtractFiles, hence the Invoke
        /// check on both buttons.
        /// </summary>
        private void EnableButtons(bool extract)
        {
            if (this.extractButton.InvokeRequired == true ||
                this.cancelButton.InvokeRequired == true)
            {
                EnableButtonsDelegate d = new EnableButtonsDelegate(
                    this.EnableButtons);
                this.Invoke(d, new object[] { extract, });
            }
            else
            {
                this.extractButton.Enabled = extract;
                this.cancelButton.Enabled = !extract;
            }
        }
        #endregion

        #region Extraction Thread Info
        /// <summary>
        /// Holds everything the worker needs. OnOpen builds it on the UI thread and passes it as
        /// the thread's start argument.
        /// </summary>
        private class ExtractThreadInfo
        {
            /// <summary>
            /// Holds open read streams keyed by package file name, the same keys as SoundPackages.
            /// A package with no entry here makes each of its sounds count as a failure in
            /// ExtractFiles.
            /// </summary>
            public Dictionary<string, Stream> Streams
                = new Dictionary<string, Stream>();

            /// <summary>
            /// Output root folder chosen in the folder dialog. Each sound's Name, sub-folders
            /// included, is combined under it.
            /// </summary>
            public string Save;

            /// <summary>
            /// Used on every path where OnOpen gives up before the worker starts, and by the worker
            /// when it is done, so that packages already opened are released.
            /// </summary>
            public void CloseStreams()
            {
                // Closes each stream in turn. The entries stay in the dictionary, already closed.
                foreach (Stream stream in this.Streams.Values)
                {
                    stream.Close();
                }
            }
        }
        #endregion

        #region New One-Click Loading Functions
        /// <summary>
        /// Handles the Extract click on the UI thread. It resets the progress bar, locates and
        /// opens every package, asks for an output folder and starts the worker. Each early return
        /// closes whatever packages were already opened.
        /// </summary>
        private void OnOpen(object sender, EventArgs e)
        {
            this.progressBar.Minimum = 0;
            // Maximum counts packages, not sounds, because ExtractFiles advances the bar once per
            // package. With the table from BuildSoundList, that is 15 steps.
            this.progressBar.Maximum = this.SoundPackages.Values.Count;
            this.progressBar.Value = 0;

            ExtractThreadInfo info = new ExtractThreadInfo();

            // Folder where the previous package was found. Starting as null forces a prompt for
            // the first package.
            string basePath = null;
            foreach (string name in this.SoundPackages.Keys)
            {
                // Prompts only when no folder is known yet or the package is not in the last
                // folder used. Example: after the first package is picked in folder X, a second
                // package present in X opens without a dialog. One missing from X brings the
                // dialog back, and basePath becomes the folder picked then.
                if (basePath == null ||
                    File.Exists(Path.Combine(basePath, name)) == false)
                {
                    // Both the filter description and the pattern are the exact package file name,
                    // so the dialog lists only that file.
                    openFileDialog.Filter = name + "|" + name;
                    // Cancelling any package prompt abandons the whole extraction.
                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                    {
                        info.CloseStreams();
                        return;
                    }

                    // Only the folder is kept. The package is opened below as that folder plus the
                    // expected name, whatever file name the dialog returned.
                    basePath = Path.GetDirectoryName(openFileDialog.FileName);
                }

                if (basePath == null)
                {
                    // This shouldn't ever fire, but just in case..
                    info.CloseStreams();
                    MessageBox.Show("Could not find path for '" + name + "'!",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Assigns through the indexer, keyed by the package name. Because SoundPackages
                // keys are unique, each package is opened once.
                info.Streams[name] = File.OpenRead(Path.Combine(basePath,
                    name));
            }

            // Asked only after every package is open, so cancelling here must release those
            // streams.
            if (savePathDialog.ShowDialog() != DialogResult.OK)
            {
                info.CloseStreams();
                return;
            }

            info.Save = savePathDialog.SelectedPath;

            // The worker receives info as its start argument, and OnOpen does not touch the
            // streams after this.
            ExtractThread = new Thread(new ParameterizedThreadStart(
                this.ExtractFiles));
            ExtractThread.Start(info);

            // Runs after Start, so the buttons switch to the running state only once the worker
            // exists.
            this.EnableButtons(false);
        }
        #endregion

        /// <summary>
        /// Appends a sound to its package's list, creating the list the first time a package name
        /// appears. Order within a list is the order of calls, which is the order ExtractFiles
        /// writes the files in. Duplicates are not checked, so a repeated Name would be written
        /// twice, and the later copy replaces the earlier file.
        /// </summary>
        private void AddSound(string package, string name,
            long offset, int size)
        {
            if (this.SoundPackages.ContainsKey(package) == false)
            {
                this.SoundPackages[package] = new List<Sound>();
            }

            this.SoundPackages[package].Add(new Sound(name, offset, size));
        }

        /// <summary>
        /// Rebuilds the fixed extraction table. Each row gives the package file, the output path
        /// relative to the save folder, the starting byte offset inside the package, and the byte
        /// count to copy. Clearing first makes a second call replace the table instead of doubling
        /// every list.
        /// </summary>
        public void BuildSoundList()
        {
            this.SoundPackages.Clear();
            // Example of how a row is used: ExtractFiles seeks A_M_Ambient.upk to byte 12516 and
            // copies 75251 bytes into A_M_Ambient\RAW\Radio_Music_01.ogg under the save folder.
            // That takes 18 full 4096-byte reads (73728 bytes) plus one read of 1523.
            this.AddSound("A_M_Ambient.upk", @"A_M_Ambient\RAW\Radio_Music_01.ogg", 12516, 75251);
            this.AddSound("A_M_Ambient.upk", @"A_M_Ambient\RAW\Radio_Music_02.ogg", 87955, 83876);
            this.AddSound("A_M_Ambient.upk", @"A_M_Ambient\RAW\Radio_Music_03.ogg", 172019, 106269);
            this.AddSound("A_M_Ambient.upk", @"A_M_Ambient\RAW\Radio_Music_04.ogg", 278476, 83159);
            this.AddSound("A_M_Ambient.upk", @"A_M_Ambient\RAW\sp09_elevator.ogg", 361823, 105554);
            this.AddSound("A_M_Menu.upk", @"A_M_Menu\RAW\A_M_Menu.ogg", 2211, 1221474);
            this.AddSound("A_M_SP01A.upk", @"A_M_SP01A\RAW\ambience_01.ogg", 3514, 638976);
            this.AddSound("A_M_SP01A.upk", @"A_M_SP01A\RAW\ambience_011.ogg", 642678, 675629);
            this.AddSound("A_M_SP01A.upk", @"A_M_SP01A\RAW\chase_01.ogg", 1318523, 814041);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\ambience_01.ogg", 6903, 560966);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\chase_01.ogg", 568057, 482836);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\chase_011.ogg", 1051081, 467136);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\chase_012.ogg", 1518405, 432800);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\chase_013.ogg", 1951393, 160399);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\combat_01.ogg", 2112008, 726105);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\CS03.ogg", 2838301, 1536564);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\stinger_01.ogg", 4375081, 61314);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\stinger_02.ogg", 4436611, 62362);
            this.AddSound("A_M_SP01B.upk", @"A_M_SP01B\RAW\stinger_03.ogg", 4499189, 55035);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\ambience_01.ogg", 12794, 633090);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\ambience_011.ogg", 646072, 697239);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\Ambience_012.ogg", 1343499, 811667);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\Ambience_013.ogg", 2155354, 639276);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\ambience_014.ogg", 2794818, 582938);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\ambience_015.ogg", 3377944, 210712);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\chase_01.ogg", 3588872, 751722);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\chase_011.ogg", 4340810, 867599);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\chase_012.ogg", 5208625, 283764);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\chase_013.ogg", 5492605, 301248);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\chase_014.ogg", 5794069, 291760);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\chase_01a.ogg", 6086045, 755273);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\combat_01.ogg", 6841534, 779828);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\Combat_011.ogg", 7621578, 917631);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\inverted_stinger_01.ogg", 8539425, 46456);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\JK_Chase.ogg", 8586069, 1446261);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\JK_Fall.ogg", 10032518, 667209);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\Puzzle_01.ogg", 10699915, 709255);
            this.AddSound("A_M_SP02.upk", @"A_M_SP02\RAW\stinger_03.ogg", 11409386, 57642);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\ambience_01.ogg", 10865, 705715);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\ambience_011.ogg", 716768, 679035);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\Ambience_012.ogg", 1395991, 609987);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\chase_01.ogg", 2006194, 351456);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\chase_011.ogg", 2357866, 348644);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\chase_012.ogg", 2706726, 351297);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\chase_013.ogg", 3058239, 877222);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\combat_01.ogg", 3935677, 843974);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\Combat_011.ogg", 4779867, 826718);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\combat_012.ogg", 5606801, 839105);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\ME_THEME_Ambience.ogg", 6446122, 669190);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\Puzzle_01.ogg", 7115500, 887383);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\puzzle_011.ogg", 8003071, 980886);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\stinger_01.ogg", 8984173, 51911);
            this.AddSound("A_M_SP03.upk", @"A_M_SP03\RAW\stinger_02.ogg", 9036300, 42340);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_01.ogg", 11182, 646824);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_011.ogg", 658194, 729601);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\Ambience_012.ogg", 1387983, 660955);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_02.ogg", 2049126, 765609);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_021.ogg", 2814923, 722044);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_022.ogg", 3537155, 155967);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_03.ogg", 3693310, 694045);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_031.ogg", 4387543, 689452);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_032.ogg", 5077183, 704801);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\ambience_033.ogg", 5782172, 674388);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\combat_01.ogg", 6456776, 806934);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\Combat_011.ogg", 7263926, 729805);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\stinger_01.ogg", 7993947, 54376);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\stinger_02.ogg", 8048539, 49951);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\stinger_03.ogg", 8098706, 53082);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\stinger_04.ogg", 8152004, 51008);
            this.AddSound("A_M_SP04.upk", @"A_M_SP04\RAW\stinger_05.ogg", 8203228, 54453);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\ambience_01.ogg", 9689, 697945);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\ambience_011.ogg", 707822, 727747);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\ambience_02.ogg", 1435757, 662929);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\ambience_021.ogg", 2098874, 790290);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\ambience_03.ogg", 2889352, 828907);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\chase_01.ogg", 3718475, 689049);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\chase_02.ogg", 4407740, 710021);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\combat_01.ogg", 5117977, 890868);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\Combat_011.ogg", 6009061, 897570);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\combat_02.ogg", 6906847, 783886);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\Puzzle_01.ogg", 7690921, 781653);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\Puzzle_02.ogg", 8472762, 683650);
            this.AddSound("A_M_SP05.upk", @"A_M_SP05\RAW\stinger_01.ogg", 9156628, 60234);
            // Rows from here on mix names directly under A_M_SP06 with names under A_M_SP06\RAW.
            // These are different paths, so both sets are written, each to its own folder.
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\ambience_01.ogg", 11736, 592820);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\ambience_011.ogg", 604772, 644987);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\Ambience_012.ogg", 1249975, 647229);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\chase_01.ogg", 1897420, 723183);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\chase_011.ogg", 2620819, 739777);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\chase_012.ogg", 3360812, 349904);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\chase_013.ogg", 3710932, 331917);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\chase_014.ogg", 4043065, 283567);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\combat_01.ogg", 4326848, 691842);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\Combat_011.ogg", 5018906, 694235);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\Puzzle_01.ogg", 5713357, 717481);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\puzzle_011.ogg", 6431054, 717337);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\ambience_01.ogg", 7148579, 589979);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\ambience_011.ogg", 7738746, 644574);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\Ambience_012.ogg", 8383508, 646895);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\chase_01.ogg", 9030619, 722905);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\chase_011.ogg", 9753740, 741114);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\chase_012.ogg", 10495070, 349904);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\chase_013.ogg", 10845190, 331917);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\chase_014.ogg", 11177323, 283567);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\combat_01.ogg", 11461106, 691582);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\Puzzle_01.ogg", 12152876, 715129);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\puzzle_011.ogg", 12868193, 714090);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\SB04_CS.ogg", 13582471, 707773);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\stinger_01.ogg", 14290460, 60112);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\stinger_02.ogg", 14350788, 66120);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\stinger_03.ogg", 14417124, 56711);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\RAW\stinger_04.ogg", 14474051, 65639);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\stinger_01.ogg", 14539906, 60081);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\stinger_02.ogg", 14600203, 66068);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\stinger_03.ogg", 14666487, 56746);
            this.AddSound("A_M_SP06.upk", @"A_M_SP06\stinger_04.ogg", 14723449, 65661);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\ambience_01.ogg", 10953, 661670);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\ambience_011.ogg", 672811, 655378);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\ambience_02.ogg", 1328377, 685623);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\ambience_021.ogg", 2014188, 672308);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\chase_01.ogg", 2686712, 609256);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\chase_011.ogg", 3296184, 854373);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\chase_02.ogg", 4150773, 685202);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_01.ogg", 4836191, 776747);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_02.ogg", 5613126, 726591);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_021.ogg", 6339933, 148952);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_022.ogg", 6489101, 153510);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_023.ogg", 6642827, 146604);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_024.ogg", 6789647, 146963);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\combat_02_endstinger.ogg", 6936826, 48314);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\reversed_stinger_01.ogg", 6985328, 45714);
            this.AddSound("A_M_SP07.upk", @"A_M_SP07\RAW\stinger_01.ogg", 7031258, 54445);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\ambience_01.ogg", 8939, 706163);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\ambience_011.ogg", 715290, 711320);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\Ambience_012.ogg", 1426798, 302352);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\chase_01.ogg", 1729366, 758110);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\chase_011.ogg", 2487692, 838972);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\chase_012.ogg", 3326880, 316024);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\Combat_New.ogg", 3643092, 1183661);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\inverted_stinger_01.ogg", 4826969, 47766);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\Puzzle_01.ogg", 4874923, 668529);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\puzzle_011.ogg", 5543640, 664527);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\puzzle_012.ogg", 6208355, 667874);
            this.AddSound("A_M_SP08.upk", @"A_M_SP08\RAW\stinger_01.ogg", 6876445, 54060);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\ambience_01.ogg", 12160, 713439);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\ambience_02.ogg", 725815, 678657);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\ambience_021.ogg", 1404688, 595287);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\BF_Casio_theme.ogg", 2000191, 161388);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\chase_01.ogg", 2161795, 764276);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\combat_01.ogg", 2926287, 766080);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\combat_02.ogg", 3692583, 770881);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\Puzzle_01.ogg", 4463680, 808307);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\puzzle_011.ogg", 5272203, 692009);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\puzzle_012.ogg", 5964428, 718536);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\ambience_01.ogg", 6683152, 712639);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\ambience_02.ogg", 7395979, 694870);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\ambience_021.ogg", 8091037, 600393);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\BF_Casio_theme.ogg", 8691646, 362819);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\chase_01.ogg", 9054681, 763967);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\combat_01.ogg", 9818864, 765902);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\combat_02.ogg", 10584982, 769974);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\end_01.ogg", 11355172, 4372700);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\Puzzle_01.ogg", 15728060, 801831);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\puzzle_011.ogg", 16530079, 691695);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\puzzle_012.ogg", 17221962, 713433);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\puzzle_01_intro.ogg", 17935583, 74788);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\stinger_01.ogg", 18010587, 57086);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\RAW\stinger_02.ogg", 18067889, 60586);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\Single\BF_Casio_theme_Lift.ogg", 18128663, 102956);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\stinger_01.ogg", 18231835, 57093);
            this.AddSound("A_M_SP09.upk", @"A_M_SP09\stinger_02.ogg", 18289144, 60580);
            // The remaining packages hold only a few rows each, but each still gets its own prompt
            // check in OnOpen and its own progress step in ExtractFiles.
            this.AddSound("A_M_TimeTrial.upk", @"A_M_TimeTrial\RAW\A_TT_Music.ogg", 2204, 1399302);
            this.AddSound("A_M_Unlocks.upk", @"A_M_Unlocks\RAW\KOiN_E3_Edit.ogg", 14047, 848654);
            this.AddSound("A_M_Unlocks.upk", @"A_M_Unlocks\RAW\SolarFields_Remix.ogg", 862889, 4076680);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Low_Drums.ogg", 27427, 134849);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Puzzle_01.ogg", 162464, 99246);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Puzzle_02.ogg", 261898, 135903);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Outside_01.ogg", 397989, 216552);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Outside_02.ogg", 614729, 335078);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Recreation_01.ogg", 949995, 124081);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Recreation_02.ogg", 1074264, 109869);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Recreation_03.ogg", 1184321, 170100);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Recreation_04.ogg", 1354609, 389969);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Recreation_05.ogg", 1744766, 150700);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Recreation_06.ogg", 1895654, 147216);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Roof_01.ogg", 2043058, 147982);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Roof_02.ogg", 2191228, 132331);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Roof_03.ogg", 2323747, 134415);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Roof_04.ogg", 2458350, 129467);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Roof_05.ogg", 2588005, 64692);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Tension_01.ogg", 2652885, 167064);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Tension_02.ogg", 2820137, 150487);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Tunnel_01.ogg", 2970812, 189165);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Tunnel_02.ogg", 3160165, 124112);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\SP_07_Tunnel_03.ogg", 3284465, 121029);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Tension_01.ogg", 3405682, 105697);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Tension_02.ogg", 3511567, 107004);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Tension_03.ogg", 3618759, 123150);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Tension_04.ogg", 3742097, 63520);
            this.AddSound("A_Music.upk", @"A_Music\SP03_RAW\Tension_05.ogg", 3805805, 34726);
        }

        /// <summary>
        /// Worker-thread body started by OnOpen with an ExtractThreadInfo. For each package it
        /// copies every listed byte range into its own file, logs each name, and advances the
        /// progress bar by one after the package. It counts results per sound. At the end it closes
        /// the packages, logs the tally, and returns the buttons to the idle state.
        /// </summary>
        public void ExtractFiles(object oinfo)
        {
            ExtractThreadInfo info = (ExtractThreadInfo)oinfo;

            // failure and success count sounds. total counts packages and drives the progress bar,
            // so it is not the total printed at the end.
            long failure, success, total;
            failure = success = total = 0;

            // With the table from BuildSoundList, this logs "15 packages." followed by a blank
            // line.
            this.Log(string.Format("{0} packages.", this.SoundPackages.Keys.Count));
            this.Log();

            foreach (string name in this.SoundPackages.Keys)
            {
                this.Log(name + ":");

                foreach (Sound sound in this.SoundPackages[name])
                {
                    // A package with no open stream counts each of its sounds as a failure and
                    // writes nothing for them.
                    if (info.Streams.ContainsKey(name) == false)
                    {
                        failure++;
                        continue;
                    }

                    this.Log("  " + sound.Name);

                    // Name carries sub-folders, so A_M_SP01B\RAW\chase_01.ogg lands in the save
                    // folder's A_M_SP01B\RAW. CreateDirectory builds every missing level and does
                    // nothing when the folder already exists.
                    string file = Path.Combine(info.Save, sound.Name);
                    string directory = Path.GetDirectoryName(file);
                    Directory.CreateDirectory(directory);

                    // File.Create truncates any file of that name already present, so running
                    // again over the same folder replaces earlier output.
                    Stream output = File.Create(file);

                    // Seeks from the start of the package for every sound, so rows need not be in
                    // offset order, and nothing depends on where the previous copy stopped.
                    info.Streams[name].Seek(sound.Offset, SeekOrigin.Begin);
                    long remaining = sound.Size;
                    // Uses a fixed 4096-byte buffer, so a size that is not a multiple of it ends
                    // with one shorter read.
                    byte[] data = new byte[4096];
                    while (remaining > 0)
                    {
                        // Asks for no more than the sound still needs, so no byte past Offset +
                        // Size is requested.
                        int read = (int)Math.Min(remaining, data.Length);
                        // Read may return fewer bytes than asked. The loop is driven by remaining,
                        // not by the number of calls, so short reads are simply followed by more
                        // reads.
                        read = info.Streams[name].Read(data, 0, read);
                        if (read == 0)
                        {
                            // The package ends before the sound does.
                            break;
                        }
                        // Writes only the bytes actually read in this pass.
                        output.Write(data, 0, read);
                        remaining -= read;
                    }

                    // Closed before the size check, so a short sound still leaves a truncated file
                    // on disk.
                    output.Close();

                    // remaining above zero means the package ended early, and that sound counts as
                    // a failure. Example: a 75251-byte sound whose package has only 70000 bytes
                    // after its offset stops with remaining at 5251.
                    if (remaining > 0)
                    {
                        failure++;
                        continue;
                    }
                    success++;
                }

                // Adds a blank line between packages. Progress advances once per package, whatever
                // the results of its sounds.
                this.Log();
                total++;
                this.SetProgress(total);
            }

            // Packages are closed only after every package has been processed.
            info.CloseStreams();

            // The printed total is success + failure, a count of sounds, unlike the total
            // variable.
            this.Log(string.Format("Done, {0} succeeded, {1} failed, {2} total.",
                success, failure, success + failure));
            // Returns to the idle state through EnableButtons' Invoke path, since this runs on the
            // worker thread.
            this.EnableButtons(true);
        }

        /// <summary>
        /// Aborts the worker when one has been started, then closes the form. EnableButtons keeps
        /// this button enabled only while an extraction runs.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            if (this.ExtractThread != null)
            {
                this.ExtractThread.Abort();
            }
            this.Close();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Reads the install folder from the local-machine registry. Registry.GetValue returns
            // the null default given here when the key or value is absent, and the dialog then
            // keeps its default start folder.
            string path = (string)Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SOFTWARE\EA GAMES\Mirror's Edge",
                "Install Dir", null);
            if (path != null)
            {
                // Appends TdGame, CookedPC and Audio one level at a time, letting Path.Combine
                // insert the separators. The result only sets where the package dialog first
                // opens.
                path = Path.Combine(path, "TdGame");
                path = Path.Combine(path, "CookedPC");
                path = Path.Combine(path, "Audio");
                this.openFileDialog.InitialDirectory = path;
            }
        }
    }
}
