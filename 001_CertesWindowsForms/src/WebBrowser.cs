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

		/// <summary>
		/// Navigates to the URL held in the first argument.
		/// </summary>
		public void Navigate(object[] args)
		{
			Navigate((string)args[0]);
		}
	}
}
