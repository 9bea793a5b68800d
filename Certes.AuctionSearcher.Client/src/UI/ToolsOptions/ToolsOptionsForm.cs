/*
 * Tools|Options dialog that hosts the option pages in a tab control and works with them through
 * IToolsOptions. Each page loads its own values when it is constructed. OK asks every dirty page
 * to save and then closes, while Cancel closes without saving, so unsaved edits are dropped.
 * _currentTabPage follows the selected tab and decides which help topic the help icon opens.
 */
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

		/// <summary>
		/// Null until the first selection is handled; the help click then falls back to the general
		/// topic.
		/// </summary>
		private IToolsOptions _currentTabPage = null;

		#region Resources
		private ResourceManager _rmResources			= ResX.ResourceLoader.Resources;
		private ResourceManager _rmIntlResources		= ResX.ResourceLoader.IntlResources;
		#endregion

		public ToolsOptionsForm()
		{
			this.InitializeUI();

			bool useTheme = StartupOptions.EnableThemeing;

			this._tabControl.TabPages.Add(new StartupOptions(useTheme, this._rmResources, this._rmIntlResources));
			this._tabControl.TabPages.Add(new PerformanceOptions(useTheme, this._rmResources, this._rmIntlResources));

			// default load startup options
			this._tabControl.SelectedIndex = 0;
			// Called directly because assigning the index that is already selected may not raise
			// SelectedIndexChanged, which would leave _currentTabPage null.
			this.TabControl_SelectedIndexChanged(this._tabControl, new EventArgs());
		}

		private void InitializeUI()
		{
			this._tabControl.Dock = DockStyle.Fill;
			this._tabControl.SelectedIndexChanged += new EventHandler(this.TabControl_SelectedIndexChanged);
			this._pnlMain.Dock = DockStyle.Fill;
			this._pnlMain.DockPadding.All = 5;
			this._pnlMain.Controls.Add(this._tabControl);

			this._picHelp.Image = (System.Drawing.Image)this._rmResources.GetObject("Help.Image");
			this._picHelp.Location = new System.Drawing.Point(10, 10);
			this._picHelp.Size = new System.Drawing.Size(16, 16);
			this._picHelp.Cursor = Cursors.Hand;
			this._picHelp.Click += new EventHandler(this.HelpImage_Click);

			this._cmdOK.Text = this._rmIntlResources.GetString("ToolsOptions.OK");
			this._cmdOK.Width = Constants.BUTTON_SMALL_WIDTH;
			// Buttons are right-aligned against x 420, 10 px inside the 430-wide client area, with
			// 5 px between them. For example, a width of 75 puts OK at 265 and Cancel at 345.
			this._cmdOK.Location = new System.Drawing.Point(420 - 2 * Constants.BUTTON_SMALL_WIDTH - 5, 5);
			this._cmdOK.Click += new EventHandler(this.OK_Click);

			this._cmdCancel.Text = this._rmIntlResources.GetString("ToolsOptions.Cancel");
			this._cmdCancel.Width = Constants.BUTTON_SMALL_WIDTH;
			this._cmdCancel.Location = new System.Drawing.Point(420 - Constants.BUTTON_SMALL_WIDTH, 5);
			this._cmdCancel.Click += new EventHandler(this.Cancel_Click);

			this._pnlButtons.Dock = DockStyle.Bottom;
			this._pnlButtons.Height = 35;
			this._pnlButtons.Controls.AddRange(new Control[] { this._picHelp, this._cmdOK, this._cmdCancel });

			this.Text = this._rmIntlResources.GetString("ToolsOptions.Text");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new System.Drawing.Size(430, 250);
			// These bindings make Enter and Esc run the OK and Cancel handlers, so the keyboard
			// goes through the same save logic.
			this.AcceptButton = this._cmdOK;
			this.CancelButton = this._cmdCancel;
			this.Controls.AddRange(new Control[] { this._pnlMain, this._pnlButtons });
		}

		private void Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void OK_Click(object sender, System.EventArgs e)
		{
			// NOTE: This performs an Implicit Save

			// iterate through the tabpages that are instances of the IToolsOptionsInterface
			foreach (TabPage tp in this._tabControl.TabPages)
			{
				// Pages that do not implement IToolsOptions are skipped, and the dialog closes
				// even if a SaveOptions call returns false.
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
			// The cast requires every tab to implement IToolsOptions; with no tab selected it
			// yields null.
			this._currentTabPage = (IToolsOptions) this._tabControl.SelectedTab;
		}

		private void HelpImage_Click(object sender, EventArgs e)
		{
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
