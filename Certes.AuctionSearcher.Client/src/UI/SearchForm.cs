/*
 * Hosts one new or saved auction search in a three-tab window. The tabs are a parameters tab
 * holding the supplied AuctionSearchPanel, a preview tab with a web browser showing the search
 * URL, and a results tab with an AuctionResultsPanel. The Command setter pushes the current
 * SearchCommand into the title and both panels, and SaveSearch and BeginRunSearch first pull edits
 * back out of the search panel. BeginRunSearch subscribes to the command's content retrieval
 * events and starts scraping. Page progress and completion are posted through BeginInvoke to
 * OnSearchProgress and OnSearchComplete, which update PercentComplete and the title and re-raise
 * the public events, while OnClosing coordinates closing with a running search and with unsaved
 * edits.
 */
using System;
using System.Net;
using System.Data;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Windows.Forms;

using Certes.Diagnostics;
using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Common.Security;
using Certes.AuctionSearcher.Client;
using Certes.AuctionSearcher.Client.ResX;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.Data.Xml;


using Certes.Windows.Forms;

using Certes.Util;

namespace Certes.AuctionSearcher.Client.UI
{
  public class SearchForm : ThemedForm
  {
		#region Constants

		/// <summary>
		/// The progress unit, in percent.
		/// </summary>
		private const int               CONST_PROGRESS_STEP = 10;				
		/// <summary>
		/// Starting retrieval claims 1 step of 10 percent, that is 10 percent, in BeginRunSearch.
		/// </summary>
		private const double            CONST_PROGRESS_SEARCH_RETRIEVING_BEGIN_STEPS = 1;
		/// <summary>
		/// The other 9 steps, 90 percent, are split evenly across pages by SearchCommand_Progress,
		/// so the start step plus all pages reaches 100.
		/// </summary>
		private const double            CONST_PROGRESS_SEARCH_RETRIEVING_END_STEPS   = 9;
		#endregion Constants

    #region Fields

    private TabControl              _tabCtrl                = null;
    private ThemedTabPage					_tabPreview             = null;
    private ThemedTabPage					_tabSearchForm          = null;
    private ThemedTabPage					_tabData                = null;
    private AuctionSearchPanel      _searchPanel            = null;    
    private AuctionResultsPanel     _dataPanel              = null;
		private Certes.Windows.Forms.WebBrowser        _webBrowser             = null;    
    private bool                    _webBrowserHidden       = true;
		private double                  _searchPercentComplete  = 0;
		/// <summary>
		/// Set to the configured maximum of concurrent requests when scraping starts, and reset to
		/// 0 when retrieval completes or an abort timer ticks.
		/// </summary>
		private int                     _activeRequests         = 0;
		private IntPtr                  _hWnd;    
		/// <summary>
		/// BeginRunSearch checks it before starting, and OnSearchComplete checks it to decide
		/// whether to switch to the results tab; OnClosing sets it to stop a running search.
		/// </summary>
		private bool                    _stopSearch             = false;
		private bool										_promtToSaveOnClose     = true;
		/// <summary>
		/// True from OnSearchBegin until OnSearchComplete; OnClosing uses it to decide whether to
		/// warn before closing.
		/// </summary>
		private bool                    _searchRunning          = false;
		private SearchCommand           _searchCommand          = null;
		/// <summary>
		/// Kept in fields so EndRunSearch can unsubscribe the same delegate instances that
		/// BeginRunSearch added.
		/// </summary>
		private ContentRetrievalEventHandler _contentRetrievalCompleteEventHandler = null;
		private ContentRetrievalEventHandler _contentRetrievalProgressEventHandler = null;
		/// <summary>
		/// Delegates over the On* methods, created once and passed to BeginInvoke so those handlers
		/// run on the form's thread.
		/// </summary>
		private SearchRetrievalBeginEventHandler _onSearchBegin;
		private SearchRetrievalProgressEventHandler _onSearchProgress;
		private SearchRetrievalCompleteEventHandler _onSearchComplete;
		private XmlDataManager			    _dataManager = null;
		private Timer										_tAbortRetrieval = null;
		/// <summary>
		/// Supplies non-localized items such as the icon and log message formats, while
		/// _rmIntlResources supplies user-facing text.
		/// </summary>
		private static System.Resources.ResourceManager _rmResources = ResourceLoader.Resources;
		private static System.Resources.ResourceManager _rmIntlResources = ResourceLoader.IntlResources;
    private Logger                  _logger = Logger.GetLogger(Constants.LOG_NAME_DEFAULT_LOGGER);

