namespace InsurgenceLauncher
{
    partial class mainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.promoImage = new System.Windows.Forms.PictureBox();
            this.downloadLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.extractLabel = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.promoImage)).BeginInit();
            this.SuspendLayout();
            // 
            // promoImage
            // 
            this.promoImage.Location = new System.Drawing.Point(12, 12);
            this.promoImage.Name = "promoImage";
            this.promoImage.Size = new System.Drawing.Size(600, 200);
            this.promoImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.promoImage.TabIndex = 0;
            this.promoImage.TabStop = false;
            // 
            // downloadLabel
            // 
            this.downloadLabel.Location = new System.Drawing.Point(12, 225);
            this.downloadLabel.Name = "downloadLabel";
            this.downloadLabel.Size = new System.Drawing.Size(600, 15);
            this.downloadLabel.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 243);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(600, 23);
            this.progressBar1.TabIndex = 2;
            // 
            // extractLabel
            // 
            this.extractLabel.Location = new System.Drawing.Point(12, 279);
            this.extractLabel.Name = "extractLabel";
            this.extractLabel.Size = new System.Drawing.Size(600, 15);
            this.extractLabel.TabIndex = 3;
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(12, 297);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(600, 23);
            this.progressBar2.TabIndex = 4;
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 332);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.extractLabel);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.downloadLabel);
            this.Controls.Add(this.promoImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "mainForm";
            this.Text = "Pokemon Insurgence Launcher";
            this.Shown += new System.EventHandler(this.mainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.promoImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.PictureBox promoImage;
        public System.Windows.Forms.Label downloadLabel;
        public System.Windows.Forms.ProgressBar progressBar1;
        public System.Windows.Forms.Label extractLabel;
        public System.Windows.Forms.ProgressBar progressBar2;
    }
}
