/*
 * xUnit tests run the launcher end to end against a local HTTP server. Each test points Settings1
 * at that server and a fresh install folder, then checks the resolver, the settings file, the
 * crash marker, the validator, the update paths and the promo strip. The update tests show the
 * real window and pump its messages until a label reaches the expected text, because the work runs
 * on background threads that write the labels through Invoke.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using InsurgenceLauncher.Core;
using InsurgenceLauncher.Design;
using Xunit;

namespace InsurgenceLauncher.Tests
{
    // The tests share Settings1 and the temp folder: one collection runs them one at a time.
    // The update server is the stand-in that ./run serves on 127.0.0.1:8431.
    static class Launcher
    {
        public const string Server = "http://127.0.0.1:8431/";

        public static string NewInstallPath(string server = Server)
        {
            // The downloader reads its server from this setting; the unreachable-server test
            // proves it by pointing the setting at port 1.
            Settings1.Default["updateServer"] = server;
            // A new GUID folder means no test sees another test's version.txt. The folder is not
            // created here, so a test that creates nothing starts with no install at all.
            string path = Path.Combine(Path.GetTempPath(), "launcher-tests", Guid.NewGuid().ToString());
            Settings1.Default.installPath = path;
            return path;
        }

        // Shows the window as the program does, and pumps its messages until done() holds.
        public static mainForm ShowUntil(Func<mainForm, bool> done)
        {
            var form = new mainForm();
            // Show raises Shown, which starts the update thread. The loop stays on this thread so
            // that DoEvents can run the Invoke calls that thread makes; without the pumping,
            // showText would block forever.
            form.Show();
            var watch = Stopwatch.StartNew();
            while (!done(form))
            {
                // The label text in the failure message shows how far the update got before the
                // 60-second limit.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "timed out: " + form.downloadLabel.Text);
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return form;
        }
    }

    [Collection("launcher")]
    public class StartTests
    {
        [Fact]
        public void ResolverLoadsOnlyEmbeddedLibrariesAndTheWindowHasItsControls()
        {
            // The sender is unused by the resolver, so null is passed.
            Assembly library = DLLs.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("CSharpAnalytics.Net45, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            Assert.Equal("CSharpAnalytics.Net45", library.GetName().Name);
            // An empty Location means the assembly was loaded from bytes, not from a file on disk.
            Assert.Equal("", library.Location);
            // The runtime also asks for what is not embedded, such as satellite resources: the resolver leaves those.
            Assert.Null(DLLs.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("InsurgenceLauncher.resources, Version=1.0.0.0, Culture=de, PublicKeyToken=null")));

            using (var form = new mainForm())
            {
                foreach (Control control in new Control[] { form.promoImage, form.downloadLabel, form.progressBar1, form.extractLabel, form.progressBar2 })
                {
                    Assert.Same(form, control.Parent);
                }
            }
        }
    }

    [Collection("launcher")]
    public class SettingsTests
    {
        [Fact]
        public void ReadSettingsLoadsSettingsJsonElseSetsDefaults()
        {
            string data = Path.Combine(Path.GetTempPath(), "launcher-tests", "data");
            // On Unix, .NET derives LocalApplicationData from XDG_DATA_HOME. The check that
            // follows confirms the settings file lands under the test folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pokemon Insurgence", "settings.json");
            Assert.StartsWith(data, file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{\"installPath\":\"/games/Insurgence\",\"installedVersion\":\"1.2.5\",\"installFonts\":false,\"BadType\":\"patch\"}");

            SettingHandler.readSettings();
            Assert.Equal("/games/Insurgence", Settings1.Default.installPath);
            Assert.Equal("1.2.5", Settings1.Default.installedVersion);
            Assert.False(Settings1.Default.installFonts);
            Assert.Equal("patch", Settings1.Default.BadType);

            File.Delete(file);
            // With the file gone, readSettings falls back to defaults: a path ending in the game
            // folder name, an empty installed version and fonts turned on.
            SettingHandler.readSettings();
            Assert.EndsWith("Pokemon Insurgence", Settings1.Default.installPath);
            Assert.Equal("", Settings1.Default.installedVersion);
            Assert.True(Settings1.Default.installFonts);
        }

        [Fact]
        public void ShutdownHandleRecordsOnlyAnInterruptedDownload()
        {
            // The second argument marks the exception as terminating the process.
            var crash = new UnhandledExceptionEventArgs(new Exception("crash"), true);
            Settings1.Default.badDownload = false;
            Program.currentDownloading = false;
            Program.shutdownHandle(null, crash);
            Assert.False(Settings1.Default.badDownload);

            Program.currentDownloading = true;
            Program.currentPatchType = "patch";
            Program.shutdownHandle(null, crash);
            // Reset before the asserts, so a failing assert does not leave the static flag set for
            // later tests.
            Program.currentDownloading = false;
            Assert.True(Settings1.Default.badDownload);
            Assert.Equal("patch", Settings1.Default.BadType);
        }
    }

    [Collection("launcher")]
    public class ValidatorTests
    {
        [Fact]
        public void GameExistsNeedsEveryCoreFile()
        {
            string path = Launcher.NewInstallPath();
            var validator = new Validator();
            // The entries are joined to the path by plain concatenation, so each one starts with a
            // separator, as "/gif.dll" does.
            validator.coreDirs.ForEach(dir => Directory.CreateDirectory(path + dir));
            validator.coreFiles.ForEach(file => File.WriteAllText(path + file, ""));
            File.WriteAllLines(path + "/Game.ini", new[] { "[Game]", "Library=RGSS102E.dll", "Scripts=Data\\Scripts.rxdata", "Title=Pokemon Insurgence" });
            Assert.True(validator.GameExists(path));

            // Removing a single core file is enough to turn the result false.
            File.Delete(path + "/gif.dll");
            Assert.False(validator.GameExists(path));
        }
    }

    [Collection("launcher")]
    public class UpdateTests
    {
        [Fact]
        public void NewestVersionIsTheNewestReleasedOne()
        {
            Launcher.NewInstallPath();
            // Neither a form nor a handler is needed just to read the newest version.
            Assert.Equal("1.2.7", new downloader(null, null).getNewestVersion().versionname);
        }

        [Fact]
        public void DirectoryListingPatternIsOnlyForTheReleaseList()
        {
            var dler = new downloader(null, null);
            // The listing pattern exists only for webURL; any other URL, such as the bare server
            // address, throws NotSupportedException.
            Assert.Equal("<a href=\".*\">(?<name>.*)</a>", dler.GetDirectoryListingRegexForUrl(dler.webURL));
            Assert.Throws<NotSupportedException>(() => dler.GetDirectoryListingRegexForUrl(Launcher.Server));
        }

        [Fact]
        public void FullInstallWithNothingInstalled()
        {
            string path = Launcher.NewInstallPath();
            using (var form = Launcher.ShowUntil(f => f.extractLabel.Text.EndsWith("installed")))
            {
                Assert.True(new Validator().GameExists(path));
                // After extraction the install holds no .rb, .rxdata, .DS_Store or __MACOSX
                // entries.
                Assert.DoesNotContain(Directory.GetFileSystemEntries(path, "*", SearchOption.AllDirectories),
                    entry => entry.EndsWith(".rb") || entry.EndsWith(".rxdata") || entry.EndsWith(".DS_Store") || entry.Contains("__MACOSX"));
                Assert.Equal("1.2.7", File.ReadAllText(Path.Combine(path, "version.txt")));
                Assert.Equal("1.2.7", Settings1.Default.installedVersion);
                // A full extraction progress bar shows that extraction reported reaching its end.
                Assert.Equal(form.progressBar2.Maximum, form.progressBar2.Value);
                // The downloaded archive in the temp folder is gone, deleted by
                // extractionComplete.
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Pokemon Insurgence", "fullzipped.zip")));
            }
        }

        [Fact]
        public void PatchUpdateOverAnOlderInstall()
        {
            string path = Launcher.NewInstallPath();
            Directory.CreateDirectory(path);
            // This version.txt sends checkForUpdates down the patch path instead of the full
            // download.
            File.WriteAllText(Path.Combine(path, "version.txt"), "1.2.5");
            File.WriteAllText(Path.Combine(path, "Game.rgssad"), "Pokemon Insurgence 1.2.5");
            using (Launcher.ShowUntil(f => f.extractLabel.Text.EndsWith("installed")))
            {
                Assert.Equal("Pokemon Insurgence 1.2.7", File.ReadAllText(Path.Combine(path, "Game.rgssad")));
                Assert.Equal("1.2.7", File.ReadAllText(Path.Combine(path, "version.txt")));
                // The patch brings no Game.exe, so only the files it carries change.
                Assert.False(File.Exists(Path.Combine(path, "Game.exe")));
            }
        }

        [Fact]
        public void UpdateCheckSaysWhenUpToDateOrTheServerIsUnreachable()
        {
            string path = Launcher.NewInstallPath();
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, "version.txt"), "1.2.7");
            // A version.txt of 1.2.7 matches the newest version, so the label reports the game up
            // to date. The form is disposed before the next run.
            Launcher.ShowUntil(f => f.downloadLabel.Text.EndsWith("is up to date")).Dispose();

            // Nothing listens on port 1, so the request fails with a WebException and the label
            // shows the server message.
            Launcher.NewInstallPath("http://127.0.0.1:1/");
            Launcher.ShowUntil(f => f.downloadLabel.Text.StartsWith("The update server could not be reached")).Dispose();
        }
    }

    [Collection("launcher")]
    public class PromoTests
    {
        [Fact]
        public void PromoStripShowsEachImageInTurn()
        {
            Launcher.NewInstallPath();
            using (var form = new mainForm())
            {
                // The strip runs on a background thread and its timer on another, off the window's thread:
                // run it so, with the window's handles made and cross-thread calls checked.
                IntPtr[] handles = { form.Handle, form.promoImage.Handle };
                void offWindowThread(Action work)
                {
                    // The flag is static, so it is on only while the work runs. Any direct control
                    // access off the UI thread then throws InvalidOperationException.
                    Control.CheckForIllegalCrossThreadCalls = true;
                    Task task = Task.Run(work);
                    // DoEvents lets Invoke calls from the work reach this thread; without the
                    // pumping they would wait forever.
                    while (!task.IsCompleted)
                    {
                        Application.DoEvents();
                    }
                    Control.CheckForIllegalCrossThreadCalls = false;
                    // Wait rethrows any exception from the work, wrapped in an AggregateException.
                    task.Wait();
                }
                var promo = new PromoImagesInit();
                offWindowThread(() => promo.initializer(form));
                Assert.True(File.Exists(promo.promopath + "first.png"));
                Assert.True(File.Exists(promo.promopath + "second.png"));
                Assert.Equal(Color.FromArgb(178, 34, 34), ((Bitmap)form.promoImage.Image).GetPixel(0, 0));

                // One call moves the strip to the second image, whose top-left pixel has a
                // different colour.
                offWindowThread(() => promo.imageLoop(null, EventArgs.Empty));
                Assert.Equal(Color.FromArgb(30, 60, 150), ((Bitmap)form.promoImage.Image).GetPixel(0, 0));
                // With two images, a further call wraps back to index 0.
                promo.imageLoop(null, EventArgs.Empty);
                Assert.Equal(0, promo.currentActive);
            }
        }
    }
}