    #endregion Fields

    #region Properties

    private string SearchTypeText
    {
      get
      {
        string srchType = String.Empty;

        // Any exception, such as a null Command or a failed resource lookup, is swallowed, so the
        // title part falls back to an empty string.
        try
        {          
          switch(Command.SearchType)
          {
            case(SearchType.Auction):
              srchType = _rmIntlResources.GetString("SearchForm.Text"); 
              break;
            case(SearchType.Seller):
              srchType = _rmIntlResources.GetString("SearchForm.TextSeller"); 
              break;
            // Search types other than Seller use the auction text.
            default:
              srchType = _rmIntlResources.GetString("SearchForm.Text"); 
              break;
          }
        }
        catch {}

        return(srchType);
      }
    }

		public int					ActiveRequests         { get { return(_activeRequests); } }
		/// <summary>
		/// Gets a value indicating the percent complete for a search.
		/// </summary>
		public double								PercentComplete        
		{
			get
			{
				// The value is clamped on read because the setter accepts any value whose integer
				// part is in range. For example, 100.7 truncates to 100, is stored as 100.7 and is
				// read back as 100.
				if(_searchPercentComplete < 0)	return(0);
				if(_searchPercentComplete > 100) return(100);

				return(_searchPercentComplete);
			}
			set
			{
				// The range check uses the truncated value, so -0.5 passes as 0 but 101 or -1.5
				// throws.
				int percent = (int)value;
				if(percent >= 0 && percent <= 100)
				{
					_searchPercentComplete = value;
				}
				else
				{
					throw(new ArgumentOutOfRangeException("PercentComplete", value, "Value must be between 0 and 100 inclusive."));
				}
			}
		}

		public SearchCommand    Command 
    { 
      get 
      { 
        return(_searchCommand); 
      }
      set 
      { 
        // Stored before the title is built so SearchTypeText reads the new command's type; a null
        // value throws at value.Name.
        _searchCommand = value; 
				Text = value.Name + " - " + SearchTypeText;
        _searchPanel.SetSearchCommand(_searchCommand);
        if(_dataPanel != null)
        {
          _dataPanel.SetSearchCommand(_searchCommand);
        }
      }
    }
		public XmlDataManager   DataManager { get { return(_dataManager); } }
		public bool StopSearch { get { return(_stopSearch); } set { _stopSearch = value; } }
		public bool PromptToSaveOnClose { get { return(_promtToSaveOnClose); } set { _promtToSaveOnClose = value; } }

		#endregion Properties 

    #region Events

		public event
		SearchRetrievalBeginEventHandler SearchBegin;

		protected virtual void OnSearchBegin(object sender, SearchRetrievalEventArgs e)
		{
			_searchRunning = true;
      
		  PercentComplete = 0;
			// The title shows the percent carried by the event arguments, not the property that
			// was just reset.
			Text = _searchCommand.Name + " - " + SearchTypeText + " " + String.Format(_rmIntlResources.GetString("SearchForm.StatusPercent"), e.PercentComplete); 
      
			if(SearchBegin != null)
			{
				SearchBegin(sender, e);
			}
		}

		public event
		SearchRetrievalProgressEventHandler SearchProgress;

