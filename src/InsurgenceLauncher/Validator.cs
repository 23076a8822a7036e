/*
 * Checks whether a folder holds an installed copy of the game and whether the installed copy
 * matches a given version. GameExists requires every entry of coreFiles and coreDirs to exist
 * under the folder and the fourth line of Game.ini to give the game's title. GameUpToDate compares
 * version.txt in Settings1.Default.installPath with the new version; when that file is missing but
 * GameExists passes, it asks the user either to redownload or to treat the present copy as the new
 * version, and records the choice in settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace InsurgenceLauncher.Core
{
    public class Validator
    {
        /// <summary>
        /// Each entry starts with "/" because it is appended directly to the folder path with +.
        /// </summary>
        public List<string> coreFiles = new List<string> { "/Game.exe", "/Game.ini", "/Game.rgssad", "/RGSS102E.dll", "/gif.dll" };
        public List<string> coreDirs = new List<string> { "/Audio/", "/Audio/BGM/", "/Audio/BGS/", "/Audio/ME/", "/Audio/SE/", "/Fonts/", "/Graphics/", "/Graphics/Animations/", "/Graphics/Autotiles/", "/Graphics/Battlebacks/", "/Graphics/Battlers/", "/Graphics/Capsules/", "/Graphics/Characters/", "/Graphics/Fogs/", "/Graphics/Gameovers/", "/Graphics/Icons/", "/Graphics/Panoramas/", "/Graphics/Pictures/", "/Graphics/System/", "/Graphics/Tilesets/", "/Graphics/Titles/", "/Graphics/Transitions/", "/Graphics/Windowskins/" };


        //validating
        public bool GameExists(string path)
        {
            
            foreach (string checker in this.coreFiles)
            {
                if (!File.Exists(path + checker))
                {
                    return false;
                }
            }

            foreach (string checker in this.coreDirs)
            {
                if (!Directory.Exists(path + checker))
                {
                    return false;
                }
            }
            string[] gameIni = File.ReadAllLines(path + "/Game.ini");
            // Assumes the title sits on the fourth line (index 3); a file with fewer lines throws.
            // "Title=Pokemon Insurgence" becomes the bare title, and the comparison below is exact
            // and case-sensitive.
            string title = gameIni[3].Replace("Title=", "");
            if (title != "Pokemon Insurgence")
            {
                // The dialog is shown from inside the check, so any caller of GameExists can
                // trigger it.
                MessageBox.Show("A different game than Insurgence is in your installation folder. To prevent overriding, please make sure to select an installation folder where only Insurgence is located");
                return false;
            }
            return true;
        }
        public Boolean GameUpToDate(string newversion)
        {
            string installed = Settings1.Default.installPath;
            string filepath = Path.Combine(installed, "version.txt");
            if (File.Exists(filepath))
            {
                string text = File.ReadAllText(filepath);
                if (text == newversion)
                {

                    return true;
                }
                else
                {
                    return false;
                }
            }

            else
            {
                // GameExists may show its own mismatch dialog before this prompt appears.
                if (this.GameExists(Settings1.Default.installPath))
                {
                    var result = MessageBox.Show("A version of the game can be found in the designated installation folder, but as this was not installed through the launcher, the exact version can not be determined. To make sure the latest version is fully installed it is recommended to do a full redownload. Press \"Yes\" to redownload the game, or \"No\" to continue and assume this version is the newest version", "", MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        //redownload

                        Settings1.Default.installedVersion = "";
                        Settings1.Default.Save();
                        // False tells the caller the game is not current, with the recorded
                        // version cleared.
                        return false;
                    }
                    else
                    {
                        // Adopting the new version and writing version.txt means later calls take
                        // the file branch and do not prompt again.
                        Settings1.Default.installedVersion = newversion;
                        Settings1.Default.Save();
                        File.WriteAllText(filepath, newversion);
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }



        }
    }
}
