using System;
using System.Windows.Forms;
using System.Resources;

using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI.ToolsOptions
{
	public partial class ToolsOptionsForm : ThemedForm
	{
		private string	HelpTopicToDisplay
		{
			get
			{
				return this._currentTabPage.HelpTopicToDisplay;
			}
		}

		#region UI Definitions
		private ThemedPanel _pnlButtons = new ThemedPanel();
		private Button _cmdOK = new Button();
		private Button _cmdCancel = new Button();
		private PictureBox _picHelp = new PictureBox();

		private ThemedPanel _pnlMain = new ThemedPanel();
		private TabControl _tabControl = new TabControl();
		#endregion

		private IToolsOptions _currentTabPage = null;

		#region Resources
		private ResourceManager _rmResources			= ResX.ResourceLoader.Resources;
		private ResourceManager _rmIntlResources		= ResX.ResourceLoader.IntlResources;
		#endregion

		public ToolsOptionsForm()
		{
			// Controls must exist before tab pages are added to the tab control.
			this.InitializeUI();

			bool useTheme = StartupOptions.EnableThemeing;

			this._tabControl.TabPages.Add(new StartupOptions(useTheme, this._rmResources, this._rmIntlResources));
			this._tabControl.TabPages.Add(new PerformanceOptions(useTheme, this._rmResources, this._rmIntlResources));

			// default load startup options
			this._tabControl.SelectedIndex = 0;
			this.TabControl_SelectedIndexChanged(this._tabControl, new EventArgs());
		}

		private void Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only pages marked dirty are saved; a failed save is ignored and the form still closes.
		/// </summary>
		private void OK_Click(object sender, System.EventArgs e)
		{
			// NOTE: This performs an Implicit Save

			// iterate through the tabpages that are instances of the IToolsOptionsInterface
			foreach (TabPage tp in this._tabControl.TabPages)
			{
				if (tp is IToolsOptions)
				{
					IToolsOptions options = (IToolsOptions) tp;

					if (options.IsDirty)
						options.SaveOptions();
				}
			}

			this.Close();
		}

		private void TabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The direct cast throws if a tab page that doesn't implement IToolsOptions is ever
			// selected.
			this._currentTabPage = (IToolsOptions) this._tabControl.SelectedTab;
		}

		private void HelpImage_Click(object sender, EventArgs e)
		{
			// If no page is current, the general Tools|Options help topic is shown.
			if (this._currentTabPage != null)
			{	// show the help for the selected tab
				Help.ShowHelp(this, Constants.HELP_CHM, HelpNavigator.Topic, this._currentTabPage.HelpTopicToDisplay);
			}
			else
			{
				// show the help for Tools|Options
				Help.ShowHelp(this, Constants.HELP_CHM, HelpNavigator.Topic, Constants.HELP_TOPIC_TOOLSOPTIONS);
			}
		}
	}
}
