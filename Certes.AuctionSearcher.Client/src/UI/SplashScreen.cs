using System;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;
using Certes.Windows.Forms;


namespace Certes.AuctionSearcher.Client.UI
{
    public class SplashScreen : ThemedForm
    {

        private PictureBox _logoAuctionSearcher;
        private PictureBox _logoCertes;
        private ThemedLabel _lblApplicationVersion;
        private ThemedLabel _lblCopyright;

        private ResourceManager _rmResources = ResourceLoader.Resources;
        private ResourceManager _rmIntlResources = ResourceLoader.IntlResources;

        public SplashScreen()
        {
            _logoAuctionSearcher = new PictureBox();
            // Images come from the non-localized resources by key; a missing key makes GetObject
            // return null and leaves the box empty.
            _logoAuctionSearcher.Image = (System.Drawing.Image)_rmResources.GetObject("SplashScreen.AuctionSearcherLogo");
            _logoAuctionSearcher.Location = new System.Drawing.Point(10, 10);
            _logoAuctionSearcher.Size = new System.Drawing.Size(380, 120);
            _logoAuctionSearcher.SizeMode = PictureBoxSizeMode.CenterImage;

            _logoCertes = new PictureBox();
            _logoCertes.Image = (System.Drawing.Image)_rmResources.GetObject("SplashScreen.CertesLogo");
            // The small logo sits right-aligned under the large one: 290 + 100 = 390, mirroring
            // the 10 px left margin in the 400 px client width.
            _logoCertes.Location = new System.Drawing.Point(290, 140);
            _logoCertes.Size = new System.Drawing.Size(100, 50);
            _logoCertes.SizeMode = PictureBoxSizeMode.CenterImage;

            _lblApplicationVersion = new ThemedLabel();
            // The localized format string receives ProductVersion as its first argument.
            _lblApplicationVersion.Text = string.Format(_rmIntlResources.GetString("SplashScreen.Version"), Application.ProductVersion);
            _lblApplicationVersion.Location = new System.Drawing.Point(10, 140);
            _lblApplicationVersion.Size = new System.Drawing.Size(270, 20);

            _lblCopyright = new ThemedLabel();
            _lblCopyright.Text = _rmIntlResources.GetString("SplashScreen.Copyright");
            // Both labels fit left of the small logo, since 10 + 270 = 280 is below its left edge
            // at 290.
            _lblCopyright.Location = new System.Drawing.Point(10, 165);
            _lblCopyright.Size = new System.Drawing.Size(270, 20);

            this.Text = _rmIntlResources.GetString("ApplicationName");
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Controls.AddRange(new Control[] { _logoAuctionSearcher, _logoCertes, _lblApplicationVersion, _lblCopyright });
        }

        /// <summary>
        /// Closes the splash after the given delay, e.g. 2.5 seconds becomes an interval of 2500
        /// ms. The timer fires on the UI thread.
        /// </summary>
        public void DelayClose(double seconds)
        {
            Timer timer = new Timer();
            timer.Tick += new EventHandler(Timer_Tick);
            // Convert.ToInt32 rounds to the nearest whole millisecond, and the result must be at
            // least 1, because the timer rejects smaller intervals; zero or negative seconds throw
            // here.
            timer.Interval = Convert.ToInt32(seconds * 1000);
            timer.Start();
        }

        /// <summary>
        /// The timer is stopped before closing so the tick cannot fire again on a closed form.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Only a timer sender closes the form, so another caller of this handler does nothing.
            if (sender is Timer)
            {
                ((Timer)sender).Stop();
                this.Close();
            }
        }

    }
}