		protected virtual void OnSearchProgress(object sender, SearchRetrievalEventArgs e)
		{
			Text = _searchCommand.Name + " - " + SearchTypeText + " " + String.Format(_rmIntlResources.GetString("SearchForm.StatusPercent"), e.PercentComplete);

			if(SearchProgress != null)
			{
				SearchProgress(sender, e);
			}
		}

		public event
		SearchRetrievalCompleteEventHandler SearchComplete;

		protected virtual void OnSearchComplete(object sender, SearchRetrievalEventArgs e)
		{
      PercentComplete = 100; 
      Text = _searchCommand.Name + " - " + SearchTypeText;
      _searchRunning = false;
		
      if(SearchComplete != null)
			{
				SearchComplete(sender, e);
			}

      // A search stopped by the user, for example from OnClosing, leaves the current tab as it is.
      if(!_stopSearch)
      {      
        SelectTab(SearchFormTabs.Results);
      }
		}

    #endregion Events

    #region Constructors

		public SearchForm(XmlDataManager dm, Form owner, AuctionSearchPanel sp) : this(dm, owner, sp, new SearchCommand(SearchType.Auction)) { }
		public SearchForm(XmlDataManager dm, Form owner, AuctionSearchPanel sp, SearchCommand command) 
    {
			_dataManager = dm;
			_onSearchBegin = new SearchRetrievalBeginEventHandler(OnSearchBegin);
			_onSearchProgress = new SearchRetrievalProgressEventHandler(OnSearchProgress);
			_onSearchComplete = new SearchRetrievalCompleteEventHandler(OnSearchComplete);
      Owner = owner;

      // Various objects.
      _searchPanel = sp;

      // InitializeUI creates the tabs and panels that the Command setter below relies on, so it
      // must run first.
      InitializeUI();    
			_searchPanel.Dock = DockStyle.Fill;    
			// Add the search panel to the tab that belongs to it.
      _tabSearchForm.Controls.AddRange(
        new Control[] {sp});
      // Assigned through the property so the title and both panels receive the command.
      Command = command;

      // Reading Handle creates the window handle if there is none yet, and BeginInvoke on this
      // form needs one.
      _hWnd = this.Handle;			
		}    

    #endregion Constructors    

    #region Initialization

		private void InitializeUI()
		{
			bool enableThemeing = ToolsOptions.StartupOptions.EnableThemeing;
			_tabCtrl         = new TabControl();    
			_tabPreview      = new ThemedTabPage(enableThemeing);
			_tabSearchForm   = new ThemedTabPage(enableThemeing);
			_tabData         = new ThemedTabPage(enableThemeing);			
			_searchPanel.BackColor = System.Drawing.Color.Transparent;     		
			// Preview panel.
			_webBrowser = new Certes.Windows.Forms.WebBrowser();
			_webBrowser.Dock = DockStyle.Fill;
			_webBrowser.BackColor = System.Drawing.Color.Transparent;			
			// Data panel.
			_dataPanel   = new AuctionResultsPanel();			
			_dataPanel.BackColor = System.Drawing.Color.Transparent;			
			_tabCtrl.Dock = DockStyle.Fill;
			_tabCtrl.TabIndex = 100;
			// Selecting the preview tab, either by the user or through SelectTab, loads the
			// preview through PreviewSearch.
			_tabCtrl.SelectedIndexChanged += new EventHandler(TabCtrl_SelectedIndexChanged);
			_tabSearchForm.Text = _rmIntlResources.GetString("SearchForm.SearchTab");
			_tabSearchForm.DockPadding.All = 10;
			_tabPreview.Text = _rmIntlResources.GetString("SearchForm.PreviewTab");
			_tabData.Text = _rmIntlResources.GetString("SearchForm.DataTab");			
			ClientSize = new System.Drawing.Size(580, 539);
			Icon = (Icon)_rmResources.GetObject("Search.Icon");
			MinimumSize = new System.Drawing.Size(580, 210);
			DockPadding.All = 5;
			// During construction this runs before Command is assigned, so Command is still null
			// here and the Command setter sets the title later.
			if(Command != null)
			{
				this.Text = SearchTypeText;
			}

			_tabCtrl.Controls.AddRange(
				new Control[] 
				{
					_tabSearchForm,
					_tabPreview,
					_tabData
				});
			_tabSearchForm.Controls.AddRange(
				new Control[]
				{
					_searchPanel
				});
			_tabPreview.Controls.AddRange(
				new Control[]
				{
					_webBrowser
				});
			_tabData.Controls.AddRange(
				new Control[]
				{
					_dataPanel
				});
			Controls.AddRange(
				new Control[]
				{
					_tabCtrl
				});
		}

