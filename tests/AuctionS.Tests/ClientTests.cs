/*
 * Tests of the auction searcher client that build the program's parts the way startup joins them
 * and drive them directly. App makes data files in the temp folder and shows a main window over
 * one. It also reads private fields and calls private methods by name, and answers modal dialogs
 * from a timer while the code under test waits in them. ClientTests sets registry values in its
 * constructor so the delayed first load shows nothing, and restores them in Dispose. Dispose also
 * closes any main window a test stored in f. All tests of the assembly run one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Certes.AuctionSearcher.Client;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.DEBUG;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;
using Certes.AuctionSearcher.Client.UI;
using Microsoft.Win32;
using Xunit;

// The forms share one X connection: tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program's parts joined as Startup joins them, for every test file of this project.
/// </summary>
internal static class App
{
	/// <summary>
	/// Runs once, before the first use of any App member, so the default logger exists before any
	/// client code runs.
	/// </summary>
	static App() { Log.CreateDefaultLogger(); }

	public static string R(string key) { return ResourceLoader.Resources.GetString(key); }
	public static string I(string key) { return ResourceLoader.IntlResources.GetString(key); }

	/// <summary>
	/// Name and title parameter are the same text, so a search found in a list by its name also
	/// reveals its title.
	/// </summary>
	public static SearchCommand Search(string name)
	{
		SearchCommand search = new SearchCommand(SearchType.Auction);
		search.Name = name;
		search.Parameters[SearchProperty.Title].Value = name;
		return search;
	}

	/// <summary>A new data file in the temp folder, open, holding one search per name.</summary>
	public static XmlDataManager DataFile(params string[] names)
	{
		XmlDataManager dm = new XmlDataManager();
		// A fresh Guid per call gives every test its own file.
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".asd");
		Assert.True(dm.CreateNewFile(file));
		dm.Filename = file;
		dm.Open();
		// Searches are added in the order given, so DataFile("a", "b", "c") stores ids 1, 2 and 3.
		foreach (string name in names) dm.AddSearch(Search(name));
		return dm;
	}

	/// <summary>The shown main window; its data file, holding the named searches, is opened after it as FirstLoad does.</summary>
	public static MainForm Main(out XmlDataManager dm, params string[] names)
	{
		dm = DataFile(names);
		dm.Close();
		MainForm form = new MainForm(dm);
		form.Show();
		dm.Open();
		// Processes pending messages so the window has loaded and laid out before the test looks
		// at it.
		Application.DoEvents();
		return form;
	}

	/// <summary>Closes the search forms without asking, then disposes the main window (disposing an MDI child fails under Mono).</summary>
	public static void Dispose(MainForm form)
	{
		// Turning off the save prompt keeps Close from showing a modal question that would block
		// the test.
		foreach (SearchForm child in form.MdiChildren) { child.PromptToSaveOnClose = false; child.Close(); }
		form.Dispose();
	}

	public static T Field<T>(object o, string name)
	{
		// Only fields declared on the object's runtime type are found, because private fields of
		// base classes are not returned. A wrong name gives a null FieldInfo and a
		// NullReferenceException, and a wrong T gives an InvalidCastException.
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	public static object Call(object o, string name, params object[] args)
	{
		// Finds a public or private instance method by name; if the name is overloaded, GetMethod
		// throws AmbiguousMatchException.
		return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
	}

	/// <summary>Runs action, hands the first modal form it shows to handle; returns that form's message (or title).</summary>
	public static string Modal(Action<Form> handle, Action action)
	{
		// Stays null when action shows no modal form.
		string text = null;
		// A Windows Forms timer ticks on the UI thread, so it keeps firing while action sits in a
		// modal message loop.
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			// Polls every 100 ms, takes the most recently opened modal form and stops after the
			// first one found.
			Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
			if (modal == null) return;
			timer.Stop();
			FieldInfo message = modal.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			// A form with a private msgbox_text field gives that text; any other form gives its
			// title.
			text = message != null ? (string)message.GetValue(modal) : modal.Text;
			handle(modal);
		};
		timer.Start();
		// The timer is stopped and disposed even when action throws, so it cannot act on dialogs
		// of a later test.
		try { action(); } finally { timer.Stop(); timer.Dispose(); }
		return text;
	}

	public static string Answer(DialogResult answer, Action action)
	{
		// Setting DialogResult on a modal form ends its ShowDialog with that result.
		return Modal(f => f.DialogResult = answer, action);
	}
}

public class ClientTests : IDisposable
{
	private XmlDataManager dm;
	private MainForm f;
	/// <summary>
	/// Each entry holds the key path, the value name and the value found before the test, or null
	/// when there was none.
	/// </summary>
	private readonly List<object[]> _saved = new List<object[]>();

	/// <summary>
	/// MainForm.FirstLoad runs a second after the window shows; with the wizard and the news hidden and ids
	/// stored it shows nothing. Dispose puts the user's values back.
	/// </summary>
	public ClientTests()
	{
		// In each array the first element is a key under HKEY_CURRENT_USER and the rest are value
		// names to set to "True".
		foreach (string[] v in new[] {
			new[] { Constants.CLIENT_REGISTRY_OPTIONS__ROOT, Constants.CLIENT_REGISTRY_OPTIONS_GETTING_STARTED_WIZARD_DO_NOT_SHOW, Constants.CLIENT_REGISTRY_OPTIONS_NEWS_AT_STARTUP_DO_NOT_SHOW },
			new[] { Constants.CLIENT_REGISTRY_REGISTRATION__ROOT, Constants.CLIENT_REGISTRY_REGISTRATION_USER, Constants.CLIENT_REGISTRY_REGISTRATION_REG, Constants.CLIENT_REGISTRY_REGISTRATION_PROD } })
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(v[0]))
				foreach (string name in v.Skip(1))
				{
					// The old value is kept before it is overwritten, so Dispose can put it back.
					_saved.Add(new object[] { v[0], name, key.GetValue(name) });
					key.SetValue(name, bool.TrueString);
				}
	}

	public void Dispose()
	{
		// The window is closed before the registry values go back.
		if (f != null) App.Dispose(f);
		// Values that were absent are deleted; passing false avoids an exception when the value is
		// already gone.
		foreach (object[] v in _saved)
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey((string)v[0]))
				if (v[2] == null) key.DeleteValue((string)v[1], false); else key.SetValue((string)v[1], v[2]);
	}

	private static SearchListView List(MainForm f) { return App.Field<SearchListView>(f, "_searchView"); }
	private static AuctionSearchPanel Panel(SearchForm f) { return App.Field<AuctionSearchPanel>(f, "_searchPanel"); }
	/// <summary>
	/// Gives "id:name" strings in the order the data manager returns them, such as "1:a".
	/// </summary>
	private static string[] Names(XmlDataManager dm) { return dm.GetSearchCommands().Cast<SearchCommand>().Select(s => s.Id + ":" + s.Name).ToArray(); }

	/// <summary>
	/// The item as the window's menu bar shows it, its menu opened (under Mono, while a search form is
	/// maximized, a copy of the main menu is shown).
	/// </summary>
	private static MenuItem Shown(MainForm f, MainFormMenuMenuBar bar, string id)
	{
		// ActiveMenu is the menu the form actually displays, which may be a copy of MainMenu.
		Menu shown = (Menu)typeof(Form).GetProperty("ActiveMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
		MenuItem top = shown.MenuItems.Cast<MenuItem>().Single(m => m.Text == f.MainMenu.GetTopMenuItem(bar).Text);
		// Raises the Popup event as opening the menu would, so items updated on popup show their
		// current state.
		App.Call(top, "PerformPopup");
		MenuItem item = top.MenuItems.Cast<MenuItem>().Single(m => m.Text == f.MainMenu.GetMenuItem(App.R(id)).Text);
		// The test fails unless the displayed item is a different object from the main menu's own
		// item.
		Assert.NotSame(f.MainMenu.GetMenuItem(App.R(id)), item);
		return item;
	}

	[Fact]
	public void Start_MainWindowShowsMenusToolBarSearchListAndStatusBar()
	{
		f = App.Main(out dm, "a", "b");
		Assert.Same(f.MainMenu, f.Menu);
		// Seven top-level menus are expected, in this order.
		Assert.Equal(new[] { "File", "Edit", "View", "Data", "Tools", "Window", "Help" }.Select(m => App.I("MainFormMenu." + m)), f.MainMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
		Assert.Equal(new[] { "a", "b" }, List(f).Items.Cast<ListViewItem>().Select(i => i.Text));
		Assert.Contains(f.MainToolbar, f.Controls.Cast<Control>());
		Assert.Equal(4, App.Field<StatusBar>(f, "_statusBar").Panels.Count);
		Assert.Empty(f.MdiChildren);
	}

	[Fact]
	public void DataFile_IsReopenedAtNextStartAndAWrongFormatIsRefused()
	{
		XmlDataManager dm = App.DataFile("a");
		dm.Close();
		XmlDataManager next = new XmlDataManager();
		// A new manager with no file set takes the file most recently used.
		Assert.Equal(dm.Filename, next.Filename);
		next.Open();
		Assert.Equal(new[] { "1:a" }, Names(next));
		next.Close();

		string wrong = Path.GetTempFileName();
		File.WriteAllText(wrong, "not a data file");
		next.Filename = wrong;
		// A file that is not a data file is refused with SearchFileInWrongFormat; a missing file
		// raises FileNotFoundException.
		Assert.Equal(XmlDataManagerExceptionType.SearchFileInWrongFormat, Assert.Throws<XmlDataManagerException>(() => next.Open()).ExceptionType);
		next.Filename = wrong + ".missing";
		Assert.Throws<FileNotFoundException>(() => next.Open());
	}

	[Fact]
	public void XmlDataManager_AddsUpdatesAndRemovesSearchesWithIdsAboveTheLargest()
	{
		XmlDataManager dm = App.DataFile("a", "b", "c");
		// Ids 1, 2 and 3 were given; removing 2 leaves 3 as the largest, so d gets 4 and the gap
		// at 2 stays empty.
		dm.RemoveSearch(2);
		Assert.Equal(4, dm.AddSearch(App.Search("d")));
		dm.RemoveSearch(4);
		// With 4 removed the largest id is 3 again, so e also gets 4.
		Assert.Equal(4, dm.AddSearch(App.Search("e")));
		SearchCommand a = dm.GetSearch(1);
		a.Name = "a2";
		Assert.True(dm.UpdateSearch(a));
		// A search that already has an id cannot be added again.
		Assert.Throws<InvalidOperationException>(() => dm.AddSearch(a));

		dm.Close();
		dm.Open();
		Assert.Equal(new[] { "1:a2", "3:c", "4:e" }, Names(dm));
	}

	[Fact]
	public void NewSearch_InTitleAndSellerMode_IsCheckedThenSavedThroughTheNameDialog()
	{
		f = App.Main(out dm);
		// An empty data file opens a new search form.
		SearchForm sf = (SearchForm)f.MdiChildren.Single();
		AuctionSearchPanel p = Panel(sf);
		// Saving a form with no search data shows the SearchInfoMissing message and returns false.
		Assert.Equal(App.I("SearchForm.SearchInfoMissing"), App.Answer(DialogResult.OK, () => Assert.False(sf.SaveSearch())));

		App.Field<TextBox>(p, "_txtTitle").Text = "lamp";
		// The first save of a new search opens the name dialog, which is filled in and confirmed
		// through its Ok_Click handler.
		App.Modal(d => { App.Field<TextBox>(d, "_txtName").Text = "Lamps"; App.Call(d, "Ok_Click", null, EventArgs.Empty); }, () => Assert.True(sf.SaveSearch()));
		Assert.Equal(new[] { "1:Lamps" }, Names(dm));
		Assert.Equal("Lamps", List(f).Items[0].Text);

		// Seller mode disables the title box.
		App.Field<RadioButton>(p, "_rdoSeller").Checked = true;
		Assert.False(App.Field<TextBox>(p, "_txtTitle").Enabled);
		App.Field<TextBox>(p, "_txtSellerId").Text = "bob";
		// The search now has an id, so this save shows no name dialog; the reopened file holds a
		// seller search.
		Assert.True(sf.SaveSearch());
		dm.Close();
		dm.Open();
		SearchCommand saved = dm.GetSearch(1);
		Assert.Equal(SearchType.Seller, saved.SearchType);
		Assert.Equal("bob", saved.Parameters[SearchProperty.Seller].Value);
	}

	/// <summary>
	/// Rows traced: in title mode a title or a category passes, nothing fails, and a minimum price
	/// of "cheap" fails; in seller mode a seller id passes alone, but not alongside the category
	/// "x".
	/// </summary>
	[Theory]
	[InlineData(false, "", "", "", "", false)]
	[InlineData(false, "lamp", "", "", "", true)]
	[InlineData(false, "", "123", "", "", true)]
	[InlineData(false, "lamp", "", "", "cheap", false)]
	[InlineData(true, "", "", "", "", false)]
	[InlineData(true, "", "", "bob", "", true)]
	[InlineData(true, "", "x", "bob", "", false)]
	public void AuctionSearchPanel_ValidateInput(bool seller, string title, string category, string sellerId, string minPrice, bool valid)
	{
		using (AuctionSearchPanel p = new AuctionSearchPanel())
		{
			App.Field<RadioButton>(p, seller ? "_rdoSeller" : "_rdoTitle").Checked = true;
			App.Field<TextBox>(p, "_txtTitle").Text = title;
			App.Field<TextBox>(p, "_txtCategory").Text = category;
			App.Field<TextBox>(p, "_txtSellerId").Text = sellerId;
			App.Field<TextBox>(p, "_txtMinPrice").Text = minPrice;
			Assert.Equal(valid, p.ValidateInput());
		}
	}

	[Fact]
	public void SaveSearchForm_RefusesAnEmptyOrDuplicateName()
	{
		string message;
		// A name of only whitespace is refused with the NameMissing message.
		Assert.False(SaveSearchForm.ValidateInput(" ", out message));
		Assert.Equal(App.I("SaveSearchForm.NameMissing"), message);
		Assert.True(SaveSearchForm.ValidateInput("Vases", out message));

		using (SaveSearchForm form = new SaveSearchForm(App.DataFile("Lamps")))
		{
			App.Field<TextBox>(form, "_txtName").Text = "lamps";
			// "lamps" clashes with the stored "Lamps", so the name check ignores case; the dialog
			// stays open, with DialogResult None.
			Assert.Equal(string.Format(App.I("SaveSearchForm.NameExists"), "lamps"), App.Answer(DialogResult.OK, () => App.Call(form, "Ok_Click", null, EventArgs.Empty)));
			Assert.Equal(DialogResult.None, form.DialogResult);
			App.Field<TextBox>(form, "_txtName").Text = "Vases";
			App.Call(form, "Ok_Click", null, EventArgs.Empty);
			Assert.Equal(DialogResult.OK, form.DialogResult);
		}
	}

	[Fact]
	public void SearchList_ReopensRenamesSavesAllAndDeletesWithConfirmation()
	{
		f = App.Main(out dm, "a", "b");
		SearchListView list = List(f);
		// Focusing each item before the open command opens search 1 and then search 2, each with a
		// new title typed in.
		foreach (int i in new[] { 0, 1 })
		{
			list.Items[i].Focused = true;
			App.Call(f, "FileOpenAuctionSearch_Click", f, EventArgs.Empty);
			App.Field<TextBox>(Panel((SearchForm)f.ActiveMdiChild), "_txtTitle").Text = "new" + i;
		}
		Assert.Equal(new[] { 1, 2 }, f.MdiChildren.Cast<SearchForm>().Select(s => s.Command.Id).OrderBy(id => id));
		// The Save All button writes the title of every open search form to the file.
		f.MainForm_ToolBarButtonClick(f.MainToolbar, new ToolBarButtonClickEventArgs(App.Field<ToolBarButton>(f, "_tbbSaveAllSearch")));
		Assert.Equal("new1", dm.GetSearch(2).Parameters[SearchProperty.Title].Value);
		Assert.Equal("new0", dm.GetSearch(1).Parameters[SearchProperty.Title].Value);

		// Renaming to "z" is stored, while an empty name shows NameMissing and leaves "b"
		// unchanged.
		App.Call(list, "OnAfterLabelEdit", new LabelEditEventArgs(0, "z"));
		Assert.Equal(App.I("SaveSearchForm.NameMissing"), App.Answer(DialogResult.OK, () => App.Call(list, "OnAfterLabelEdit", new LabelEditEventArgs(1, ""))));
		Assert.Equal(new[] { "1:z", "2:b" }, Names(dm));

		list.Items[1].Selected = true;
		// Answering No keeps both searches; Yes removes b from the file, the list and the open
		// search forms.
		string question = App.Answer(DialogResult.No, list.Delete);
		Assert.Equal(string.Format(App.I("MainForm.DeleteSearchWarningMessage"), "b"), question);
		Assert.Equal(2, list.Items.Count);
		App.Answer(DialogResult.Yes, list.Delete);
		Assert.Equal(new[] { "1:z" }, Names(dm));
		Assert.Equal(new[] { 1 }, list.Items.Cast<SearchListItem>().Select(i => i.SearchCommand.Id));
		Assert.Equal(new[] { 1 }, f.MdiChildren.Cast<SearchForm>().Select(s => s.Command.Id));
	}

	[Fact]
	public void SearchList_DoubleClickOpensTheFocusedSearch_NothingWhenNoItemHasFocus()
	{
		f = App.Main(out dm, "a", "b");
		SearchListView list = List(f);
		// With no focused item a double click opens nothing.
		App.Call(list, "OnDoubleClick", EventArgs.Empty);
		Assert.Empty(f.MdiChildren);
		list.Items[1].Focused = true;
		App.Call(list, "OnDoubleClick", EventArgs.Empty);
		Assert.Equal(new[] { 2 }, f.MdiChildren.Cast<SearchForm>().Select(s => s.Command.Id));
	}

	[Fact]
	public void MenuItemsAndToolBarButtons_AreEnabledByIdWhileASearchFormIsActive()
	{
		f = App.Main(out dm, "a");
		// The run button is found through the id held in its Tag.
		Func<bool> runEnabled = () => f.MainToolbar.Buttons.Cast<ToolBarButton>().Single(b => (string)b.Tag == App.R("MainForm.ToolBar.RunSearch.Id")).Enabled;
		MenuItem runMenu = f.MainMenu.GetMenuItem(App.R("MainForm.Menu.Data.RunSearch.Id"));
		Assert.False(runEnabled());
		Assert.False(runMenu.Enabled);
		SearchForm search = f.ShowNewSearchDialog(dm.GetSearch(1));
		// Lets the form's activation run, which enables the search commands.
		Application.DoEvents();
		Assert.True(runEnabled());
		Assert.True(runMenu.Enabled);
		Assert.True(Shown(f, MainFormMenuMenuBar.DATA, "MainForm.Menu.Data.RunSearch.Id").Enabled);
		Assert.True(Shown(f, MainFormMenuMenuBar.FILE, "MainFormMenu.FileClose.Id").Enabled);

		// The last search form closed: nothing left to run, save or preview.
		search.Close();
		Application.DoEvents();
		Assert.False(runEnabled());
		Assert.False(runMenu.Enabled);

		// Null in the expected list stands for the separator, which shows "-".
		Assert.Equal(new[] { "FileNew", "FileOpen", "FileClose", null, "FileExit" }.Select(m => m == null ? "-" : App.I("MainFormMenu." + m)),
			f.MainMenu.GetTopMenuItem(MainFormMenuMenuBar.FILE).MenuItems.Cast<MenuItem>().Select(m => m.Text));
	}

	[Fact]
	public void ViewAndWindowMenus_SwitchTabsHideTheSearchListAndTile()
	{
		f = App.Main(out dm, "a", "b");
		SearchForm first = f.ShowNewSearchDialog(dm.GetSearch(1));
		SearchForm second = f.ShowNewSearchDialog(dm.GetSearch(2));
		Application.DoEvents();
		Shown(f, MainFormMenuMenuBar.VIEW, "MainForm.Menu.View.SearchFormTabData.Id").PerformClick();
		// Clicking the View menu's data-tab item selects tab index 2 of the active search form.
		Assert.Equal(2, App.Field<TabControl>(f.ActiveMdiChild, "_tabCtrl").SelectedIndex);

		f.MainMenu.GetMenuItem(App.R("MainForm.Menu.View.NavBar.Id")).PerformClick();
		Panel nav = App.Field<Panel>(f, "_navPanel");
		// Waits for up to five seconds while processing messages, because the panel may hide only
		// after further messages are handled.
		for (DateTime end = DateTime.Now.AddSeconds(5); nav.Visible && DateTime.Now < end; ) Application.DoEvents();
		Assert.False(nav.Visible);

		Shown(f, MainFormMenuMenuBar.WINDOW, "MainForm.Menu.Window.TileV.Id").PerformClick();
		// Tiling vertically places the two forms side by side: same top, different left.
		Assert.Equal(first.Top, second.Top);
		Assert.NotEqual(first.Left, second.Left);
	}

	[Fact]
	public void AuctionListView_DeleteRemovesTheConfirmedRowsFromListAndResults()
	{
		SearchCommand search = App.Search("a");
		// The private InitializeSearchResults creates the results table; each row added here fills
		// eleven columns.
		App.Call(search, "InitializeSearchResults");
		search.SearchResultsTable.Rows.Add("1", "one", 1.0, 1, "", "", false, false, false, false, false);
		search.SearchResultsTable.Rows.Add("2", "two", 2.0, 2, "", "", false, false, false, false, false);
		search.SearchResultsTable.Rows.Add("3", "three", 3.0, 3, "", "", false, false, false, false, false);
		using (Form form = new Form())
		{
			AuctionListView view = new AuctionListView(search);
			form.Controls.Add(view);
			form.Show();
			view.RefreshData();
			// Selecting the first and third rows and confirming leaves only row "2", both in the
			// view and in the table.
			view.Items[0].Selected = view.Items[2].Selected = true;
			App.Answer(DialogResult.Yes, view.Delete);
			Assert.Equal(new[] { "2" }, view.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal("2", search.SearchResultsTable.Rows.Cast<System.Data.DataRow>().Single()[0]);
		}
	}
}
