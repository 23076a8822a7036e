/*
 * Starts the launcher: installs the assembly resolver, loads the settings, then runs mainForm on
 * this STA thread until the window closes. The two static fields are shared download state that
 * shutdownHandle reads to save a bad-download marker together with its type.
 */
using System;
using System.Windows.Forms;
using InsurgenceLauncher.Core;

namespace InsurgenceLauncher
{
    static class Program
    {
        public static bool currentDownloading;
        public static string currentPatchType;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Hooked first, so libraries that are loaded later can be supplied by the resolver.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(DLLs.CurrentDomain_AssemblyResolve);
            SettingHandler.readSettings();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new mainForm());
        }

        public static void shutdownHandle(object sender, UnhandledExceptionEventArgs e)
        {
            if (currentDownloading)
            {
                Settings1.Default.badDownload = true;
                Settings1.Default.BadType = currentPatchType;
                Settings1.Default.Save();
            }
        }
    }
}
