/*
 * Loads launcher settings from settings.json in the user's local application data folder into
 * Settings1.Default and saves them, or saves a set of defaults when that file does not exist. The
 * JSON is deserialized into SettingSaveClass, whose properties mirror the settings and are copied
 * across one by one, so a new persisted setting has to be added both to that class and to the copy
 * list.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Windows.Forms;
namespace InsurgenceLauncher.Core
{
    public static class SettingHandler
    {

        public static void readSettings()
        {
            string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pokemon Insurgence", "settings.json");
            if (File.Exists(settingsFile))
            {
                string jsonval = File.ReadAllText(settingsFile);
                SettingSaveClass SSC = JsonConvert.DeserializeObject<SettingSaveClass>(jsonval);
                // Keys missing from the JSON leave the default value on SettingSaveClass, so e.g.
                // an absent installFonts copies false and an absent installPath copies null.
                Settings1.Default.installPath = SSC.installPath;
                Settings1.Default.installedVersion = SSC.installedVersion;
                Settings1.Default.installFonts = SSC.installFonts;
                Settings1.Default.badDownload = SSC.badDownload;
                Settings1.Default.badExtract = SSC.badExtract;
                Settings1.Default.BadType = SSC.BadType;
                Settings1.Default.BadExtractData = SSC.BadExtractData;
                Settings1.Default.Analytics = SSC.Analytics;
                Settings1.Default.outdatedLauncherWarning = SSC.outdatedLauncherWarning;
                Settings1.Default.Save();
            }
            else
            {
                //defaults
                Settings1.Default.installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Pokemon Insurgence");
                // BadType and BadExtractData are not touched in this branch, unlike the file
                // branch, so they keep whatever Settings1 already holds.
                Settings1.Default.installedVersion = "";
                Settings1.Default.installFonts = true;
                Settings1.Default.badDownload = false;
                Settings1.Default.badExtract = false;
                Settings1.Default.Analytics = true;
                Settings1.Default.outdatedLauncherWarning = true;
                Settings1.Default.Save();
            }
        }




      

        







    }
    /// <summary>
    /// Json.NET fills these properties by name, matching JSON keys to property names without regard
    /// to case by default.
    /// </summary>
    class SettingSaveClass
    {
        public string installPath { get; set; }
        public string installedVersion { get; set; }
        public bool installFonts { get; set; }
        public bool badDownload { get; set; }
        public bool badExtract { get; set; }
        public string BadType { get; set; }
        /// <summary>
        /// Holds the four strings Extracter.extractZip stores: archive path, version, original file
        /// name and type, in that order.
        /// </summary>
        public System.Collections.Specialized.StringCollection BadExtractData { get; set; }
        public bool Analytics { get; set; }
        public bool outdatedLauncherWarning { get; set; }
    }
}
