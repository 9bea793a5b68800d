using System;
using System.Resources;
using System.Text.RegularExpressions;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Net;
using Certes.AuctionSearcher.Common;

namespace Certes.AuctionSearcher.Client.Net.eBay
{
	/// <summary>
	/// Base for the scraping helpers. Every member is static, so none of them keeps state between
	/// calls. Page requests are built here with the cookies from the site's cookie settings file.
	/// </summary>
	public abstract class Scraper
	{
		static ResourceManager _rmResources = Certes.AuctionSearcher.Client.ResX.ResourceLoader.Resources;

		public static string COOKIES_NAMES = "COOKIES_NAMES";
		public static string COOKIES_VALUES = "COOKIES_VALUES";
		public static string COOKIES_DOMAINS = "COOKIES_DOMAINS";
		
		/// <summary>
		/// Builds a GET request for one page. The user agent, Accept and Accept-Language headers
		/// come from resources, so they are the same for every site.
		/// </summary>
		public static HttpWebRequest CreateHttpWebRequest(EbaySite site, string url)
		{
			Uri uri = new Uri(url);
			HttpWebRequest req = (HttpWebRequest) WebRequest.Create(uri);
			req.UserAgent = _rmResources.GetString("WebRequest.UserAgent");
			req.Accept = _rmResources.GetString("WebRequest.Accept");
			req.Headers["Accept-Language"] = _rmResources.GetString("WebRequest.Accept-Language");

			// The request is sent as HTTP/1.0 rather than the default 1.1.
			req.ProtocolVersion = HttpVersion.Version10;

			req.CookieContainer = new CookieContainer();
			// A new container is built for each request, so cookies that a response sets are never
			// carried into the next request.
			req.CookieContainer.Add(Scraper.LoadConfigurationCookies(site));

			return req; 
		}

		/// <summary>
		/// Turns the three parallel lists in the cookie file into cookies. Entry i of names, values
		/// and domains together make one cookie.
		/// </summary>
		private static CookieCollection LoadConfigurationCookies(EbaySite site)
		{
			CookieCollection cookies = new CookieCollection();
			ScraperConfig conf = new ScraperConfig(ScraperType.Cookies, site);

			// If any of the three meta items is missing from the file, the cast of the null lookup
			// to the MetaConfig struct throws.
			string[] names = ((MetaConfig)conf.MetaConfigs[COOKIES_NAMES]).Value;
			string[] values = ((MetaConfig)conf.MetaConfigs[COOKIES_VALUES]).Value;
			string[] domains = ((MetaConfig)conf.MetaConfigs[COOKIES_DOMAINS]).Value;	
		
			// The names list sets how many cookies are tried. An index past the end of the values
			// or domains list throws inside the try and drops only that cookie.
			for(int i = 0; i < names.Length; i++ )
			{
				try
				{
					Cookie cookie = new Cookie();
					cookie.Name = names[i];
					cookie.Value = values[i];
					cookie.Domain = domains[i];
					// Each cookie expires one month after load, so it stays valid for the whole
					// session.
					cookie.Expires = DateTime.Now.AddMonths(1);
					cookies.Add(cookie);
				}
				catch(Exception){}
			}

			return cookies;	
		}

		/// <summary>
		/// Generic function to check a value for a specified string.
		///
		/// Required Parameters:
		/// source - The html string to be searched.
		/// regEx - The regular expression to use for searching.
		/// namedCapture - The string id of the value to return.
		/// captureValue - The string to check for.
		/// shouldExist - Whether the function should return true if the value exists or not.
		/// </summary>
		public static bool CheckForValue(string source, Regex regEx, string namedCapture, string captureValue, bool shouldExist)
		{    
			// A null source counts as "not found", so the method returns true only when
			// shouldExist is false.
			bool exists = false;

			if (source != null)
			{
				// If the pattern does not match, or has no group with that name, the group value
				// is empty. Only the capture is lower-cased, so captureValue must already be lower
				// case to match. An empty captureValue is found at index 0 and so always counts as
				// present.
				exists = regEx.Match(source).Groups[namedCapture].Value.ToLower().IndexOf(captureValue) >= 0; 
			}

			return exists == shouldExist;
		}

