/*
 * Drives an update from the version check to an installed game on behalf of mainForm.
 * checkForUpdates asks the downloader for the newest version and then either reports the game
 * current, requests a patch when a version.txt marks an earlier install, or requests the full
 * game. The downloader and the Extracter receive this handler when they are built.
 * downloadComplete passes a finished archive to the extracter, and extractionComplete records the
 * installed version and deletes the archive. Label updates go through showText, because
 * checkForUpdates runs on a background thread started by mainForm.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using InsurgenceLauncher.Core;

namespace InsurgenceLauncher
{
    public class Handler
    {
        public downloader dler;
        Extracter extracter;
        mainForm thisForme;

        public Handler(mainForm forme)
        {
            this.thisForme = forme;
            this.dler = new downloader(forme, this);
            this.extracter = new Extracter(forme, this);
        }

        public void checkForUpdates()
        {
            try
            {
                InsurVersion newest = this.dler.getNewestVersion();
                if (new Validator().GameUpToDate(newest.versionname))
                {
                    this.showText(this.thisForme.downloadLabel, "Pokemon Insurgence " + newest.versionname + " is up to date");
                }
                else if (File.Exists(Path.Combine(Settings1.Default.installPath, "version.txt")))
                {
                    // extractionComplete writes version.txt after each install, so its presence
                    // marks an existing install that a patch can update.
                    this.dler.getPatchDownload();
                }
                else
                {
                    this.dler.getFullDownload();
                }
            }
            catch (WebException ex)
            {
                // Only a WebException is turned into a message here; any other exception leaves
                // this method uncaught.
                this.showText(this.thisForme.downloadLabel, "The update server could not be reached: " + ex.Message);
            }
        }

        public void downloadComplete(string loc, string version, string originalname, string type)
        {
            // Cleared before extraction starts, so shutdownHandle does not record a crash from
            // this point on as an interrupted download.
            Program.currentDownloading = false;
            this.extracter.extractZip(loc, version, originalname, type);
        }

        public void extractionComplete(string version, string loc)
        {
            // Written before the archive is deleted; the next checkForUpdates then takes the patch
            // path.
            File.WriteAllText(Path.Combine(Settings1.Default.installPath, "version.txt"), version);
            Settings1.Default.installedVersion = version;
            Settings1.Default.Save();
            File.Delete(loc);
            this.showText(this.thisForme.extractLabel, "Pokemon Insurgence " + version + " is installed");
        }

        public void connectionIssue(NetworkAvailabilityEventArgs e)
        {
            if (!e.IsAvailable)
            {
                MessageBox.Show("The internet connection was lost while downloading the game.");
            }
        }

        void showText(Label label, string text)
        {
            // Invoke blocks until the form's own thread has set the text, and it needs the form's
            // window handle to exist already.
            this.thisForme.Invoke((Action)(() =>
            {
                label.Text = text;
            }));
        }
    }
}
