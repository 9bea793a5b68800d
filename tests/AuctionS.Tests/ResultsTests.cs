/*
 * These tests cover the search results list and the results panel. Each web browser is fitted with
 * Engine, which replaces its private webHost with a transparent proxy, so navigation calls are
 * recorded instead of loaded. Results builds a search with three rows that differ in title case,
 * price and end date. The Collection attribute keeps these tests from running in parallel with the
 * searching tests, which share the same static main form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.UI;
using Xunit;

namespace Certes.AuctionSearcher.Client.Tests
{
	/// <summary>
	/// Stands in for the browser engine Mono lacks (WebBrowserBase.webHost) and records the URLs it is sent to.
	/// </summary>
	sealed class Engine : RealProxy
	{
		/// <summary>
		/// One list is shared by every proxy created from this one, so navigations made through
		/// returned interfaces are recorded here too.
		/// </summary>
		readonly List<string> _urls;
		Engine(Type type, List<string> urls) : base(type) { _urls = urls; }

		public static List<string> Hook(WebBrowser browser)
		{
			FieldInfo host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
			List<string> urls = new List<string>();
			// The transparent proxy has the field's type, so the browser's calls on webHost go to
			// Invoke.
			host.SetValue(browser, new Engine(host.FieldType, urls).GetTransparentProxy());
			return urls;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			Type type = ((MethodInfo)call.MethodBase).ReturnType;
			// Only calls named Go are recorded; their first argument is the URL.
			if (call.MethodName == "Go") _urls.Add((string)call.Args[0]);
			// Each call is answered with a value of its return type: a nested proxy for an
			// interface, the default value for a struct, or null otherwise.
			object result = type.IsInterface ? new Engine(type, _urls).GetTransparentProxy() : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}
	}

	[Collection("StandIn")]
	public class ResultsTests
	{
		static SearchCommand Results()
		{
			// Makes sure the main form exists, because the search command asks it for the
			// registration.
			StandIn.MainForm();
			SearchCommand search = App.Search("a");
			App.Call(search, "InitializeSearchResults");
			Add(search, "1", "Banana", 1000.0, new DateTime(2026, 12, 31, 10, 0, 0));
			Add(search, "2", "apple", 99.5, new DateTime(2027, 1, 1, 9, 0, 0));
			Add(search, "3", "cherry", 5.0, new DateTime(2026, 3, 5));
			return search;
		}

		static void Add(SearchCommand search, string number, string title, double price, DateTime ends)
		{
			// Column order is item number, title, price, bids, end text, subtitle and five flags;
			// the end date is stored as text in the current culture.
			search.SearchResultsTable.Rows.Add(number, title, price, 1, ends.ToString(), "", false, false, false, false, false);
		}

		/// <summary>
		/// Items are identified by their text, which is the item number.
		/// </summary>
		static string Order(ListView list) { return string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text)); }

		[Fact]
		public void ColumnClick_SortsTextNumbersAndDatesByTheirType()
		{
			using (Form form = new Form())
			{
				AuctionListView list = new AuctionListView(Results());
				form.Controls.Add(list);
				form.Show();
				list.RefreshData();
				// Each click flips the order: title ascending, price descending, end date ascending.
				App.Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
				// Titles sort apple, Banana, cherry, so the comparison ignores case.
				Assert.Equal("2,1,3", Order(list));
				App.Call(list, "OnColumnClick", new ColumnClickEventArgs(2));
				// Prices compare as numbers, 1000 > 99.5 > 5; a text comparison would put 99.5
				// first.
				Assert.Equal("1,2,3", Order(list));
				App.Call(list, "OnColumnClick", new ColumnClickEventArgs(4));
				// End dates compare as dates, giving row 3, then 1, then 2.
				Assert.Equal("3,1,2", Order(list));
			}
		}

		[Fact]
		public void ResultsPanel_SelectShowsTheItemRefreshAndDeleteUpdateTheCount()
		{
			SearchCommand search = Results();
			using (Form form = new Form())
			{
				AuctionResultsPanel panel = new AuctionResultsPanel();
				panel.SetSearchCommand(search);
				form.Controls.Add(panel);
				form.Show();
				List<string> urls = Engine.Hook(App.Field<Certes.Windows.Forms.WebBrowser>(panel, "_webBrowser"));
				AuctionListView list = App.Field<AuctionListView>(panel, "_auctionListView");
				StatusBarPanel showing = App.Field<StatusBarPanel>(panel, "_sbpShowing");
				Button viewItem = App.Field<Button>(panel, "_cmdViewItem");

				// The info bar above the list is one button high.
				Assert.Equal(new Button().Height, App.Field<Control>(panel, "_infoPanel").Height);
				// With no item selected, View Item is disabled and the status bar counts all three
				// rows.
				panel.Refresh_Click(null, EventArgs.Empty);
				Assert.Equal(string.Format(App.I("AuctionResultsPanel.StatusBar.Showing"), 3), showing.Text);
				Assert.False(viewItem.Enabled);
				list.Items[1].Selected = true;
				Assert.True(viewItem.Enabled);
				// Selecting row 2 causes exactly one navigation, and its URL carries that item
				// number.
				Assert.Contains("rV0=2", urls.Single());

				// App.Answer answers Yes to the delete confirmation, which removes the selected
				// row 2.
				App.Answer(DialogResult.Yes, list.Delete);
				Assert.Equal(string.Format(App.I("AuctionResultsPanel.StatusBar.Showing"), 2), showing.Text);
				Add(search, "4", "date", 1.0, DateTime.Now);
				panel.Refresh_Click(null, EventArgs.Empty);
				// After the refresh, the new row 4 appears together with rows 1 and 3.
				Assert.Equal("1,3,4", Order(list));
			}
		}

		[Fact]
		public void PreviewTab_NavigatesToTheSavedSearchsFirstUrl()
		{
			StandIn.MainForm();
			Data.Xml.XmlDataManager dm = App.DataFile("lego");
			using (SearchForm form = new SearchForm(dm, null, new AuctionSearchPanel(), dm.GetSearch(1)))
			{
				// The browser is hooked before Show, so navigations during setup are recorded as
				// well.
				List<string> urls = Engine.Hook(App.Field<Certes.Windows.Forms.WebBrowser>(form, "_webBrowser"));
				form.Show();
				form.SelectTab(SearchFormTabs.Preview);
				Assert.StartsWith("http://search.ebay.com/ws/search/SaleSearch?", urls.Last());
				Assert.Contains("&satitle=lego", urls.Last());
				// Turned off so that disposing the form does not ask to save.
				form.PromptToSaveOnClose = false;
			}
			dm.Close();
		}
	}
}
