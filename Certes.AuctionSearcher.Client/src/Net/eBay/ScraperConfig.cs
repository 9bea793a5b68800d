/*
 * Builds a per-site scraper configuration from an XML file. The constructor records the scraper
 * type and site, loads the matching file and, for search scrapers, compiles one regex entry per
 * scraping service into MethodConfigs. For each type handled, the file's meta items are then read
 * into MetaConfigs, keyed by item name; Scraper reads its cookie name, value and domain lists from
 * there. Every parameter lookup is an XPath query against the loaded document, so it works only
 * after LoadConfigFile has run.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Xml;
using Certes.AuctionSearcher.Common;

namespace Certes.AuctionSearcher.Client.Net.eBay
{
	public class ScraperConfig
	{
		#region Constants
		/// <summary>
		/// Meta items are item elements anywhere under a meta element, each with a name attribute
		/// and zero or more value child elements.
		/// </summary>
		private const string CONFIG_METADATA__ITEM = "//meta/item";
		private const string CONFIG_METADATA_NAME = "name";
		private const string CONFIG_METADATA_VALUE = "value";
		
		/// <summary>
		/// String.Format fills the {0} slot with a ScraperServices value, which formats as its enum
		/// member name, so a method's resourceId in the XML must match that name exactly.
		/// </summary>
		public const string CONFIG_PARAMETER_REGEX = "//method[resourceId='{0}']/parameters/parameter[name='regEx']/values/value";
		public const string CONFIG_PARAMETER_NAMEDCAPTURE = "//method[resourceId='{0}']/parameters/parameter[name='namedCapture']/values/value";
		public const string CONFIG_PARAMETER_CAPTUREVALUE = "//method[resourceId='{0}']/parameters/parameter[name='captureValue']/values/value";
		/// <summary>
		/// Selects the valueShouldExist attribute of each capture value. Values without the
		/// attribute are not selected, so this list can be shorter than the capture value list.
		/// </summary>
		public const string CONFIG_PARAMETER_VALUESHOULDEXIST = "//method[resourceId='{0}']/parameters/parameter[name='captureValue']/values/value/@valueShouldExist";
		#endregion Constants
		#region Variables
		/// <summary>
		/// Stays null unless the file has a meta item named version.
		/// </summary>
		private Version _version = null;
		private readonly ScraperType _type;
		private readonly EbaySite _site;
		private Hashtable _methodConfigs = null;
		private Hashtable _metaConfigs = null;
		private XmlDocument _configFile = null;
		#endregion Variables

		#region Properties
		public ScraperType Type
		{
			get { return _type; }
		}

		public EbaySite Site
		{
			get { return _site; }
		}

		public Version FileVersion
		{ 
			get { return _version; }
		}

		public Hashtable MethodConfigs
		{ 
			get { return _methodConfigs; }
		}

		public Hashtable MetaConfigs
		{ 
			get { return _metaConfigs; }
		}
		#endregion Properties



		public ScraperConfig(ScraperType type, EbaySite site)
		{
			_type = type;
			_site = site;
			InitializeConfigFile();
		}

		#region Util Functions
		private void InitializeConfigFile()
		{
			_configFile = new XmlDocument();
			// With no resolver set, the document loads without fetching external DTDs or entities.
			_configFile.XmlResolver = null;
			_methodConfigs = new Hashtable();
			_metaConfigs = new Hashtable();

			// Only Search fills MethodConfigs. A Cookies config holds nothing but meta items.
			switch(Type) 
			{
				case ScraperType.Search:
					LoadConfigFile(String.Format("SearchScraperConfig({0}).xml", CommonConstants.ConvertToEbaySiteString(_site)));
					// Hashtable.Add throws on a duplicate key, so each service can be registered
					// only once. A service whose regEx parameter is missing from the file makes
					// GetParameterValue throw, and the constructor then fails.
					_methodConfigs.Add(ScraperServices.SearchAuctionGetTotalResults, LoadGetValueParameters(ScraperServices.SearchAuctionGetTotalResults));
					_methodConfigs.Add(ScraperServices.SearchSellerGetTotalResults, LoadGetValueParameters(ScraperServices.SearchSellerGetTotalResults));

					// Load the search services
					_methodConfigs.Add(ScraperServices.SearchResultsGetIsJs, LoadGetValueExistsParameters(ScraperServices.SearchResultsGetIsJs));

					//.HTML
					_methodConfigs.Add(ScraperServices.SearchGetItemContentHtml, LoadGetValueParameters(ScraperServices.SearchGetItemContentHtml));
					_methodConfigs.Add(ScraperServices.SearchGetItemNumberHtml, LoadGetValueParameters(ScraperServices.SearchGetItemNumberHtml));
					_methodConfigs.Add(ScraperServices.SearchGetTitleHtml, LoadGetValueParameters(ScraperServices.SearchGetTitleHtml));
					_methodConfigs.Add(ScraperServices.SearchGetPriceHtml, LoadGetValueParameters(ScraperServices.SearchGetPriceHtml));
					_methodConfigs.Add(ScraperServices.SearchGetBidsHtml, LoadGetValueParameters(ScraperServices.SearchGetBidsHtml));
					_methodConfigs.Add(ScraperServices.SearchGetEndsDateHtml, LoadGetValueParameters(ScraperServices.SearchGetEndsDateHtml));
					_methodConfigs.Add(ScraperServices.SearchGetEndsTimeHtml, LoadGetValueParameters(ScraperServices.SearchGetEndsTimeHtml));
					_methodConfigs.Add(ScraperServices.SearchGetSubTitleHtml, LoadGetValueParameters(ScraperServices.SearchGetSubTitleHtml));
					_methodConfigs.Add(ScraperServices.SearchGetHasPicHtml, LoadGetValueExistsParameters(ScraperServices.SearchGetHasPicHtml));
					_methodConfigs.Add(ScraperServices.SearchGetIsGiftHtml, LoadGetValueExistsParameters(ScraperServices.SearchGetIsGiftHtml));
					_methodConfigs.Add(ScraperServices.SearchGetAcceptsPayPalHtml, LoadGetValueExistsParameters(ScraperServices.SearchGetAcceptsPayPalHtml));
					_methodConfigs.Add(ScraperServices.SearchGetHasPayPalBuyerProtectionHtml, LoadGetValueExistsParameters(ScraperServices.SearchGetHasPayPalBuyerProtectionHtml));
					_methodConfigs.Add(ScraperServices.SearchGetHasBuyItNowHtml, LoadGetValueExistsParameters(ScraperServices.SearchGetHasBuyItNowHtml));

					//.JS
					_methodConfigs.Add(ScraperServices.SearchGetItemContentJs, LoadGetValueParameters(ScraperServices.SearchGetItemContentJs));
					_methodConfigs.Add(ScraperServices.SearchGetItemNumberJs, LoadGetValueParameters(ScraperServices.SearchGetItemNumberJs));
					_methodConfigs.Add(ScraperServices.SearchGetTitleJs, LoadGetValueParameters(ScraperServices.SearchGetTitleJs));
					_methodConfigs.Add(ScraperServices.SearchGetPriceJs, LoadGetValueParameters(ScraperServices.SearchGetPriceJs));
					_methodConfigs.Add(ScraperServices.SearchGetBidsJs, LoadGetValueParameters(ScraperServices.SearchGetBidsJs));
					_methodConfigs.Add(ScraperServices.SearchGetEndsDateJs, LoadGetValueParameters(ScraperServices.SearchGetEndsDateJs));
					_methodConfigs.Add(ScraperServices.SearchGetEndsTimeJs, LoadGetValueParameters(ScraperServices.SearchGetEndsTimeJs));
					_methodConfigs.Add(ScraperServices.SearchGetSubTitleJs, LoadGetValueParameters(ScraperServices.SearchGetSubTitleJs));
					_methodConfigs.Add(ScraperServices.SearchGetHasPicJs, LoadGetValueParameters(ScraperServices.SearchGetHasPicJs));
					_methodConfigs.Add(ScraperServices.SearchGetIsGiftJs, LoadGetValueParameters(ScraperServices.SearchGetIsGiftJs));
					_methodConfigs.Add(ScraperServices.SearchGetAcceptsPayPalJs, LoadGetValueParameters(ScraperServices.SearchGetAcceptsPayPalJs));
					_methodConfigs.Add(ScraperServices.SearchGetHasPayPalBuyerProtectionJs, LoadGetValueParameters(ScraperServices.SearchGetHasPayPalBuyerProtectionJs));
					_methodConfigs.Add(ScraperServices.SearchGetHasBuyItNowJs, LoadGetValueParameters(ScraperServices.SearchGetHasBuyItNowJs));
					_methodConfigs.Add(ScraperServices.SearchGetSaleTypeJs, LoadGetValueExistsParameters(ScraperServices.SearchGetSaleTypeJs));

					break;
				case ScraperType.Cookies:
					LoadConfigFile(String.Format("CookieConfig({0}).xml", CommonConstants.ConvertToEbaySiteString(_site)));
					break;
			}

			// This must run after the switch, because it queries the document that LoadConfigFile
			// has just loaded.
			LoadGetMetaDataValues();
		}
		
		private void LoadGetMetaDataValues()
		{
			XmlNodeList metaItems = _configFile.DocumentElement.SelectNodes(CONFIG_METADATA__ITEM);

			foreach(XmlNode node in metaItems)
			{
				XmlNodeList values = node.SelectNodes(CONFIG_METADATA_VALUE);
				// The name attribute is required: without it the indexer yields null and reading
				// Value throws.
				string name = node.Attributes[CONFIG_METADATA_NAME].Value;
				string[] valueStrings = new string[values.Count];

				for(int i = 0; i < values.Count; i++)
				{
					valueStrings[i] = Convert.ToString(values[i].InnerText);
				}

				MetaConfig metaConfig = new MetaConfig();
				metaConfig.Name = name;
				metaConfig.Value = valueStrings;
				// A second meta item with the same name makes Add throw.
				_metaConfigs.Add(metaConfig.Name, metaConfig);

				switch(name)
				{
					case "version":
						// The version comes from a value attribute on the item itself, not from
						// its value children, and parsing throws if that attribute is absent or
						// malformed.
						_version = new Version(node.Attributes[CONFIG_METADATA_VALUE].Value);
						break;
				}
			}
		}

		public string GetParameterValue(string parameterXPath)
		{
			string value = null;
			
			// Only the first node matching the XPath is used. A missing node raises a plain
			// Exception instead of returning null.
			if(_configFile.DocumentElement.SelectSingleNode(parameterXPath) != null)
			{
				value = Convert.ToString(_configFile.DocumentElement.SelectSingleNode(parameterXPath).InnerText);
			}
			else
			{
				throw new Exception("Parameter does not exist");
			}

			return value;
		}

		public string[] GetParameterValues(string parameterXPath)
		{
			string[] values = null;
			
			// Unlike GetParameterValue, a query that matches nothing yields an empty array rather
			// than an exception.
			XmlNodeList valueList = _configFile.DocumentElement.SelectNodes(parameterXPath);
			values = new string[valueList.Count];

			for(int i = 0; i < valueList.Count; i++)
			{
				values[i] = Convert.ToString(valueList[i].InnerText);
			}

			return values;
		}

		public MethodConfigValue LoadGetValueParameters(ScraperServices service)
		{
			MethodConfigValue config = new MethodConfigValue();
			
			// The pattern comes from the first matching value node only. Singleline lets a dot
			// match newlines, so a pattern can span lines of HTML, and IgnoreCase ignores letter
			// case.
			config.RegEx = new Regex(GetParameterValue(String.Format(CONFIG_PARAMETER_REGEX, service)), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
			// Each value node becomes one capture group name, kept in document order.
			config.NamedCapture = GetParameterValues(String.Format(CONFIG_PARAMETER_NAMEDCAPTURE, service));

			return config;
		}

		public MethodConfigValueExists LoadGetValueExistsParameters(ScraperServices service)
		{
			MethodConfigValueExists config = new MethodConfigValueExists();
			
			config.RegEx = new Regex(GetParameterValue(String.Format(CONFIG_PARAMETER_REGEX, service)), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
			config.NamedCapture = GetParameterValues(String.Format(CONFIG_PARAMETER_NAMEDCAPTURE, service));
			// These are the strings Scraper.CheckForValue looks for inside the named capture,
			// lowercased on its side before the search.
			config.CaptureValue = GetParameterValues(String.Format(CONFIG_PARAMETER_CAPTUREVALUE, service));
			string[] shouldExist = GetParameterValues(String.Format(CONFIG_PARAMETER_VALUESHOULDEXIST, service));
			config.CaptureValueShouldExist = new bool[shouldExist.Length];

			for(int i = 0; i < shouldExist.Length; i++)
			{
				// Any casing of true counts as true; for example, "True" gives true and "yes"
				// gives false.
				config.CaptureValueShouldExist[i] = (shouldExist[i].ToLower() == "true");
			}

			return config;
		}

		private void LoadConfigFile(string filename)
		{
			// A copy in the user's application data folder takes precedence over loading by the
			// bare file name.
			string filePath = System.Windows.Forms.Application.UserAppDataPath + CommonConstants.FILE_DIR_SEPARATOR + filename;
			
			if(File.Exists(filePath))
			{
				_configFile.Load(filePath);
				return;
			}

			// Falls back to loading by the bare file name. If that cannot be found either, Load
			// throws and the constructor fails.
			_configFile.Load(filename);
		}
		#endregion Util Functions
    }
}
