/*
 * Runs the application's MDI main window: it builds the menu, toolbar, search list and status bar,
 * then keeps their enabled states in step with the active child window and with whether a search
 * is running. Open, close and update events from the XmlDataManager given to the constructor fill
 * the search list and open, refresh or close SearchForm children. Begin, progress and complete
 * events from those forms drive the status bar and the SearchRunning flag. A run over several
 * selected searches queues their commands in _searchList and reuses one SearchForm, with each
 * completion starting the next. Every run first checks authentication and config files against web
 * services, and closing during a run waits on a countdown before forcing exit.
 */
namespace Certes.AuctionSearcher.Client.UI
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Resources;
	using System.Security.Policy;
	using System.Web.Services.Protocols;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using Certes.Windows.Forms;
	using Certes.Diagnostics;
	using Certes.AuctionSearcher.Client;
	using Certes.AuctionSearcher.Common;
	using Certes.AuctionSearcher.Client.UI.ToolsOptions;
	using Certes.AuctionSearcher.Client.ResX;
	using Certes.AuctionSearcher.Client.Data.Xml;
	using Certes.AuctionSearcher.Client.AuthenticatorWS;
	using Certes.AuctionSearcher.Client.ServerServicesWS;
	using Certes.AuctionSearcher.Common.Security;
	using Certes.AuctionSearcher.Client.Net.eBay;

	public partial class MainForm : Certes.Windows.Forms.ThemedForm
	{
		//No. of seconds between in-process SearchRetrievals
		private const int REQUEST_COMPLETE_INTERVAL = 10;
		//No. of seconds buffer before in-process SearchRetrievals should end (REQUEST_COMPLETE_INTERVAL + REQUEST_COMPLETE_BUFFER)
		private const int REQUEST_COMPLETE_BUFFER = 30;
	
		/// <summary>
		/// Built at the end of constructor setup, after size, start position and minimum size are
		/// assigned, and keyed by the main-form layout registry root.
		/// </summary>
		private PersistWindowState _windowState;
		/// <summary>
		/// Holds non-localized values: menu and toolbar ids, the form icon, redirect ids and log
		/// message formats.
		/// </summary>
		private ResourceManager _rmResources;
		/// <summary>
		/// Holds user-visible text: captions, menu labels, status strings and message-box bodies.
		/// </summary>
		private ResourceManager _rmIntlResources;
		private Logger _logger;

		/// <summary>
		/// Supplied by the constructor and never replaced; File New and File Open reuse this one
		/// object by closing it, changing Filename and opening it again.
		/// </summary>
		private XmlDataManager _dataManager;
		/// <summary>
		/// Copy of the data manager's state, refreshed only in the AfterOpen and AfterClose
		/// handlers; SetMenuToolBarDefaults reads it to decide whether New Search must be disabled.
		/// </summary>
		private DataManagerState _dataManagerState;
		/// <summary>
		/// Type of the MDI child that was active at the last UpdateToolBar call, so the next call
		/// can first undo the menu and toolbar state a SearchForm had switched on.
		/// </summary>
		private Type _previousMdiChildType;
		/// <summary>
		/// Null until the first authentication check; PerformAuthentication and
		/// CheckAlreadyAuthenticated fill it, and every run passes it to SearchForm.BeginRunSearch.
		/// </summary>
		private AuthenticationInfo _authInfo;
		/// <summary>
		/// Becomes true once PerformConfigFileUpdate succeeds, after which non-forced calls return
		/// true without contacting the server.
		/// </summary>
		private bool _configFilesUpToDate;

		private MainFormMenu _mfmMenu;
		/// <summary>
		/// These four are assigned inside the array initializers in InitializeMenu, so they stay
		/// null until that method runs; later code toggles their Enabled flags directly instead of
		/// going by menu id.
		/// </summary>
		private MenuItem _miFileOpenAuctionSearch;
		private MenuItem _miFileOpenDatafile;
		private MenuItem _miFileNewDatafile;
		private MenuItem _miFileNewSearch;

		private ToolBarEx _toolBar;
		/// <summary>
		/// Toolbar buttons are matched by reference in MainForm_ToolBarButtonClick to choose an
		/// action; their enabled state is changed through the ids read from _rmResources.
		/// </summary>
		private ToolBarButton _tbbNewSearch;
		private ToolBarButton _tbbShowSearches;
		private ToolBarButton _tbbPreviewResults;
		private ToolBarButton _tbbSaveSearch;
		private ToolBarButton _tbbSaveAllSearch;
		private ToolBarButton _tbbRunSearch;
		private ToolBarButton _tbbRunAllSearch;
		private ToolBarButton _tbbStopSearch;
		private ToolBarButton _tbbHelp;

		/// <summary>
		/// Width is animated between 0 and 200 by ShowNavBar and HideNavBar; Visible is false only
		/// when the width has reached 0.
		/// </summary>
		private ThemedPanel _navPanel;
		/// <summary>
		/// Lists the searches in the open data file; its selection decides what Run All queues and
		/// whether the Run All and Open Search commands are enabled.
		/// </summary>
		private SearchListView _searchView;

		private ThemedPanel _statusPanel;
		private StatusBar _statusBar;
		/// <summary>
		/// Sits over the second status bar panel and is shown only while SearchRunning is true.
		/// </summary>
		private ProgressBar _progressBar;

		private bool _searchRunning;
		/// <summary>
		/// FIFO queue of SearchCommand objects for a multi-search run; RunSelectedSearches removes
		/// the head as each search starts.
		/// </summary>
		private ArrayList _searchList;
		/// <summary>
		/// The form whose search is running: either the active child from RunActiveMdiChildSearch
		/// or the hidden batch form from RunAllSelectedSearches. It is reset to null when a run
		/// ends with the queue empty.
		/// </summary>
		private SearchForm _runningSearchForm;

		/// <summary>
		/// Makes AfterLoad fire only for the first data-file open, not for later opens through File
		/// Open or File New.
		/// </summary>
		private bool _isFirstLoad;
		private ExitingForm _exitingForm;
        /// <summary>
        /// Raised once, after the first data file opens and its searches are listed.
        /// </summary>
        public event EventHandler AfterLoad;
		/// <summary>
		/// The setter is the single place that locks or unlocks the run commands. True shows
		/// progress, enables Stop, disables both Run commands and both data-file commands, and
		/// tells an active SearchForm. False reverses this, but re-enables Run only for an active
		/// SearchForm and Run All only for a multi-selection.
		/// </summary>
		private bool SearchRunning
		{
			get
			{
				return _searchRunning;
			}
			set
			{
				_searchRunning = value;
				
				if(value)
				{
					_progressBar.Visible = true;
					MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.StopSearch.Id"));
					MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunSearch.Id"));
					MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunAllSearch.Id"));
					MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunSearch.Id"));
					MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunAllSearch.Id"));
					_miFileNewDatafile.Enabled = false;
					_miFileOpenDatafile.Enabled = false;
					// Only an exact SearchForm type is told about the state; any other child type
					// is left alone.
					Type mdiChildType = this.ActiveMdiChild != null ? this.ActiveMdiChild.GetType() : null;
					if(mdiChildType != null && mdiChildType.Equals(typeof(SearchForm)))
					{
						((SearchForm)this.ActiveMdiChild).SetApplicationSearchRunningState(true);
					}
				}
				else
				{
					// During a batch, SearchForm_SearchRetrievalComplete runs before
					// RunSelectedSearches, so the queue still holds the next command here and the
					// batch form is kept. After the last search it is empty and the form is
					// dropped.
					if(_searchList.Count == 0)
					{
						_runningSearchForm = null;
					}

					_miFileNewDatafile.Enabled = true;
					_miFileOpenDatafile.Enabled = true;

					_progressBar.Visible = false;
					MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.StopSearch.Id"));
					Type mdiChildType = this.ActiveMdiChild != null ? this.ActiveMdiChild.GetType() : null;
					if(mdiChildType != null && mdiChildType.Equals(typeof(SearchForm)))
					{
						MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunSearch.Id"));
						MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunSearch.Id"));
						((SearchForm)this.ActiveMdiChild).SetApplicationSearchRunningState(false);
					}
					// Matches SearchView_SelectedIndexChanged: Run All needs at least two selected
					// items, so a single selection leaves it disabled.
					if(_searchView.SelectedItems.Count > 1)
					{
						MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunAllSearch.Id"));
						MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunAllSearch.Id"));
					}
				}
			}
		}

		public MainFormMenu MainMenu
		{
			get
			{
				return _mfmMenu;
			}
		}
		
		public ToolBarEx MainToolbar
		{
			get
			{
				return _toolBar;
			}
		}

		public AuthenticationInfo AuthenticationInformation
		{
			get
			{
				return _authInfo;
			}
		}

		/// <summary>
		/// Setting this to false makes the next non-forced PerformConfigFileUpdate go back to the
		/// server.
		/// </summary>
		public bool ConfigFilesUpToDate
		{
			get
			{
				return _configFilesUpToDate;
			}
			set
			{
				_configFilesUpToDate = value;
			}
		}

		/// <summary>
		/// Copying nothing to a local first, the null check and the call read the field separately;
		/// handlers are called on the thread that raises the event.
		/// </summary>
		protected virtual void OnAfterLoad(EventArgs e)
		{ 
			if(this.AfterLoad != null)
			{
                this.AfterLoad(this, e);
			}
		}

		/// <summary>
		/// Null when no search form is recorded, otherwise that form's current command, which
		/// changes as a batch moves through its queue.
		/// </summary>
		public SearchCommand RunningSearchCommand
		{
			get
			{
				if(_runningSearchForm == null) return null;
				return _runningSearchForm.Command;
			}
		}

		/// <summary>
		/// Sets every field to a known value first, then subscribes to the data manager and builds
		/// the controls. The data file is not opened here; FirstLoad does that after the form is
		/// visible.
		/// </summary>
		public MainForm(XmlDataManager dm)
		{
			_rmResources = ResourceLoader.Resources;
			_rmIntlResources = ResourceLoader.IntlResources;
			_dataManager = null;
			_dataManagerState = DataManagerState.Closed;
			_previousMdiChildType = null;
			_authInfo = null;
			_configFilesUpToDate = false;

			_mfmMenu = new MainFormMenu();
			_miFileOpenAuctionSearch = null;
			_miFileOpenDatafile = null;
			_miFileNewDatafile = null;
			_miFileNewSearch = null;

			_toolBar = new ToolBarEx();
			_tbbNewSearch = null;
			_tbbShowSearches = null;
			_tbbPreviewResults = null;
			_tbbSaveSearch = null;
			_tbbSaveAllSearch = null;
			_tbbRunSearch = null;
			_tbbRunAllSearch = null;
			_tbbStopSearch = null;
            _tbbHelp = null;

            _navPanel = null;
			_searchView = null;

            _statusPanel = null;
			_statusBar = null;
			_progressBar = null;

			_searchRunning = false;
			_searchList = new ArrayList();
			_runningSearchForm = null;

			_isFirstLoad = true;
			_exitingForm = null;
            
			this.SuspendLayout();

			_logger = Logger.GetLogger(Constants.LOG_NAME_DEFAULT_LOGGER);

			_dataManager = dm;
				
			// Subscribed before FirstLoad opens the file, so the first AfterOpen already fills the
			// list and raises AfterLoad.
			_dataManager.AfterOpen += new DataManagerEventHandler(DataManager_AfterOpen);
			_dataManager.BeforeClose += new DataManagerEventHandler(DataManager_BeforeClose);
			_dataManager.AfterClose += new DataManagerEventHandler(DataManager_AfterClose);
			_dataManager.SearchUpdated += new SearchUpdatedEventHandler(DataManager_SearchUpdated);

			// These must run before the subscriptions and the UpdateToolBar call below, which
			// dereference _searchView, the menu item fields and the toolbar buttons that these
			// methods create.
			this.InitializeNavPanel();
			this.InitializeStatusBar();
			this.InitializeToolBar();
			this.InitializeMenu();

			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 571);
			this.Icon = ((System.Drawing.Icon)(_rmResources.GetObject("MainForm.Icon")));
			this.Name = _rmIntlResources.GetString("MainForm.Name");
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = _rmIntlResources.GetString("MainForm.Text");
			this.IsMdiContainer = true;
			// Equal to the starting client size; OnLayout also enforces it by growing the window
			// back whenever layout finds it smaller.
			this.MinimumSize = new System.Drawing.Size(792, 571);
			_windowState = new PersistWindowState(this, Constants.CLIENT_REGISTRY_LAYOUT_MAINFORM__ROOT);
			
			this.Menu = _mfmMenu;

			this.Controls.AddRange(new System.Windows.Forms.Control[] { _navPanel, _toolBar, _statusPanel});


			this.MainToolbar.ButtonClick +=new ToolBarButtonClickEventHandler(MainForm_ToolBarButtonClick);
			_searchView.SelectedIndexChanged += new EventHandler(SearchView_SelectedIndexChanged);

			// No MDI child exists yet, so this goes to SetMenuToolBarDefaults and starts with the
			// child-specific commands disabled.
			this.UpdateToolBar();

			this.ResumeLayout(true);
		}

		/// <summary>
		/// With no search running, the close goes on normally. Otherwise it is cancelled: the
		/// running form is told to stop, a countdown window appears, and the application exits
		/// either when the search completes or when the countdown reaches zero.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			_exitingForm = new ExitingForm();
			// The timer is created on every close but only started when a search is running; it
			// then ticks once a second against the countdown.
			Timer t = new Timer();
			_exitingForm.MdiParent = this;
			t.Interval = 1000;
			t.Tick += new EventHandler(ApplicationClosing_Tick);
			
			if(this.SearchRunning)
			{
				_runningSearchForm.SearchComplete += new SearchRetrievalCompleteEventHandler(ApplicationClosing_SearchRetrievalComplete);
				_runningSearchForm.StopSearch = true;
				// Allows one interval per outstanding request plus a fixed buffer; for example, 3
				// active requests give 3 × 10 + 30 = 60 seconds.
				_exitingForm.SecondsToExit = (_runningSearchForm.ActiveRequests * MainForm.REQUEST_COMPLETE_INTERVAL) + MainForm.REQUEST_COMPLETE_BUFFER;
				t.Start();
				_exitingForm.Show();
				// Hides the window's close buttons, so the user cannot start a second close while
				// the countdown runs.
				this.ControlBox = false;
				e.Cancel = true;
			}
			
			base.OnClosing(e);
		}

		/// <summary>
		/// Each tick lowers the countdown by one. The tick that would reach zero stops the timer,
		/// detaches the completion handler and throws ApplicationException to end the process.
		/// Starting at 60, the ticks write 59 down to 1, and the 60th tick throws.
		/// </summary>
		public void ApplicationClosing_Tick(object sender, EventArgs e)
		{
			int secondsLeft = _exitingForm.SecondsToExit;
			secondsLeft--;
			if(secondsLeft > 0)
			{
				_exitingForm.SecondsToExit = secondsLeft;
				return;
			}
			if (sender is Timer)
			{
				((Timer)sender).Stop();
			}
			_runningSearchForm.SearchComplete -= new SearchRetrievalCompleteEventHandler(ApplicationClosing_SearchRetrievalComplete);
			throw new ApplicationException(_rmResources.GetString("MainForm.ForceShutdownExceptionText"));
		}

		/// <summary>
		/// True only while a search is running and the id matches the running form's command or any
		/// command still queued. When nothing runs it answers false even for a known search.
		/// </summary>
		public bool ContainsSearchToRun(SearchCommand searchCommand)
		{
			bool retVal = false;
			if(_searchRunning)
			{
				if(_runningSearchForm.Command.Id == searchCommand.Id)
				{
					retVal = true;
				}
				else
				{
					foreach(object o in _searchList)
					{
						if(o is SearchCommand && ((SearchCommand)o).Id == searchCommand.Id)
						{
							retVal = true;
							break;
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Fires when the stopped search ends during closing: owned windows are closed first, then
		/// Application.Exit ends the message loop, which beats the timer's forced shutdown.
		/// </summary>
		private void ApplicationClosing_SearchRetrievalComplete(object sender, SearchRetrievalEventArgs e)
		{
			foreach(Form f in this.OwnedForms)
			{
				f.Close();
			}
			Application.Exit();
		}

		/// <summary>
		/// Keeps open SearchForms in step with the data file. Change pushes the updated command
		/// into every form showing the same id. Remove closes and disposes those forms. Add needs
		/// nothing here.
		/// </summary>
		private void DataManager_SearchUpdated(object sender, SearchUpdatedEventArgs e)
		{
			DataUpdateType updateType = e.UpdateType;

			switch(updateType)
			{
				case DataUpdateType.Change:
					foreach(Form f in MdiChildren)
					{
						if(f is SearchForm && ((SearchForm)f).Command != null)
						{
							SearchForm sf = (SearchForm)f;
							if(sf.Command.Id == e.UpdatedSearch.Id)
							{
								sf.Command = e.UpdatedSearch;
							}
						}
					}
					break;
				case DataUpdateType.Remove:
					foreach(Form f in MdiChildren)
					{
						if(f is SearchForm && ((SearchForm)f).Command != null)
						{
							SearchForm sf = (SearchForm)f;
							if(sf.Command.Id == e.UpdatedSearch.Id)
							{
								// The search has already been removed from the data file, so there
								// is nothing left to save to.
								sf.PromptToSaveOnClose = false;
								sf.Close();
								sf.Dispose();
							}
						}
					}
					break;
				case DataUpdateType.Add:
					break;
				default:
					break;
			}
		}

		#region Debug Methods
		/// <summary>
		/// Calls to a Conditional method are compiled only when DEBUG is defined, and such a method
		/// cannot be wrapped in a delegate, so it can only be reached by a direct call.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void UnhandledException(object sender, EventArgs e)
		{
			throw new Exception(_rmResources.GetString("MainForm.Menu.Debug.UnhandledException"));
		}
		
		[System.Diagnostics.Conditional("DEBUG")]
		private void ShowSplashScreen(object sender, EventArgs e)
		{
			SplashScreen splash = new SplashScreen();
			splash.FormBorderStyle = FormBorderStyle.FixedDialog;
			splash.Show();
		}
		#endregion

		/// <summary>
		/// Fills the list from the newly opened file; an empty file gets a blank search form at
		/// once. It then copies the manager's state and enables New Search.
		/// </summary>
		private void DataManager_AfterOpen(object sender, EventArgs e)
		{
			_searchView.AddAllListItems();
			if(_searchView.Items.Count == 0)
			{
				this.ShowNewSearchDialog(null);
			}
		
			_dataManagerState = _dataManager.State;
			_miFileNewSearch.Enabled = true;
			MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.NewSearch.Id"));

			// Lets pending window messages, such as the new list items and any new search form, be
			// processed before AfterLoad subscribers act on them.
			Application.DoEvents();
			if(_isFirstLoad)
			{
				_isFirstLoad = false;
				this.OnAfterLoad(new EventArgs());
			}
		}
		
		/// <summary>
		/// -1 selects every list item and runs them as a batch; 0 does nothing. Any other value
		/// opens the matching search in a new form and runs it as the active child.
		/// </summary>
		public void AutomateRunSearch(int searchId )
		{
			int i;
			switch(searchId)
			{
				case (-1):
					_searchView.Select();
					_searchView.Focus();
					for(i = 0; i < _searchView.Items.Count; i++)
					{
						_searchView.Items[i].Selected = true;
						_searchView.Items[i].Focused = true;
					}
					this.RunAllSelectedSearches(this, new EventArgs());
					break;
				case (0):
					break;
				default:
					_searchView.Select();
					_searchView.Focus();
					SearchListItem retSearchItem = null;
					foreach(ListViewItem listViewItem in _searchView.Items)
					{
						// Every list item is treated as a SearchListItem; the loop stops at the
						// first id match.
						if(((SearchListItem)listViewItem).SearchCommand.Id == searchId)
						{
							listViewItem.Selected = true;
							listViewItem.Focused = true;
							retSearchItem = (SearchListItem)listViewItem;
							break;
						}
					}
					// An id that is not in the list runs nothing.
					if(retSearchItem != null && retSearchItem.ItemType == SearchListViewItemType.Search)
					{
						// ShowNewSearchDialog shows the form as a maximized MDI child, which makes
						// it ActiveMdiChild before RunActiveMdiChildSearch reads it.
						this.ShowNewSearchDialog(retSearchItem.SearchCommand);
						this.RunActiveMdiChildSearch(this, new EventArgs());
					}
					break;
			}
		}

		/// <summary>
		/// Closes every SearchForm with the save prompt on, so edits can be saved while the old
		/// file is still open. Then it empties the list and disables New Search until the next
		/// AfterOpen.
		/// </summary>
		private void DataManager_BeforeClose(object sender, EventArgs e)
		{
			foreach(Form f in MdiChildren)
			{
				if(f is SearchForm)
				{
					SearchForm sf = (SearchForm)f;
					sf.PromptToSaveOnClose = true;
					sf.Close();
					sf.Dispose();
				}
			}
			_searchView.Items.Clear();
			_miFileNewSearch.Enabled = false;
			MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.NewSearch.Id"));
		}

		/// <summary>
		/// Only the state copy is updated; SetMenuToolBarDefaults reads it to keep New Search
		/// disabled while no file is open.
		/// </summary>
		private void DataManager_AfterClose(object sender, EventArgs e)
		{
			_dataManagerState = _dataManager.State;
		}

		#region Menu Event Handlers

		private void FileNewAuctionSearch_Click(object sender, EventArgs eventArgs)
		{
			ShowNewSearchDialog(null);
		}

		/// <summary>
		/// Asks for a new data-file path, then closes the current file, creates the new one and
		/// opens it only if creation succeeded. Cancelling the dialog leaves the current file open.
		/// </summary>
		private void FileNewDatafile_Click(object sender, EventArgs eventArgs)
		{
			DialogResult dr = DialogResult.None;
			SaveFileDialog sfDialog = new SaveFileDialog();
			sfDialog.DefaultExt = _rmResources.GetString("FileDialog.NewFileExt");
			// Builds a two-entry filter, "description (*.ext)|*.ext" followed by an all-files
			// entry, where ext is the resource extension passed as argument 2.
			sfDialog.Filter = string.Format("{0} (*.{2})|*.{2}|{1} (*.*)|*.*", 
				_rmIntlResources.GetString("FileDialog.NewFileTypeDescription"), 
				_rmIntlResources.GetString("FileDialog.AllFileTypeDescription"),
				sfDialog.DefaultExt);
			sfDialog.Title = _rmIntlResources.GetString("FileDialog.New.Title");
			// Suggests the data manager's default base name with the same extension, so the dialog
			// opens on a ready-made name.
			sfDialog.FileName = string.Format("{0}.{1}", _dataManager.SEARCHFILENAME_DEFAULT, sfDialog.DefaultExt);
			dr = sfDialog.ShowDialog(this);
			if(dr == DialogResult.OK)
			{
                

				this.Cursor = Cursors.WaitCursor;
				_statusBar.Panels[(int)MainFormStatusBarPanels.StatusMessage].Text = _rmIntlResources.GetString("MainForm.StatusCreatingDatafile");
				// Close raises BeforeClose, which closes the open search forms with a save prompt
				// while the old file is still in place.
				_dataManager.Close();
                
				// Sleeping 2 second is to prevent "Cannot access BasePath" exception?
				// this may be caused by XmlDataManager.AfterClose(), which operates in
				// an asynchronous thread.
				// here we get messed up with Multithread stuff, which bacamily works against .Net framework
				// So, we have to sleep here, and hopefully give XmlDataManager.AfterClose some room to operate in
				// a seperate thread.
				System.Threading.Thread.Sleep(2000); 
				
				// If creation fails, the manager stays closed and New Search stays disabled,
				// although the status bar still ends on the done text.
				bool initializeData = _dataManager.CreateNewFile(sfDialog.FileName);
				if(initializeData)
				{
					_dataManager.Filename = sfDialog.FileName;
					_dataManager.Open();
				}
				this.Cursor = Cursors.Default;
				_statusBar.Panels[(int)MainFormStatusBarPanels.StatusMessage].Text = string.Empty;
				_statusBar.Panels[(int)MainFormStatusBarPanels.PercentComplete].Text = _rmIntlResources.GetString("MainForm.StatusDone");
			}
		}

		private void HelpAbout_Click(object sender, EventArgs eventArgs)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.Owner = this;
			aboutForm.ShowDialog();
		}

		/// <summary>
		/// Process.Start with a URL hands it to the shell's default handler; any launch error is
		/// caught and nothing is shown to the user.
		/// </summary>
		private void HelpOnline_Click(object sender, EventArgs eventArgs)
		{
			try
			{
				System.Diagnostics.Process.Start(Constants.GetRedirectUrl( _rmResources.GetString("RedirectId.HomePageUrl")));
			}
			catch
			{
			}
		}

		private void HelpDownloadLatestVersion_Click(object sender, EventArgs eventArgs)
		{
			try
			{
				System.Diagnostics.Process.Start(Constants.GetRedirectUrl(_rmResources.GetString("RedirectId.CompactDownload1")));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Follows ActiveControl down through nested ContainerControls and stops at the first
		/// control that is not a container. It returns the deepest control reached, for example the
		/// main form, then the active child form, then the text box that has focus.
		/// </summary>
		private System.Windows.Forms.Control GetActiveContol(Control top)
		{
			Control topControl = null;
			Control currControl = top;
			while(currControl != null)
			{
				topControl = currControl;
				if(currControl is ContainerControl)
				{
					currControl = ((ContainerControl)currControl).ActiveControl;
				}
				else if(currControl.ContainsFocus)
				{
					if(currControl.Focused)
					{
						break;
					}
					else
					{
						foreach(Control child in currControl.Controls)
						{
							GetActiveContol(child);
						}
						break;
					}
				}
				else
				{
					break;
				}
			}
			return topControl;
		}

		/// <summary>
		/// Sends Delete to a control that implements IDelete; otherwise, in a text box, it mimics
		/// the Delete key. In "abcd" with the caret at 1 and no selection, the text becomes "acd"
		/// and the caret stays at 1. With the caret at the end, nothing is removed.
		/// </summary>
		private void EditDelete_Click(object sender, EventArgs e)
		{
			Control ctrl = GetActiveContol(this);
			if(ctrl is IDelete)
			{
				((IDelete)ctrl).Delete();
			}
			else if(ctrl is System.Windows.Forms.TextBoxBase)
			{
				System.Windows.Forms.TextBoxBase txtBox = 
					(System.Windows.Forms.TextBoxBase)ctrl;
				int curXPos = txtBox.SelectionStart;
				if(txtBox.SelectionStart != txtBox.TextLength)
				{
					if(txtBox.SelectionLength > 0)
					{
						txtBox.Text = txtBox.Text.Remove(
							txtBox.SelectionStart, txtBox.SelectionLength);
					}
					else
					{
						txtBox.Text = txtBox.Text.Remove(txtBox.SelectionStart, 1);
					}
				}
				// Assigning Text resets the caret, so the saved position is put back; after a
				// removal it still points at the same place.
				txtBox.SelectionStart = curXPos;
			}
		}

		private void FileExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Closes only the active child; with no children open the command does nothing.
		/// </summary>
		private void FileClose_Click(object sender, EventArgs eventArgs)
		{
			if(this.ActiveMdiChild != null)
			{
				this.ActiveMdiChild.Close();
			}
		}

		#endregion

		/// <summary>
		/// Builds four panels whose index order must match the MainFormStatusBarPanels values that
		/// other methods cast when they index Panels. The progress bar is a separate control placed
		/// over the second panel: x = 200 + 4 = 204, width 150 inside a panel 150 + 2 × 4 = 158
		/// wide.
		/// </summary>
		private void InitializeStatusBar()
		{
			int runningSearchWidth = 200;
			int progressBarWidth = 150;
			int percentCompleteWidth = 50;
			int statusMessageWidth = 300;
			int panelPad = 4;

			_statusBar = new StatusBar();
			_statusBar.Dock = System.Windows.Forms.DockStyle.Fill;
			_statusBar.ShowPanels = true;

			_progressBar = new ProgressBar();
			_progressBar.Location = new Point(runningSearchWidth + panelPad, panelPad);
			// Height is the status bar's height less 4 pixels above and 4 below, so the bar sits
			// inside the panel border.
			_progressBar.Size = new Size(progressBarWidth, _statusBar.Height - (2 * panelPad));
			_progressBar.Visible = false;

			StatusBarPanel runningSearchPanel = new StatusBarPanel();
			runningSearchPanel.Alignment = HorizontalAlignment.Left;
			runningSearchPanel.Width = runningSearchWidth;

			StatusBarPanel progressBarPanel = new StatusBarPanel();
			progressBarPanel.Alignment = HorizontalAlignment.Center;
			progressBarPanel.Width = progressBarWidth + (2 * panelPad);

			StatusBarPanel percentCompletePanel = new StatusBarPanel();
			percentCompletePanel.Alignment = HorizontalAlignment.Right;
			percentCompletePanel.Width = percentCompleteWidth;

			StatusBarPanel statusMessagePanel = new StatusBarPanel();
			statusMessagePanel.Alignment = HorizontalAlignment.Left;
			statusMessagePanel.Width = statusMessageWidth;

			_statusPanel = new ThemedPanel();
			_statusPanel.Dock = DockStyle.Bottom;
			_statusPanel.Height = _statusBar.Height;
			_statusBar.Panels.AddRange(new StatusBarPanel[]{runningSearchPanel, progressBarPanel, percentCompletePanel, statusMessagePanel});

			// The progress bar is added first, so it has the front z-order and draws over the
			// status bar that fills the same panel.
			_statusPanel.Controls.AddRange(new System.Windows.Forms.Control[] {_progressBar, _statusBar});
		}
		
		/// <summary>
		/// Delete is disabled while a list label is being renamed and re-enabled afterwards, so
		/// pressing Del during a rename is not handled by EditDelete_Click.
		/// </summary>
		private void SearchView_BeforeLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Edit.Delete.Id"));
		}
		
		private void SearchView_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Edit.Delete.Id"));
		}

		/// <summary>
		/// Registers each command under an id read from _rmResources; EnableMenuItem,
		/// DisableMenuItem and GetMenuItem later look items up by these same ids. The File Open and
		/// File New submenus are built directly so that their items can be kept in fields.
		/// </summary>
		public void InitializeMenu()
		{
			//Initialize main menu bar
			//Setup the File menu
			//Close menu item
			MainMenu.AddMenuItem(
				new MenuItem(_rmIntlResources.GetString("MainFormMenu.FileClose"), new EventHandler(FileClose_Click))
				, _rmResources.GetString("MainFormMenu.FileClose.Id")
				, MainFormMenuMenuBar.FILE, 10);

			//Open datafile sub-menu
			MenuItem miOpen = new MenuItem(_rmIntlResources.GetString("MainFormMenu.FileOpen"));
			MenuItem.MenuItemCollection miOpenCollection = miOpen.MenuItems;
			miOpenCollection.AddRange(new MenuItem[] {
															 _miFileOpenAuctionSearch = new MenuItem(_rmIntlResources.GetString("MainForm.Menu.File.OpenAuctionSearch"),new EventHandler(FileOpenAuctionSearch_Click),Shortcut.CtrlO),
															 new MenuItem("-"),
															 _miFileOpenDatafile = new MenuItem(_rmIntlResources.GetString("MainForm.Menu.File.OpenDatafile"),new EventHandler(FileOpenDatafile_Click),Shortcut.CtrlShiftO)
				});
			MainMenu.AddMenuItem(miOpen, _rmResources.GetString("MainFormMenu.FileOpen.Id"), MainFormMenuMenuBar.FILE, 5);

			//New datafile sub-menu
			MenuItem miNew = new MenuItem(_rmIntlResources.GetString("MainFormMenu.FileNew"));
			MenuItem.MenuItemCollection miNewCollection = miNew.MenuItems;
			miNewCollection.AddRange(new MenuItem[] {
															_miFileNewSearch = new MenuItem(_rmIntlResources.GetString("MainForm.Menu.File.NewAuctionSearch"),new EventHandler(FileNewAuctionSearch_Click),Shortcut.CtrlN),
															new MenuItem("-"),
															_miFileNewDatafile = new MenuItem(_rmIntlResources.GetString("MainForm.Menu.File.NewDatafile"),new EventHandler(FileNewDatafile_Click),Shortcut.CtrlShiftN)
				});
			MainMenu.AddMenuItem(miNew, _rmResources.GetString("MainFormMenu.FileNew.Id"), MainFormMenuMenuBar.FILE, 4);
			
			//Exit menu option
			MainMenu.AddMenuItem(new MenuItem("-"), "FileExitDivId", MainFormMenuMenuBar.FILE, 9999);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.FileExit"), new EventHandler(FileExit_Click), Shortcut.AltF4),_rmResources.GetString("MainFormMenu.FileExit.Id"), MainFormMenuMenuBar.FILE, 10000);

			//Setup the Edit menu
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Edit.Delete"), new EventHandler(EditDelete_Click), Shortcut.Del), _rmResources.GetString("MainForm.Menu.Edit.Delete.Id"), MainFormMenuMenuBar.EDIT, 20);

			//Setup the View menu
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.ToolBar.ShowSearches"), new EventHandler( ShowHideNavBar ), Shortcut.None), _rmResources.GetString("MainForm.Menu.View.NavBar.Id"), MainFormMenuMenuBar.VIEW, 20);

			
			// The three tab items share ShowSearchFormTab, which works out the clicked item by
			// comparing menu texts.
			MainMenu.AddMenuItem(new MenuItem("-"), "ViewSearchFormTabsDivId", MainFormMenuMenuBar.VIEW, 100);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("SearchForm.SearchTab"), new EventHandler(ShowSearchFormTab), Shortcut.None), _rmResources.GetString("MainForm.Menu.View.SearchFormTabParameters.Id"), MainFormMenuMenuBar.VIEW, 101);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("SearchForm.PreviewTab"), new EventHandler(ShowSearchFormTab), Shortcut.None), _rmResources.GetString("MainForm.Menu.View.SearchFormTabPreview.Id"), MainFormMenuMenuBar.VIEW, 102);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("SearchForm.DataTab"), new EventHandler(ShowSearchFormTab), Shortcut.None), _rmResources.GetString("MainForm.Menu.View.SearchFormTabData.Id"), MainFormMenuMenuBar.VIEW, 103);
			
			//Setup the Data menu
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.Data.RunSearch"), new EventHandler(RunActiveMdiChildSearch), Shortcut.None), _rmResources.GetString("MainForm.Menu.Data.RunSearch.Id"), MainFormMenuMenuBar.DATA, 20);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.Data.RunAllSearch"), new EventHandler(RunAllSelectedSearches), Shortcut.None), _rmResources.GetString("MainForm.Menu.Data.RunAllSearch.Id"), MainFormMenuMenuBar.DATA, 30);

			//Setup the Tools menu
			MenuItem authenticate = new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Tools.Authenticate.AuctionSearcher"), new EventHandler(ToolsAuthenticateAI_Click), Shortcut.None);
			MainMenu.AddMenuItem(authenticate, _rmResources.GetString("MainForm.Menu.Tools.Authenticate.Id"), MainFormMenuMenuBar.TOOLS, 20);
			
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.ToolsOnlineUpdate"), new EventHandler(ToolsOnlineUpdate_Click)), _rmResources.GetString("MainFormMenu.ToolsOnlineUpdate.Id"), MainFormMenuMenuBar.TOOLS, 30);
			
			MainMenu.AddMenuItem(new MenuItem("-"), "ToolsOptionsDivId", MainFormMenuMenuBar.TOOLS, 9999);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.ToolsOptions"), new EventHandler(ToolsOptions_Click)),_rmResources.GetString("MainFormMenu.ToolsOptions.Id"), MainFormMenuMenuBar.TOOLS, 10000);

			//Setup the Window menu
			MainMenu.GetTopMenuItem(MainFormMenuMenuBar.WINDOW).MdiList = true;
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Window.TileV"), new EventHandler(Window_LayoutMdi), Shortcut.None), _rmResources.GetString("MainForm.Menu.Window.TileV.Id"), MainFormMenuMenuBar.WINDOW, 100);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Window.TileH"), new EventHandler(Window_LayoutMdi), Shortcut.None), _rmResources.GetString("MainForm.Menu.Window.TileH.Id"), MainFormMenuMenuBar.WINDOW, 120);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Window.Cascade"), new EventHandler(Window_LayoutMdi), Shortcut.None), _rmResources.GetString("MainForm.Menu.Window.Cascade.Id"), MainFormMenuMenuBar.WINDOW, 140);

			//Setup the Help menu
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.HelpContent"), new EventHandler(HelpContent_Click), Shortcut.F1), _rmResources.GetString("MainFormMenu.HelpContent.Id"), MainFormMenuMenuBar.HELP, 1);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.HelpOnline"), new EventHandler(HelpOnline_Click)), _rmResources.GetString("MainFormMenu.HelpOnline.Id"), MainFormMenuMenuBar.HELP, 100);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Help.LatestNews"), new EventHandler(HelpLatestNews_Click)), _rmResources.GetString("MainForm.Menu.Help.LatestNews.Id"), MainFormMenuMenuBar.HELP, 150);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Help.Support"), new EventHandler(HelpSupport_Click)), _rmResources.GetString("MainForm.Menu.Help.Support.Id"), MainFormMenuMenuBar.HELP, 160);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainForm.Menu.Help.DownloadLatestVersion"), new EventHandler(HelpDownloadLatestVersion_Click)), _rmResources.GetString("MainForm.Menu.Help.DownloadLatestVersion.Id"), MainFormMenuMenuBar.HELP, 200);
			MainMenu.AddMenuItem(new MenuItem("-"), "HelpAboutDivId", MainFormMenuMenuBar.HELP, 9999);
			MainMenu.AddMenuItem(new MenuItem(_rmIntlResources.GetString("MainFormMenu.HelpAbout"), new EventHandler(HelpAbout_Click), Shortcut.None), _rmResources.GetString("MainFormMenu.HelpAbout.Id"), MainFormMenuMenuBar.HELP, 10000);
		}
		
		/// <summary>
		/// Shown modally with this form as owner, so the main window stays blocked until it closes.
		/// </summary>
		private void ToolsOptions_Click(object sender, EventArgs e)
		{
			ToolsOptionsForm toolsOptionsForm = new ToolsOptionsForm();
			toolsOptionsForm.Owner = this;
			toolsOptionsForm.ShowDialog();
		}
		
		/// <summary>
		/// Opens a maximized browser window as an MDI child; it is shown before Navigate is called.
		/// FindForm on a form returns that form, so the parent is this window.
		/// </summary>
		private void HelpLatestNews_Click(object sender, EventArgs e)
		{
			WebBrowserForm wbForm = new WebBrowserForm();
			wbForm.MdiParent = this.FindForm();
			wbForm.WindowState = FormWindowState.Maximized;
			wbForm.Text = _rmIntlResources.GetString("WebBrowser.Text.LatestNews");
			wbForm.Show();
			wbForm.Navigate(Constants.GetRedirectUrl(_rmResources.GetString("RedirectId.LatestNews")));
		}

		private void HelpSupport_Click(object sender, EventArgs e)
		{
			WebBrowserForm wbForm = new WebBrowserForm();
			wbForm.MdiParent = this.FindForm();
			wbForm.WindowState = FormWindowState.Maximized;
			wbForm.Text = _rmIntlResources.GetString("WebBrowser.Text.Support");
			wbForm.Show();
			wbForm.Navigate(Constants.GetRedirectUrl(_rmResources.GetString("RedirectId.Support")));
		}

		/// <summary>
		/// Picks the tab whose menu text equals the clicked item's text. If the active child is not
		/// a SearchForm, or none is open, the cast throws and the exception is swallowed, so the
		/// click does nothing.
		/// </summary>
		private void ShowSearchFormTab(object sender, EventArgs e)
		{
			try
			{
				SearchFormTabs tabSelected = SearchFormTabs.UNINITIALIZED;
				MenuItem menuItem = (MenuItem)sender;
				if(menuItem.Text == this.MainMenu.GetMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabParameters.Id")).Text)
				{
					tabSelected = SearchFormTabs.SearchParameters;
				}
				else if (menuItem.Text == this.MainMenu.GetMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabPreview.Id")).Text)
				{
					tabSelected = SearchFormTabs.Preview;
				}
				else if (menuItem.Text == this.MainMenu.GetMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabData.Id")).Text)
				{
					tabSelected = SearchFormTabs.Results;
				}
				((SearchForm)this.ActiveMdiChild).SelectTab(tabSelected);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Manual authentication: a success or failure message follows the result. Network errors
		/// and SOAP faults from the web service get their own messages, and the status text and
		/// cursor are always reset.
		/// </summary>
		private void ToolsAuthenticateAI_Click(object sender, EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = _rmIntlResources.GetString("MainForm.Authenticating");
				bool retVal = this.PerformAuthentication();
				if(retVal)
				{
					MessageBox.Show(this, _rmIntlResources.GetString("MainForm.ManualAuthenticationSuccess"), _rmIntlResources.GetString("MainForm.AuthenticationDialogCaption"), MessageBoxButtons.OK , MessageBoxIcon.Information);
				}
				else
				{
					this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.ManualAuthenticationFailure"), _authInfo.Description, "http://www.vendor.example/AuctionSearcher/"));
				}
			}
			catch( System.Net.WebException )
			{
				this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.SilentAuthenticationFailureNoNetwork"), "http://www.vendor.example/AuctionSearcher/"));
			}
			catch( System.Web.Services.Protocols.SoapException )
			{
				this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.SilentAuthenticationFailureBadResponse"), "http://www.vendor.example/AuctionSearcher/"));
			}
			finally
			{
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = string.Empty;
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// This method is called to check the authentication information.  This method is also be used form the 
		/// cient UI to preform the authentication.  
		/// </summary>
		/// <returns></returns>
		public bool PerformAuthentication()
		{
			Authenticator auth = new Authenticator();
			bool retVal = false;
			AuthenticationInfo authenticationInformation = _authInfo;
			bool alreadyAuthenticated = authenticationInformation != null ? this.CheckAlreadyAuthenticated() : false;
			
			if(!alreadyAuthenticated)
			{
				authenticationInformation = Constants.AuthenticationInformation;
				authenticationInformation.Description = "No authentication attempt has been made, please attempt to authenticate before proceeding.";
				// Stored before the web call, so if Authenticate throws, _authInfo still holds the
				// stored values and the placeholder description.
				_authInfo = authenticationInformation;
				
				//This is for the authentication Webservice
				auth.Url = "http://www.vendor.example/AuctionSearcher/security/authenticator.asmx";
				authenticationInformation = auth.Authenticate(authenticationInformation);
				
				//Set the authentication
				_authInfo = authenticationInformation; 
				
				//Write the expiration date 
				RegistryKey hKLM = Registry.CurrentUser;
				// Opens the registration key under the current user's hive, creating it if it does
				// not exist, then saves the expiry date as a short date string.
				RegistryKey hReg = hKLM.CreateSubKey(Constants.CLIENT_REGISTRY_REGISTRATION__ROOT);
				hReg.SetValue(Constants.CLIENT_REGISTRY_REGISTRATION_DATE, authenticationInformation.ExpireDate.ToShortDateString());
				retVal = authenticationInformation.Authenticated;
			}
			else
			{
				retVal = true;
			}

			// In the already-authenticated case the log shows the description held from the
			// earlier check.
			_logger.Log(Level.Info, string.Format(_rmResources.GetString("Logging.Authenticate"), retVal.ToString(), authenticationInformation.Description));
			return retVal;
		}

		/// <summary>
		/// Forces a download of every config file the server lists; failures are reported with the
		/// no-network message whether they come back as false or as an exception.
		/// </summary>
		private void ToolsOnlineUpdate_Click(object sender, EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = _rmIntlResources.GetString("MainForm.UpdatingAuctionSearcher");
				bool updatedConfigFiles = PerformConfigFileUpdate(true);
				if(updatedConfigFiles)
				{
					MessageBox.Show(this, _rmIntlResources.GetString("MainForm.ManualConfigFileUpdateSuccess"), _rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK , MessageBoxIcon.Information);
				}
				else
				{
					// PerformConfigFileUpdate catches the network failure itself and answers false.
					MessageBox.Show(this, string.Format(_rmIntlResources.GetString("MainForm.SilentConfigFileUpdateFailureNoNetwork"), "http://www.vendor.example/"), _rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK , MessageBoxIcon.Information);
				}
			}
			catch(Exception)
			{
				MessageBox.Show(this, string.Format(_rmIntlResources.GetString("MainForm.SilentConfigFileUpdateFailureNoNetwork"), "http://www.vendor.example/"), _rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK , MessageBoxIcon.Information);
			}
			finally
			{
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = string.Empty;
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns true at once when the files are already current and no update is forced.
		/// Otherwise it asks the services endpoint for a table of config files and downloads each
		/// row whose local version is older, or every row when forced. A single row that is current
		/// or downloads successfully makes the result true; a failed service call makes it false.
		/// </summary>
		private bool PerformConfigFileUpdate(bool forceUpdate)
		{
			bool retVal = false;
			System.Version serverVersion = new System.Version(0, 0, 0, 0);
			System.Version localVersion = new System.Version(0, 0, 0, 0);
			ScraperType scraperType;
			EbaySite ebaySite;
			string filename = null;
			string url = null;
			string resp = null;

			ServerServicesWS.Services services = new Services();
			services.Url = "http://www.vendor.example/AuctionSearcher/services.asmx";
			
			if(_configFilesUpToDate && !forceUpdate)
			{
				retVal = true;
			}
			else
			{
				try
				{
					this.Cursor = Cursors.WaitCursor;
					_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = _rmIntlResources.GetString("MainForm.UpdatingAuctionSearcher");
					DataSet ds = services.GetConfigFilenames();
			
					if(ds != null)
					{
						DataTable filenames = ds.Tables["ConfigFilenameTable"];
						foreach(DataRow row in filenames.Rows)
						{
							// Reset for each row, so a row that fails to parse is not compared
							// using the previous row's versions.
							serverVersion = new System.Version(0, 0, 0, 0);
							localVersion = new System.Version(0, 0, 0, 0);
							try
							{
								scraperType = (ScraperType)Enum.Parse(typeof(ScraperType), row["ScraperType"].ToString(), true);
								ebaySite = (EbaySite)Enum.Parse(typeof(EbaySite), row["EbaySite"].ToString(), true);
								serverVersion = new System.Version(row["Version"].ToString());
								ScraperConfig scraperConfig = new ScraperConfig(scraperType, ebaySite);
								localVersion = scraperConfig.FileVersion;
							}
							catch
							{
								localVersion = new System.Version(0, 0, 0, 0);
							}

							if((localVersion < serverVersion) || forceUpdate)
							{
								try
								{
									filename = row["Filename"].ToString();
									url = Certes.AuctionSearcher.Common.CommonConstants.GetRedirectUrl(_rmResources.GetString("RedirectId.ConfigFileUpdateUrl"), null, filename, null, null, null);
									System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url); 
									// The response is closed once read, so its connection is released.
									using (System.Net.WebResponse response = req.GetResponse())
										resp = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
									// An error here, including the path check in SaveConfigfile,
									// is caught below and logged with the false flag, and the loop
									// goes on with the next row.
									this.SaveConfigfile(filename, resp);
									retVal = true;
									_logger.Log(Level.Info, string.Format(_rmResources.GetString("Logging.UpdateConfigFile"), filename, bool.TrueString, serverVersion.ToString()));
								}
								catch(Exception)
								{
									_logger.Log(Level.Info, string.Format(_rmResources.GetString("Logging.UpdateConfigFile"), filename, bool.FalseString, serverVersion.ToString()));
								}
							}
							else
							{
								retVal = true;
							}
						}
					}
				}
				catch(Exception)
				{
					_logger.Log(Level.Debug, string.Format(_rmResources.GetString("Logging.NoNetworkConfigUpdate"), filename, bool.FalseString));
				}
				finally
				{
					_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = string.Empty;
					this.Cursor = Cursors.Default;
				}
			}

			// The flag is only ever set, never cleared, here, so a failed attempt leaves the next
			// non-forced call free to try again.
			if(retVal)
			{
				ConfigFilesUpToDate = true;
			}
			return retVal;
		}

		/// <summary>
		/// Resolves the name against the user's application data folder and refuses any result
		/// outside it. For example, "..\x.xml" resolves to the parent folder and throws
		/// ArgumentException. The base path ends with a separator, so a sibling folder whose name
		/// merely starts with the same text does not match.
		/// </summary>
		private void SaveConfigfile(string filename, string content)
		{
			string basePath = System.IO.Path.GetFullPath(Application.UserAppDataPath).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			filename = System.IO.Path.GetFullPath(Application.UserAppDataPath + CommonConstants.FILE_DIR_SEPARATOR + filename);
			if(!filename.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("The file name must refer to a file in the application data folder.", "filename");
			}
			if(System.IO.File.Exists(filename))
			{
				// Any existing file is deleted first, so the written content fully replaces it;
				// WriteLine adds one line break after the content.
				System.IO.File.Delete(filename);
			}
			System.IO.StreamWriter sw = new System.IO.StreamWriter(
				new System.IO.FileStream(filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write));
			sw.WriteLine(content);
			sw.Flush();
			sw.Close();
		}

		/// <summary>
		/// True only when the stored information is authenticated, has not expired, and its Today
		/// date is less than 14 whole days from now in either direction. Today 13 days and 23 hours
		/// ago gives 13 and passes; 20 days gives 20 and fails. Null _authInfo is first loaded from
		/// Constants.
		/// </summary>
		public bool CheckAlreadyAuthenticated()
		{
			bool retVal = false;
			if(_authInfo == null)
			{
				_authInfo = Constants.AuthenticationInformation;
			}
			if(_authInfo.Authenticated && _authInfo.ExpireDate > DateTime.Now)
			{
				int dateDiff = Math.Abs((_authInfo.Today - DateTime.Now).Days);
				if(dateDiff < 14)
				{
					retVal = true;
				}
			}
			return retVal;
		}

		private void HelpContent_Click(object sender, EventArgs eventArgs)
		{
			Help.ShowHelp(this, Constants.HELP_CHM, HelpNavigator.Topic, Constants.HELP_TOPIC_WELCOME);
		}

		/// <summary>
		/// Chooses the layout by comparing the clicked item's text with the items registered under
		/// the three Window ids.
		/// </summary>
		private void Window_LayoutMdi(object sender, EventArgs eventArgs)
		{
			MenuItem menuItem = (MenuItem)sender;
			if(menuItem.Text.Equals(MainMenu.GetMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileV.Id")).Text))
			{
				this.LayoutMdi(System.Windows.Forms.MdiLayout.TileVertical);
			}
			else if(menuItem.Text.Equals(MainMenu.GetMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileH.Id")).Text))
			{
				this.LayoutMdi(System.Windows.Forms.MdiLayout.TileHorizontal);		
			}
			else if(menuItem.Text.Equals(MainMenu.GetMenuItem(_rmResources.GetString("MainForm.Menu.Window.Cascade.Id")).Text))
			{
				this.LayoutMdi(System.Windows.Forms.MdiLayout.Cascade);		
			}
		}

		/// <summary>
		/// Cancelling keeps the current file open; OK closes it, which closes open search forms via
		/// BeforeClose, before the new file is opened.
		/// </summary>
		private void FileOpenDatafile_Click(object sender, EventArgs eventArgs)
		{
			DialogResult dr = DialogResult.None;
			OpenFileDialog sfDialog = new OpenFileDialog();
			sfDialog.Multiselect = false;
			sfDialog.DefaultExt = _rmResources.GetString("FileDialog.NewFileExt");
			sfDialog.Filter = string.Format("{0} (*.{2})|*.{2}|{1} (*.*)|*.*", 
				_rmIntlResources.GetString("FileDialog.NewFileTypeDescription"), 
				_rmIntlResources.GetString("FileDialog.AllFileTypeDescription"),
				sfDialog.DefaultExt);
			sfDialog.Title = _rmIntlResources.GetString("FileDialog.Open.Title");
			dr = sfDialog.ShowDialog(this);
			if(dr == DialogResult.OK)
			{
				_dataManager.Close();
				_dataManager.Filename = sfDialog.FileName;
				_dataManager.Open();
			}
		}
		/// <summary>
		/// Startup work waits for FirstLoad, which a one-second timer keeps polling until the form
		/// is visible, so startup dialogs have a visible owner.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			Timer t = new Timer();
			t.Tick += new EventHandler(this.FirstLoad);
			t.Interval = 1000;
			t.Start();
		}
		/// <summary>
		/// Stops its timer on the first tick that sees the form visible, so the rest runs once. The
		/// order is: getting-started wizard, registration prompt, opening or creating the data
		/// file, then the news window.
		/// </summary>
		private void FirstLoad(object sender, EventArgs e)
		{
			if(this.Visible)
			{
				((Timer)sender).Stop();
				bool hideGettingStartedWizard = StartupOptions.HideGettingStartedWizard;
				
				if(!hideGettingStartedWizard)
				{
					GettingStartedWizard gsWizard= new  GettingStartedWizard(this._dataManager);
					gsWizard.ShowInTaskbar = false;
					gsWizard.StartPosition = FormStartPosition.CenterParent;
					gsWizard.Owner = this;
					gsWizard.ShowDialog(this);
				}

				AuthenticationInfo ai = Constants.AuthenticationInformation;
				// Any one of the three registration ids being empty counts as unregistered and
				// offers the registration form.
				if(ai.PayerId == string.Empty || ai.RegistrationId == string.Empty || ai.ProductId == string.Empty)
				{
					DialogResult dr = MessageBox.Show(this, _rmIntlResources.GetString("MainForm.UnregisteredWarning"), _rmIntlResources.GetString("MainForm.AuthenticationDialogCaption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
					if(dr == DialogResult.OK)
					{
						//Show Registration dialog
						RegistrationForm regForm = new RegistrationForm();
						regForm.Owner = this;
						regForm.ShowDialog();
					}
				}
				
				// With no file name a new data file is requested. If opening an existing file
				// throws, the same new-file dialog is used instead.
				if(_dataManager.Filename == null)
				{
					this.FileNewDatafile_Click(this, new EventArgs());
				}
				else if(_dataManager.State != DataManagerState.Open)
				{
					try
					{
						_dataManager.Open();
					}
					catch(System.Exception)
					{
						this.FileNewDatafile_Click(this, new EventArgs());
					}
				}		

				bool hideLatestNews = StartupOptions.HideLatestNews;
				if(!hideLatestNews)
				{
					HelpLatestNews_Click(this, new EventArgs());			
				}
			}
		}

		/// <summary>
		/// Run All needs at least two selected items and no running search; Open Search needs at
		/// least one selected item.
		/// </summary>
		private void SearchView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(_searchView.SelectedItems.Count > 1 && !this.SearchRunning)
			{
				MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunAllSearch.Id"));
				MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunAllSearch.Id"));
			}
			else
			{
				MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunAllSearch.Id"));
				MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunAllSearch.Id"));
			}

			if(_searchView.SelectedItems.Count > 0)
			{
				_miFileOpenAuctionSearch.Enabled = true;
			}
			else
			{
				_miFileOpenAuctionSearch.Enabled = false;
			}
		}

		/// <summary>
		/// The direction is chosen from Visible at the moment of the click. A new 50 ms timer runs
		/// ShowNavBar or HideNavBar until that handler stops it.
		/// </summary>
		public void ShowHideNavBar(object sender, EventArgs e)
		{
			Timer t = new Timer();
			t.Interval = 50;
			if (_navPanel.Visible)
			{
				t.Tick += new EventHandler(this.HideNavBar);
			}
			else
			{
				t.Tick += new EventHandler(this.ShowNavBar);
			}
			t.Start();
		}
		
		/// <summary>
		/// Grows the panel by a quarter of its width per tick, rounded down, from a starting width
		/// of 10: 10, 12, 15, 18, 22, 27, 33, 41, 51, 63, 78, 97, 121, 151. Once the width is at
		/// least 150 it snaps to 200 and stops the timer.
		/// </summary>
		private void ShowNavBar(object sender, EventArgs e)
		{
			if (_navPanel.Width == 0)
			{
				_navPanel.Width = 10;
				_navPanel.Visible = true;
			}
			else if (_navPanel.Width < 150)
			{
				_navPanel.Width += (int)(0.25 * _navPanel.Width);
			}
			else
			{
				if (sender is Timer) ((Timer)sender).Stop();
				_navPanel.Width = 200;
				this._tbbShowSearches.Pushed = true;
				MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.ShowSearches.Id"));
			}
		}

		/// <summary>
		/// Shrinks the panel by a quarter of its width per tick, rounded down: 200, 150, 113, 85,
		/// 64, 48, 36, 27, 21, 16, 12, 9. At 10 or less it sets the width to 0, hides the panel and
		/// stops the timer.
		/// </summary>
		private void HideNavBar(object sender, EventArgs e)
		{ 
			if (_navPanel.Width > 10)
			{
				_navPanel.Width -= (int)(0.25 * _navPanel.Width);
			}
			else
			{
				if (sender is Timer) ((Timer)sender).Stop();
				_navPanel.Width = 0;
				_navPanel.Visible = false;
				this._tbbShowSearches.Pushed = false;
				MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.ShowSearches.Id"));
			}
		}
		
		/// <summary>
		/// UpdateToolBar runs before the base call, then Save All is enabled only when more than
		/// one child is open. The newly active SearchForm is told whether a search is running.
		/// </summary>
		protected override void OnMdiChildActivate(EventArgs e)
		{
			this.UpdateToolBar();
			base.OnMdiChildActivate (e);
			
			//MDI CHILD commands
			if(this.MdiChildren.Length > 1)
			{
				MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.SaveAllSearch.Id"));
			}
			else
			{
				MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.SaveAllSearch.Id"));
			}

			Type mdiChildType = this.ActiveMdiChild != null ? this.ActiveMdiChild.GetType() : null;
			if(mdiChildType != null && mdiChildType.Equals(typeof(SearchForm)))
			{
				((SearchForm)this.ActiveMdiChild).SetApplicationSearchRunningState(this.SearchRunning);
			}
		}

		/// <summary>
		/// Authenticates and refreshes config files first; a network error or SOAP fault from
		/// either step lands in the catches below, and then no search starts. The active child must
		/// be a SearchForm, because it is cast without a check.
		/// </summary>
		public void RunActiveMdiChildSearch(object sender, EventArgs eventArgs)
		{
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				this.PerformAuthentication();
				this.PerformConfigFileUpdate(false);
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = _rmIntlResources.GetString("MainForm.EbayLogin");
				SearchCommand searchCommand = ((SearchForm)this.ActiveMdiChild).Command;
				
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = string.Empty;
				_runningSearchForm = (SearchForm)this.ActiveMdiChild;
				// Cleared so that a Stop from an earlier run on this form does not end the new
				// search at once.
				_runningSearchForm.StopSearch = false; 
				_runningSearchForm.BeginRunSearch(this.AuthenticationInformation ,SearchLocation.Online);
			}
			catch( System.Net.WebException )
			{
				this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.SilentAuthenticationFailureNoNetwork"), "http://www.vendor.example/AuctionSearcher/"));
			}
			catch( System.Web.Services.Protocols.SoapException )
			{
				this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.SilentAuthenticationFailureBadResponse"), "info@vendor.example"));
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Queues the selected commands in selection order and runs them one after another on a
		/// single new SearchForm. That form gets no MDI parent and is not shown here; only its
		/// events update the status bar.
		/// </summary>
		public void RunAllSelectedSearches(object sender, EventArgs eventArgs)
		{
			//Use the AuctionSearch form to do the search
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				this.PerformAuthentication();
				this.PerformConfigFileUpdate(false);
				_searchList.Clear();
				foreach(SearchListItem searchListItem in _searchView.SelectedItems)
				{
					_searchList.Add(searchListItem.SearchCommand); 
				}
                
				if(_searchList.Count > 0)
				{
					//Each completed search starts the next one in the list.
					_runningSearchForm = new SearchForm(this._dataManager, this, new AuctionSearchPanel());
					_runningSearchForm.SearchBegin += new SearchRetrievalBeginEventHandler(SearchForm_SearchRetrievalBegin);
					_runningSearchForm.SearchProgress += new SearchRetrievalProgressEventHandler(SearchForm_SearchRetrievalProgress);
					_runningSearchForm.SearchComplete += new SearchRetrievalCompleteEventHandler(SearchForm_SearchRetrievalComplete);
					// Attached after the status handler, so each completion first resets the
					// status and SearchRunning and then starts the next queued search.
					_runningSearchForm.SearchComplete += new SearchRetrievalCompleteEventHandler(RunSelectedSearches);
					// The first call is made by hand with empty event args to start the head of
					// the queue; later calls come from SearchComplete.
					RunSelectedSearches(this, new SearchRetrievalEventArgs());
				}
			}
			catch(System.Net.WebException )
			{
				this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.SilentAuthenticationFailureNoNetwork"), "http://www.vendor.example/AuctionSearcher/"));
			}
			catch(System.Web.Services.Protocols.SoapException )
			{
				this.ShowAuthenticationFailed(string.Format(_rmIntlResources.GetString("MainForm.SilentAuthenticationFailureBadResponse"), "info@vendor.example"));
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Dispatches on the clicked button's reference; a button that matches none of these does
		/// nothing.
		/// </summary>
		public void MainForm_ToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			ToolBarButton tbButton = e.Button;
			//Menu handling
			if(tbButton.Equals(_tbbRunSearch))
			{
				this.RunActiveMdiChildSearch(sender, e);
			}
			else if(tbButton.Equals(_tbbSaveSearch))
			{
				if(this.ActiveMdiChild is SearchForm)
				{
					SearchForm sf = (SearchForm)this.ActiveMdiChild;
					sf.SaveSearch();
				}
			}
			else if(tbButton.Equals(_tbbSaveAllSearch))
			{
				foreach(Form f in MdiChildren)
				{
					if(f is SearchForm)
					{
						((SearchForm)f).SaveSearch();
					}
				}
			}
			else if(tbButton.Equals(_tbbNewSearch))
			{
				this.ShowNewSearchDialog(null);
			}
			else if(tbButton.Equals(_tbbShowSearches))
			{
				this.ShowHideNavBar(sender, e);
			}
			else if(tbButton.Equals(_tbbPreviewResults))
			{
				this.Cursor = Cursors.WaitCursor;
				if(this.ActiveMdiChild is SearchForm)
				{
					SearchForm sf = (SearchForm)this.ActiveMdiChild;
					sf.PreviewSearch();
				}
				this.Cursor = Cursors.Default;
			}
			else if(tbButton.Equals(_tbbRunAllSearch))
			{
				this.RunAllSelectedSearches(sender, e);
			}
			else if(tbButton.Equals(_tbbStopSearch))
			{
				if(_runningSearchForm != null)
				{
					_runningSearchForm.StopSearch = true;
					// Prefixes the stopping text to whatever the panel shows. The search ends only
					// when the form raises its completion, and a batch then clears its queue.
					_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = _rmIntlResources.GetString("MainForm.StatusStoppingSearch") + " - " + _statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text;
					MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.StopSearch.Id"));
				}
			}
			else if(tbButton.Equals(_tbbHelp))
			{
				this.HelpContent_Click(sender, e);
			}
		}

		/// <summary>
		/// Starts the head of the queue and removes it. With [A, B, C], the first call runs A and
		/// leaves [B, C]; each completion starts the next, and after C the empty queue is cleared.
		/// If StopSearch is set when a search completes, the rest of the queue is dropped.
		/// </summary>
		private void RunSelectedSearches(object sender, SearchRetrievalEventArgs e)
		{
			if(_searchList.Count > 0 && !_runningSearchForm.StopSearch)
			{
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = _rmIntlResources.GetString("MainForm.EbayLogin");
				SearchCommand searchCommand = (SearchCommand)_searchList[0];
				_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = string.Empty;
				
				
				_runningSearchForm.Command = searchCommand;
				
				_searchList.RemoveAt(0);
				_runningSearchForm.BeginRunSearch(this.AuthenticationInformation, SearchLocation.Online);
			}
			else
			{
				_searchList.Clear();
			}

		}

		private void ShowAuthenticationFailed(string message)
		{
			MessageBox.Show(this, message, _rmIntlResources.GetString("MainForm.AuthenticationDialogCaption"), MessageBoxButtons.OK , MessageBoxIcon.Error);
		}

		/// <summary>
		/// Opens the focused list item in a new form; the menu item is enabled only while something
		/// is selected.
		/// </summary>
		private void FileOpenAuctionSearch_Click(object sender, EventArgs eventArgs)
		{
			SearchListItem selectedItem = (SearchListItem)_searchView.FocusedItem;
			SearchCommand searchCommand = selectedItem.SearchCommand;
			this.ShowNewSearchDialog(searchCommand);
		}

		/// <summary>
		/// Creates a maximized SearchForm as an MDI child and wires its status events. The command
		/// is set before Show, so the form opens on it; null leaves the form's own default. Closed
		/// is wired so the toolbar is refreshed when the last child closes.
		/// </summary>
		public SearchForm ShowNewSearchDialog(SearchCommand searchCommand)
		{
			//Create the Search Form.
			SearchForm searchForm = new SearchForm(this._dataManager, this, new AuctionSearchPanel());
			searchForm.MdiParent = this.FindForm();
			searchForm.WindowState = FormWindowState.Maximized;
			searchForm.SearchBegin += new SearchRetrievalBeginEventHandler(SearchForm_SearchRetrievalBegin);
			searchForm.SearchProgress += new SearchRetrievalProgressEventHandler(SearchForm_SearchRetrievalProgress);
			searchForm.SearchComplete += new SearchRetrievalCompleteEventHandler(SearchForm_SearchRetrievalComplete);
			searchForm.Closed += new EventHandler(SearchForm_Closed);
			if(searchCommand != null)
			{
				searchForm.Command = searchCommand;
			}
			searchForm.Show();
			return searchForm;
		}
		
		/// <summary>
		/// Mono raises no MDI child activation when the last MDI child closes.
		/// </summary>
		private void SearchForm_Closed(object sender, EventArgs e)
		{
			this.UpdateToolBar();
		}

		/// <summary>
		/// SearchRunning is set first, so the run commands are locked before any progress is shown.
		/// PercentComplete must lie within the progress bar's range, 0 to 100 by default, or the
		/// assignment throws.
		/// </summary>
		private void SearchForm_SearchRetrievalBegin(object sender, SearchRetrievalEventArgs e)
		{
			SearchRunning = true;
			_progressBar.Value = e.PercentComplete;
			this._statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = e.SearchName;
			this._statusBar.Panels[(int)MainFormStatusBarPanels.PercentComplete].Text = string.Format(_rmIntlResources.GetString("MainForm.StatusPercent"), e.PercentComplete );
			_statusBar.Panels[(int)MainFormStatusBarPanels.StatusMessage].Text = e.Message;

		}

		private void SearchForm_SearchRetrievalProgress(object sender, SearchRetrievalEventArgs e)
		{
			_progressBar.Value = e.PercentComplete;
			this._statusBar.Panels[(int)MainFormStatusBarPanels.PercentComplete].Text = string.Format(_rmIntlResources.GetString("MainForm.StatusPercent"), e.PercentComplete );
			_statusBar.Panels[(int)MainFormStatusBarPanels.StatusMessage].Text = e.Message;
		}

		/// <summary>
		/// Logs the completion and briefly shows the final figures, then puts every panel back to
		/// idle. SearchRunning is cleared last, after the status reset.
		/// </summary>
		private void SearchForm_SearchRetrievalComplete(object sender, SearchRetrievalEventArgs e)
		{
			_logger.Log(Level.Info, string.Format(_rmResources.GetString("Logging.SearchComplete"), e.SearchName, e.SearchId));
			_progressBar.Value = e.PercentComplete;
			_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = e.SearchName;
			this._statusBar.Panels[(int)MainFormStatusBarPanels.PercentComplete].Text = string.Format(_rmIntlResources.GetString("MainForm.StatusPercent"), e.PercentComplete );
			_statusBar.Panels[(int)MainFormStatusBarPanels.StatusMessage].Text = e.Message;

			_progressBar.Value = 0;
			_statusBar.Panels[(int)MainFormStatusBarPanels.RunningSearch].Text = string.Empty;
			_statusBar.Panels[(int)MainFormStatusBarPanels.PercentComplete].Text = _rmIntlResources.GetString("MainForm.StatusDone");
			_statusBar.Panels[(int)MainFormStatusBarPanels.StatusMessage].Text = string.Empty;
			SearchRunning = false;
		}

		/// <summary>
		/// Always undoes the previous SearchForm's command state first. Then no child gets the
		/// defaults and a SearchForm gets its commands back, while any other child type, such as
		/// the browser window, is left with them disabled.
		/// </summary>
		private void UpdateToolBar()
		{
			Type mdiChildType = this.ActiveMdiChild != null ? this.ActiveMdiChild.GetType() : null;
			if(_previousMdiChildType != null && _previousMdiChildType.Equals(typeof(SearchForm)))
			{
				this.SearchForm_Deactivate();
			}

			if(mdiChildType == null)
			{
				this.SetMenuToolBarDefaults();
			}
			else if(mdiChildType.Equals(typeof(SearchForm)))
			{
				this.SearchForm_Activated();
			}
			_previousMdiChildType = mdiChildType;
		}

		/// <summary>
		/// Baseline with no MDI child: child commands, Save All and Run All are off. New Search is
		/// off only while the data file is closed, and Stop stays enabled if a batch is still
		/// running in the background.
		/// </summary>
		private void SetMenuToolBarDefaults()
		{
			this.SearchForm_Deactivate();
			MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunAllSearch.Id"));
			MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.SaveAllSearch.Id"));

			if(_dataManagerState == DataManagerState.Closed)
			{
				_miFileNewSearch.Enabled = false;
				MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.NewSearch.Id"));
			}
			MainMenu.DisableMenuItem(_rmResources.GetString("MainFormMenu.FileClose.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunAllSearch.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileV.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileH.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Window.Cascade.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabParameters.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabPreview.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabData.Id"));
			if(!SearchRunning)
			{
				MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.StopSearch.Id"));
			}
			this._miFileOpenAuctionSearch.Enabled = false;
			this._tbbShowSearches.Pushed = true;
		}

		/// <summary>
		/// Enables the commands that act on the active SearchForm; both Run commands stay disabled
		/// while another search is running.
		/// </summary>
		private void SearchForm_Activated()
		{
			//TOOLBAR
			MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.Save.Id"));
			MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.PreviewResults.Id"));
			if(!SearchRunning)
			{
				MainToolbar.EnableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunSearch.Id"));
			}

			//MENU BAR
			MainMenu.EnableMenuItem(_rmResources.GetString("MainFormMenu.FileClose.Id"));
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabParameters.Id"));
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabPreview.Id"));
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabData.Id"));
			if(!SearchRunning)
			{
				MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunSearch.Id"));
			}
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileV.Id"));
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileH.Id"));
			MainMenu.EnableMenuItem(_rmResources.GetString("MainForm.Menu.Window.Cascade.Id"));
		}
		
		/// <summary>
		/// Disables every command tied to an active SearchForm; it is called before each change of
		/// active child.
		/// </summary>
		private void SearchForm_Deactivate()
		{
			//TOOLBAR
			MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.Save.Id"));
			MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.RunSearch.Id"));
			MainToolbar.DisableToolBarButton(_rmResources.GetString("MainForm.ToolBar.PreviewResults.Id"));
			
			//MENU BAR
			MainMenu.DisableMenuItem(_rmResources.GetString("MainFormMenu.FileClose.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabParameters.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabPreview.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.View.SearchFormTabData.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Data.RunSearch.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileV.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Window.TileH.Id"));
			MainMenu.DisableMenuItem(_rmResources.GetString("MainForm.Menu.Window.Cascade.Id"));
		}

		/// <summary>
		/// Grows the window back to the minimum on each layout pass, one dimension at a time. A
		/// width of 700, for example, is raised to 792, and the height is left alone unless it is
		/// below 571.
		/// </summary>
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
		{
			if(this.Bounds.Width < this.MinimumSize.Width)
			{
				this.Size = new Size(this.MinimumSize.Width, this.Size.Height);
			}

			if(this.Bounds.Height < this.MinimumSize.Height)
			{
				this.Size = new Size(this.Size.Width, this.MinimumSize.Height);
			}
			base.OnLayout (e);
		}
	}
}
