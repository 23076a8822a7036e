/*
 * The main window builds one Handler bound to itself. Once the window is first shown, it starts
 * the promo images and the update check on background threads, which do not keep the process
 * alive.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using InsurgenceLauncher.Design;

namespace InsurgenceLauncher
{
    public partial class mainForm : Form
    {
        Handler handler;

        public mainForm()
        {
            InitializeComponent();
            this.handler = new Handler(this);
        }

        private void mainForm_Shown(object sender, EventArgs e)
        {
            new Thread(() => new PromoImagesInit().initializer(this)) { IsBackground = true }.Start();
            new Thread(this.handler.checkForUpdates) { IsBackground = true }.Start();
        }
    }
}
