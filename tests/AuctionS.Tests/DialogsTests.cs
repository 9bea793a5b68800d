/*
 * Each test reaches the dialogs' private controls through App.Field and App.Call, and fills in or
 * clicks them directly. The constructor copies the values found directly under each registry key
 * in Keys and then deletes the whole subtree, so nothing from an earlier run is read; Dispose
 * deletes again and writes back only those copied values. Modal dialogs are driven by Modals: a
 * WinForms timer fires while the tested action pumps messages and hands each newly shown modal to
 * the next handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Certes.AuctionSearcher.Client;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.UI;
using Certes.AuctionSearcher.Client.UI.ToolsOptions;
using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Common.Security;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// Getting Started wizard, registration, About, Tools > Options, error report and splash.
/// Each test starts unregistered with default options; Dispose puts the user's values back.
/// </summary>
public class DialogsTests : IDisposable
{
	/// <summary>
	/// The two current-user subtrees that the options and registration dialogs read and write; the
	/// constructor and Dispose both walk this array in the same order.
	/// </summary>
	static readonly string[] Keys = { Constants.CLIENT_REGISTRY_OPTIONS__ROOT, Constants.CLIENT_REGISTRY_REGISTRATION__ROOT };
	/// <summary>
	/// Saved values, by key path; a key that did not exist when the test started gets no entry, so
	/// Dispose leaves it deleted.
	/// </summary>
	readonly Dictionary<string, Dictionary<string, object>> _saved = new Dictionary<string, Dictionary<string, object>>();

	public DialogsTests()
	{
		App.R("FileDialog.NewFileExt"); // App's static constructor registers the default logger XmlDataManager needs
		foreach (string key in Keys)
		{
			// OpenSubKey returns null for a missing key, and in that case nothing is saved.
			using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
				if (k != null) _saved[key] = k.GetValueNames().ToDictionary(n => n, n => k.GetValue(n));
			// Passing false means that deleting a key which is absent does nothing instead of
			// throwing.
			Registry.CurrentUser.DeleteSubKeyTree(key, false);
		}
	}

	public void Dispose()
	{
		foreach (string key in Keys)
		{
			// The subtree is deleted before anything is rewritten, so values a test added that
			// were not there before are also removed.
			Registry.CurrentUser.DeleteSubKeyTree(key, false);
			if (_saved.ContainsKey(key))
				using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
					foreach (KeyValuePair<string, object> v in _saved[key]) k.SetValue(v.Key, v.Value);
		}
	}

	/// <summary>Hands the modal forms shown during action to handlers in turn; cancels any further one and returns their titles.</summary>
	static List<string> Modals(Action action, params Action<Form>[] handlers)
	{
		// Titles of the modals that arrived after every handler had been used; each of them was
		// cancelled.
		List<string> unexpected = new List<string>();
		int n = 0;
		Form last = null;
		Timer timer = new Timer();
		timer.Interval = 100;
		// Timer ticks run on the UI thread, and only while the action pumps messages, either
		// inside a dialog's own ShowDialog loop or through DoEvents.
		timer.Tick += delegate
		{
			// The last visible modal in OpenForms is the most recently opened one, so a dialog
			// opened from a handled dialog is picked up next.
			Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
			// A modal that is still open on later ticks is skipped, so each form is handed out
			// once.
			if (modal == null || modal == last) return;
			last = modal;
			// Handlers are used in the order given; for example, the third modal to appear goes to
			// handlers[2].
			if (n < handlers.Length) handlers[n++](modal);
			else { unexpected.Add(modal.Text); modal.DialogResult = DialogResult.Cancel; }
		};
		timer.Start();
		// The timer is stopped and disposed even if the action throws, so it cannot fire into a
		// later test.
		try { action(); } finally { timer.Stop(); timer.Dispose(); }
		return unexpected;
	}

	static void Register(Form form)
	{
		// The spaces around the user name are there on purpose: the stored id is later expected to
		// be "payer", without them.
		App.Field<TextBox>(form, "_txtUser").Text = " payer ";
		App.Field<TextBox>(form, "_txtRegistration").Text = "reg";
		App.Field<TextBox>(form, "_txtProduct").Text = "prod";
		App.Field<Button>(form, "_cmdOK").PerformClick();
	}

	static void Click(GettingStartedWizard wizard, string step)
	{
		// Calls the link label's protected OnClick, which acts as a click on that wizard step.
		App.Call(App.Field<LinkLabel>(App.Field<WizardStepPanel>(wizard, step), "_cmdStepAction"), "OnClick", EventArgs.Empty);
	}

	static string ToDo(GettingStartedWizard wizard, string step)
	{
		return App.Field<Label>(App.Field<WizardStepPanel>(wizard, step), "_lblToDo").Text;
	}

	static string[] Ids()
	{
		// Reads back the registration that was stored, in the order payer, registration, product.
		AuthenticationInfo info = Constants.AuthenticationInformation;
		return new[] { info.PayerId, info.RegistrationId, info.ProductId };
	}

	[Fact]
	public void Start_WizardThenUnregisteredWarningThenRegistration_DataFileOpenedOnce()
	{
		// The data file is created and then closed, so that MainForm has to open it itself.
		XmlDataManager dm = App.DataFile("a");
		dm.Close();
		// Turns off the startup news so that it cannot appear as a fourth, unexpected modal.
		Registry.CurrentUser.CreateSubKey(Constants.CLIENT_REGISTRY_OPTIONS__ROOT).SetValue(Constants.CLIENT_REGISTRY_OPTIONS_NEWS_AT_STARTUP_DO_NOT_SHOW, bool.TrueString);
		string warning = null;
		using (MainForm main = new MainForm(dm))
		{
			main.Show();
			List<string> unexpected = Modals(() =>
				{
					// Pumps messages for up to 20 seconds until the data file is open; the three
					// modals below are shown and answered during this loop.
					for (DateTime end = DateTime.Now.AddSeconds(20); dm.State != DataManagerState.Open && DateTime.Now < end; ) Application.DoEvents();
				},
				wizard => Click((GettingStartedWizard)wizard, "_step3"),
				box => { warning = App.Field<string>(box, "msgbox_text"); box.DialogResult = DialogResult.OK; },
				Register);

			Assert.Empty(unexpected);
			Assert.Equal(App.I("MainForm.UnregisteredWarning"), warning);
			// A single entry named "a" shows that the data file reached the search view once.
			Assert.Equal(new[] { "a" }, App.Field<SearchListView>(main, "_searchView").Items.Cast<ListViewItem>().Select(i => i.Text));
		}
		Assert.Equal(new[] { "payer", "reg", "prod" }, Ids());
	}

	[Fact]
	public void Wizard_RegisterAndCreateADataFile_TicksDontShow_ThenCloses()
	{
		XmlDataManager dm = new XmlDataManager();
		// A file name that does not exist, so step 2 starts as not done.
		dm.Filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".missing");
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + App.R("FileDialog.NewFileExt"));
		using (GettingStartedWizard wizard = new GettingStartedWizard(dm))
		{
			wizard.Show();
			CheckBox dontShow = App.Field<CheckBox>(wizard, "_cbxDontShow");
			Assert.Equal(App.I("WizardStepPanel.ToDo"), ToDo(wizard, "_step1"));
			Assert.Equal(App.I("WizardStepPanel.ToDo"), ToDo(wizard, "_step2"));

			Assert.Empty(Modals(() => Click(wizard, "_step1"), Register));
			Assert.Equal(App.I("WizardStepPanel.Done"), ToDo(wizard, "_step1"));
			Assert.False(dontShow.Checked);

			Assert.Empty(Modals(() => Click(wizard, "_step2"), dialog =>
			{
				// In the save dialog, the file-name box is the combo box whose text ends in the
				// new-file extension; the full temp path is typed into it.
				dialog.Controls.OfType<ComboBox>().First(c => c.Text.EndsWith(App.R("FileDialog.NewFileExt"))).Text = file;
				((Button)dialog.AcceptButton).PerformClick();
			}));
			Assert.Equal(App.I("WizardStepPanel.Done"), ToDo(wizard, "_step2"));
			Assert.Equal(file, dm.Filename);
			Assert.Equal(DataManagerState.Open, dm.State);
			// Once both steps are done, "don't show" is ticked and saved to the startup options.
			Assert.True(dontShow.Checked);
			Assert.True(StartupOptions.HideGettingStartedWizard);

			// Step 3 closes the wizard, which disposes it.
			Click(wizard, "_step3");
			Assert.True(wizard.IsDisposed);
		}
	}

	[Fact]
	public void Wizard_ABadDataFileLeavesStep2ToDo_AndDontShowUnticked()
	{
		string bad = Path.GetTempFileName();
		// Text that cannot be read as a data file, so step 2 stays to do.
		File.WriteAllText(bad, "not a data file");
		// Writing the three registration values directly is enough for step 1 to count as done.
		using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Constants.CLIENT_REGISTRY_REGISTRATION__ROOT))
			foreach (string name in new[] { Constants.CLIENT_REGISTRY_REGISTRATION_USER, Constants.CLIENT_REGISTRY_REGISTRATION_REG, Constants.CLIENT_REGISTRY_REGISTRATION_PROD }) k.SetValue(name, "x");
		XmlDataManager dm = new XmlDataManager();
		dm.Filename = bad;
		using (GettingStartedWizard wizard = new GettingStartedWizard(dm))
		{
			Assert.Equal(App.I("WizardStepPanel.Done"), ToDo(wizard, "_step1"));
			Assert.Equal(App.I("WizardStepPanel.ToDo"), ToDo(wizard, "_step2"));
			Assert.False(App.Field<CheckBox>(wizard, "_cbxDontShow").Checked);
		}
	}

	[Fact]
	public void About_ShowsTheIdsTheRegistrationDialogStores_CancelStoresNothing()
	{
		// The date is written before the About form is built; the date label is expected to show
		// this same text after registering.
		using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Constants.CLIENT_REGISTRY_REGISTRATION__ROOT))
			k.SetValue(Constants.CLIENT_REGISTRY_REGISTRATION_DATE, "1/2/2027");
		using (AboutForm about = new AboutForm())
		{
			about.Show();
			Label user = App.Field<Label>(about, "_lblRegisteredUser");
			Assert.Empty(Modals(() => App.Field<Button>(about, "_cmdRegister").PerformClick(), Register));
			Assert.Equal(App.I("AboutForm.RegisteredUser") + " payer", user.Text);
			Assert.Equal(App.I("AboutForm.RegisteredRegistrationKey") + " reg", App.Field<Label>(about, "_lblRegistrationId").Text);
			Assert.Equal(App.I("AboutForm.RegisteredDate") + " 1/2/2027", App.Field<Label>(about, "_lblRegisteredDate").Text);

			// A second registration is edited and then cancelled; the label and the stored ids
			// keep the first values.
			Assert.Empty(Modals(() => App.Field<Button>(about, "_cmdRegister").PerformClick(), f =>
			{
				App.Field<TextBox>(f, "_txtUser").Text = "other";
				App.Field<Button>(f, "_cmdCancel").PerformClick();
			}));
			Assert.Equal(App.I("AboutForm.RegisteredUser") + " payer", user.Text);
		}
		Assert.Equal(new[] { "payer", "reg", "prod" }, Ids());
	}

	[Fact]
	public void ToolsOptions_OkSavesBothPagesAndANewFormReadsThemBack_CancelSavesNothing()
	{
		using (ToolsOptionsForm form = new ToolsOptionsForm())
		{
			form.Show();
			TabControl.TabPageCollection pages = App.Field<TabControl>(form, "_tabControl").TabPages;
			// Page 0 holds the startup options and page 1 the performance options.
			App.Field<CheckBox>(pages[0], "_cbxLatestNews").Checked = true;
			App.Field<ComboBox>(pages[0], "_cmbDefaultSite").Text = CommonConstants.ConvertToEbaySiteString(EbaySite.Germany);
			App.Field<ComboBox>(pages[1], "_cmbRequests").Text = "3";
			App.Field<Button>(form, "_cmdOK").PerformClick();
		}
		// After OK, the static option properties return the saved values.
		Assert.True(StartupOptions.HideLatestNews);
		Assert.Equal(EbaySite.Germany, StartupOptions.DefaultEbaySite);
		Assert.Equal(3, PerformanceOptions.MaxConcurrentRequests);

		using (ToolsOptionsForm form = new ToolsOptionsForm())
		{
			form.Show();
			TabControl.TabPageCollection pages = App.Field<TabControl>(form, "_tabControl").TabPages;
			Assert.True(App.Field<CheckBox>(pages[0], "_cbxLatestNews").Checked);
			Assert.Equal(CommonConstants.ConvertToEbaySiteString(EbaySite.Germany), App.Field<ComboBox>(pages[0], "_cmbDefaultSite").Text);
			Assert.Equal("3", App.Field<ComboBox>(pages[1], "_cmbRequests").Text);
			App.Field<ComboBox>(pages[1], "_cmbRequests").Text = "5";
			// Cancel discards the change to 5, so the stored value stays 3.
			App.Field<Button>(form, "_cmdCancel").PerformClick();
		}
		Assert.Equal(3, PerformanceOptions.MaxConcurrentRequests);
	}

	[Fact]
	public void ErrorReport_NotesTemplateGoesOnFocusAndReturnsWhenEmpty_AFailedSendOnlyEnablesClose()
	{
		IWebProxy proxy = WebRequest.DefaultWebProxy;
		// Points every web request at a proxy on the loopback address, so the report cannot be
		// sent and the failure path runs.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
		try
		{
			using (ErrorSubmitionForm form = new ErrorSubmitionForm())
			{
				form.ErrorMessage = "System.Exception: boom";
				form.Show();
				TextBox notes = App.Field<TextBox>(form, "_txtNotes");
				// Focus clears the notes template.
				App.Call(notes, "OnGotFocus", EventArgs.Empty);
				Assert.Equal(string.Empty, notes.Text);
				// Leaving the box while it is empty puts the template back.
				App.Call(notes, "OnLeave", EventArgs.Empty);
				Assert.Equal(App.I("ErrorSubmissionForm.PleaseIncludeEmail"), notes.Text);

				App.Field<Button>(form, "_cmdSend").PerformClick();
				Assert.Equal(App.I("ErrorSubmitionForm.Progress.SubmitCompleteFailure"), App.Field<Label>(form, "_lblProgress").Text);
				// After the failed send only Close stays enabled, and Send and No are disabled.
				Assert.Equal(new[] { false, false, true }, new[] { "_cmdSend", "_cmdNo", "_cmdClose" }.Select(b => App.Field<Button>(form, b).Enabled));
			}
		}
		finally { WebRequest.DefaultWebProxy = proxy; }
	}

	[Fact]
	public void Splash_ClosesItselfAfterTheDelay()
	{
		SplashScreen splash = new SplashScreen();
		splash.Show();
		splash.DelayClose(0.2);
		// Pumps messages for up to 5 seconds, so the delayed close can run on the UI thread.
		for (DateTime end = DateTime.Now.AddSeconds(5); !splash.IsDisposed && DateTime.Now < end; ) Application.DoEvents();
		Assert.True(splash.IsDisposed);
	}
}
