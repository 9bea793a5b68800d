/*
 * StandIn starts a stub server script on a free port, reads the address it reports and makes it
 * the default proxy, so every search request goes to the stub. Most tests build a SearchCommand,
 * start the scrape asynchronously and wait for ContentRetrievalComplete, then check the rows in
 * SearchResultsTable. Others check the URLs a command builds, or run Scraper directly with the
 * shipped patterns on the inline snippets HtmlItem and ScriptItem. StandIn.MainForm fills
 * Startup's private static main form when it is empty, because SearchCommand reads the
 * registration from that form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Certes.AuctionSearcher.Client;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.UI;
using Certes.AuctionSearcher.Common;
using Xunit;

namespace Certes.AuctionSearcher.Client.Tests
{
	/// <summary>
	/// Runs stubs/standin.py on a free port and makes it every WebRequest's proxy; Dispose stops it.
	/// </summary>
	public sealed class StandIn : IDisposable
	{
		readonly Process _process;
		/// <summary>
		/// GetTempFileName creates this file; its path is passed to the script, and Dispose deletes
		/// it.
		/// </summary>
		public readonly string Reports = Path.GetTempFileName();

		public StandIn(string configDir = null)
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test output directory until stubs/standin.py is found. TrimEnd is
			// needed because GetDirectoryName of "/a/b/" returns "/a/b", not "/a". If no parent
			// holds the script, root becomes null and Path.Combine throws.
			while (!File.Exists(Path.Combine(root, "stubs", "standin.py")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			// Port 0 lets the script choose a free port, so parallel or repeated runs do not
			// clash.
			string args = string.Format("\"{0}\" --port 0 --reports \"{1}\"", Path.Combine(root, "stubs", "standin.py"), Reports)
				+ (configDir == null ? "" : " --config \"" + configDir + "\"");
			_process = Process.Start(new ProcessStartInfo("python3", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			// Stderr is read asynchronously and discarded, so the script cannot block on a full
			// pipe.
			_process.ErrorDataReceived += delegate { };
			_process.BeginErrorReadLine();
			string line = _process.StandardOutput.ReadLine();
			WebRequest.DefaultWebProxy = new WebProxy("http://" + line.Substring(line.LastIndexOf(' ') + 1));
		}

		public void Dispose()
		{
			// Waiting for exit after Kill makes sure the process is gone before its handle is
			// disposed.
			if (!_process.HasExited) _process.Kill();
			_process.WaitForExit();
			_process.Dispose();
			File.Delete(Reports);
		}

		/// <summary>
		/// The program's main form as Startup holds it (SearchCommand asks it for the registration).
		/// </summary>
		public static MainForm MainForm()
		{
			FieldInfo field = typeof(Startup).GetField("_mainForm", BindingFlags.NonPublic | BindingFlags.Static);
			if (field.GetValue(null) == null)
			{
				App.I("ApplicationName");
				field.SetValue(null, new MainForm(new XmlDataManager()));
			}
			return (MainForm)field.GetValue(null);
		}
	}

	[Collection("StandIn")]
	public class SearchingTests
	{
		/// <summary>
		/// propertyValues holds name and value pairs, and each name is parsed as a SearchProperty;
		/// for example "Title", "lego" sets the Title parameter to "lego". An odd count throws at i
		/// + 1.
		/// </summary>
		static SearchCommand Command(SearchType type, EbaySite site, params string[] propertyValues)
		{
			SearchCommand command = new SearchCommand(type);
			((SearchParameter)command.Parameters[SearchProperty.EbaySite]).Value = ((int)site).ToString();
			for (int i = 0; i < propertyValues.Length; i += 2)
				((SearchParameter)command.Parameters[(SearchProperty)Enum.Parse(typeof(SearchProperty), propertyValues[i])]).Value = propertyValues[i + 1];
			command.SearchScraperConfig = new ScraperConfig(ScraperType.Search, site);
			return command;
		}

		/// <summary>
		/// Gives the search up to 60 seconds; if the completion event has not fired by then, the
		/// assertion fails.
		/// </summary>
		static DataTable Run(SearchType type, EbaySite site, params string[] propertyValues)
		{
			StandIn.MainForm();
			SearchCommand command = Command(type, site, propertyValues);
			ManualResetEvent done = new ManualResetEvent(false);
			command.ContentRetrievalComplete += delegate { done.Set(); };
			command.BeginScrapeContent(new ScraperConfig(ScraperType.Search, site));
			Assert.True(done.WaitOne(60000));
			return command.SearchResultsTable;
		}

		static DataRow Row(DataTable table, string itemNumber)
		{
			// Single throws if the item number matches no row or more than one row, so duplicate
			// rows fail the test.
			return table.Select(SearchCommand.DATATABLE_ITEMNUMBER + " = '" + itemNumber + "'").Single();
		}

		static void AssertEndsIn(DataRow row, int minutes)
		{
			DateTime ends = DateTime.Parse((string)row[SearchCommand.DATATABLE_ENDS]);
			// The end must fall between 2 minutes before and 1 minute after the expected offset;
			// for example, 150 allows 148 to 151 minutes from now, which covers the time the
			// search took.
			Assert.InRange((ends - DateTime.Now).TotalMinutes, minutes - 2, minutes + 1);
		}

		[Fact]
		public void TitleSearch_JoinsItsPagesWithoutRepeats()
		{
			using (new StandIn())
			{
				// 41 matches: two pages of 25, the featured Falcon heads both.
				DataTable rows = Run(SearchType.Auction, EbaySite.US, "Title", "lego");

				// 41 rows means that no item repeated across the two pages was added twice.
				Assert.Equal(41, rows.Rows.Count);
				DataRow falcon = Row(rows, "110000000401");
				Assert.Equal(new object[] { "110000000401", "Lego Star Wars Millennium Falcon 7190", 95.0, 18 },
					falcon.ItemArray.Take(4).ToArray());
				// Skip(5) passes over the end text at index 4, leaving the subtitle and the five
				// flags.
				Assert.Equal(new object[] { "Complete with manual", true, false, true, true, false }, falcon.ItemArray.Skip(5).ToArray());
				AssertEndsIn(falcon, 150);
				Assert.True((bool)Row(rows, "110000000441")[SearchCommand.DATATABLE_HASBUYITNOW]);
			}
		}

		[Fact]
		public void RunSearch_FromTheMainWindow_ShowsProgressThenTheResultsTabWithTheRegisterNote()
		{
			FieldInfo startup = typeof(Startup).GetField("_mainForm", BindingFlags.NonPublic | BindingFlags.Static);
			// The shared main form is kept, so it can be put back in the finally block.
			object shared = startup.GetValue(null);
			XmlDataManager dm;
			MainForm main = App.Main(out dm, "lego");
			// The new main form is put where Startup holds it, so the search reads its
			// registration from this form.
			startup.SetValue(null, main);
			try
			{
				using (new StandIn())
				{
					SearchForm form = main.ShowNewSearchDialog(dm.GetSearchCommands().Cast<SearchCommand>().Single());
					StatusBar bar = App.Field<StatusBar>(main, "_statusBar");
					List<string> progress = new List<string>();
					bool complete = false;
					// Each progress event records the form title followed by the third status bar
					// panel.
					form.SearchProgress += delegate { progress.Add(form.Text + " " + bar.Panels[2].Text); };
					form.SearchComplete += delegate { complete = true; };

					// The first-start wizard and unregistered warning are dismissed as they come.
					using (System.Windows.Forms.Timer dismiss = new System.Windows.Forms.Timer { Interval = 100 })
					{
						dismiss.Tick += delegate { foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) modal.DialogResult = DialogResult.Cancel; };
						dismiss.Start();
						// Starts the search and pumps messages, with 20 ms pauses, for up to 60
						// seconds or until SearchComplete fires.
						main.RunActiveMdiChildSearch(main, EventArgs.Empty);
						for (DateTime end = DateTime.Now.AddSeconds(60); !complete && DateTime.Now < end; Thread.Sleep(20))
							Application.DoEvents();
					}

					Assert.True(complete);
					// The form's title and the status bar show the same percentage, e.g. "lego - Auction Search (14%) 14%".
					Assert.Contains(progress, p => System.Text.RegularExpressions.Regex.IsMatch(p, @"^lego - .+ \((\d+)%\) \1%$"));
					// When the search ends, the form switches to the results tab.
					Assert.Same(App.Field<TabPage>(form, "_tabData"), App.Field<TabControl>(form, "_tabCtrl").SelectedTab);
					AuctionResultsPanel results = App.Field<AuctionResultsPanel>(form, "_dataPanel");
					Assert.Equal(41, App.Field<AuctionListView>(results, "_auctionListView").Items.Count);
					// The register note appears because the test runs unregistered.
					Assert.Equal(App.I("AuctionResultsPanel.Register"), App.Field<StatusBarPanel>(results, "_sbpRegister").Text);
				}
			}
			finally
			{
				// Save prompts are turned off before the children close, so no dialog blocks the
				// cleanup.
				foreach (Form child in main.MdiChildren)
				{
					if (child is SearchForm) ((SearchForm)child).PromptToSaveOnClose = false;
					child.Close();
				}
				main.Dispose();
				dm.Close();
				// Puts back the main form that was there before the test.
				startup.SetValue(null, shared);
			}
		}

		[Theory]
		[InlineData("watch", "", "", "", false, 7)]
		[InlineData("watch", "398", "", "", false, 1)]
		[InlineData("watch", "", "50", "200", false, 3)]
		[InlineData("swiss", "", "", "", true, 2)]
		public void TitleSearch_CategoryPriceRangeAndDescriptionChangeWhatMatches(string title, string category, string min, string max, bool description, int expected)
		{
			using (new StandIn())
			{
				// Empty strings leave the category and price limits unset; only the title and the
				// description flag change from row to row.
				DataTable rows = Run(SearchType.Auction, EbaySite.US, "Title", title, "Category", category, "MinPrice", min, "MaxPrice", max,
					"SearchTitleAndDescription", description.ToString());
				Assert.Equal(expected, rows.Rows.Count);
			}
		}

		[Fact]
		public void TwoBaseUrls_TheSecondSearchesWithWhatTheFirstLeftOfTheLimit()
		{
			using (new StandIn())
			{
				// Every auction setting is given twice; the second base URL also searches descriptions.
				ScraperConfig config = new ScraperConfig(ScraperType.Search, EbaySite.US);
				// The keys are copied with ToList first, because entries are reassigned inside the
				// loop.
				foreach (string key in config.MetaConfigs.Keys.Cast<string>().Where(k => k.StartsWith("AUCTION_")).ToList())
				{
					MetaConfig meta = (MetaConfig)config.MetaConfigs[key];
					// Each auction setting becomes a two-element array with its first value
					// repeated; only the second base URL gets the extra description flag.
					meta.Value = new[] { meta.Value[0], meta.Value[0] + (key == "AUCTION_SEARCH_BASE_URL" ? "&fts=2" : "") };
					// The edited entry is written back into the config.
					config.MetaConfigs[key] = meta;
				}
				StandIn.MainForm();
				SearchCommand command = Command(SearchType.Auction, EbaySite.US, "Title", "swiss");
				ManualResetEvent done = new ManualResetEvent(false);
				command.ContentRetrievalComplete += delegate { done.Set(); };
				command.BeginScrapeContent(config);
				Assert.True(done.WaitOne(60000));

				// "swiss" is in no title, so the first URL finds nothing; the second finds the two descriptions.
				Assert.Equal(2, command.SearchResultsTable.Rows.Count);
			}
		}

		[Fact]
		public void SellerSearch_ReadsTheScriptLayout()
		{
			using (new StandIn())
			{
				// The seller layout is read from a UK-site page.
				DataTable rows = Run(SearchType.Seller, EbaySite.UnitedKingdom, "Seller", "camera_corner");

				Assert.Equal(3, rows.Rows.Count);
				DataRow canon = Row(rows, "110000000202");
				// Skip(1).Take(3) gives title, price and bids, leaving out the item number.
				Assert.Equal(new object[] { "Canon AE-1 Program with 50mm f/1.8 lens", 149.5, 21 }, canon.ItemArray.Skip(1).Take(3).ToArray());
				// Skip(6) passes over the end text and the subtitle, leaving the five flags.
				Assert.Equal(new object[] { true, false, true, true, false }, canon.ItemArray.Skip(6).ToArray());
				AssertEndsIn(canon, 75);
			}
		}

		[Fact]
		public void SearchesInARow_EachGetAllTheirPages()
		{
			using (new StandIn())
			{
				// Each search's first page is fetched on its own; none may keep a connection open.
				Assert.Equal(3, Run(SearchType.Seller, EbaySite.US, "Seller", "timepiece_traders").Rows.Count);
				Assert.Equal(41, Run(SearchType.Seller, EbaySite.US, "Seller", "brick_box").Rows.Count);
				Assert.Equal(2, Run(SearchType.Seller, EbaySite.US, "Seller", "coin_cabinet").Rows.Count);
			}
		}

		[Fact]
		public void SearchMatchingNothing_ResultsListSaysThereIsNoData()
		{
			using (new StandIn())
			{
				StandIn.MainForm();
				SearchCommand command = Command(SearchType.Auction, EbaySite.US, "Title", "swiss");
				ManualResetEvent done = new ManualResetEvent(false);
				command.ContentRetrievalComplete += delegate { done.Set(); };
				command.BeginScrapeContent(new ScraperConfig(ScraperType.Search, EbaySite.US));
				Assert.True(done.WaitOne(60000));

				// The list is built directly from the command, without a panel or form.
				AuctionListView list = new AuctionListView(command);
				list.RefreshData();
				// With no rows, the list shows a single placeholder item with the no-data text.
				Assert.Equal(ResX.ResourceLoader.IntlResources.GetString("AuctionResultsPanel.NoDataAvailable"), list.Items.Cast<System.Windows.Forms.ListViewItem>().Single().Text);
			}
		}

		[Fact]
		public void Unregistered_GetsNoMoreRowsThanTheCap()
		{
			using (new StandIn())
			{
				// 240 postcards match; an unregistered user keeps 201 of them.
				Assert.False(StandIn.MainForm().CheckAlreadyAuthenticated());
				DataTable rows = Run(SearchType.Auction, EbaySite.US, "Title", "postcard");
				Assert.Equal(201, rows.Rows.Count);
				// Distinct item numbers also count 201, so no item was kept twice.
				Assert.Equal(201, rows.Rows.Cast<DataRow>().Select(r => r[0]).Distinct().Count());
			}
		}

		/// <summary>
		/// Every site's file: number format, time left (title search) and end dates (seller search).
		/// </summary>
		[Theory]
		[InlineData(EbaySite.UnitedStatesOfAmerica)]
		[InlineData(EbaySite.UnitedStatesMotorsSite)]
		[InlineData(EbaySite.UnitedKingdom)]
		[InlineData(EbaySite.Germany)]
		[InlineData(EbaySite.Australia)]
		public void EverySite_ReadsPricesAndEndTimesOfBothLayouts(EbaySite site)
		{
			using (new StandIn())
			{
				DataRow watch = Row(Run(SearchType.Auction, site, "Title", "Omega seamaster"), "110000000101");
				// The same price comes out on every site, whatever its number format.
				Assert.Equal(425.0, watch[SearchCommand.DATATABLE_PRICE]);
				AssertEndsIn(watch, 95);
				DataRow coin = Row(Run(SearchType.Seller, site, "Seller", "coin_cabinet"), "110000002002");
				Assert.Equal(48.0, coin[SearchCommand.DATATABLE_PRICE]);
				AssertEndsIn(coin, 3000);
			}
		}

		[Fact]
		public void Urls_CarryEachSearchTypesQueryParts()
		{
			SearchCommand auction = Command(SearchType.Auction, EbaySite.US, "Title", "red shoes", "Category", "63889", "MinPrice", "5",
				"MaxPrice", "20", "Seller", "nobody", "SearchTitleAndDescription", "True");
			string url = auction.Urls.Single();
			// The query starts with the fixed sort and page-size parameters, then adds one part
			// per filled parameter.
			Assert.StartsWith("http://search.ebay.com/ws/search/SaleSearch?fsop=1&fsoo=1&frpp=25", url);
			foreach (string part in new[] { "&satitle=red shoes", "&sacat=63889", "&saprclo=5", "&saprchi=20", "&fts=2" })
				Assert.Contains(part, url);
			// A seller name set on an auction search does not reach its URL.
			Assert.DoesNotContain("nobody", url);

			SearchCommand seller = Command(SearchType.Seller, EbaySite.Germany, "Seller", "coin_cabinet", "Title", "ignored");
			// On the seller search the title is ignored, and the site chooses the host.
			Assert.Equal(new[] { "http://cgi6.ebay.de/ws/eBayISAPI.dll?ViewListedItems&include=0&since=-1&rows=10&userid=coin_cabinet" }, seller.Urls);
			// Base URL 0 of the seller search gives 10 items per page and at most 40 pages.
			Assert.Equal(new[] { 10, 40 }, new[] { seller.ItemsPerPage(0), seller.MaximumPages(0) });
		}

		/// <summary>
		/// One item of the HTML layout; the test joins two copies so the item-content pattern finds
		/// two matches.
		/// </summary>
		const string HtmlItem = "<table class=\"item\"><tr><td class=\"details\"><a class=\"title\" href=\"http://cgi.ebay.com/ws/eBayISAPI.dll?ViewItem&amp;item=42\">Tom &amp; Jerry</a>"
			+ "<div class=\"subtitle\"></div></td><td class=\"icons\"><img src=\"iconGift.gif\"></td><td class=\"price\">$1,234.50</td><td class=\"bids\">-</td><td class=\"time\" title=\"x\">1d 2h 3m</td></tr></table>";
		/// <summary>
		/// One listing of the script layout, with prices in a comma-decimal format.
		/// </summary>
		const string ScriptItem = "<script>var listingData = new Array();\nlisting({num:\"43\",ttl:\"Clock\",sub:\"\",prc:\"1.234,50 \u20ac\",bids:3,endd:\"05.01.\",endt:\"09:30:00\",pic:1,gift:0,pp:1,ppbp:0,bin:\"0,00 \u20ac\",type:\"FixedPrice\"});</script>";

		/// <summary>
		/// Both helpers cast the config entry for a service to the kind of pattern it holds.
		/// </summary>
		static MethodConfigValue Value(ScraperConfig config, ScraperServices service) { return (MethodConfigValue)config.MethodConfigs[service]; }
		static MethodConfigValueExists Exists(ScraperConfig config, ScraperServices service) { return (MethodConfigValueExists)config.MethodConfigs[service]; }

		[Fact]
		public void Scraper_ReadsTheHtmlLayoutWithTheShippedPatterns()
		{
			ScraperConfig config = new ScraperConfig(ScraperType.Search, EbaySite.US);
			MethodConfigValue content = Value(config, ScraperServices.SearchGetItemContentHtml);
			// Takes the second of the two matched items.
			string item = (string)Scraper.GetValues(HtmlItem + HtmlItem, typeof(string), content.RegEx, content.NamedCapture[0], null, EbaySite.US)[1];

			MethodConfigValue title = Value(config, ScraperServices.SearchGetTitleHtml), price = Value(config, ScraperServices.SearchGetPriceHtml),
				bids = Value(config, ScraperServices.SearchGetBidsHtml), left = Value(config, ScraperServices.SearchGetEndsDateHtml);
			// The title pattern returns the text as it is, with the HTML entity still encoded.
			Assert.Equal("Tom &amp; Jerry", Scraper.GetValue(item, typeof(string), title.RegEx, title.NamedCapture[0], null, EbaySite.US));
			// "$1,234.50" is read as the double 1234.5.
			Assert.Equal(1234.5, Scraper.GetValue(item, typeof(double), price.RegEx, price.NamedCapture[0], null, EbaySite.US));
			// Text that is no number gives a boxed double 0, as a number does, so it unboxes as double.
			Assert.Equal(0.0, (double)Scraper.GetValue(item, typeof(int), bids.RegEx, bids.NamedCapture[0], null, EbaySite.US));
			Assert.Equal(0.0, (double)Scraper.GetValue(item, typeof(double), bids.RegEx, bids.NamedCapture[0], null, EbaySite.US));
			Assert.Equal("1d 2h 3m", Scraper.GetValue(item, typeof(string), left.RegEx, left.NamedCapture[0], null, EbaySite.US));

			MethodConfigValueExists isJs = Exists(config, ScraperServices.SearchResultsGetIsJs), gift = Exists(config, ScraperServices.SearchGetIsGiftHtml),
				pic = Exists(config, ScraperServices.SearchGetHasPicHtml);
			// The script-layout check is false for HTML.
			Assert.False(Scraper.CheckForValue(HtmlItem, isJs.RegEx, isJs.NamedCapture[0], isJs.CaptureValue[0], isJs.CaptureValueShouldExist[0]));
			// The gift icon is present in the item, and the picture icon is not.
			Assert.True(Scraper.CheckForValue(item, gift.RegEx, gift.NamedCapture[0], gift.CaptureValue[0], gift.CaptureValueShouldExist[0]));
			Assert.False(Scraper.CheckForValue(item, pic.RegEx, pic.NamedCapture[0], pic.CaptureValue[0], pic.CaptureValueShouldExist[0]));
			// No source counts as "not found".
			Assert.False(Scraper.CheckForValue(null, gift.RegEx, gift.NamedCapture[0], gift.CaptureValue[0], true));
			// A page with no items gives null rather than an empty result.
			Assert.Null(Scraper.GetValues("<p>no items</p>", typeof(string), content.RegEx, content.NamedCapture[0], null, EbaySite.US));
		}

		[Fact]
		public void Scraper_ReadsTheScriptLayoutWithTheShippedPatterns()
		{
			ScraperConfig config = new ScraperConfig(ScraperType.Search, EbaySite.Germany);
			MethodConfigValueExists isJs = Exists(config, ScraperServices.SearchResultsGetIsJs), sale = Exists(config, ScraperServices.SearchGetSaleTypeJs);
			// The same checks are true for the script layout and its sale type.
			Assert.True(Scraper.CheckForValue(ScriptItem, isJs.RegEx, isJs.NamedCapture[0], isJs.CaptureValue[0], isJs.CaptureValueShouldExist[0]));
			Assert.True(Scraper.CheckForValue(ScriptItem, sale.RegEx, sale.NamedCapture[0], sale.CaptureValue[0], sale.CaptureValueShouldExist[0]));

			MethodConfigValue content = Value(config, ScraperServices.SearchGetItemContentJs), number = Value(config, ScraperServices.SearchGetItemNumberJs),
				price = Value(config, ScraperServices.SearchGetPriceJs), date = Value(config, ScraperServices.SearchGetEndsDateJs),
				time = Value(config, ScraperServices.SearchGetEndsTimeJs), pp = Value(config, ScraperServices.SearchGetAcceptsPayPalJs),
				ppbp = Value(config, ScraperServices.SearchGetHasPayPalBuyerProtectionJs);
			// The array overload returns a SortedList; its first entry is a list of matches, and
			// element 0 is the item text.
			System.Collections.SortedList fields = Scraper.GetValues(ScriptItem, new[] { typeof(string) }, content.RegEx, new[] { content.NamedCapture[0] }, new object[] { null }, EbaySite.Germany);
			string item = (string)((System.Collections.ArrayList)fields.GetByIndex(0))[0];
			Assert.Equal("43", Scraper.GetValue(item, typeof(string), number.RegEx, number.NamedCapture[0], null, EbaySite.Germany));
			// "1.234,50 €" is read as 1234.5 on the German site.
			Assert.Equal(1234.5, Scraper.GetValue(item, typeof(double), price.RegEx, price.NamedCapture[0], null, EbaySite.Germany));
			// The pp and ppbp flags come back as numbers: 1 and 0.
			Assert.Equal(1.0, Scraper.GetValue(item, typeof(int), pp.RegEx, pp.NamedCapture[0], null, EbaySite.Germany));
			Assert.Equal(0.0, Scraper.GetValue(item, typeof(int), ppbp.RegEx, ppbp.NamedCapture[0], null, EbaySite.Germany));

			string[] formats = ((MetaConfig)config.MetaConfigs["DATE_FORMAT"]).Value;
			// Joining the date and time captures gives "05.01.09:30:00", which the site's date
			// formats read as 5 January of this year at 09:30.
			string ends = (string)Scraper.GetValue(item, typeof(string), date.RegEx, date.NamedCapture[0], null, EbaySite.Germany)
				+ (string)Scraper.GetValue(item, typeof(string), time.RegEx, time.NamedCapture[0], null, EbaySite.Germany);
			Assert.Equal(new DateTime(DateTime.Today.Year, 1, 5, 9, 30, 0), Scraper.GetValue(ends, typeof(DateTime), new System.Text.RegularExpressions.Regex("(?<d>.*)"), "d", formats, EbaySite.Germany));
			// Text that matches no date format gives DateTime.MinValue instead of throwing.
			Assert.Equal(DateTime.MinValue, Scraper.GetValue("5 Jan", typeof(DateTime), new System.Text.RegularExpressions.Regex("(?<d>.*)"), "d", formats, EbaySite.Germany));
			Assert.Throws<ArgumentException>(() => Scraper.GetValue(ends, typeof(DateTime), date.RegEx, "d", null, EbaySite.Germany));
		}
	}
}