		#endregion Initialization

    #region Public methods

		public void SelectTab(SearchFormTabs tab)
		{
			TabPage activeTab = null;
			// An enum value not listed here leaves activeTab null.
			switch(tab)
			{
        case(SearchFormTabs.SearchParameters):
          activeTab = _tabSearchForm;
          break;
        case(SearchFormTabs.Preview):				
				  activeTab = _tabPreview;
				  break;
			  case(SearchFormTabs.Results):
				  activeTab = _tabData;
				  break;
			}

			_tabCtrl.SelectedTab = activeTab;
		}

    #endregion Public methods

		#region UI Event Handlers

		private void TabCtrl_SelectedIndexChanged(object sender, EventArgs e)
		{ 			
			if(_tabCtrl.SelectedIndex == _tabCtrl.TabPages.IndexOf(_tabPreview))
			{
				PreviewSearch();
			}
		}

		/// <summary>
		/// OnClosing subscribes this after a stop request; the Close call re-enters OnClosing once
		/// the search is no longer running.
		/// </summary>
		private void FormClosing_SearchComplete(object sender, SearchRetrievalEventArgs e)
		{
			this.Close();
		}

		protected override void OnClosing (CancelEventArgs e)
		{
			bool saveSearch = false;
			if(_searchRunning)
			{
        DialogResult result = MessageBox.Show(this, _rmIntlResources.GetString("SearchForm.StopRunningSearchAndClose"), _rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        if(result == DialogResult.Yes)
        {
          // If the search has already reached 100 percent, closing falls through to the save
          // prompt as normal.
          if(PercentComplete != 100)
          {
            // Closing is deferred: the handler closes the form when SearchComplete is next raised,
            // and by then _searchRunning is false. Hiding the control box keeps the user from
            // starting another close in the meantime.
            SearchComplete += new SearchRetrievalCompleteEventHandler(this.FormClosing_SearchComplete);
            StopSearch = true;
            ControlBox = false;
            e.Cancel = true;
            base.OnClosing (e);
            return;
          }
        }
        else
        {
          // Answering No keeps the form open and the search running.
          e.Cancel = true;
          base.OnClosing (e);
          return;
        }
			}
			if(PromptToSaveOnClose)
			{
				saveSearch = _searchPanel.IsDirty;
				if(saveSearch)
				{
					DialogResult result = MessageBox.Show(this, _rmIntlResources.GetString("SearchForm.PromptToSaveChangedSearchOnClose"), _rmIntlResources.GetString("SearchForm.Save"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
					// Yes closes only if the save succeeds, Cancel keeps the form open, and No
					// falls through and closes without saving.
					switch(result)
					{
						case(DialogResult.Yes):
							if(SaveSearch())
							{
                base.OnClosing (e);
                return;
							}
							else
							{
								e.Cancel = true;
								base.OnClosing (e);
                return;
							}
					  case(DialogResult.Cancel):
              e.Cancel = true;
              base.OnClosing (e);
              return;
					}
				}
			}

      base.OnClosing (e);
		}

    #endregion UI Event Handlers

    #region UI Public methods 

    /// <summary>
    /// Only forwards the running state to the search panel; this form's own search is not started
    /// or stopped here.
    /// </summary>
    public void SetApplicationSearchRunningState(bool isRunning)
    {
      _searchPanel.SetSearchRunningState(isRunning);
    }

    public void PreviewSearch()
    {
			 string searchUrl = string.Empty;
			_tabCtrl.SelectedTab = _tabPreview;
			// Only a stored command (nonzero Id) with no unsaved panel edits is previewed;
			// otherwise a placeholder page named in resources is shown.
			if(Command != null && Command.Id != 0 && !_searchPanel.IsDirty)
			{				  
				// The site comes from the EbaySite parameter, converted by ConvertEx.SafeToInt32
				// and cast to EbaySite, and it is set before the first of the command's URLs is
				// read.
				Command.SearchScraperConfig = new ScraperConfig(ScraperType.Search, 
                  (EbaySite)ConvertEx.SafeToInt32(((SearchParameter)Command.Parameters[SearchProperty.EbaySite]).Value));
				searchUrl = Command.Urls[0];
			}
			else
			{
				  searchUrl = _rmIntlResources.GetString("SearchForm.PreviewTab.AboutUrlNoSearch");
			}

      _webBrowser.Navigate(searchUrl);
    }

    public bool SaveSearch()
    {
			SaveSearchForm sf = null;
			DialogResult result = DialogResult.None;
			// Captured before GetSearchCommand so that a failed or cancelled save can restore it
			// and the panel still reports unsaved edits.
			bool dirtyState = _searchPanel.IsDirty;
			// GetSearchCommand fills _searchCommand by reference; a false result leads to the
			// missing-information warning below.
			if(_searchPanel.GetSearchCommand(ref _searchCommand))
			{
				bool saveSuccessful = false;
				// A command with no Id or no name has not been stored yet, so the user names it in
				// SaveSearchForm and AddSearch returns the new Id. Otherwise UpdateSearch rewrites
				// the stored copy.
				if(Command.Id == 0 || Command.Name == null)
				{
					sf = new SaveSearchForm(_dataManager);
					result = sf.ShowDialog(Startup.MainApplicationForm);
					if(result == DialogResult.OK)
					{
						Command.Name = sf.SearchName;
						Command.IsFolder = false;
						Command.Id = _dataManager.AddSearch(Command);
						saveSuccessful = true;
					}
					else
					{
						saveSuccessful = false;
					}
				}
				else
				{
					result = DialogResult.None;
					saveSuccessful = _dataManager.UpdateSearch(Command);
				}

				if(saveSuccessful)
				{
					// Refresh the search command in order to make it "clean".
					Command = _searchCommand;
				}
				else
				{
					_searchPanel.IsDirty = dirtyState;
				}
				return(saveSuccessful);
			}
			else
			{
				MessageBox.Show(this, _rmIntlResources.GetString("SearchForm.SearchInfoMissing"),
				_rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);			
				_searchPanel.IsDirty = dirtyState;
				return(false);
			}
    }

		/// <summary>
		/// Posts the begin notice, takes the panel's command, saves it if it was edited, logs it,
		/// and then starts scraping. Any path that does not start retrieval posts OnSearchComplete
		/// from the finally block, so the form leaves the running state.
		/// </summary>
		public void BeginRunSearch(AuthenticationInfo ai, SearchLocation location)
		{
			bool searchBeginSuccess = false;
			// A form run again starts from 0 before its search thread adds progress; OnSearchBegin resets it too late.
			PercentComplete = 0;
			try
			{
				// BeginInvoke only queues OnSearchBegin, so the checks below run before that
				// handler.
				BeginInvoke(_onSearchBegin, new object[] { this, new SearchRetrievalEventArgs(_searchCommand.Id, _searchCommand.Name, String.Format(_rmIntlResources.GetString("SearchForm.StartingSearch"), _searchCommand.Name), (int)PercentComplete)});
				// A stop request that is already set keeps the search from starting.
				searchBeginSuccess = !_stopSearch;
				if(searchBeginSuccess)
				{
          // Check for search command modifications and launch save dialog
          // if neccessary.
          bool dirtyState = _searchPanel.IsDirty;
					// The dirty flag is restored after GetSearchCommand so the checks below still
					// know whether the panel was edited.
					searchBeginSuccess = _searchPanel.GetSearchCommand(ref _searchCommand);
          _searchPanel.IsDirty = dirtyState;
          if(searchBeginSuccess)
					{
            if(dirtyState)
            {
              // An unstored command must be saved, which includes naming it, before it can run. A
              // stored, edited command runs only if the user agrees to save it, and answering No
              // cancels the run.
              if(Command.Id == 0 || Command.Name == null)
              {
                searchBeginSuccess = SaveSearch();
              }
              else
              {
                DialogResult result = MessageBox.Show(this, _rmIntlResources.GetString("SearchForm.PromptToSaveChangedSearchOnRun"),
				          _rmIntlResources.GetString("Title Caption"), MessageBoxButtons.YesNo,
				          MessageBoxIcon.Warning);
                if(result == DialogResult.Yes)
                {
                  searchBeginSuccess = SaveSearch();
                }
                else
                {
                  searchBeginSuccess = false;
                }
              }
            }
					  if(searchBeginSuccess)
					  {

              _logger.Log(Level.Info, String.Format(_rmResources.GetString("Logging.SearchStart"), _searchCommand.Name, _searchCommand.Id, location));            
              // Each search parameter is logged with its property name and value.
              IDictionaryEnumerator enumerator = _searchCommand.Parameters.GetEnumerator();
              while(enumerator.MoveNext() == true)
              {
                DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                SearchParameter parameter = (SearchParameter)entry.Value;
                _logger.Log(Level.Info, String.Format(_rmResources.GetString("Logging.SearchParameter"), parameter.Property.ToString(), parameter.Value));
              }
              
              // Build the scraper configuration and begin content retrieval.
							ScraperConfig scraperConfig = new ScraperConfig(ScraperType.Search,
                                                        (EbaySite)ConvertEx.SafeToInt32(((SearchParameter)Command.Parameters[SearchProperty.EbaySite]).Value));
				      _contentRetrievalCompleteEventHandler = new ContentRetrievalEventHandler(EndRunSearch);
							_contentRetrievalProgressEventHandler = new ContentRetrievalEventHandler(SearchCommand_Progress);
							_searchCommand.ContentRetrievalComplete += _contentRetrievalCompleteEventHandler;
							_searchCommand.ContentRetrievalProgress += _contentRetrievalProgressEventHandler;				      
	            _searchCommand.BeginScrapeContent(scraperConfig);
							_activeRequests = ToolsOptions.PerformanceOptions.MaxConcurrentRequests;
							double percentStep = CONST_PROGRESS_STEP * CONST_PROGRESS_SEARCH_RETRIEVING_BEGIN_STEPS;
							// With the constants this adds 10 * 1 = 10 percent once scraping has
							// been requested.
							PercentComplete+=percentStep;
							BeginInvoke(_onSearchProgress, new object[] { this, new SearchRetrievalEventArgs(_searchCommand.Id, _searchCommand.Name, String.Format(_rmIntlResources.GetString("SearchForm.RetrievingSearchResults"), _searchCommand.Name), (int)PercentComplete)});
						}
					}
				}
			}
			catch(Exception ex)
			{
				searchBeginSuccess = false;
				// The finally block still posts completion before the exception propagates.
				throw(ex);
			}
			finally
			{
				if(!searchBeginSuccess)
				{
					BeginInvoke(_onSearchComplete, new object[] { this, new SearchRetrievalEventArgs(_searchCommand.Id, _searchCommand.Name, String.Format(_rmIntlResources.GetString("SearchForm.SearchComplete"), _searchCommand.Name), 100)});
				}
			}
		}

    // Single page progress handler.
		private void SearchCommand_Progress(object sender, ContentRetrievalEventArgs e)
		{
			// Each page adds 90 percent divided by MaximumPages(0). With 3 pages each adds 30, so
			// 10 + 30 + 30 + 30 = 100.
			double step = ((CONST_PROGRESS_STEP * CONST_PROGRESS_SEARCH_RETRIEVING_END_STEPS) / _searchCommand.MaximumPages(0));
			PercentComplete+=step;
			BeginInvoke(_onSearchProgress, new object[] { this, new SearchRetrievalEventArgs(_searchCommand.Id, _searchCommand.Name, String.Format(_rmIntlResources.GetString("SearchForm.RetrievingSearchResults"), _searchCommand.Name), (int)PercentComplete)});
		}

    // Search complete handler.
		private void EndRunSearch(object sender, ContentRetrievalEventArgs e)
		{
			// Removes the pair added by BeginRunSearch, so a later run attaches a fresh pair
			// without the old handlers still attached.
			_searchCommand.ContentRetrievalComplete -= _contentRetrievalCompleteEventHandler;
			_searchCommand.ContentRetrievalProgress -= _contentRetrievalProgressEventHandler;
			_activeRequests = 0;
		  _logger.Log(Level.Info, String.Format(_rmResources.GetString("Logging.SearchItemNumberRetrievalComplete"), _searchCommand.SearchResultsList.Count));
			// Completion is posted with 100 percent, and OnSearchComplete also sets the property
			// to 100.
			BeginInvoke(_onSearchComplete, new object[] { this, new SearchRetrievalEventArgs(_searchCommand.Id, _searchCommand.Name, String.Format(_rmIntlResources.GetString("SearchForm.SearchComplete"), _searchCommand.Name), 100)});
		}

		private bool IsServicePointLimitExceeded(System.Collections.ArrayList servicePoints)
		{
			bool detected = false;
			foreach(ServicePoint sp in servicePoints)
			{
				// Returns true at the first service point whose current connections have reached
				// its limit; an empty list gives false.
				if(sp.CurrentConnections >= sp.ConnectionLimit)
				{
					detected = true;
					break;
				}
			}

			return(detected);
		}

		// StartAbortRetrievalTimer, AbortRetrieval_Tick and StopAbortRetrievalTimer
		// together implement a timeout for resetting _activeRequests to 0.
		private Timer StartAbortRetrievalTimer(int time)
		{
			// This is a Windows Forms timer, so Tick runs on the UI thread.
			Timer t = new Timer();
			t.Interval = time;
			t.Tick += new EventHandler(AbortRetrieval_Tick);
			t.Start();
			return(t);
		}

		private void AbortRetrieval_Tick(object sender, EventArgs e)
		{
			if(sender is Timer)
			{
				// The first tick stops the timer and clears _activeRequests, so the timeout fires
				// once.
				StopAbortRetrievalTimer((System.Windows.Forms.Timer)sender);
			}
		}

		private void StopAbortRetrievalTimer(Timer timer)
		{
			timer.Stop();
			// Removing a newly created delegate works because delegates compare equal by target
			// and method.
			timer.Tick -= new EventHandler(AbortRetrieval_Tick);
			_activeRequests = 0;
		}
    #endregion UI Public methods

		#region Layout

		protected override void OnLayout (LayoutEventArgs e)
		{

      // Width and height are checked separately, and each one grows back to MinimumSize before the
      // base layout runs.
      if(Bounds.Width < MinimumSize.Width) Size = new Size(MinimumSize.Width, Size.Height);
      if(Bounds.Height < MinimumSize.Height) Size = new Size(Size.Width, MinimumSize.Height);
			
			base.OnLayout (e);
		}

		#endregion Layout
	}
}