		/// <summary>
		/// Generic function to match a string to a regular expression and return a value.
		///
		/// Required Parameters:
		/// source - The html string to be searched.
		/// regEx - The regular expression to use for searching.
		/// namedCapture - The string id of the value to return.
		/// returnType - The value type to return. (DateTime, Double, Int32, or String?...)
		/// </summary>
		public static object GetValue(string source, Type returnType, Regex regEx, string namedCapture, string[] dateFormats, EbaySite site)
		{
			object returnValue = null;
			string resultString = null;
			string localeString = null;

			// The date formats are checked before anything is parsed, so a missing format throws
			// even when the source is null.
			if (returnType == typeof(DateTime))
			{
				if(dateFormats == null || dateFormats.Length < 1)
				{
					throw new ArgumentException("The DateTime format string must be set before getting a DateTime value.");
				}
			}

			if (source != null)
			{
				resultString = regEx.Match(source).Groups[namedCapture].Value;
				// Takes the first five characters of the locale string, for example "en-US" or
				// "de-DE", as the culture used for numbers. A locale string shorter than five
				// characters throws here.
				localeString = Constants.ConvertEbaySiteToLocaleString(site).Substring(0,5);
			
				// Group.Value is never null. A failed match gives an empty string, which falls
				// through to the parse-failure results below.
				if (resultString != null)
				{	
					switch(returnType.ToString())
					{
						case "System.Double":
						// Int32 is also parsed as a double and returned as a boxed double, so
						// callers must unbox it as double. With the de-DE culture, "EUR 1.234,56"
						// would not parse because of the letters, but "1.234,56 €" would give
						// 1234.56.
						case "System.Int32":

							double doublevalue;
							if(Double.TryParse(resultString, NumberStyles.Currency, new CultureInfo(localeString).NumberFormat, out doublevalue))
							{
								returnValue = doublevalue;
							}
							else
							{
								// A failed number parse gives a boxed double 0, the same type as a
								// parsed number.
								returnValue = 0.0;
							}
							break;

						case "System.String":
							returnValue = resultString;
							break;

						case "System.DateTime":
		
							try
							{
								// A new DateTimeFormatInfo is the invariant format, so month and
								// day names must be in English whatever the site's locale.
								System.Globalization.DateTimeFormatInfo dateFormatInfo = new System.Globalization.DateTimeFormatInfo();
								returnValue = DateTime.ParseExact(resultString.Trim(), dateFormats, dateFormatInfo, DateTimeStyles.AllowWhiteSpaces);
							}
							catch
							{
								// Any date that cannot be parsed gives DateTime.MinValue rather
								// than an error.
								returnValue = DateTime.MinValue;
							}
							break;
					}
				}
			}

			// Returns null when the source is null or the return type is none of the four handled
			// types.
			return returnValue;
		}

		/// <summary>
		/// Generic function to match a string to a regular expression and return a value.
		///
		/// Required Parameters:
		/// source - The html string to be searched.
		/// regEx - The regular expression to use for searching.
		/// namedCapture - The string id of the value to return.
		/// returnType - The value type to return. (DateTime, Double, Int32, or String?...)
		/// </summary>
		public static ArrayList GetValues(string source, Type returnType, Regex regEx, string namedCapture, string[] dateFormats, EbaySite site)
		{
			// Returns null, not an empty list, when the source is null or nothing matches.
			// Otherwise there is one entry for each match, in page order.
			ArrayList values = null;
			MatchCollection matches = null;
			string localeString = null;

			if (returnType == typeof(DateTime))
			{
				if(dateFormats == null || dateFormats.Length < 1)
				{
					throw new ArgumentException("The DateTime format string must be set before getting a DateTime value.");
				}
			}

			if (source != null)
			{
				matches = regEx.Matches(source);
				localeString = Constants.ConvertEbaySiteToLocaleString(site).Substring(0,5);
			
				if (matches.Count > 0)
				{
					values = new ArrayList();

					switch(returnType.ToString())
					{
						case "System.Double":
						case "System.Int32":
							foreach(Match m in matches)
							{
								double val;
								
								// The TryParse result is ignored, so a value that will not parse
								// is added as 0.0 and the list keeps one entry per match.
								Double.TryParse(m.Groups[namedCapture].Value, NumberStyles.Currency, new CultureInfo(localeString).NumberFormat, out val);
								values.Add(val);
							}
							break;

						case "System.String":
							foreach(Match m in matches)
							{
								values.Add(Convert.ToString(m.Groups[namedCapture].Value));
							}
							break;

						case "System.DateTime":
							System.Globalization.DateTimeFormatInfo dateFormatInfo = new System.Globalization.DateTimeFormatInfo();

							foreach(Match m in matches)
							{
								try
								{
									// Unlike GetValue, the capture is not trimmed first.
									// AllowWhiteSpaces still accepts spaces at the start and end.
									values.Add(DateTime.ParseExact(m.Groups[namedCapture].Value, dateFormats, dateFormatInfo, DateTimeStyles.AllowWhiteSpaces));
								}
								catch
								{
									values.Add(DateTime.MinValue);
								}
							}
							break;
					}
				}
			}

			return values;
		}

