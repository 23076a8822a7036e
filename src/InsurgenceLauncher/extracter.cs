/*
 * Installs a downloaded archive into Settings1.Default.installPath, showing progress on mainForm
 * and handing off to Handler when done. extractZip first records its arguments in
 * Settings1.Default.BadExtractData and grants the current user full control on the install folder,
 * then walks each zip entry: it strips the archive's top folder name, creates directories and
 * extracts files, skipping macOS metadata, server folders and some file types, and rejecting any
 * path that resolves outside the install folder. An interrupted or corrupt archive starts a fresh
 * full download a limited number of times before the process exits; on success the timing is
 * reported and handler.extractionComplete is called.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;
using System.Collections.Specialized;
using InsurgenceLauncher.Core;
using CSharpAnalytics;
using CSharpAnalytics.Activities;
namespace InsurgenceLauncher
{
    public class Extracter
    {
        mainForm thisForme;
        Handler handler;
        /// <summary>
        /// Counts restarts for this Extracter instance; starts at 0.
        /// </summary>
        int ExtractAttempts;
        public Extracter(mainForm form, Handler handler_)
        {
            this.thisForme = form;
            this.handler = handler_;
        }

        public void extractZip(string loc, string version, string originalname, string type)
        {
            // The order matches the parameters: archive path, version, original name, type.
            List<string> Copydata = new List<string> { loc, version, originalname, type };
            StringCollection coll = new StringCollection();
            coll.AddRange(Copydata.ToArray());
            Settings1.Default.BadExtractData = coll;
            AutoTimedEventActivity timedActivity = new AutoTimedEventActivity("extracting", type);
            DirectoryInfo directory = Directory.CreateDirectory(Settings1.Default.installPath);

            try
            {
                DirectorySecurity ds = directory.GetAccessControl();
                var user = WindowsIdentity.GetCurrent().User;

                // With NoPropagateInherit the rule reaches the folder and its direct children
                // only, not deeper levels; on platforms without Windows ACLs the catch below skips
                // this step.
                ds.AddAccessRule(new FileSystemAccessRule(user,
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit |
                    InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                directory.SetAccessControl(ds);
            }
            catch (PlatformNotSupportedException)
            {
            }


            // Builds the top folder to strip: "Game%20Files.zip" becomes "Game Files/", so the
            // entry "Game Files/Audio/a.ogg" becomes "Audio/a.ogg". Replace removes the text
            // wherever it appears, not only as a prefix.
            string repFolder = originalname.Replace(".zip", "").Replace("%20", " ") + "/";



            try
            {
                string relativePath;
                string fullPath;
                DirectoryInfo folder;
                DirectorySecurity folderSecurity;


                using (var archive = ZipFile.OpenRead(loc))
                {
                    this.thisForme.Invoke((Action)(() => {
                        this.thisForme.progressBar2.Maximum = archive.Entries.Count;

                    }));
                    int i = 0;
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Entries under __MACOSX/ hold macOS metadata and are skipped, though
                        // still counted below.
                        if (!entry.FullName.StartsWith("__MACOSX/"))
                        {
                            relativePath = entry.FullName.Replace(repFolder, "");
                            relativePath = relativePath.Replace("/", "\\");

                            // The top folder's own entry reduces to "" and is skipped.
                            if (relativePath != "")
                            {



                                fullPath = Path.Combine(directory.FullName, relativePath);
                                // Directory entries end in "/", now "\\", so a trailing backslash
                                // marks a folder; insideFolder rejects paths such as "..\\x" that
                                // resolve outside the install folder.
                                if (fullPath.EndsWith("\\") && !fullPath.Contains("\\server\\") && this.insideFolder(fullPath, directory))
                                {

                                    folder = Directory.CreateDirectory(fullPath);

                                    try
                                    {
                                        folderSecurity = folder.GetAccessControl();
                                        var user = WindowsIdentity.GetCurrent().User;

                                        folderSecurity.AddAccessRule(new FileSystemAccessRule(user,
                                            FileSystemRights.FullControl, InheritanceFlags.ContainerInherit |
                                            InheritanceFlags.ObjectInherit,
                                            PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                                        folder.SetAccessControl(folderSecurity);
                                    }
                                    catch (PlatformNotSupportedException)
                                    {
                                    }


                                }
                                else if (!fullPath.EndsWith(":encryptable") && !fullPath.EndsWith(".rxdata") && !fullPath.Contains("\\server\\") && !fullPath.EndsWith(".DS_Store") && !fullPath.EndsWith(".rb") && this.insideFolder(fullPath, directory))
                                {
                                    // Only file paths reach here, minus those under a server
                                    // folder, outside the install folder, or ending in
                                    // :encryptable, .rxdata, .DS_Store or .rb. An existing file is
                                    // deleted first because ExtractToFile without the overwrite
                                    // flag throws when the target exists.
                                    if (File.Exists(fullPath))
                                    {
                                        File.Delete(fullPath);
                                    }
                                    entry.ExtractToFile(fullPath);
                                }
                            }
                        }
                        // Every entry is counted, skipped ones included, so the bar reaches
                        // Entries.Count.
                        i += 1;
                        try {
                            this.thisForme.Invoke((Action)(() => {
                                this.thisForme.extractLabel.Text = "Installing: " + i + "/" + archive.Entries.Count;

                            }));
                            // The label updates every entry but the bar only every tenth and on
                            // the last: with 95 entries the bar is set at 10, 20, ... 90 and 95.
                            if (i % 10 == 0 || i == archive.Entries.Count)
                            {
                                this.thisForme.Invoke((Action)(() => {
                                    this.thisForme.progressBar2.Value = i;
                                }));
                            }
                        }
                        catch
                        {

                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Console.WriteLine("here: " + ex.HResult);
                // A matching HResult or an InvalidDataException triggers a restart while attempts
                // are at most 3, so the counter runs 0 to 4, giving four restarts; the next such
                // failure finds it above 3 and exits.
                if ((ex.HResult == -2146233087 || ex is InvalidDataException) && this.ExtractAttempts <= 3)
                {
                    MessageBox.Show("The download was interrupted by an unstable internet connection. The download will restart");

                    // A full download is started even when a patch was being installed; it runs on
                    // its own thread, so this returns straight away.
                    this.handler.dler.getFullDownload();
                    this.ExtractAttempts++;
                    return;
                }
                else if (this.ExtractAttempts > 3) {
                    MessageBox.Show("The launcher has attempted to download the game for you, but an unstable internet connection has interrupted this process every time. The launcher will close down now.");
                    Environment.Exit(1);

                    
                    }
                else {
                    // Other errors are rethrown with their original stack.
                    throw;
                }
            }
            try
            {
                    // Tracking failures are ignored so they cannot stop the install.
                    AutoMeasurement.Client.Track(timedActivity, false);
            }
            catch
            {

            }

            // Reached only after a successful pass, since the retry path returns and the limit
            // path exits the process.
            handler.extractionComplete(version, loc);
        }

        /// <summary>
        /// Normalizes separators, resolves ".." with GetFullPath, then requires the folder path
        /// plus a separator as an ordinal, case-sensitive prefix: with folder C:\Games\X,
        /// "C:\Games\X\..\y.dll" resolves to C:\Games\y.dll and is rejected.
        /// </summary>
        bool insideFolder(string path, DirectoryInfo folder)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(folder.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }




    }
}
