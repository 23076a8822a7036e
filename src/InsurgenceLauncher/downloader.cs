/*
 * Looks up the newest released version in releases.json on the update server and downloads that
 * version's full archive or patch archive into a temp folder, showing progress on mainForm and
 * passing the file to Handler when the transfer ends. getFullDownload and getPatchDownload set
 * Program's download flags, fetch the version list, read the archive size from a separate
 * request's Content-Length header into fullSize, then start actualDownload on a new thread.
 * actualDownload runs the transfer with WebClient's async API, marshals progress to the UI with
 * Invoke, and on completion calls handler.downloadComplete with the version name that
 * getNewestVersion stored in newestversion.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using InsurgenceLauncher.Core;
using System.Net.NetworkInformation;
using CSharpAnalytics;
using CSharpAnalytics.Activities;

namespace InsurgenceLauncher
{
    public class InsurVersion
    {
        public string versionname { get; set; }
        public string changeloglink { get; set; }
        public string mainDownload_Windows { get; set; }
        public string patchDownload { get; set; }
        public bool released { get; set; }
        public bool newest { get; set; }
        public string releasetype { get; set; }


        /// <summary>
        /// True only when an entry is both released and flagged newest.
        /// </summary>
        public bool newestreleased()
        {
            if (this.released == true && this.newest == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public class downloader
    {

        /// <summary>
        /// Only GetDirectoryListingRegexForUrl reads this; getAllVersions builds the same URL
        /// itself.
        /// </summary>
        public string webURL = Settings1.Default.updateServer + "releases/releases.json";
        public InsurVersion newestversion;
        public string gDirectory;
        /// <summary>
        /// Set by the get*Download methods before the thread starts and read by actualDownload for
        /// the progress bar maximum and the label.
        /// </summary>
        public long fullSize;
        mainForm thisForme;
        public Handler handler;
        public downloader(mainForm forme, Handler handler_)
        {
            this.thisForme = forme;
            this.handler = handler_;
        }

        public void getFullDownload()
        {

            Program.currentDownloading = true;
            Program.currentPatchType = "full";
            // Find yields null when no entry is both released and newest, and the next line then
            // throws.
            InsurVersion version = this.getNewestVersion();
            string fullDLURL = version.mainDownload_Windows;


            // Path.GetTempPath ends with a separator, so plain concatenation gives a folder inside
            // the temp directory.
            string downloadFolder = System.IO.Path.GetTempPath() + "Pokemon Insurgence";
            DirectoryInfo directory = Directory.CreateDirectory(downloadFolder);
            this.gDirectory = directory.FullName;

            string dlLoc = directory.FullName + "\\fullzipped.zip";
            WebClient client = new WebClient();
            // The read is opened and closed only so ResponseHeaders is filled; if Content-Length
            // is absent, Convert.ToInt64(null) gives 0.
            client.OpenRead(fullDLURL).Close();
            fullSize = Convert.ToInt64(client.ResponseHeaders["Content-Length"]);
            // The download runs on its own thread, so this method returns as soon as the thread
            // starts.
            Thread downloadThread = new Thread(() =>
            {


                actualDownload(fullDLURL, dlLoc, "full");
            });
            downloadThread.Start();
        }

        public void getPatchDownload()
        {

            Program.currentDownloading = true;
            Program.currentPatchType = "patch";
            InsurVersion version = this.getNewestVersion();
            string patchURL = version.patchDownload;


            string downloadFolder = System.IO.Path.GetTempPath() + "Pokemon Insurgence";
            DirectoryInfo directory = Directory.CreateDirectory(downloadFolder);
            this.gDirectory = directory.FullName;

            string dlLoc = directory.FullName + "\\patchzipped.zip";
            WebClient client = new WebClient();
            client.OpenRead(patchURL).Close();
            fullSize = Convert.ToInt64(client.ResponseHeaders["Content-Length"]);
            Thread downloadThread = new Thread(() =>
            {

 
                actualDownload(patchURL, dlLoc, "patch");
            }
          );
            downloadThread.Start();
 

        }


        public void actualDownload(string dlPath, string locPath, string type)
        {
            // Timing starts here and is reported in the completion handler below.
            AutoTimedEventActivity timedActivity = new AutoTimedEventActivity("downloads", type);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.shutdownHandle);

            WebClient client = new WebClient();
     
            thisForme.Invoke((System.Action)delegate
            {
                // The progress bar takes ints, so fullSize is cast down; sizes above 2,147,483,647
                // bytes do not fit.
                thisForme.progressBar1.Maximum = (int)fullSize;
            });

            // Label figures use integer division: 5,242,880 bytes received shows as 5120kb.
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler((s, e) => {
                // Any failure while updating the form, for example once it is closed, is ignored
                // so progress events keep flowing.
                try
                {
                    this.thisForme.Invoke((Action)(() =>
                    {
                        this.thisForme.progressBar1.Value = (int)e.BytesReceived;
                    }));
                    this.thisForme.Invoke((Action)(() =>
                    {
                        this.thisForme.downloadLabel.Text = "Downloading: " + e.BytesReceived / 1024 + "kb/" + fullSize / 1024 + "kb";


                    }));
                }
                catch
                {

                }
            });
            // Runs whether the transfer succeeded, failed or was cancelled; e.Error is only
            // printed and downloadComplete is called in every case.
            client.DownloadFileCompleted += new AsyncCompletedEventHandler((s, e) =>
            {
                try {
                AutoMeasurement.Client.Track(timedActivity, false);
                }
                catch
                {
                    
                }
                Console.WriteLine(e.Error);
            // For a URL ending in "Game%20Files.zip" the name passed on is "Game%20Files.zip",
            // which Extracter turns into the archive's top folder "Game Files/".
            handler.downloadComplete(locPath, this.newestversion.versionname, Path.GetFileName(dlPath), type);
            });
            // Returns at once; the transfer continues in the background and this thread ends after
            // the subscriptions below.
            client.DownloadFileAsync(new Uri(dlPath), locPath);
            

            // Forwards every later change in network availability to handler.connectionIssue.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        




        }
        public void NetworkChange_NetworkAvailabilityChanged(object sender,
                NetworkAvailabilityEventArgs e)
        {
            handler.connectionIssue(e);
       
        }

        public InsurVersion getNewestVersion()
        {
            List<InsurVersion> allversions = this.getAllVersions();
            // Stores the first matching entry, or null, so actualDownload can read its versionname
            // later.
            this.newestversion = allversions.Find(item => item.newestreleased());
            return this.newestversion;
        }

        public List<InsurVersion> getAllVersions()
        {

            string URL = Settings1.Default.updateServer + "releases/releases.json";


            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(URL);

            using (HttpWebResponse response = (HttpWebResponse)webrequest.GetResponse())
            using (StreamReader stream = new StreamReader(response.GetResponseStream()))
            {
                string json = stream.ReadToEnd();
                var data = JsonConvert.DeserializeObject<List<InsurVersion>>(json);

                return data;
            }
        }




        /// <summary>
        /// Only webURL is supported; any other URL throws NotSupportedException.
        /// </summary>
        public string GetDirectoryListingRegexForUrl(string url)
        {
            if (url.Equals(webURL))
            {
                return "<a href=\".*\">(?<name>.*)</a>";
            }
            throw new NotSupportedException();
        }


    }
}