		/// <summary>
		/// Generic function to match a string to a regular expression and return a values.
		///
		/// Required Parameters:
		/// source - The html string to be searched.
		/// regEx - The regular expression to use for searching.
		/// namedCapture - The string id of the value to return.
		/// returnType - The value type to return. (DateTime, Double, Int32, or String?...)
		/// </summary>
		public static SortedList GetValues(string source, Type[] returnType, Regex regEx, string[] namedCapture, object[] dateFormats, EbaySite site)
		{
			// Multi-capture form. namedCapture[i], returnType[i] and dateFormats[i] describe the
			// same field, and each entry of dateFormats must be a string[].
			SortedList values = null;
			MatchCollection matches = null;
			string localeString = null;

			// The lengths are checked before the keys are built, so the arrays can be indexed
			// together below.
			if (returnType.Length != namedCapture.Length || namedCapture.Length != dateFormats.Length)
			{
				throw new ArgumentException("The array's passed to this method must all be the same length");
			}

			for(int i = 0; i < returnType.Length; i++)
			{
				if (returnType[i] == typeof(DateTime))
				{
					if(dateFormats[i] == null || ((string[]) dateFormats[i]).Length < 1)
					{
						throw new ArgumentException("The DateTime format string must be set before getting a DateTime value.");
					}
				}
			}


			// Every capture name gets a list even when nothing matches, so callers always find
			// their keys. A duplicate name makes SortedList.Add throw.
			values = new SortedList();
			for(int i = 0; i < namedCapture.Length; i++)
			{
				values.Add(namedCapture[i], new ArrayList());
			}

			if (source != null)
			{
				matches = regEx.Matches(source);
				localeString = Constants.ConvertEbaySiteToLocaleString(site).Substring(0,5);
			
				if (matches.Count > 0)
				{
					// Each list holds one entry per match in page order, so index j across all
					// lists gives the fields of the jth match.
					for(int i = 0; i < namedCapture.Length; i++)
					{
						string name = namedCapture[i];

						switch(returnType[i].ToString())
						{
							case "System.Double":
							case "System.Int32":
								foreach(Match m in matches)
								{
									double val;
								
									// The parse result is ignored, so a value that will not parse
									// is added as 0.0, keeping all lists the same length.
									Double.TryParse(m.Groups[name].Value, NumberStyles.Currency, new CultureInfo(localeString).NumberFormat, out val);
									((ArrayList)values[name]).Add(val);
								}
								break;

							case "System.String":
								foreach(Match m in matches)
								{
									((ArrayList)values[name]).Add(Convert.ToString(m.Groups[name].Value));
								}
								break;

							// A type outside the four cases leaves its list empty, so the lists
							// are no longer aligned for that name.
							case "System.DateTime":
								System.Globalization.DateTimeFormatInfo dateFormatInfo = new System.Globalization.DateTimeFormatInfo();
								string[] formats = (string[])dateFormats[i];

								foreach(Match m in matches)
								{
									try
									{
										((ArrayList)values[name]).Add(DateTime.ParseExact(m.Groups[name].Value, formats, dateFormatInfo, DateTimeStyles.AllowWhiteSpaces));
									}
									catch
									{
										((ArrayList)values[name]).Add(DateTime.MinValue);
									}
								}
								break;
						}
					}
				}
			}

			return values;
		}
	}
}
