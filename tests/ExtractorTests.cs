/*
 * Drives the Extractor form through reflection, reading and calling its private fields and methods
 * by name with Get and Call. The static constructor points Mono's registry at a fresh temporary
 * folder before any test runs. The dialog test writes its install directory under whatever key
 * OnLoad's own string literals name. The extraction test feeds in-memory package streams and
 * compares each written file with its expected slice. The cancel test plants a never-ending worker
 * thread and checks that OnCancel ends it and closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Gibbed.MirrorsEdge.ExtractMusic.Tests
{
    public class ExtractorTests
    {
        /// <summary>
        /// Covers public and private instance members, so hidden fields and handlers can be
        /// reached.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static ExtractorTests()
        {
            // Mono keeps HKEY_LOCAL_MACHINE in files under this folder; the machine's own store
            // is never touched.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
        }

        /// <summary>
        /// Each call creates and returns a new, distinct directory under the temp folder.
        /// </summary>
        private static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelled field fails with
        /// NullReferenceException; T must match the field's stored type.
        /// </summary>
        private static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }

        /// <summary>
        /// The overload is chosen from the arguments' runtime types, so a null argument throws on
        /// GetType instead of being passed.
        /// </summary>
        private static object Call(Extractor form, string name, params object[] args)
        {
            Type[] types = Array.ConvertAll(args, arg => arg.GetType());
            return typeof(Extractor).GetMethod(name, Members, null, types, null).Invoke(form, args);
        }

        /// <summary>The registry key that OnLoad reads, taken from its own code.</summary>
        private static string KeyReadByOnLoad()
        {
            // The (object, EventArgs) signature picks the event handler, not the
            // Form.OnLoad(EventArgs) override.
            MethodInfo onLoad = typeof(Extractor).GetMethod("OnLoad", Members, null,
                new[] { typeof(object), typeof(EventArgs) }, null);
            byte[] il = onLoad.GetMethodBody().GetILAsByteArray();
            // The bound keeps all four token bytes after the opcode inside the array.
            for (int i = 0; i + 4 < il.Length; i++)
            {
                // ldstr followed by a user string token (table 0x70).
                if (il[i] == 0x72 && il[i + 4] == 0x70)
                {
                    // The four bytes after the opcode form the string token, which the module
                    // resolves back to the literal.
                    string text = onLoad.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
                    // Value names and other literals are skipped; the first string naming that
                    // hive is the key.
                    if (text.StartsWith("HKEY_LOCAL_MACHINE"))
                    {
                        return text;
                    }
                }
            }
            throw new InvalidOperationException("OnLoad reads no registry key");
        }

        /// <summary>
        /// Also checks that the form carries a 16-pixel-wide icon.
        /// </summary>
        [Fact]
        public void StartPointsPackageDialogAtAudioFolderOfInstallDir()
        {
            using (Extractor form = new Extractor())
            {
                Assert.Equal(16, form.Icon.Width);
                OpenFileDialog dialog = Get<OpenFileDialog>(form, "openFileDialog");
                string before = dialog.InitialDirectory;

                // With no install value in the fresh registry yet, OnLoad must leave the dialog's
                // directory untouched.
                Call(form, "OnLoad", form, EventArgs.Empty);
                Assert.Equal(before, dialog.InitialDirectory);

                string dir = NewFolder();
                Registry.SetValue(KeyReadByOnLoad(), "Install Dir", dir);
                Call(form, "OnLoad", form, EventArgs.Empty);
                // The audio subfolders are appended to the install dir even though they were never
                // created.
                Assert.Equal(Path.Combine(dir, "TdGame", "CookedPC", "Audio"), dialog.InitialDirectory);
            }
        }

        [Fact]
        public void ExtractWritesEachTrackSliceAndCountsMissingPackagesAsFailed()
        {
            // Only two package names get streams; all other packages in SoundPackages have none.
            using (Extractor form = new Extractor())
            {
                IDictionary packages = Get<IDictionary>(form, "SoundPackages");
                Type infoType = typeof(Extractor).GetNestedType("ExtractThreadInfo", BindingFlags.NonPublic);
                object info = Activator.CreateInstance(infoType);
                Dictionary<string, Stream> streams = Get<Dictionary<string, Stream>>(info, "Streams");
                string save = NewFolder();
                infoType.GetField("Save").SetValue(info, save);

                Dictionary<string, byte[]> data = new Dictionary<string, byte[]>();
                Random random = new Random(1);
                // Seed 1 makes the bytes repeatable; Array.Copy below throws if any listed sound's
                // Offset plus Size passes 1,300,000.
                foreach (string name in new[] { "A_M_Ambient.upk", "A_M_Menu.upk" })
                {
                    byte[] bytes = new byte[1300000];
                    random.NextBytes(bytes);
                    data[name] = bytes;
                    streams[name] = new MemoryStream(bytes);
                }

                // Buttons start in the running state, so the final asserts show that ExtractFiles
                // restores them itself.
                Call(form, "EnableButtons", false);
                // Runs synchronously on the test thread rather than through ExtractThread.
                form.ExtractFiles(info);

                int failed = 0, succeeded = 0;
                foreach (DictionaryEntry package in packages)
                {
                    ICollection sounds = (ICollection)package.Value;
                    byte[] bytes;
                    // A package without a stream counts every one of its sounds as failed.
                    if (data.TryGetValue((string)package.Key, out bytes) == false)
                    {
                        failed += sounds.Count;
                        continue;
                    }
                    foreach (object sound in sounds)
                    {
                        long offset = Get<long>(sound, "Offset");
                        int size = Get<int>(sound, "Size");
                        byte[] expected = new byte[size];
                        Array.Copy(bytes, offset, expected, 0, size);
                        // Sound names use backslashes and are mapped to the local separator to
                        // find the written file.
                        Assert.Equal(expected, File.ReadAllBytes(Path.Combine(save,
                            Get<string>(sound, "Name").Replace('\\', Path.DirectorySeparatorChar))));
                        succeeded++;
                    }
                }

                Assert.Equal(6, succeeded);
                string[] log = Get<TextBox>(form, "logText").Lines;
                // The last log line totals both counts, e.g. 6 succeeded and 4 failed gives 10
                // total.
                Assert.Equal(string.Format("Done, {0} succeeded, {1} failed, {2} total.",
                    succeeded, failed, succeeded + failed), log[log.Length - 1]);
                // The bar advances once per package, including those with no stream.
                Assert.Equal(packages.Count, Get<ProgressBar>(form, "progressBar").Value);
                Assert.True(Get<Button>(form, "extractButton").Enabled);
                Assert.False(Get<Button>(form, "cancelButton").Enabled);
                Directory.Delete(save, true);
            }
        }

        [Fact]
        public void CancelStopsTheWorkerAndClosesTheWindow()
        {
            Extractor form = new Extractor();
            form.Show();
            // A thread sleeping with an infinite timeout ends only if OnCancel stops it.
            Thread worker = new Thread(() => Thread.Sleep(Timeout.Infinite));
            typeof(Extractor).GetField("ExtractThread", Members).SetValue(form, worker);
            worker.Start();
            bool closed = false;
            // Attached before OnCancel so a close during that call is recorded.
            form.FormClosed += (sender, e) => closed = true;

            Call(form, "OnCancel", form, EventArgs.Empty);

            // Five seconds bounds the wait, so a worker that is not stopped fails the test instead
            // of hanging it.
            Assert.True(worker.Join(5000));
            Assert.True(closed);
        }
    }
}
