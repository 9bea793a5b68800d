using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Resources;
using System.Xml;

using Microsoft.Win32;

using Certes.AuctionSearcher.Client;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;
using Certes.AuctionSearcher.Client.UI;

using Certes.Diagnostics;
using Certes.Util;


namespace Certes.AuctionSearcher.Client.Data.Xml
{
    /// <summary>
    /// Event arguments for SearchUpdated event fired by the XmlDataManager class
    /// </summary>
    public class SearchUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Immutable snapshot of one search change; the command and the change kind never change
        /// after construction.
        /// </summary>
        private readonly SearchCommand _updatedSearch;
        private readonly DataUpdateType _type;

        public SearchUpdatedEventArgs(SearchCommand updatedSearch, DataUpdateType type)
        {
            _updatedSearch = updatedSearch;
            _type = type;
        }


        #region Properties

        public SearchCommand UpdatedSearch
        {
            get
            {
                return _updatedSearch;
            }
        }

        public DataUpdateType UpdateType
        {
            get
            {
                return _type;
            }
        }
        #endregion
    }

    /// <summary>
    /// Class for accessing and manipulating auction search data
    /// </summary>
    public class XmlDataManager
    {
        #region Constants
        // Configuration XML-specific constants
        private const string CONFIG_AUCTIONSEARCHER = "AuctionSearcher";
        private const string CONFIG_METADATA = "meta";
        private const string CONFIG_ITEM = "item";
        private const string CONFIG_NAME = "name";
        private const string CONFIG_VALUE = "value";
        private const string CONFIG_SEARCHES = "searches";
        private const string CONFIG_SEARCH = "search";
        private const string CONFIG_ID = "id";
        private const string CONFIG_SEARCHNAME = "name";
        private const string CONFIG_SEARCHTYPE = "searchType";
        private const string CONFIG_TITLE = "title";
        private const string CONFIG_SELLER = "seller";
        private const string CONFIG_MAXRESULTS = "maxResults";
        private const string CONFIG_CATEGORY = "category";
        private const string CONFIG_MINPRICE = "minPrice";
        private const string CONFIG_MAXPRICE = "maxPrice";
        private const string CONFIG_EBAYSITE = "eBaySite";
        private const string CONFIG_TITLEANDDESCR = "titleAndDescr";

        public const string METADATA_AUTHOR = "author";
        public const string METADATA_VERSION = "version";
        #endregion

        #region Private Fields

        // The logger
        Logger _logger;
        
        // The name of the currently-loaded file
        string _fileName = null;

        // The document that represents the currently-loaded XML data file
        XmlDocument _dataFile = new XmlDocument();

        // The SortedList that maps search command Ids to search command objects
        SortedList _data = new SortedList();

        // The current state of the data manager
        DataManagerState _dataManagerState = DataManagerState.Closed;

        // Resource managers for the application's strings
        ResourceManager _rmResources = ResourceLoader.Resources;
        ResourceManager _rmIntlResources = ResourceLoader.IntlResources;

        #endregion

        #region Events and Delegates
        // Before the data has been closed
        public event DataManagerEventHandler BeforeClose;
        /// <summary>
        /// Fired while the document and search list are still loaded, so handlers can read them one
        /// last time.
        /// </summary>
        protected virtual void OnBeforeClose(EventArgs e)
        {
            if (BeforeClose != null)
                BeforeClose(this, e);
        }

        // After the data has been closed
        public event DataManagerEventHandler AfterClose;
        /// <summary>
        /// Listeners run before the state flips to Closed, so during AfterClose the State property
        /// still reports the old state.
        /// </summary>
        protected virtual void OnAfterClose(EventArgs e)
        {
            if (AfterClose != null)
                AfterClose(this, e);
            _dataManagerState = DataManagerState.Closed;
        }

        // After the data has been opened / loaded
        public event DataManagerEventHandler AfterOpen;
        /// <summary>
        /// State is set to Open before listeners run, so handlers that check State see the file as
        /// open.
        /// </summary>
        protected virtual void OnAfterOpen(EventArgs e)
        {
            _dataManagerState = DataManagerState.Open;
            if (AfterOpen != null)
                AfterOpen(this, e);
        }

        // When the search data is updated
        public event SearchUpdatedEventHandler SearchUpdated;
        protected virtual void OnSearchUpdated(SearchUpdatedEventArgs e)
        {
            if (SearchUpdated != null)
                SearchUpdated(this, e);
        }

        #endregion

        #region Properties
        public DataManagerState State
        {
            get
            {
                return this._dataManagerState;
            }
        }

        public string Filename
        {
            get
            {
                // The registry is consulted only while no name is cached; once set or read, later
                // changes in the registry are not picked up.
                if (_fileName == null)
                {
                    using (RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.CLIENT_REGISTRY_DATA__ROOT))
                    {
                        // A missing key leaves the name null, so File.Exists in Open returns false and
                        // Open throws FileNotFoundException.
                        if (rk != null)
                            _fileName = (string)rk.GetValue(Constants.CLIENT_REGISTRY_DATA_SEARCHFILENAME);
                    }
                }
                return _fileName;
            }
            set
            {
                // The setter both caches the name and persists it under the current user's key, so
                // the next run reopens the same file.
                _fileName = value;
                // Write the filename to the registry
                using (RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Constants.CLIENT_REGISTRY_DATA__ROOT))
                    rk.SetValue(Constants.CLIENT_REGISTRY_DATA_SEARCHFILENAME, _fileName);
            }
        }
        #endregion

        public readonly string SEARCHFILENAME_DEFAULT = null;

        public XmlDataManager()
        {
            _logger = Logger.GetLogger(Constants.LOG_NAME_DEFAULT_LOGGER);
            // Filled from the resource strings at construction; it is never null-checked here.
            SEARCHFILENAME_DEFAULT = _rmResources.GetString("SearchFilenameDefault");
        }

        public void Open()
        {
            // File.Exists returns false for a null or empty name as well as a missing file, so all
            // three end in FileNotFoundException.
            if (File.Exists(Filename))
            {
                try
                {
                    // A fresh document is built before loading, so a failed load does not leave
                    // half of a new file merged into the old one.
                    _dataFile = new XmlDocument();
                    _dataFile.Load(Filename);
                    // Searches are appended to the existing list; a second Open without Close
                    // would hit duplicate Ids and fail in SortedList.Add.
                    LoadSearchCommands();
                    OnAfterOpen(new EventArgs());
                }
                catch (Exception /* absorb */)
                {
                    // Any failure, whether bad XML, a missing searchType or a duplicate id, is
                    // reported as the same wrong-format error, and the cause is dropped.
                    throw new XmlDataManagerException(XmlDataManagerExceptionType.SearchFileInWrongFormat);
                }
            }
            else
            {
                throw new FileNotFoundException("No data file was found with the specifiec name.", this.Filename);
            }
        }

        public void Close()
        {
            OnBeforeClose(new EventArgs());
            // Pumps pending window messages so UI handlers of BeforeClose can finish repainting
            // before the data disappears.
            Application.DoEvents();

            // After this, any call that touches _dataFile, such as GetSetting or AddSearch, fails
            // until the next Open.
            _dataFile = null;
            _data.Clear();
            _data = new SortedList();

            OnAfterClose(new EventArgs());
            Application.DoEvents();
        }

        /// <summary>
        /// Retrieves the string value of a setting stored in the data file
        /// </summary>
        /// <param name="settingName">Name of the setting</param>
        public string GetSetting(string settingName)
        {
            string retVal = null;
            // The name is put into the XPath unescaped; a setting name holding a single quote
            // makes the expression invalid.
            XmlNode settingRow = _dataFile.DocumentElement.SelectSingleNode(string.Format("//{0}/{1}[@{2}='{3}']", CONFIG_METADATA, CONFIG_ITEM, CONFIG_NAME, settingName));
            if (settingRow != null)
                retVal = settingRow.Attributes[CONFIG_VALUE].Value;

            return retVal;
        }

        /// <summary>
        /// Creates a new, empty AuctionSearcher data file
        /// </summary>
        public bool CreateNewFile(string filename)
        {
            // Returns false on any failure instead of throwing; the cause, such as an unwritable
            // path, is not reported.
            bool retVal = false;

            // Create an empty AuctionSearcher XML document
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode nodeRoot = null;
                XmlNode nodeMeta = null;
                XmlNode nodeMetaItem = null;

                // Create the required XML data
                doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty));
                nodeRoot = doc.CreateElement(CONFIG_AUCTIONSEARCHER);
                doc.AppendChild(nodeRoot);

                // Create a metadata element
                nodeMeta = doc.CreateElement(CONFIG_METADATA);
                nodeRoot.AppendChild(nodeMeta);

                // Fill the metadata element with metadata
                nodeMetaItem = CreateMetaItem(ref doc, METADATA_AUTHOR, _rmIntlResources.GetString("ApplicationName"));
                nodeMeta.AppendChild(nodeMetaItem);

                nodeMetaItem = CreateMetaItem(ref doc, METADATA_VERSION, System.Windows.Forms.Application.ProductVersion);
                nodeMeta.AppendChild(nodeMetaItem);

                // Create an empty searches element
                nodeRoot.AppendChild(doc.CreateElement(CONFIG_SEARCHES));

                // Write it to disk
                doc.Save(filename);

                retVal = true;
            }
            catch (Exception /* absorb*/)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Creates a new &lt;item&gt; element of metadata in an XML document
        /// </summary>
        /// <param name="doc">Referenced XmlDocument to append the metadata element to</param>
        /// <param name="name">Name of the metadata element</param>
        /// <param name="val">Value of the metadata element</param>
        private XmlNode CreateMetaItem(ref XmlDocument doc, string name, string val)
        {
            XmlNode nodeMetaItem = null;
            XmlAttribute attrName = null;
            XmlAttribute attrVal = null;

            nodeMetaItem = doc.CreateElement(CONFIG_ITEM);
            // The attributes are created without a namespace, so the attribute lookups in
            // GetSetting find them by plain name.
            attrName = (XmlAttribute)doc.CreateNode(XmlNodeType.Attribute, CONFIG_NAME, string.Empty);
            attrName.Value = name;
            attrVal = (XmlAttribute)doc.CreateNode(XmlNodeType.Attribute, CONFIG_VALUE, string.Empty);
            attrVal.Value = val;
       
            nodeMetaItem.Attributes.Append(attrName);
            nodeMetaItem.Attributes.Append(attrVal);

            return nodeMetaItem;
        }

        /// <summary>
        /// Creates a new &lt;search&gt; element in an XmlDocument
        /// </summary>
        private XmlNode CreateSearchItem(ref XmlDocument doc, SearchCommand command)
        {
            XmlNode nodeSearchItem = null;
            
            nodeSearchItem = doc.CreateElement(CONFIG_SEARCH);
            // Child order follows the constants, but loading matches children by name, so order is
            // not significant on reading.
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_ID, command.Id.ToString()));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_SEARCHNAME, command.Name.ToString()));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_SEARCHTYPE, command.SearchType.ToString()));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_TITLE, command.Parameters[SearchProperty.Title].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_SELLER, command.Parameters[SearchProperty.Seller].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_MAXRESULTS, command.Parameters[SearchProperty.MaxResults].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_MINPRICE, command.Parameters[SearchProperty.MinPrice].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_MAXPRICE, command.Parameters[SearchProperty.MaxPrice].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_EBAYSITE, command.Parameters[SearchProperty.EbaySite].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_CATEGORY, command.Parameters[SearchProperty.Category].Value));
            nodeSearchItem.AppendChild(CreateElementWithTextValue(ref doc, CONFIG_TITLEANDDESCR, command.Parameters[SearchProperty.SearchTitleAndDescription].Value));

            return nodeSearchItem;
        }

        /// <summary>
        /// Creates a new XML element with a text value inside of it
        /// </summary>
        private XmlNode CreateElementWithTextValue(ref XmlDocument doc, string name, string val)
        {
            XmlNode nodeNew = null;
            XmlText textNew = null;

            nodeNew = doc.CreateElement(name);
            textNew = doc.CreateTextNode(val);
            nodeNew.AppendChild(textNew);

            return nodeNew;
        }

        /// <summary>
        /// Determines whether a search already exists in the configuration file
        /// </summary>
        public bool SearchExists(int id)
        {
            return _data.ContainsKey(id);
        }

        /// <summary>
        /// Loads the previously saved searches from persistent storage, and 
        /// create SearchCommand objects for them.
        /// </summary>
        private int LoadSearchCommands()
        {
            // Reference the configuration DOM
            Certes.AuctionSearcher.Client.Net.eBay.SearchCommand cmd = null;
            SearchParameterCollection parameters = null;

            // The // query matches search elements anywhere in the document, not only under
            // searches.
            XmlNodeList searches = _dataFile.DocumentElement.SelectNodes(string.Format("//{0}", CONFIG_SEARCH));
            foreach (XmlNode oneSearch in searches)
            {
                // Declared for each search, so a search that lacks an element gets null for it.
                string id=null, name=null, type=null, title=null, seller=null, maxResults=null, category=null, minPrice=null, maxPrice=null, eBaySite=null, titleAndDescr=null;

                foreach (XmlNode oneSetting in oneSearch.ChildNodes)
                {
                    switch (oneSetting.Name)
                    {
                        case CONFIG_ID:
                            id = oneSetting.InnerText;
                            break;
                        case CONFIG_SEARCHTYPE:
                            type = oneSetting.InnerText;
                            break;
                        case CONFIG_TITLE:
                            title = oneSetting.InnerText;
                            break;
                        case CONFIG_SELLER:
                            seller = oneSetting.InnerText;
                            break;
                        case CONFIG_MAXRESULTS:
                            maxResults = oneSetting.InnerText;
                            break;
                        case CONFIG_CATEGORY:
                            category = oneSetting.InnerText;
                            break;
                        case CONFIG_MINPRICE:
                            minPrice = oneSetting.InnerText;
                            break;
                        case CONFIG_MAXPRICE:
                            maxPrice = oneSetting.InnerText;
                            break;
                        case CONFIG_EBAYSITE:
                            eBaySite = oneSetting.InnerText;
                            break;
                        case CONFIG_SEARCHNAME:
                            name = oneSetting.InnerText;
                            break;
                        case CONFIG_TITLEANDDESCR:
                            titleAndDescr = oneSetting.InnerText;
                            break;
                    }
                }

                // construct a search parameter collection using the settings from the configuration data
                parameters = new SearchParameterCollection((SearchType)Enum.Parse(typeof(SearchType), type, true));
                parameters[SearchProperty.Title].Value = title;
                parameters[SearchProperty.Seller].Value = seller;
                parameters[SearchProperty.MaxResults].Value = maxResults;
                parameters[SearchProperty.Category].Value = category;
                parameters[SearchProperty.MinPrice].Value = minPrice;
                parameters[SearchProperty.MaxPrice].Value = maxPrice;
                parameters[SearchProperty.EbaySite].Value = eBaySite;
                parameters[SearchProperty.SearchTitleAndDescription].Value = titleAndDescr;

                // construct a search command with an existing parameter list
                cmd = new SearchCommand(ConvertEx.SafeToInt32(id), name, false, (SearchType)Enum.Parse(typeof(SearchType), type, true), null);
                cmd.Parameters = parameters;

                // add it to the collection
                _data.Add(cmd.Id, cmd);
            }
            
            return _data.Count;
        }

        /// <summary>
        /// Retrieves the available SearchCommand objects in the data file
        /// </summary>
        /// <returns>An array of SearchCommand objects</returns>
        public ArrayList GetSearchCommands()
        {
            // Returns a copy ordered by Id, so callers may change the list without touching the
            // manager's data.
            return new ArrayList(_data.Values);
        }

        /// <summary>
        /// Adds a new SearchCommand to the stored searches
        /// </summary>
        /// <param name="search">A SearchCommand that describes the search</param>
        /// <returns>ID of the search added</returns>
        public int AddSearch(SearchCommand search)
        {
            int retVal = -1;

            // check value of search ID, to verify that it doesn't already exist
            if (search.Id > 0)
                throw new InvalidOperationException("Can not call AddSearch if the search already has an Id.");

            // The next Id is one above the largest key, because SortedList keeps keys in ascending
            // order. For example, keys 1, 2 and 7 give 8, and an empty list gives 1. Ids freed by
            // removal are not reused unless they were the largest.
            search.Id = (_data.Count > 0) ? ConvertEx.SafeToInt32(_data.GetKeyList()[_data.GetKeyList().Count - 1]) + 1 : 1;
            XmlNode newNode = CreateSearchItem(ref _dataFile, search);
            // The in-memory list is updated before the file is written, so a failed save leaves
            // memory and disk out of step.
            _data.Add(search.Id, search);

            // Write the search to the configuration file
            _dataFile.DocumentElement.SelectSingleNode(string.Format("//{0}", CONFIG_SEARCHES)).AppendChild(newNode);
            _dataFile.Save(_fileName);

            // return the search ID
            retVal = search.Id;

            // Trigger the event if it is a "legitimate" update
            if (retVal > -1)
            {
                SearchUpdatedEventArgs eventArgs = new SearchUpdatedEventArgs(search, DataUpdateType.Add);
                this.OnSearchUpdated(eventArgs);
            }

            return retVal;
        }

        /// <summary>
        /// Updates an existing search in persistent storage based on a new set of search parameters
        /// </summary>
        public bool UpdateSearch(SearchCommand search)
        {
            bool retVal = false;

            // Update the SortedList containing the SearchCommand objects
            _data[search.Id] = search;

			// Remove the old one, but don't trigger a remove event else we'll double-fire
            RemoveSearch(search.Id, false);

			// Save modified search
			XmlNode newNode = CreateSearchItem(ref _dataFile, search);
            // RemoveSearch dropped the key, so Add does not collide here.
            _data.Add(search.Id, search);

            // Write it to the configuration file
            _dataFile.DocumentElement.SelectSingleNode(string.Format("//{0}", CONFIG_SEARCHES)).AppendChild(newNode);
            // The file is written twice per update, once by the removal and once here, so the
            // updated search ends up last in the file.
            _dataFile.Save(_fileName);

            // Return the status of the operation
            retVal = true;

            // Trigger the event if it is a "legitimate" update
            if (retVal)
            {
                SearchUpdatedEventArgs eventArgs = new SearchUpdatedEventArgs(search, DataUpdateType.Change);
                this.OnSearchUpdated(eventArgs);
            }

            return retVal;
        }

        /// <summary>
        /// Removes a saved search from persistent storage
        /// </summary>
        public bool RemoveSearch(int searchId)
            { return RemoveSearch(searchId, true); }

        /// <summary>
        /// Removes a saved search from persistent storage
        /// </summary>
		/// <param name="fireRemoveEvent">Flag indicating whether or not to call the event-firing method</param>
        private bool RemoveSearch(int searchId, bool fireRemoveEvent)
        {
            bool retVal = false;
            // Null when the Id is unknown; the file is still saved, and false is returned with no
            // Remove event.
            SearchCommand command = (SearchCommand) _data[searchId];

            // Remove it from the DOM
            XmlNodeList searches = _dataFile.DocumentElement.SelectNodes(string.Format("//{0}/{1}[{2}='{3}']", CONFIG_SEARCHES, CONFIG_SEARCH, CONFIG_ID, searchId.ToString()));
            foreach (XmlNode node in searches)
            {
                node.ParentNode.RemoveChild(node);
            }

            // Remove it from the list
            _data.Remove(searchId);

            // Write it out to the XML file
            _dataFile.Save(_fileName);

            // Return status of operation
            retVal = (command != null);
            if (retVal)
            {
				if (fireRemoveEvent)
				{
					_logger.Log(Level.Info, string.Format(_rmResources.GetString("Logging.SearchDeleted"), command.Name, command.Id));
	
					// Trigger the event
					SearchUpdatedEventArgs eventArgs = new SearchUpdatedEventArgs(command, DataUpdateType.Remove);
					this.OnSearchUpdated(eventArgs);
				}
			}

            return retVal;
        }

        /// <summary>
        /// Retrieves a SearchCommand object that represents a previously saved search
        /// </summary>
        public Certes.AuctionSearcher.Client.Net.eBay.SearchCommand GetSearch(int id)
        {
            return (SearchCommand)_data[id];
        }
    }

    /// <summary>
    /// An exception that can be raised by the XmlDataManager class.
    /// </summary>
    public class XmlDataManagerException : ApplicationException
    {
        private XmlDataManagerExceptionType _exceptionType = XmlDataManagerExceptionType.UNINITIALIZED;
        public XmlDataManagerExceptionType ExceptionType
        {
            get { return _exceptionType; }
            set { _exceptionType = value; }
        }

        public XmlDataManagerException(XmlDataManagerExceptionType type)
        {
            this.ExceptionType = type;
        }
    }
}
