using System;
using System.Windows.Forms;
using System.Resources;
using System.Web.Services.Protocols;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Form that lets the user submit an error report.
	/// </summary>
	public partial class ErrorSubmitionForm : ThemedForm
	{
		#region Constructors

		public ErrorSubmitionForm()
        {
			InitializeUI();
		}
		#endregion //Constructors

		#region Variable Declarations

		//
		// UI controls
		//
		private Label        _lblDescription = new Label();
		private Label        _lblProgress    = new Label();
		private TabControl   _tabCtrl        = new TabControl();
		private TabPage      _tabNotes       = new TabPage();
		private TabPage      _tabError       = new TabPage();
		private TextBox      _txtError       = new TextBox();
		private Panel        _buttonPanel    = new Panel();
		private TextBox      _txtNotes       = new TextBox();
		private Button       _cmdSend        = new Button();
		private Button       _cmdNo          = new Button();
		private Button       _cmdClose       = new Button();
		private PictureBox   _picError       = new PictureBox();
		private ResourceManager _rmResources     = ResX.ResourceLoader.Resources;
		private ResourceManager _rmIntlResources = ResX.ResourceLoader.IntlResources;


		#endregion //Variable Declarations

		#region Properties

		public string ErrorMessage
		{
			get
			{
				return _txtError.Text;
			}
			set
			{
				_txtError.Text = value;
			}
		}
		#endregion //Properties
		
		#region Event Handlers
		
		/// <summary>
		/// Event handler for Click Event of 
		/// the Send Button user-interface on this form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Send_Click(object sender, EventArgs e)
		{
			// Send and Don't Send are disabled so the report goes out at most once; only Close is
			// re-enabled afterwards.
			_cmdSend.Enabled = false;
			_cmdNo.Enabled = false;

			_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.Submitting");

			this.Cursor = Cursors.WaitCursor;
			// DoEvents repaints the progress text and cursor before the blocking web service call
			// below.
			Application.DoEvents();

			// submit our report
			ServerServicesWS.Services svrReport = new Certes.AuctionSearcher.Client.ServerServicesWS.Services();
			
			svrReport.Url = "http://www.vendor.example/AuctionSearcher/services.asmx";
			try
			{
                // Network or service errors are swallowed, which leaves the "submitting" progress
                // text in place; the cursor and Close button are restored either way.
                bool result = svrReport.SubmitErrorReport(this.ErrorMessage, _txtNotes.Text);
				if(result == true)
				{
					_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.SubmitCompleteSuccess");
				}
				else
				{
					_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.SubmitCompleteFailure");
				}
              

			}
			catch { }

			this.Cursor = Cursors.Default;
			_cmdClose.Enabled = true;


		}

		/// <summary>
		/// Event handler for the Click Event of 
		/// the Don't Send Button user interface on this form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DontSend_Click(object sender, EventArgs e)
		{
			this.Close();
		}		

		private void Notes_GotFocus(object sender, EventArgs e)
		{
			// Clear the template tect the first time the user 
			// gets focus on the notes field
			_txtNotes.Text = _txtNotes.Text.Replace(_rmIntlResources.GetString("ErrorSubmissionForm.PleaseIncludeEmail"), string.Empty);
		}

		private void Notes_Leave(object sender, EventArgs e)
		{
			// if the user clears the note field add the template text back
			if(_txtNotes.Text.Trim().Length == 0)
			{
				_txtNotes.Text = _rmIntlResources.GetString("ErrorSubmissionForm.PleaseIncludeEmail");
			}
		}

		private void Close_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	#endregion // Event Handlers
	}
}
