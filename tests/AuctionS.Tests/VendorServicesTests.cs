/*
 * Tests the client's config file update, authentication and error report submission, with StandIn
 * objects created and disposed around the calls and results checked through files and form state.
 * The constructor copies every file matching *Config(*).xml from the test's base directory into a
 * fresh temporary folder, which is handed to StandIn, and then empties those files from the user
 * app-data folder. Dispose empties them again and deletes the temporary folder. ServeVersion edits
 * a served copy before the StandIn is created, and Downloaded lists what reached app-data so it
 * can be compared with what was served.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.UI;
using Certes.AuctionSearcher.Common;
using Xunit;

namespace Certes.AuctionSearcher.Client.Tests
{
	/// <summary>
	/// The licence server, the config file update and the error report, against the stand-in.
	/// Each test serves copies of the shipped config files and leaves the user app-data folder as
	/// it found it.
	/// </summary>
	[Collection("StandIn")]
	public class VendorServicesTests : IDisposable
	{
		/// <summary>
		/// Temporary folder with a random name holding the served copies; ServeVersion edits files
		/// in it and Dispose deletes it with its contents.
		/// </summary>
		readonly string _served = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		/// <summary>
		/// Downloaded files are looked for here; CreateDirectory makes sure the folder exists and
		/// also works when it already does.
		/// </summary>
		readonly string _appData = Directory.CreateDirectory(Application.UserAppDataPath).FullName;

		public VendorServicesTests()
		{
			// The folder starts empty, so afterwards it holds exactly the shipped config files,
			// which the first test compares against in full.
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*Config(*).xml"))
				File.Copy(file, Path.Combine(_served, Path.GetFileName(file)));
			// Clearing app-data before the test means a file left by an earlier run cannot pass
			// for a download.
			Clean();
		}

		public void Dispose()
		{
			Clean();
			Directory.Delete(_served, true);
		}

		void Clean()
		{
			foreach (string file in Directory.GetFiles(_appData, "*Config(*).xml")) File.Delete(file);
		}

		string[] Downloaded()
		{
			// Sorting by name lets the result be compared element by element with the sorted
			// served list, whatever order the directory returns.
			return Directory.GetFiles(_appData, "*Config(*).xml").Select(Path.GetFileName).OrderBy(n => n).ToArray();
		}

		void ServeVersion(string file, string version)
		{
			string path = Path.Combine(_served, file);
			File.WriteAllText(path, File.ReadAllText(path).Replace("name=\"version\" value=\"1.0.0.0\"", "name=\"version\" value=\"" + version + "\""));
		}

		/// <summary>
		/// A main form of the test's own (App's static constructor registers the logger it needs).
		/// </summary>
		static MainForm NewMainForm()
		{
			App.I("ApplicationName");
			return new MainForm(new XmlDataManager());
		}

		static bool PerformConfigFileUpdate(bool forceUpdate)
		{
			// The form is disposed after the call; the method name is passed as a string to
			// App.Call and the result is unboxed to bool.
			using (MainForm main = NewMainForm())
				return (bool)App.Call(main, "PerformConfigFileUpdate", forceUpdate);
		}

		[Fact]
		public void OnlineUpdate_DownloadsEveryListedFile_AndTheScraperLoadsTheDownloadedCopy()
		{
			ServeVersion("SearchScraperConfig(Germany).xml", "1.0.0.1");
			using (new StandIn(_served))
				Assert.True(PerformConfigFileUpdate(true));

			// A forced update is expected to fetch every served file, not just the one that was
			// raised.
			Assert.Equal(Directory.GetFiles(_served).Select(Path.GetFileName).OrderBy(n => n), Downloaded());
			Assert.Equal(new Version(1, 0, 0, 1), new ScraperConfig(ScraperType.Search, EbaySite.Germany).FileVersion);
		}

		[Fact]
		public void OnlineUpdate_WithTheStandInStopped_FetchesNothing()
		{
			// The StandIn is disposed before the update, so the update returns false and app-data
			// stays empty.
			new StandIn(_served).Dispose();
			Assert.False(PerformConfigFileUpdate(true));
			Assert.Empty(Downloaded());
		}

		[Fact]
		public void BeforeARun_OnlyNewerFilesAreFetched()
		{
			ServeVersion("SearchScraperConfig(United States).xml", "1.1.0.0");
			using (new StandIn(_served))
				Assert.True(PerformConfigFileUpdate(false));

			Assert.Equal(new[] { "SearchScraperConfig(United States).xml" }, Downloaded());
		}

		[Fact]
		public void Authenticate_IsRefusedWithTheServersReason_OrFailsWithoutNetwork()
		{
			using (MainForm form = NewMainForm())
			{
				// While this StandIn is alive, authentication gets an answer that refuses the
				// copy: false, with the reason at the end of the description.
				using (new StandIn())
				{
					Assert.False(form.PerformAuthentication());
					Assert.EndsWith("this copy is not registered.", form.AuthenticationInformation.Description);
				}
				// After the StandIn is disposed, the same call throws WebException instead of
				// returning false.
				Assert.Throws<WebException>(() => form.PerformAuthentication());
			}
		}

		[Fact]
		public void ErrorReport_SendRecordsItAtTheServer_DontSendCloses()
		{
			using (StandIn standIn = new StandIn())
			using (ErrorSubmitionForm form = new ErrorSubmitionForm())
			{
				form.ErrorMessage = "System.InvalidOperationException: report me";
				form.Show();
				// The notes box, buttons and progress label are reached by field name through
				// App.Field.
				App.Field<TextBox>(form, "_txtNotes").Text = "Happened while sorting.";
				App.Field<Button>(form, "_cmdSend").PerformClick();

				// Success is judged by the progress label, compared with the localized completion
				// text instead of a literal.
				Assert.Equal(ResX.ResourceLoader.IntlResources.GetString("ErrorSubmitionForm.Progress.SubmitCompleteSuccess"), App.Field<Label>(form, "_lblProgress").Text);
				// standIn.Reports is a file path whose text must hold both the error message and
				// the notes.
				string report = File.ReadAllText(standIn.Reports);
				Assert.Contains("report me", report);
				Assert.Contains("Happened while sorting.", report);
			}

			// A second form, outside the StandIn block; clicking _cmdNo must leave it disposed.
			ErrorSubmitionForm other = new ErrorSubmitionForm();
			other.Show();
			App.Field<Button>(other, "_cmdNo").PerformClick();
			Assert.True(other.IsDisposed);
		}
	}
}
