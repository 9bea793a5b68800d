/*
 * Drives the main form end to end: each test starts the application through App.Main with named
 * searches, stores the form in Startup's private static _mainForm, then works toolbar buttons,
 * menu items and Startup's private methods through reflection. Pump keeps the Windows Forms
 * message loop turning and answers modal dialogs, so searches and shutdown can run to their end.
 * Dispose undoes what a test changed, restoring the _mainForm value read when the test object was
 * built. The xUnit collection keeps these tests from running in parallel with others that share
 * that static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.UI;
using Xunit;

namespace Certes.AuctionSearcher.Client.Tests
{
	/// <summary>
	/// Running searches from the main window and the command line, stopping them, exiting meanwhile, authenticating.
	/// </summary>
	[Collection("StandIn")]
	public class RunningTests : IDisposable
	{
		const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
		readonly FieldInfo _startup = typeof(Startup).GetField("_mainForm", Static);
		/// <summary>
		/// Value of Startup._mainForm before this test; Dispose puts it back so later tests start
		/// from the same state.
		/// </summary>
		readonly object _shared;
		StandIn _standIn = new StandIn();
		XmlDataManager dm;
		MainForm f;

		public RunningTests() { _shared = _startup.GetValue(null); }

		public void Dispose()
		{
			if (f != null && !f.IsDisposed)
			{
				// Clearing PromptToSaveOnClose first keeps the dispose from stopping on a save
				// question that nobody would answer.
				foreach (SearchForm child in f.MdiChildren.OfType<SearchForm>()) child.PromptToSaveOnClose = false;
				f.Dispose();
			}
			if (dm != null) dm.Close();
			_startup.SetValue(null, _shared);
			// Null when the authentication test has already disposed it.
			if (_standIn != null) _standIn.Dispose();
		}

		void Start(params string[] names)
		{
			f = App.Main(out dm, names);
			// Later tests invoke Startup's static methods, which find the main form in this field.
			_startup.SetValue(null, f);
		}

		bool Running { get { return App.Field<bool>(f, "_searchRunning"); } }
		/// <summary>
		/// Panel 2 is the one the tests compare with MainForm.StatusDone.
		/// </summary>
		string Status(int panel) { return App.Field<StatusBar>(f, "_statusBar").Panels[panel].Text; }
		/// <summary>
		/// Calls the toolbar handler directly, as a click on the named button would.
		/// </summary>
		void Click(string button) { f.MainForm_ToolBarButtonClick(f.MainToolbar, new ToolBarButtonClickEventArgs(App.Field<ToolBarButton>(f, button))); }
		SearchListView List() { return App.Field<SearchListView>(f, "_searchView"); }

		/// <summary>Runs action, then pumps until done (60 s at most); every modal form gets answer, its message is returned.</summary>
		static List<string> Pump(Action action, Func<bool> done, DialogResult answer = DialogResult.Cancel)
		{
			List<string> shown = new List<string>();
			// A Windows Forms timer ticks through the message loop, and a modal dialog runs its
			// own loop, so dialogs shown inside action are answered even while ShowDialog blocks.
			using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 })
			{
				t.Tick += delegate
				{
					// Only forms still awaiting an answer are taken, so none is recorded twice;
					// ToList copies the list because setting DialogResult closes forms and changes
					// OpenForms.
					foreach (Form m in Application.OpenForms.Cast<Form>().Where(m => m.Modal && m.DialogResult == DialogResult.None).ToList())
					{
						// Message boxes that keep their text in a private msgbox_text field report
						// it; other forms report their caption.
						FieldInfo text = m.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						shown.Add(text != null ? (string)text.GetValue(m) : m.Text);
						m.DialogResult = answer;
					}
				};
				t.Start();
				action();
				// Polls done every 20 ms or so; after 60 s it gives up without failing and leaves
				// the check to the caller's asserts. When done is already true no DoEvents runs,
				// so only dialogs raised during action are answered.
				for (DateTime end = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
			}
			return shown;
		}

		/// <summary>Starts Run all on the first two of three searches; returns the names in the order they begin.</summary>
		List<string> RunAll(List<int> completed)
		{
			Start("lego", "watch", "swiss");
			// The third search, swiss, stays unselected and must not run.
			List().Items[0].Selected = List().Items[1].Selected = true;
			Assert.True(App.Field<ToolBarButton>(f, "_tbbRunAllSearch").Enabled);
			Click("_tbbRunAllSearch");
			SearchForm running = App.Field<SearchForm>(f, "_runningSearchForm");
			List<string> begun = new List<string>();
			// The handlers are attached after the click returns, so catching lego here relies on
			// its SearchBegin coming later, from the loop Pump turns.
			running.SearchBegin += (s, e) => begun.Add(e.SearchName);
			running.SearchComplete += (s, e) => completed.Add(e.SearchId);
			return begun;
		}

		[Fact]
		public void RunAll_RunsTheSelectedSearchesOneAfterAnother()
		{
			List<int> completed = new List<int>();
			List<string> begun = null;
			List<string> shown = Pump(() => begun = RunAll(completed), () => completed.Count == 2 && !Running);
			// The second search starts in the same form without an error.
			Assert.Empty(shown);
			Assert.Equal(new[] { "lego", "watch" }, begun);
			// Result row counts expected for lego and watch, in list order.
			Assert.Equal(new[] { 41, 7 }, List().Items.Cast<SearchListItem>().Take(2).Select(i => i.SearchCommand.SearchResultsTable.Rows.Count));
			Assert.Equal(App.I("MainForm.StatusDone"), Status(2));
		}

		[Fact]
		public void Stop_EndsTheRunAfterTheRunningSearch()
		{
			List<int> completed = new List<int>();
			List<string> begun = null;
			// Stop is clicked right after Run all starts, so only lego begins and the queue of
			// waiting searches is left empty.
			Pump(() => { begun = RunAll(completed); Click("_tbbStopSearch"); }, () => completed.Count == 1 && !Running);
			Assert.Equal(new[] { "lego" }, begun);
			Assert.Empty(App.Field<System.Collections.ArrayList>(f, "_searchList"));
			Assert.False(App.Field<ToolBarButton>(f, "_tbbStopSearch").Enabled);
		}

		[Fact]
		public void Exit_WhileASearchRuns_CountsDownThenExitsWhenTheSearchEnds()
		{
			Start("lego");
			SearchForm form = f.ShowNewSearchDialog(dm.GetSearch(1));
			// Waits only until the search has started, so Close below meets a running search.
			Pump(() => f.RunActiveMdiChildSearch(f, EventArgs.Empty), () => Running);
			// The search form asks whether to stop its search: yes.
			Pump(f.Close, () => true, DialogResult.Yes);
			ExitingForm exiting = App.Field<ExitingForm>(f, "_exitingForm");
			Assert.True(f.Visible);
			Assert.True(exiting.Visible);
			Assert.True(form.StopSearch);
			Assert.Equal(string.Format(App.I("MainForm.StoppingSearchesPleaseWait"), exiting.SecondsToExit), App.Field<Label>(exiting, "_lbl").Text);
			// Application.Exit closes every window once the search has ended.
			Pump(() => { }, () => !f.Visible);
			Assert.False(f.Visible);
		}

		/// <summary>File > Exit asks each changed search once, then closes every window.</summary>
		[Fact]
		public void FileExit_WithTwoSearchesOneChangedAnsweredNo_AsksOnceAndExitsWithoutSaving()
		{
			Start("lego");
			f.ShowNewSearchDialog(dm.GetSearch(1));
			SearchForm changed = f.ShowNewSearchDialog(null);
			App.Field<TextBox>(App.Field<AuctionSearchPanel>(changed, "_searchPanel"), "_txtTitle").Text = "watch";
			// No answers the save question for the changed search, which then is not stored.
			List<string> shown = Pump(f.MainMenu.GetMenuItem(App.R("MainFormMenu.FileExit.Id")).PerformClick, () => f.IsDisposed, DialogResult.No);
			Assert.Equal(new[] { App.I("SearchForm.PromptToSaveChangedSearchOnClose") }, shown);
			Assert.True(f.IsDisposed);
			// Only the saved search remains in the data manager.
			Assert.Equal(new[] { "lego" }, dm.GetSearchCommands().Cast<Net.eBay.SearchCommand>().Select(s => s.Name));
		}

		/// <summary>Startup keeps /run:ID as the id, /runall as -1, and hands it to the main form once its searches are loaded.</summary>
		[Theory]
		[InlineData(2, new[] { "watch" })]
		[InlineData(-1, new[] { "lego", "watch" })]
		public void CommandLine_RunOrRunAll_RunsTheSearchOrAllSearchesAfterLoading(int id, string[] expected)
		{
			Start("lego", "watch");
			// Sets the field that parsing /run or /runall would fill: 2 is watch, -1 means every
			// search.
			typeof(Startup).GetField("_searchIdToRun", Static).SetValue(null, id);
			Func<string[]> ran = () => List().Items.Cast<SearchListItem>().Where(i => i.SearchCommand.SearchResultsTable != null && i.SearchCommand.SearchResultsTable.Rows.Count > 0).Select(i => i.SearchCommand.Name).ToArray();
			Pump(() => typeof(Startup).GetMethod("MainForm_AfterLoad", Static).Invoke(null, new object[] { f, EventArgs.Empty }),
				() => ran().Length == expected.Length && !Running && Status(2) == App.I("MainForm.StatusDone"));
			Assert.Equal(expected, ran());
		}

		/// <summary>A /run:ID that names no search in the list runs nothing.</summary>
		[Fact]
		public void CommandLine_RunWithAnIdNotInTheList_RunsNothing()
		{
			Start("lego", "watch");
			// Only ids 1 and 2 exist in this list.
			typeof(Startup).GetField("_searchIdToRun", Static).SetValue(null, 3);
			Pump(() => typeof(Startup).GetMethod("MainForm_AfterLoad", Static).Invoke(null, new object[] { f, EventArgs.Empty }), () => true);
			Assert.Empty(f.MdiChildren.OfType<SearchForm>());
			Assert.False(Running);
		}

		/// <summary>The second-copy check, while short-lived processes come and go, counts no process that ended meanwhile.</summary>
		[Fact]
		public void SecondCopyCheck_SkipsProcessesThatEndWhileTheyAreRead()
		{
			MethodInfo check = typeof(Startup).GetMethod("ApplicationAlreadyRunning", Static);
			bool done = false;
			// Starts and waits for the true command again and again, so processes keep ending
			// while the check lists them.
			Thread churn = new Thread(() => { while (!done) System.Diagnostics.Process.Start("true").WaitForExit(); });
			churn.Start();
			try { for (int i = 0; i < 30; i++) check.Invoke(null, null); }   // other test hosts may count; a read of an ended process throws
			finally { done = true; churn.Join(); }
		}

		[Fact]
		public void Authenticate_ShowsTheServersRefusalOrThatThereIsNoNetwork()
		{
			Start("a");
			MenuItem authenticate = f.MainMenu.GetMenuItem(App.R("MainForm.Menu.Tools.Authenticate.Id"));
			string url = "http://www.vendor.example/AuctionSearcher/";
			List<string> shown = Pump(authenticate.PerformClick, () => true);
			string reason = f.AuthenticationInformation.Description;
			Assert.EndsWith("this copy is not registered.", reason);
			Assert.Contains(string.Format(App.I("MainForm.ManualAuthenticationFailure"), reason, url), shown);

			// Once disposed, the network is no longer reachable; null keeps Dispose from disposing
			// it twice.
			_standIn.Dispose();
			_standIn = null;
			Assert.Contains(string.Format(App.I("MainForm.SilentAuthenticationFailureNoNetwork"), url), Pump(authenticate.PerformClick, () => true));
		}
	}
}
