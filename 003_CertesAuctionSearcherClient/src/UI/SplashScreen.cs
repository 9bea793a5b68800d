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

        /// <summary>
        /// Closes the splash after the given delay, e.g. 2.5 seconds becomes an interval of 2500
        /// ms. The timer fires on the UI thread.
        /// </summary>
        public void DelayClose(double seconds)
        {
            Timer timer = new Timer();
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = Convert.ToInt32(seconds * 1000);
            timer.Start();
        }

        /// <summary>
        /// The timer is stopped before closing so the tick cannot fire again on a closed form.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (sender is Timer)
            {
                ((Timer)sender).Stop();
                this.Close();
            }
        }

    }
}
