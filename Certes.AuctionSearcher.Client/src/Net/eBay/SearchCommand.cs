/*
 * Runs a saved auction or seller search against one or more configured search URLs and gathers the
 * scraped listings into a shared DataTable. BeginScrapeContent clears the results and starts a
 * worker thread. For each base URL built by Urls, that thread fetches the first page synchronously
 * to learn the total result count, then issues the remaining pages as asynchronous requests,
 * throttled by a shared in-flight counter. The nested SearchPage downloads one page and turns each
 * matched item block into an Item using regex settings from the ScraperConfig. ScrapeContent
 * copies those items into the sorted list and table under a lock, with progress raised after each
 * page and completion raised once every URL is drained.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;

using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.ResX;
using Certes.Diagnostics;
using Certes.Util;

namespace Certes.AuctionSearcher.Client.Net.eBay
{
	public class SearchCommand
	{
		#region declarations
		/// <summary>
		/// Keys into ScraperConfig.MetaConfigs for auction searches. Each MetaConfig value is a
		/// string array with one entry per base URL, so the same index selects matching entries
		/// across all of these arrays.
		/// </summary>
		const string CONFIG_AUCTION_SEARCH_BASE_URL = "AUCTION_SEARCH_BASE_URL";
		const string CONFIG_AUCTION_QS_PAGE = "AUCTION_QS_PAGE";
		const string CONFIG_AUCTION_QS_TITLE = "AUCTION_QS_TITLE";
		const string CONFIG_AUCTION_QS_CATEGORY = "AUCTION_QS_CATEGORY";
		const string CONFIG_AUCTION_QS_MINPRICE = "AUCTION_QS_MINPRICE";
		const string CONFIG_AUCTION_QS_MAXPRICE = "AUCTION_QS_MAXPRICE";
		const string CONFIG_AUCTION_QS_SELLERID = "AUCTION_QS_SELLERID";
		const string CONFIG_AUCTION_QS_SEARCHTITLEANDDESCRIPTION = "AUCTION_QS_SEARCHTITLEANDDESCRIPTION";
		const string CONFIG_AUCTION_QS_ITEMSPERPAGE = "AUCTION_QS_ITEMSPERPAGE";
		const string CONFIG_AUCTION_QS_ITEMSPERPAGE_VALUE = "AUCTION_QS_ITEMSPERPAGE_VALUE";
		const string CONFIG_AUCTION_MAXPAGES = "AUCTION_MAXPAGES";

		/// <summary>
		/// Seller-search counterparts of the auction keys above, indexed the same way by base URL
		/// position.
		/// </summary>
		const string CONFIG_SELLER_SEARCH_BASE_URL = "SELLER_SEARCH_BASE_URL";
		const string CONFIG_SELLER_QS_PAGE = "SELLER_QS_PAGE";
		const string CONFIG_SELLER_QS_SELLERID = "SELLER_QS_SELLERID";
		const string CONFIG_SELLER_QS_ITEMSPERPAGE = "SELLER_QS_ITEMSPERPAGE";
		const string CONFIG_SELLER_QS_ITEMSPERPAGE_VALUE = "SELLER_QS_ITEMSPERPAGE_VALUE";
		const string CONFIG_SELLER_MAXPAGES = "SELLER_MAXPAGES";

		/// <summary>
		/// Its whole string array is passed to DateTime.ParseExact as the list of accepted formats,
		/// not indexed per URL.
		/// </summary>
		const string CONFIG_DATE_FORMAT = "DATE_FORMAT";

		/// <summary>
		/// Markers that identify the day, hour and minute parts of a time-remaining text; only
		/// element 0 of each array is read.
		/// </summary>
		const string CONFIG_TIME_REMAINING_DAYS = "TIME_REMAINING_DAYS";
		const string CONFIG_TIME_REMAINING_HOURS = "TIME_REMAINING_HOURS";
		const string CONFIG_TIME_REMAINING_MINS = "TIME_REMAINING_MINS";

		private int _id = 0;
		private string _name  = null;
		private bool _isFolder = false;
		private SearchType _searchType = SearchType.UNINITIALIZED;
		private SearchParameterCollection _parameters = null;
		/// <summary>
		/// Used as a set of item numbers already added (values are null), so a listing found on
		/// several pages or URLs yields one row; it is also the lock object for the table.
		/// </summary>
		private SortedList _slSearchResults = new SortedList();
		/// <summary>
		/// Columns are rebuilt by InitializeSearchResults at the start of every run, and rows are
		/// added only through AddSearchResult.
		/// </summary>
		private DataTable _dtSearchResults = new DataTable();

		/// <summary>
		/// Count of page requests started but not yet processed; it is raised on the search thread
		/// and lowered in ScrapeContent, and both the throttle loop and the final drain loop read
		/// it.
		/// </summary>
		private int _activeRequests = 0;
		/// <summary>
		/// Stays UNINITIALIZED unless a page reports failure; the completion event treats
		/// UNINITIALIZED as success.
		/// </summary>
		private ContentRetrievalFailure _failureReason = ContentRetrievalFailure.UNINITIALIZED;
        private ScraperConfig _config = null;
		private XmlDataManager _dataManager = null;

        private ResourceManager _rmResources = ResourceLoader.Resources;
		#endregion

		/// <summary>
		/// Stores the config, resets failure state and results, then returns at once while a
		/// background thread does the work; the outcome arrives through ContentRetrievalComplete,
		/// raised on that worker thread.
		/// </summary>
		public void BeginScrapeContent(ScraperConfig config)
		{
			this._config = config;
			_failureReason = ContentRetrievalFailure.UNINITIALIZED;
			// Clearing happens before the thread starts, so the table is empty when the first rows
			// arrive; a second call while a run is active would clear results the earlier run is
			// still writing.
			InitializeSearchResults();

			Thread thread = null;
			// Both valid search types run the same worker; the switch only rejects an unset or
			// unknown type before any thread is created.
			switch(_searchType) 
			{
				case SearchType.Auction:
                    thread = new Thread(new ThreadStart(BeginScrapeSearchPages));
					break;

				case SearchType.Seller:
                    thread = new Thread(new ThreadStart(BeginScrapeSearchPages));
					break;

				default:
					throw new InvalidEnumArgumentException(string.Format("_searchType must be set in order to BeginScrapeContent.  The current value of '{0}' is invalid.", _searchType));
			}
			thread.Start();
		}

        /// <summary>
        /// Worker loop: for each base URL it computes how many pages to fetch, requests them with
        /// bounded concurrency, waits until all are processed, and then moves the remaining result
        /// allowance on to the next URL.
        /// </summary>
        private void BeginScrapeSearchPages()
        {
            string[] urlArray = Urls;

            // Converts the MaxResults parameter to an int; a missing parameter or non-numeric
            // value makes this throw on the worker thread.
            int maxResults = Convert.ToInt32(((SearchParameter)Parameters[SearchProperty.MaxResults]).Value);

            // When CheckAlreadyAuthenticated returns false, the request is capped at 300 results
            // across all URLs together.
            if (!Startup.MainApplicationForm.CheckAlreadyAuthenticated())
                maxResults = Math.Min(maxResults, 300);

            for (int i = 0; i < urlArray.Length; i++)
            {
                if (maxResults > 0)
                {
                    // Initial request to determine total number of pages
                    SearchPage page = new SearchPage(urlArray[i], this._config);
                    // Up to five synchronous attempts are made; if every attempt fails, page keeps
                    // null content and the code continues with it.
                    for (int j = 0; j < 5; j++)
                    {
                        if (page.RequestContent())
                            break;
                    }
                    // The most results the site config allows for this URL, for example 100 pages
                    // times 50 items gives 5000.
                    int maxResultsFromSearch = MaximumPages(i) * ItemsPerPage(i);
                    int totalResults = GetTotalResults(page);
                    // Takes the smallest of the user limit, the config limit and the site total,
                    // divides by items per page and adds one page. Example: limits 300 and 5000,
                    // total 120, 50 per page gives 120 / 50 = 2, plus 1, so 3 pages.
                    int maxPages = (Math.Min(Math.Min(maxResults, maxResultsFromSearch), totalResults) / ItemsPerPage(i)) + 1;

                    // Looks up the shared connection manager for this host so its connection limit
                    // can be raised for the parallel requests below.
                    ServicePoint sp = System.Net.ServicePointManager.FindServicePoint(new System.Uri(urlArray[i]));

                    // The configured concurrency is both the in-flight cap used by the wait loop
                    // and the amount added to the host connection limit.
                    int increment = Certes.AuctionSearcher.Client.UI.ToolsOptions.PerformanceOptions.MaxConcurrentRequests;
                    sp.ConnectionLimit += increment;

                    // Request remaining pages
                    for (int j = 0; j < maxPages; j++)
                    {
                        // The counter is raised before waiting, so it already includes this
                        // request; with a cap of 4, a fifth request waits until the count falls
                        // back to 4.
                        Interlocked.Increment(ref _activeRequests);
                        // Busy-waits in 50 ms steps until both the in-flight count and the host's
                        // open connections are under their limits.
                        while (_activeRequests > increment || sp.CurrentConnections >= sp.ConnectionLimit)
                        {
                            Thread.Sleep(50);
                        }
                        // Page 0 was already downloaded by the first request, so it is only parsed
                        // here, and that parse also lowers the counter for it.
                        if (j == 0)
                        {
                            ScrapeContent(page);
                        }
                        else
                        {
                            // Later pages append a page querystring to the base URL and run
                            // asynchronously; EndScrapeSearchPage handles each one on completion.
                            SearchPage tempPage = new SearchPage(urlArray[i] + GetQuerystringForPage(i, j), this._config);
                            tempPage.ContentRetrievalComplete += new eBay.ContentRetrievalEventHandler(EndScrapeSearchPage);
                            tempPage.BeginRequestContent();
                        }
                    }

                    // Waits for every asynchronous page of this URL to be processed, so the
                    // connection limit is restored and the allowance is computed only after this
                    // URL's rows are in.
                    while (_activeRequests > 0)
                    {
                        Thread.Sleep(500);
                    }

                    // Undoes the increase made above so repeated runs do not keep raising the host
                    // limit.
                    sp.ConnectionLimit -= increment;

                    // Carries the unused allowance to the next base URL: the limit minus what this
                    // source could give (the lower of its total and what was requested here),
                    // floored at zero. Example: limit 300, total 120, 3 pages of 50 requested:
                    // 300 - 120 leaves 180 for the next URL.
                    maxResults = Math.Max(0, maxResults - Math.Min(totalResults, maxPages * ItemsPerPage(i)));
                }
            }
            // Success is reported only if no page set a failure reason, and the filled table is
            // passed along in the event arguments.
            OnContentRetrievalComplete(new eBay.ContentRetrievalEventArgs(_failureReason == eBay.ContentRetrievalFailure.UNINITIALIZED, _dtSearchResults, _failureReason));
            return;
        }

		#region properties

        /// <summary>
        /// Write-only; it sets the same config field that BeginScrapeContent overwrites with its
        /// argument.
        /// </summary>
        public ScraperConfig SearchScraperConfig { set { this._config = value; } }

		public int Id { get { return _id; } set { _id = value; } }

		public string Name { get { return _name; } set { _name = value; } }

		public bool IsFolder { get { return _isFolder; } set { _isFolder = value; } }

		public SearchType SearchType { get { return _searchType; } set { _searchType = value; } }

		public SearchParameterCollection Parameters { get { return _parameters; } set { _parameters = value; } }
 
		/// <summary>
		/// Exposes the live list that background threads add to while a run is in progress.
		/// </summary>
		public SortedList SearchResultsList { get { return _slSearchResults; } }

		/// <summary>
		/// Exposes the live table, which gets rows from worker and callback threads during a run.
		/// </summary>
		public DataTable SearchResultsTable { get { return _dtSearchResults; } }

		public XmlDataManager DataManager { set { _dataManager = value; } }

		#endregion

		#region constructors

		/// <summary>
		/// Builds a fresh parameter collection for the given search type; id, name and folder flag
		/// keep their defaults.
		/// </summary>
		public SearchCommand(SearchType type)
		{
			_searchType = type;
			_parameters = new SearchParameterCollection(SearchType);
		}

		/// <summary>
		/// Takes the given parameter collection as is, so later changes to that collection are seen
		/// by this command.
		/// </summary>
		public SearchCommand(int id, string name, bool isFolder, SearchType type, SearchParameterCollection parameters)
		{
			_id = id;
			_name = name;
			_isFolder = isFolder;
			_searchType = type;
			_parameters = parameters;
		}

		#endregion

		/// <summary>
		/// Produces a multi-line dump of the fields followed by one indented line per search
		/// parameter; a null Name prints as empty text.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Concat("Id          : ", Id.ToString(), Environment.NewLine));
			sb.Append(string.Concat("Name        : ", Name != null ? Name : string.Empty, Environment.NewLine));
			sb.Append(string.Concat("IsFolder    : ", IsFolder.ToString(), Environment.NewLine));
			sb.Append(string.Concat("SearchType  : ", SearchType.ToString(), Environment.NewLine));
			sb.Append(string.Concat("SearchParameters ------", Environment.NewLine));
			foreach (DictionaryEntry de in Parameters)
			{
				SearchParameter searchParameter = (SearchParameter)de.Value;
				sb.Append(string.Concat("   ", searchParameter.Property, " : ", searchParameter.Value, Environment.NewLine));
			}
			return sb.ToString();
		}

		#region scraping methods
		/// <summary>
		/// Builds one search URL per entry in the base-URL config array for the current type; for
		/// any other type it returns null.
		/// </summary>
		public string[] Urls
		{
			get 
			{
				int itemCount = 0;
				string[] urlArray = null;
				switch(_searchType) 
				{
                    case SearchType.Auction:
                        itemCount = ((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_SEARCH_BASE_URL]).Value.Length;
                        urlArray = new string[itemCount];
                        for (int i = 0; i < itemCount; i++)
                        {
                            urlArray[i] = ConstructSearchUrlAuction(i);
                        }
                        break;

                    case SearchType.Seller:
                        itemCount = ((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_SEARCH_BASE_URL]).Value.Length;
                        urlArray = new string[itemCount];
                        for (int i = 0; i < itemCount; i++)
                        {
                            urlArray[i] = ConstructSearchUrlSeller(i);
                        }
                        break;
				}
				return urlArray;
			}
		}

		/// <summary>
		/// Reads the per-URL page size for the current type from config and converts it with
		/// SafeToInt32; an unset type throws.
		/// </summary>
		public int ItemsPerPage(int index)
		{
			int retVal = 0;
			switch (_searchType)
			{
				case SearchType.Auction:
					retVal = ConvertEx.SafeToInt32(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_ITEMSPERPAGE_VALUE]).Value[index]);
					break;

				case SearchType.Seller:
					retVal = ConvertEx.SafeToInt32(((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_QS_ITEMSPERPAGE_VALUE]).Value[index]);
					break;

				default:
					throw new InvalidEnumArgumentException(string.Format("_searchType must be set in order to get ItemsPerPage.  The current value of '{0}' is invalid.", _searchType));
			}
			return retVal;
		}

		/// <summary>
		/// Reads the per-URL page cap for the current type from config; BeginScrapeSearchPages
		/// multiplies it by ItemsPerPage to get the site's result ceiling.
		/// </summary>
		public int MaximumPages(int index)
		{
			int retVal = 0;
			switch (_searchType)
			{
				case SearchType.Auction:
					retVal = ConvertEx.SafeToInt32(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_MAXPAGES]).Value[index]);
					break;

				case SearchType.Seller:
					retVal = ConvertEx.SafeToInt32(((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_MAXPAGES]).Value[index]);
					break;

				default:
					throw new InvalidEnumArgumentException(string.Format("_searchType must be set in order to get MaximumPages.  The current value of '{0}' is invalid.", _searchType));
			}
			return retVal;
		}

		/// <summary>
		/// Builds a seller URL from the base URL, the items-per-page fragment with its value filled
		/// into the {0} slot, and a seller fragment for each Seller parameter.
		/// </summary>
		private string ConstructSearchUrlSeller(int index)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_SEARCH_BASE_URL]).Value[index]);
            sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_QS_ITEMSPERPAGE]).Value[index],
                ((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_QS_ITEMSPERPAGE_VALUE]).Value[index]));

			// Any parameter other than Seller is ignored when building a seller URL.
			foreach (DictionaryEntry de in _parameters)
			{
				SearchParameter searchParameter = (SearchParameter)de.Value;
				SearchProperty sp = searchParameter.Property;
				if (sp == SearchProperty.Seller)
				{
                    sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_QS_SELLERID]).Value[index], searchParameter.Value));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds an auction URL from the base URL, the items-per-page fragment, then one formatted
		/// fragment per supported parameter, in the order the parameter collection enumerates them.
		/// </summary>
		private string ConstructSearchUrlAuction(int index)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_SEARCH_BASE_URL]).Value[index]);
			// The items-per-page fragment is a format string whose {0} is filled with the
			// page-size value at the same index.
			sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_ITEMSPERPAGE]).Value[index],
				((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_ITEMSPERPAGE_VALUE]).Value[index]));

			foreach (DictionaryEntry de in _parameters)
			{
				SearchParameter searchParameter = (SearchParameter)de.Value;
				SearchProperty sp = searchParameter.Property;
				switch (sp)
				{
					case SearchProperty.Category:
                        sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_CATEGORY]).Value[index], searchParameter.Value));
						break;

					case SearchProperty.MinPrice:
                        sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_MINPRICE]).Value[index], searchParameter.Value));
						break;

					case SearchProperty.MaxPrice:
                        sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_MAXPRICE]).Value[index], searchParameter.Value));
						break;

					case SearchProperty.Title:
                        sb.Append(string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_TITLE]).Value[index], searchParameter.Value));
						break;

					// This fragment takes no value; it is appended as is, and only when the
					// parameter converts to true.
					case SearchProperty.SearchTitleAndDescription:
						if (ConvertEx.SafeToBoolean(searchParameter.Value))
						{
                            sb.Append(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_SEARCHTITLEANDDESCRIPTION]).Value[index]);
						}
						break;

					// Seller, Completed and any other properties add nothing to an auction URL.
					case SearchProperty.Seller:
						break;

					case SearchProperty.Completed:
						break;

					default:
						break;
				}
			}
			return sb.ToString();
		}
	
		private void EndScrapeSearchPage(object sender, ContentRetrievalEventArgs e)
		{
			// A page that failed makes the whole retrieval report that failure.
			if (!e.RetreivalSuccess)
				_failureReason = e.FailureReason;
			// ScrapeContent runs even for a failed page, because it is what lowers the in-flight
			// counter; skipping it would leave the drain loop in BeginScrapeSearchPages waiting
			// forever.
			ScrapeContent((SearchPage)sender);
		}

		/// <summary>
		/// Runs on the search thread for page 0 and on thread-pool callbacks for the other pages,
		/// so AddSearchResult locks the list and table.
		/// </summary>
		private void ScrapeContent(SearchPage page)
		{
			// Items is null when the page was never parsed, for example after every synchronous
			// attempt failed, so no rows are added but the counter is still lowered below.
			if (page.Items != null)
			{
				foreach (Item item in page.Items)
				{
					AddSearchResult(item.ItemNumber, item.Title, item.Price, item.Bids, item.EndDate.ToString(), item.SubTitle, item.HasPic, item.IsGift, item.AcceptsPayPal, item.HasPayPalBuyerProtection, item.HasBuyItNow);
				}
			}
			// This decrement pairs with the increment made before each request in
			// BeginScrapeSearchPages.
			Interlocked.Decrement(ref _activeRequests);
			// A progress event carries no data, only the signal that one more page finished.
			OnContentRetrievalProgress(new ContentRetrievalEventArgs(true, null, ContentRetrievalFailure.UNINITIALIZED));
			Application.DoEvents();
		}

        /// <summary>
        /// Holds one search-results page: it downloads the HTML, picks the JS or HTML regex set,
        /// and parses each item block into an Item.
        /// </summary>
        private class SearchPage
        {
            readonly string _url = null;

            string _content = null;
            /// <summary>
            /// Replaced with a new list on each parse, and stays null until a download succeeds.
            /// </summary>
            private ArrayList _items;
            private ScraperConfig _config = null;
            private ResourceManager _rmResources = ResourceLoader.Resources;
            public event ContentRetrievalEventHandler ContentRetrievalComplete;
            /// <summary>
            /// Raised from the asynchronous callback thread; SearchCommand uses it to reach
            /// EndScrapeSearchPage.
            /// </summary>
            protected virtual void OnContentRetrievalComplete(ContentRetrievalEventArgs e)
            {
                if (ContentRetrievalComplete != null)
                    ContentRetrievalComplete(this, e);
            }

            #region public properties

            public string Content
            {
                get { return _content; }
            }

            public string Url
            {
                get { return _url; }
            }

            public ArrayList Items
            {
                get { return _items; }
            }

            #endregion

            public SearchPage(string url, ScraperConfig config)
            {
                _config = config;
                _url = url;
            }

            /// <summary>
            /// Starts the download without blocking; EndRequestContent receives the request object
            /// through the async state.
            /// </summary>
            public void BeginRequestContent()
            {
                HttpWebRequest request = Scraper.CreateHttpWebRequest(this._config.Site, Url);
                request.BeginGetResponse(new AsyncCallback(EndRequestContent), request);
            }

            /// <summary>
            /// Completes the asynchronous download, parses it, and raises ContentRetrievalComplete
            /// whether it succeeds or fails.
            /// </summary>
            private void EndRequestContent(IAsyncResult ar)
            {
                bool contentRetrieved = false;
                ContentRetrievalFailure failureMode = ContentRetrievalFailure.UNINITIALIZED;
                try
                {
                    HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                    // The response is closed once read, so its connection is released.
                    WebResponse response = request.EndGetResponse(ar);
                    StreamReader s = new StreamReader(response.GetResponseStream());
                    _content = s.ReadToEnd();
                    response.Close();
                    contentRetrieved = true;
                    if (contentRetrieved)
                    {
                        // Parsing happens inside the try, so an error while scraping is caught and
                        // reported like a download failure.
                        ScrapeContent();
                    }
                }
                catch (Exception e)
                {
                    contentRetrieved = false;
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    // Network errors are reported as WEB_EXCEPTION_OCCURRED; any other error,
                    // including a parse error, as SCRAPER_EXCEPTION_OCCURRED.
                    failureMode = (e is WebException) ? ContentRetrievalFailure.WEB_EXCEPTION_OCCURRED : ContentRetrievalFailure.SCRAPER_EXCEPTION_OCCURRED;
                }
                finally
                {
                    // Raising the event in finally makes sure the handler, and so the counter
                    // decrement, runs on every path.
                    OnContentRetrievalComplete(new ContentRetrievalEventArgs(contentRetrieved, _content, failureMode));
                }
            }

            /// <summary>
            /// Synchronous download and parse that catches every exception and returns false, so
            /// the caller can retry.
            /// </summary>
            public bool RequestContent()
            {
                bool retVal = false;
                try
                {
                    HttpWebRequest request = Scraper.CreateHttpWebRequest(this._config.Site, Url);
                    using (WebResponse response = request.GetResponse())
                        _content = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    retVal = true;
                    if (retVal)
                    {
                        ScrapeContent();
                    }
                }
                catch (Exception exception)
                {
                    System.Diagnostics.Trace.WriteLine(exception.Message);
                    retVal = false;
                }
                return retVal;
            }

            /// <summary>
            /// Decides which of the two regex families applies to this page by checking the content
            /// for a configured value.
            /// </summary>
            private bool IsJs()
            {
                MethodConfigValueExists method = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchResultsGetIsJs];
                return Scraper.CheckForValue(_content, method.RegEx, method.NamedCapture[0], method.CaptureValue[0], method.CaptureValueShouldExist[0]);
            }

            /// <summary>
            /// Runs the item-block regex over the whole page. The returned list holds one entry for
            /// the single named capture, whose value is an ArrayList of the matched blocks.
            /// </summary>
            private SortedList GetItemContent(bool isJs)
            {
                MethodConfigValue method = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetItemContentJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetItemContentHtml];
                return Scraper.GetValues(_content, new Type[] { typeof(string) }, method.RegEx, new string[] { method.NamedCapture[0] }, new object[] { null }, this._config.Site);
            }

            /// <summary>
            /// Extracts the item number from one item block and HTML-decodes it; the title and
            /// subtitle getters below follow the same steps with their own patterns.
            /// </summary>
            private string GetItemNumber(bool isJs, string content)
            {
                MethodConfigValue method = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetItemNumberJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetItemNumberHtml];
                string retVal = Convert.ToString(Scraper.GetValue(content, typeof(string), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                return System.Web.HttpUtility.HtmlDecode(retVal);
            }

            private string GetTitle(bool isJs, string content)
            {
                MethodConfigValue method = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetTitleJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetTitleHtml];
                string retVal = Convert.ToString(Scraper.GetValue(content, typeof(string), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                return System.Web.HttpUtility.HtmlDecode(retVal);
            }

            private string GetSubTitle(bool isJs, string content)
            {
                MethodConfigValue method = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetSubTitleJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetSubTitleHtml];
                string retVal = Convert.ToString(Scraper.GetValue(content, typeof(string), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                return System.Web.HttpUtility.HtmlDecode(retVal);
            }

            /// <summary>
            /// Extracts the bid count as an int; the price getter below does the same with a
            /// double.
            /// </summary>
            private int GetBids(bool isJs, string content)
            {
                MethodConfigValue method = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetBidsJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetBidsHtml];
                return ConvertEx.SafeToInt32(Scraper.GetValue(content, typeof(int), method.RegEx, method.NamedCapture[0], null, this._config.Site));
            }

            private double GetPrice(bool isJs, string content)
            {
                MethodConfigValue method = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetPriceJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetPriceHtml];
                return ConvertEx.SafeToDouble(Scraper.GetValue(content, typeof(double), method.RegEx, method.NamedCapture[0], null, this._config.Site));
            }

            /// <summary>
            /// JS pages carry separate date and time text that is parsed against the configured
            /// formats, while HTML pages carry a time-remaining text that is added to the current
            /// time.
            /// </summary>
            private DateTime GetEndDate(bool isJs, string content)
            {
                DateTime retVal;
                MethodConfigValue methodDate = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetEndsDateJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetEndsDateHtml];
                MethodConfigValue methodTime = isJs ? (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetEndsTimeJs] : (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetEndsTimeHtml];
                string endDate = Convert.ToString(Scraper.GetValue(content, typeof(string), methodDate.RegEx, methodDate.NamedCapture[0], null, this._config.Site));
                string endTime = Convert.ToString(Scraper.GetValue(content, typeof(string), methodTime.RegEx, methodTime.NamedCapture[0], null, this._config.Site));
                if (isJs)
                {
                    string[] dateTimeformats = ((MetaConfig)_config.MetaConfigs[CONFIG_DATE_FORMAT]).Value;
                    try
                    {
                        DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
                        // The trimmed date and time are joined with no separator, so the
                        // configured formats must match the joined text.
                        retVal = DateTime.ParseExact(endDate.Trim() + endTime.Trim(), dateTimeformats, dtFormat, DateTimeStyles.AllowWhiteSpaces);
                        // A January date in the current year while today is in December is taken
                        // as next year, so an end date just past New Year is not placed almost a
                        // year in the past.
                        if (retVal.Month == 1 && DateTime.Today.Month == 12 && retVal.Year == DateTime.Today.Year) retVal = retVal.AddYears(1);
                    }
                    catch
                    {
                        // Any parse failure yields DateTime.MinValue rather than an exception.
                        retVal = DateTime.MinValue;
                    }
                }
                else
                {
                    // The HTML text is decoded before parsing, so entities between the numbers and
                    // markers become plain characters.
                    retVal = ConvertTimeRemainingToDateTime(System.Web.HttpUtility.HtmlDecode(endDate));
                }
                return retVal;
            }

            /// <summary>
            /// For JS pages a captured integer above zero means true; for HTML pages the presence
            /// check set up in config decides. The other flag getters below follow the same
            /// pattern.
            /// </summary>
            private bool GetAcceptsPayPal(bool isJs, string content)
            {
                bool retVal = false;
                if (isJs)
                {
                    MethodConfigValue method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetAcceptsPayPalJs];
                    int integerValue = ConvertEx.SafeToInt32(Scraper.GetValue(content, typeof(int), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                    retVal = (integerValue > 0);
                }
                else
                {
                    MethodConfigValueExists method = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchGetAcceptsPayPalHtml];
                    retVal = Scraper.CheckForValue(content, method.RegEx, method.NamedCapture[0], method.CaptureValue[0], method.CaptureValueShouldExist[0]);
                }
                return retVal;
            }

            private bool GetHasPayPalBuyerProtection(bool isJs, string content)
            {
                bool retVal = false;
                if (isJs)
                {
                    MethodConfigValue method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetHasPayPalBuyerProtectionJs];
                    int integerValue = ConvertEx.SafeToInt32(Scraper.GetValue(content, typeof(int), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                    retVal = (integerValue > 0);
                }
                else
                {
                    MethodConfigValueExists method = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchGetHasPayPalBuyerProtectionHtml];
                    retVal = Scraper.CheckForValue(content, method.RegEx, method.NamedCapture[0], method.CaptureValue[0], method.CaptureValueShouldExist[0]);
                }
                return retVal;
            }

            /// <summary>
            /// For JS pages a captured value above zero means Buy It Now; otherwise the sale-type
            /// check is tried as a fallback.
            /// </summary>
            private bool GetHasBuyItNow(bool isJs, string content)
            {
                bool retVal = false;
                if (isJs)
                {
                    MethodConfigValue method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetHasBuyItNowJs];
                    double doubleValue = ConvertEx.SafeToInt32(Scraper.GetValue(content, typeof(double), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                    retVal = (doubleValue > 0.0);
                    if (retVal == false)
                    {
                        // Only reached when the numeric value was zero or absent, so either source
                        // can set the flag.
                        MethodConfigValueExists methodSaleType = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchGetSaleTypeJs];
                        retVal = Scraper.CheckForValue(content, methodSaleType.RegEx, methodSaleType.NamedCapture[0], methodSaleType.CaptureValue[0], methodSaleType.CaptureValueShouldExist[0]);
                    }
                }
                else
                {
                    MethodConfigValueExists method = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchGetHasBuyItNowHtml];
                    retVal = Scraper.CheckForValue(content, method.RegEx, method.NamedCapture[0], method.CaptureValue[0], method.CaptureValueShouldExist[0]);

                }
                return retVal;
            }

            private bool GetHasPic(bool isJs, string content)
            {
                bool retVal = false;
                if (isJs)
                {
                    MethodConfigValue method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetHasPicJs];
                    int integerValue = ConvertEx.SafeToInt32(Scraper.GetValue(content, typeof(int), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                    retVal = (integerValue > 0);
                }
                else
                {
                    MethodConfigValueExists method = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchGetHasPicHtml];
                    retVal = Scraper.CheckForValue(content, method.RegEx, method.NamedCapture[0], method.CaptureValue[0], method.CaptureValueShouldExist[0]);
                }
                return retVal;
            }

            private bool GetIsGift(bool isJs, string content)
            {
                bool retVal = false;
                if (isJs)
                {
                    MethodConfigValue method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchGetIsGiftJs];
                    int integerValue = ConvertEx.SafeToInt32(Scraper.GetValue(content, typeof(int), method.RegEx, method.NamedCapture[0], null, this._config.Site));
                    retVal = (integerValue > 0);
                }
                else
                {
                    MethodConfigValueExists method = (MethodConfigValueExists)_config.MethodConfigs[ScraperServices.SearchGetIsGiftHtml];
                    retVal = Scraper.CheckForValue(content, method.RegEx, method.NamedCapture[0], method.CaptureValue[0], method.CaptureValueShouldExist[0]);
                }
                return retVal;
            }

            /// <summary>
            /// Rebuilds the item list from the current content and returns true on every path that
            /// does not throw; exceptions from the regex helpers reach the caller.
            /// </summary>
            private bool ScrapeContent()
            {
                // Clearing first means a parse that finds no blocks leaves an empty list rather
                // than the items of an earlier parse.
                _items = new ArrayList();

                bool isJs = IsJs();

                SortedList itemContents = GetItemContent(isJs);

                if (itemContents != null)
                {
                    // Every field of one Item is taken from the same item block, so items never
                    // mix values from neighbouring listings.
                    for (int i = 0; i < ((ArrayList)itemContents.GetByIndex(0)).Count; i++)
                    {
                        string content = ((ArrayList)itemContents.GetByIndex(0))[i].ToString();
                        Item item = new Item();
                        item.ItemNumber = GetItemNumber(isJs, content);
                        item.Title = GetTitle(isJs, content);
                        item.SubTitle = GetSubTitle(isJs, content);
                        item.Bids = GetBids(isJs, content);
                        item.Price = GetPrice(isJs, content);
                        item.EndDate = GetEndDate(isJs, content);
                        item.AcceptsPayPal = GetAcceptsPayPal(isJs, content);
                        item.HasPayPalBuyerProtection = GetHasPayPalBuyerProtection(isJs, content);
                        item.HasBuyItNow = GetHasBuyItNow(isJs, content);
                        item.HasPic = GetHasPic(isJs, content);
                        item.IsGift = GetIsGift(isJs, content);
                        _items.Add(item);
                    }
                }

                return true;
            }

            /// <summary>
            /// Adds each day, hour and minute amount found in the text to the current time; for
            /// example, two days and five hours left ends two days and five hours after now.
            /// </summary>
            private DateTime ConvertTimeRemainingToDateTime(string timeRemaining)
            {
                string dayMarker = ((MetaConfig)_config.MetaConfigs[CONFIG_TIME_REMAINING_DAYS]).Value[0];
                string hourMarker = ((MetaConfig)_config.MetaConfigs[CONFIG_TIME_REMAINING_HOURS]).Value[0];
                string minuteMarker = ((MetaConfig)_config.MetaConfigs[CONFIG_TIME_REMAINING_MINS]).Value[0];

                // The result is relative to the moment of parsing, so the same listing scraped
                // later gets a later end date.
                DateTime endDate = DateTime.Now;

                // edge-case - caused by anomalous formatting changes by ebay
                timeRemaining = timeRemaining.Replace(dayMarker, dayMarker + " ");
                timeRemaining = timeRemaining.Replace(hourMarker, hourMarker + " ");
                timeRemaining = timeRemaining.Replace(minuteMarker, minuteMarker + " ");

                try
                {
                    // Split with no arguments splits on whitespace; the empty pieces created by
                    // the inserted spaces match no marker and are skipped.
                    foreach (string value in timeRemaining.ToLower().Split())
                    {
                        if (value.ToLower().EndsWith(dayMarker))
                        {
                            // The number is the text before the first occurrence of the marker
                            // within that word.
                            endDate = endDate.AddDays(ConvertEx.SafeToInt32(value.Substring(0, value.IndexOf(dayMarker))));
                        }
                        else if (value.ToLower().EndsWith(hourMarker))
                        {
                            endDate = endDate.AddHours(ConvertEx.SafeToInt32(value.Substring(0, value.IndexOf(hourMarker))));
                        }
                        else if (value.ToLower().EndsWith(minuteMarker))
                        {
                            endDate = endDate.AddMinutes(ConvertEx.SafeToInt32(value.Substring(0, value.IndexOf(minuteMarker))));
                        }
                    }

                }
                catch (Exception)
                {
                    // Any error while reading the parts drops the partial sum and returns the
                    // plain current time.
                    endDate = DateTime.Now;
                }

                return endDate;
            }
        }

		/// <summary>
		/// Reads the total result count from the first page using the type's regex; Convert.ToInt32
		/// throws if the value cannot be converted.
		/// </summary>
		private int GetTotalResults(SearchPage page)
		{
			int retVal = 0;
			MethodConfigValue method = new MethodConfigValue();
			switch (_searchType) 
			{
				case SearchType.Auction:
					method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchAuctionGetTotalResults];
					break;

				case SearchType.Seller:
					method = (MethodConfigValue)_config.MethodConfigs[ScraperServices.SearchSellerGetTotalResults];
					break;
				
				default:
					throw new InvalidEnumArgumentException(string.Format("_searchType must be set in order to GetTotalResults.  The current value of '{0}' is invalid.", _searchType.ToString()));
			}
            retVal = Convert.ToInt32(Scraper.GetValue(page.Content, typeof(int), method.RegEx, method.NamedCapture[0], null, this._config.Site));
			return retVal;
		}

		/// <summary>
		/// Builds the querystring that selects one later page, using the per-URL format string for
		/// the current type.
		/// </summary>
		private string GetQuerystringForPage(int index, int currentPage)
		{
			string retVal = string.Empty;
			switch(_searchType) 
			{
				case SearchType.Auction:
                    // Auction paging uses an item offset, for example page index 2 with 50 per
                    // page fills the slot with 100.
                    retVal = string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_AUCTION_QS_PAGE]).Value[index], Convert.ToString(currentPage * ItemsPerPage(index)));
					break;

				case SearchType.Seller:
                    // Seller paging uses a one-based page number, so page index 2 fills the slot
                    // with 3.
                    retVal = string.Format(((MetaConfig)_config.MetaConfigs[CONFIG_SELLER_QS_PAGE]).Value[index], Convert.ToString(currentPage + 1));
					break;
				
				default:
					throw new InvalidEnumArgumentException(string.Format("_searchType must be set in order to GetQuerystringForPage.  The current value of '{0}' is invalid.", _searchType.ToString()));
			}
			return retVal;
		}

		/// <summary>
		/// Empties both result stores and recreates the columns, so each run starts with a table
		/// matching the current schema.
		/// </summary>
		private void InitializeSearchResults()
		{
			_slSearchResults.Clear();
			_dtSearchResults.Clear();
			_dtSearchResults.Columns.Clear();
			// Column order must match the object array in AddSearchResult, which adds rows by
			// position.
			_dtSearchResults.Columns.AddRange(new DataColumn[] {
                   new DataColumn(DATATABLE_ITEMNUMBER, typeof(string)),
                   new DataColumn(DATATABLE_TITLE, typeof(string)),
                   new DataColumn(DATATABLE_PRICE, typeof(double)),
                   new DataColumn(DATATABLE_BIDS, typeof(int)),
                   new DataColumn(DATATABLE_ENDS, typeof(string)),
                   new DataColumn(DATATABLE_SUBTITLE, typeof(string)),
                   new DataColumn(DATATABLE_HASPICTURE, typeof(bool)),
                   new DataColumn(DATATABLE_ISGIFT, typeof(bool)),
                   new DataColumn(DATATABLE_ACCEPTSPAYPAL, typeof(bool)),
                   new DataColumn(DATATABLE_HASPAYPALBUYERPROTECTION, typeof(bool)),
                   new DataColumn(DATATABLE_HASBUYITNOW, typeof(bool))
               });
		}
        #region public constants - datatable column names

        /// <summary>
        /// Public column names, so other code can read the result table by name.
        /// </summary>
        public const string DATATABLE_ITEMNUMBER = "ItemNumber";
        public const string DATATABLE_TITLE = "Title";
        public const string DATATABLE_SUBTITLE = "SubTitle";
        public const string DATATABLE_HASPICTURE = "Pic";
        public const string DATATABLE_ISGIFT = "Gift";
        public const string DATATABLE_ACCEPTSPAYPAL = "AcceptPP";
        public const string DATATABLE_HASPAYPALBUYERPROTECTION = "PPProtect";
        public const string DATATABLE_PRICE = "Price";
        public const string DATATABLE_BIDS = "Bids";
        public const string DATATABLE_HASBUYITNOW = "BIN";
        public const string DATATABLE_ENDS = "Ends";

        #endregion

        /// <summary>
        /// Adds one row per new item number; an item number already seen in this run is skipped.
        /// Checking and adding happen under one lock because pages finish on several threads.
        /// </summary>
        private void AddSearchResult(string itemnumber, string title, double price, int bids, string ends, string subtitle, bool hasPicture, bool isGift, bool acceptsPayPal, bool hasPayPalBuyerProtection, bool hasBuyItNow)
		{
			lock (_slSearchResults)
			if (!_slSearchResults.Contains(itemnumber))
			{
                // The count is read before the add, so with 200 entries already stored one more is
                // still accepted; unregistered users end with at most 201 rows.
                if (Startup.MainApplicationForm.CheckAlreadyAuthenticated() || _slSearchResults.Count <= 200)
                {
                    // The list entry and the table row are added together inside the lock, so both
                    // stores hold the same item numbers.
                    _slSearchResults.Add(itemnumber, null);
                    _dtSearchResults.Rows.Add(new object[] { 
                        itemnumber, title, 
                        price, bids, ends, 
                        subtitle, hasPicture, isGift, 
                        acceptsPayPal, hasPayPalBuyerProtection, hasBuyItNow
                    });
                }
			}
		}

        /// <summary>
        /// Raised once at the end of a run from the worker thread, carrying the success flag, the
        /// results table and the failure reason.
        /// </summary>
        public event ContentRetrievalEventHandler ContentRetrievalComplete;

        protected virtual void OnContentRetrievalComplete(ContentRetrievalEventArgs e)
        {
            if (ContentRetrievalComplete != null)
                ContentRetrievalComplete(this, e);
        }

        /// <summary>
        /// Raised after each processed page, on whichever thread handled that page.
        /// </summary>
        public event ContentRetrievalEventHandler ContentRetrievalProgress;

        protected virtual void OnContentRetrievalProgress(ContentRetrievalEventArgs e)
        {
            if (ContentRetrievalProgress != null)
                ContentRetrievalProgress(this, e);
        }

		#endregion scraping methods
	}
}
