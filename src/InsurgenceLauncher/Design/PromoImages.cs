/*
 * Fetches a JSON list of promo images from the update server, downloads each one as a PNG into a
 * temp "promo" folder, and cycles them on the main form's promoImage control every five seconds.
 * initializer runs getData, downloadImages and beginPopulating in that order and swallows any
 * exception, so a network or parse failure leaves no rotation running. downloadImages and
 * changeImage must agree on the file name promopath + name + ".png". The timer's Elapsed handler
 * runs off the UI thread, so changeImage sets the image through the form's Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Timers;

using Newtonsoft.Json;

namespace InsurgenceLauncher.Design
{
    public class promoImage
    {
        public string name { get; set; }
        public string imagelink { get; set; }
        public string clicklink { get; set; }
    }
    public class PromoImagesInit
    {
        private string datalink = Settings1.Default.updateServer + "limages/limages.json";

        public List<promoImage> imgData = new List<promoImage>();
        mainForm thisForme;
        public string promopath;
        /// <summary>
        /// Stays -1 until beginPopulating shows the first image.
        /// </summary>
        public int currentActive = -1;

        public void initializer(mainForm form)
        {
            this.thisForme = form;
            try
            {
                // A trailing separator is appended because later paths are built by plain
                // concatenation, promopath + name + ".png".
                promopath = Path.Combine(Path.GetTempPath(), "Pokemon Insurgence", "promo") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(promopath); //create promo path
                this.imgData = this.getData();
                this.downloadImages();
                this.beginPopulating();
                
            }
            catch
            {

            }
        }

        public List<promoImage> getData()
        {
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(datalink);

            using (HttpWebResponse response = (HttpWebResponse)webrequest.GetResponse())
            using (StreamReader stream = new StreamReader(response.GetResponseStream()))
            {
                string json = stream.ReadToEnd();
                // JSON keys map onto the name, imagelink and clicklink properties of promoImage.
                var data = JsonConvert.DeserializeObject<List<promoImage>>(json);

                return data;
            }
        }

        public void downloadImages()
        {

            WebClient client = new WebClient();

            // Downloads run one after another on the calling thread; the first failure stops the
            // loop and, through initializer's catch, rotation never starts.
            foreach (promoImage image in this.imgData)
            {
                Uri url = new Uri(image.imagelink);
                client.DownloadFile(url, promopath+ image.name + ".png");
            }
        }
        public void beginPopulating()
        { 
            // With an empty list, indexing 0 throws here, and initializer's catch absorbs it.
            this.changeImage(0);

            this.currentActive = 0;
            System.Timers.Timer aTimer = new System.Timers.Timer();
            aTimer.Interval = 5000;
            aTimer.Elapsed += imageLoop;
            aTimer.Start();
        }

        public void imageLoop(Object myObject, EventArgs myEventArgs)
        {
            // Wraps around: with three images the index goes 0, 1, 2, 0, and so on.
            if (this.currentActive < this.imgData.Count -1) {
                this.currentActive++;
            }
            else
            {
                this.currentActive = 0;
            }
            changeImage(this.currentActive);
        }

        public void changeImage(int num)
        {
            string name = this.imgData[num].name;

            System.Drawing.Image image = System.Drawing.Image.FromFile(promopath + name + ".png");
            this.thisForme.Invoke((Action)(() => {
                this.thisForme.promoImage.Image = image;
            }));


        }
    }
}
