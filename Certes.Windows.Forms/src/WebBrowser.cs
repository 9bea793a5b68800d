using System.Drawing;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Web browser control that also takes its navigation target as an argument array.
	/// </summary>
	public class WebBrowser : System.Windows.Forms.WebBrowser
	{
		public WebBrowser() : base()
		{
		}

		public WebBrowser(bool scriptErrorsSuppressed, bool contextMenuEnabled) : base()
		{
			ScriptErrorsSuppressed = scriptErrorsSuppressed;
			IsWebBrowserContextMenuEnabled = contextMenuEnabled;
		}

		private Color _backColor = SystemColors.Window;

		/// <summary>
		/// The page paints the browser's background; the color set here (Transparent too) is only kept.
		/// </summary>
		public override Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		/// <summary>
		/// Repaints; where the runtime has no browser engine (Mono on Linux) there is nothing to reload.
		/// </summary>
		public override void Refresh()
		{
			try
			{
				base.Refresh();
			}
			catch (System.NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Navigates to the URL held in the first argument.
		/// </summary>
		public void Navigate(object[] args)
		{
			Navigate((string)args[0]);
		}
	}
}
