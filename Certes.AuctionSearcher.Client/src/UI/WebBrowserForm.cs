/*
 * A resizable window, at least 640 by 480, whose client area is filled by a web browser control;
 * callers create it and call Navigate with a URL.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Client.ResX;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI
{
	public class WebBrowserForm :	ThemedForm
	{
		private ResourceManager		_rmResources = ResourceLoader.Resources;
		private ResourceManager		_rmIntlResources = ResourceLoader.IntlResources;
        private Certes.Windows.Forms.WebBrowser _webBrowser = null;

		public WebBrowserForm()
		{
			InitializeUI();
		}

		private void InitializeUI()
		{
			this.Icon = (Icon)_rmResources.GetObject( "MainForm.Icon" );
			this.Text = _rmIntlResources.GetString( "WebBrowser.Text" );
            this.MinimumSize = new Size(640, 480);
            this.ClientSize = new Size(640, 480);

			_webBrowser = new Certes.Windows.Forms.WebBrowser();
			_webBrowser.Dock = DockStyle.Fill;
            _webBrowser.BackColor = Color.Transparent;

			this.Controls.AddRange( new Control[] {_webBrowser} );
		}

		public void Navigate(string url)
		{
			// The URL goes to the browser wrapped in a one-element object array.
			_webBrowser.Navigate( new object[] {url} );
		}
	}
}
