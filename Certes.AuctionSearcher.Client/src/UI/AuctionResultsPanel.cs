/*
 * Hosts the search results: a header with a description and View/Refresh buttons, the
 * AuctionListView, a splitter, an embedded web browser preview and a three-panel status bar.
 * SetSearchCommand attaches a SearchCommand, reads its eBay site for building item links and hands
 * the command to the list view. Selecting an item previews its page in the embedded browser, while
 * the View button or a double-click opens it outside the application. Content-changed events from
 * the list refresh the item count and the register prompt, and retrieval-progress events from the
 * command show that new data exists.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Certes.Windows.Forms;
using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Client.Net.eBay;
using static Certes.AuctionSearcher.Client.Startup;
using Certes.AuctionSearcher.Client.ResX;

namespace Certes.AuctionSearcher.Client.UI
{	
	public class AuctionResultsPanel : ThemedPanel
	{
		#region Globals
		private static System.Resources.ResourceManager _rmIntlResources = ResourceLoader.IntlResources;
		private static System.Resources.ResourceManager _rmResources	 = ResourceLoader.Resources;
		#endregion Globals

		#region Private Inputs
		/// <summary>
		/// Null until SetSearchCommand is called.
		/// </summary>
		SearchCommand			_searchCommand          = null;
		/// <summary>
		/// The site read from the command's parameters. It is passed to GetRedirectUrl whenever an
		/// item link is built.
		/// </summary>
		EbaySite				_searchSite             = EbaySite.Empty;
		AuctionListView			_auctionListView        = null;
		ThemedPanel				_infoPanel              = null;
		Certes.Windows.Forms.WebBrowser _webBrowser     = null;
		StatusBarPanel			_sbpShowing             = null;
		StatusBarPanel			_sbpNewDataExists       = null;
		StatusBarPanel			_sbpRegister            = null;
		Button                  _cmdViewItem            = new Button();
		Button					_cmdRefreshData			= new Button();
		#endregion Private Inputs

		#region Constructors
		public AuctionResultsPanel()
		{
			// Setup settings label
			Label lblOverview			= new Label();
			lblOverview.Dock			= DockStyle.Fill;
			lblOverview.TextAlign		= ContentAlignment.MiddleLeft;
			lblOverview.Text			= _rmIntlResources.GetString( "AuctionResultsPanel.Overview" );

			// Setup button panel
			_cmdViewItem.Dock			= DockStyle.Right;
			_cmdViewItem.Width			= Constants.BUTTON_SMALL_WIDTH;
			_cmdViewItem.Text			= _rmIntlResources.GetString( "AuctionResultsPanel.ViewItem" );
			_cmdViewItem.Click			+= new EventHandler(this.ViewItem_Click);
			// The selection handler enables this button only while at least one item is selected.
			_cmdViewItem.Enabled		= false;
			
			_cmdRefreshData.Dock		= DockStyle.Right;
			_cmdRefreshData.Width		= Constants.BUTTON_SMALL_WIDTH;
			_cmdRefreshData.Text		= "Refresh";
			_cmdRefreshData.Click		+= new EventHandler(this.Refresh_Click);

			ThemedPanel pnlButtons		= new ThemedPanel();
			pnlButtons.Width			= 150;
			pnlButtons.Dock				= DockStyle.Right;
			pnlButtons.Height			= _cmdViewItem.Height;
			pnlButtons.Controls.AddRange(new Control[] { 
														 _cmdViewItem,
														 _cmdRefreshData
													 } );

			// Setup info panel
			_infoPanel                  = new ThemedPanel();
			_infoPanel.Height			= _cmdViewItem.Height;
			_infoPanel.Dock             = DockStyle.Top;
			_infoPanel.Controls.AddRange(new Control[] { 
														 lblOverview,
														 pnlButtons
													 } );
            
			// Setup list view
			_auctionListView           = new AuctionListView(_searchCommand);
			_auctionListView.Dock      = DockStyle.Fill;
			_auctionListView.SelectedIndexChanged += new EventHandler(AuctionListView_SelectedIndexChanged);
			_auctionListView.DoubleClick += new EventHandler(AuctionListView_DoubleClick);
			_auctionListView.ListViewContentChanged += new ListViewContentChangedEventHandler(AuctionListView_ListViewContentChanged);

			// Setup Splitter
			Splitter spl               = new Splitter();
			spl.Dock                   = DockStyle.Bottom;
			spl.BackColor              = Color.DarkGray;

			// Setup web browser
			_webBrowser                = new Certes.Windows.Forms.WebBrowser( true, false );
			_webBrowser.Height         = 300;
			_webBrowser.Dock           = DockStyle.Bottom;
			_webBrowser.BackColor      = Color.Transparent;
			
			// Setup status bar
			StatusBar sb               = new StatusBar();
			sb.Dock                    = DockStyle.Bottom;
			sb.ShowPanels              = true;
			sb.SizingGrip              = false;
			sb.DrawItem                += new StatusBarDrawItemEventHandler(this.StatusBar_DrawItem);
			sb.MouseMove               += new MouseEventHandler(this.StatusBar_MouseMove);
			_sbpShowing                = new StatusBarPanel();
			_sbpShowing.AutoSize       = StatusBarPanelAutoSize.Contents;
			_sbpNewDataExists          = new StatusBarPanel();
			_sbpNewDataExists.AutoSize = StatusBarPanelAutoSize.Contents;
			_sbpRegister               = new StatusBarPanel();
			// Owner-drawn so StatusBar_DrawItem can paint the register text in blue.
			_sbpRegister.Style         = StatusBarPanelStyle.OwnerDraw;
			_sbpRegister.AutoSize      = StatusBarPanelAutoSize.Contents;
			sb.Panels.AddRange(new StatusBarPanel[] { 
														_sbpShowing, 
														_sbpNewDataExists,
														_sbpRegister,
													} );
            
			// Setup control
			this.Dock                  = DockStyle.Fill;
			this.DockPadding.All    = 5;
            
			// Add controls
			this.Controls.AddRange( new Control[] { 
													  _auctionListView,
													  _infoPanel,
													  spl,
													  _webBrowser,
													  sb
												  } );
		}
		#endregion Constructors

		#region Event Handling
		/// <summary>
		/// Shows a hand cursor only over the register panel. Panel widths are summed from the left:
		/// with widths 120, 10 and 80, the register panel spans x = 130 to 210, and the hand shows
		/// for x strictly between those bounds.
		/// </summary>
		private void StatusBar_MouseMove(object sender, MouseEventArgs e)
		{
			int start                  = 0;
			int showingEnd             = start + _sbpShowing.Width;
			int newDataExistsEnd       = showingEnd + _sbpNewDataExists.Width;
			int registerEnd            = newDataExistsEnd + _sbpRegister.Width;

			if (e.X > (newDataExistsEnd) && e.X < (registerEnd))
			{
				Cursor                 = Cursors.Hand;
			}
			else
			{
				Cursor                 = Cursors.Default;
			}
		}

		/// <summary>
		/// Paints only the register panel, in blue, centred vertically and without wrapping.
		/// </summary>
		private void StatusBar_DrawItem(object sender, StatusBarDrawItemEventArgs e)
		{
			if (e.Panel == _sbpRegister)
			{
				StringFormat sf        = new StringFormat(StringFormatFlags.NoWrap);
				sf.LineAlignment       = StringAlignment.Center;
				e.Graphics.DrawString( e.Panel.Text, e.Font, Brushes.Blue, e.Bounds, sf );
				sf.Dispose();
			}
		}

		public void Refresh_Click(object sender, EventArgs e) 
		{
			_auctionListView.RefreshData();
		}

		private void AuctionListView_DoubleClick(object sender, EventArgs e)
		{
			this.ViewItem_Click( sender, e );
		}
   
		/// <summary>
		/// Every update type is handled the same way. The register prompt is blanked once
		/// MainApplicationForm reports the user as authenticated. The count shows the list's
		/// current item total, which includes the placeholder row when no data is shown. The
		/// new-data notice is reset.
		/// </summary>
		private void AuctionListView_ListViewContentChanged(object sender, ListViewContentChangedEventArgs e)
		{
			switch ( e.UpdateType )
			{
				case ListViewContentUpdateType.Add:
				case ListViewContentUpdateType.Remove:
				case ListViewContentUpdateType.Update:
				case ListViewContentUpdateType.Clear:
					this._sbpRegister.Text		= ( MainApplicationForm.CheckAlreadyAuthenticated() ? string.Empty : _rmIntlResources.GetString( "AuctionResultsPanel.Register" ) );
					this._sbpShowing.Text       = string.Format( _rmIntlResources.GetString( "AuctionResultsPanel.StatusBar.Showing" ), this._auctionListView.Items.Count );
					this._sbpNewDataExists.Text = " ";
					break;
			}
		}
		
		/// <summary>
		/// Any error while building the link or navigating is swallowed, and the preview stays as
		/// it was.
		/// </summary>
		private void AuctionListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			this._cmdViewItem.Enabled            = (this._auctionListView.SelectedItems.Count > 0);
			if (this._auctionListView.SelectedItems.Count > 0)
			{
		        try
		        {
					// The first column holds the item number, which is used as the id in the
					// redirect link. Only the first selected item is previewed.
					string id    = this._auctionListView.SelectedItems[0].SubItems[0].Text.Trim();
					string url   = Constants.GetRedirectUrl( _rmResources.GetString( "RedirectId.IndividualItem" ), this._searchSite, id, null, null, null );
					_webBrowser.Navigate( new object[] { url } );
				}
				catch
				{
				}
			}
		}
      
		private void ViewItem_Click(object sender, EventArgs e)
		{
			if (this._auctionListView.SelectedItems.Count > 0)
			{
		        try
		        {
					string id    = this._auctionListView.SelectedItems[0].SubItems[0].Text.Trim();
					string url   = Constants.GetRedirectUrl( _rmResources.GetString( "RedirectId.IndividualItem" ), this._searchSite, id, null, null, null );
					// Hands the link to the shell, which opens it with the default handler for
					// URLs. Any failure is reported in a warning box.
					System.Diagnostics.Process.Start(url);
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, _rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
		#endregion
      	
		#region Set Methods
		/// <summary>
		/// Detaches from the previous command first so its progress events no longer update this
		/// panel, then attaches to the new one. The site is the EbaySite parameter value converted
		/// to an integer.
		/// </summary>
		public void SetSearchCommand(SearchCommand value)
		{
			if (_searchCommand != null)
			{
				_searchCommand.ContentRetrievalProgress -= new ContentRetrievalEventHandler(this.SearchCommand_ContentRetrievalProgress);
			}

			this._searchCommand          = value;
			this._searchSite             = (EbaySite) Certes.Util.ConvertEx.SafeToInt32( ( (SearchParameter) _searchCommand.Parameters[SearchProperty.EbaySite] ).Value );
			_searchCommand.ContentRetrievalProgress += new ContentRetrievalEventHandler(this.SearchCommand_ContentRetrievalProgress);

			if (_auctionListView != null)
			{
				// Setting Search marks the list as needing a refresh; it redraws when next made
				// visible or when RefreshData is called.
				_auctionListView.Search    = _searchCommand;
			}
		}
		#endregion
		       
		#region Events
		/// <summary>
		/// Sets the new-data notice, which stays until the next list content change resets it.
		/// </summary>
		public void SearchCommand_ContentRetrievalProgress(object sender, ContentRetrievalEventArgs e)
		{
			_sbpNewDataExists.Text =  _rmIntlResources.GetString( "AuctionResultsPanel.NewDataExists" );
		}
		#endregion
	}
}
