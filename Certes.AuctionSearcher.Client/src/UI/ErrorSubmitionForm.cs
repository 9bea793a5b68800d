/*
 * Dialog that shows a read-only error text, set through ErrorMessage, next to an editable notes
 * tab, and lets the user send both to a web service or close without sending. Send disables Send
 * and Don't Send, submits synchronously, writes success or failure to the progress label and only
 * then enables Close. The notes box holds placeholder text that is removed on focus and restored
 * when the box is left blank.
 */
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

		/// <summary>
		/// Backed directly by the read-only error text box, so Send submits exactly the text shown
		/// on the Error tab.
		/// </summary>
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
		
		#region Private Methods

		private void InitializeUI()
		{
			_picError.Image = (System.Drawing.Image)_rmResources.GetObject("ErrorSubmitionForm.Error.Image");
			_picError.Location = new System.Drawing.Point(10, 10);
			_picError.Size = new System.Drawing.Size(32, 32);

			_lblDescription.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Description");
			_lblDescription.Location = new System.Drawing.Point(50, 10);
			_lblDescription.Size = new System.Drawing.Size(420, 60);

			_txtNotes.Multiline = true;
			_txtNotes.Dock = DockStyle.Fill;
			// Placeholder text; if the notes box never gets focus, this text is what Send submits
			// as the notes.
			_txtNotes.Text = _rmIntlResources.GetString("ErrorSubmissionForm.PleaseIncludeEmail");
			_txtNotes.GotFocus += new EventHandler(Notes_GotFocus);
			_txtNotes.Leave += new EventHandler(Notes_Leave);
			_tabNotes.Text = _rmIntlResources.GetString("ErrorSubmitionForm.NotesTab");
			_tabNotes.Controls.Add(_txtNotes);

			_txtError.Multiline = true;
			_txtError.ReadOnly = true;
			_txtError.ScrollBars = ScrollBars.Both;
			_txtError.WordWrap = false;
			_txtError.Dock = DockStyle.Fill;
			_tabError.Text = _rmIntlResources.GetString("ErrorSubmitionForm.ErrorTab");
			_tabError.Controls.Add(_txtError);

			_tabCtrl.Location = new System.Drawing.Point(10, 75);
			_tabCtrl.Size = new System.Drawing.Size(460, 200);
			_tabCtrl.TabPages.AddRange(new TabPage[] { _tabNotes, _tabError });

			_lblProgress.Location = new System.Drawing.Point(0, 3);
			// The progress label's width leaves room for the three buttons: with a button width of
			// 75 it is 460 - 225 - 15 = 220.
			_lblProgress.Size = new System.Drawing.Size(460 - 3 * Constants.BUTTON_SMALL_WIDTH - 15, 32);

			Button[] buttons = new Button[] { _cmdSend, _cmdNo, _cmdClose };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Width = Constants.BUTTON_SMALL_WIDTH;
				// Right-aligns the buttons in the 460-wide panel with 5 pixels between them; with
				// width 75, i = 0, 1, 2 give x = 225, 305, 385, so the last button ends at 460.
				buttons[i].Location = new System.Drawing.Point(460 - (3 - i) * (Constants.BUTTON_SMALL_WIDTH + 5) + 5, 5);
			}
			_cmdSend.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Send");
			_cmdSend.Click += new EventHandler(Send_Click);
			_cmdNo.Text = _rmIntlResources.GetString("ErrorSubmitionForm.DontSend");
			_cmdNo.Click += new EventHandler(DontSend_Click);
			_cmdClose.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Close");
			// Close stays disabled until a send attempt finishes; before that, Don't Send is the
			// way out.
			_cmdClose.Enabled = false;
			_cmdClose.Click += new EventHandler(Close_Click);

			_buttonPanel.Location = new System.Drawing.Point(10, 280);
			_buttonPanel.Size = new System.Drawing.Size(460, 35);
			_buttonPanel.Controls.AddRange(new Control[] { _lblProgress, _cmdSend, _cmdNo, _cmdClose });

			this.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Text");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			// 480 by 320 fits the tab control (x 10 to 470, y 75 to 275) and the button panel (y
			// 280 to 315).
			this.ClientSize = new System.Drawing.Size(480, 320);
			this.Controls.AddRange(new Control[] { _picError, _lblDescription, _tabCtrl, _buttonPanel });
		}

		#endregion //Private Methods

		#region Event Handlers
		
		/// <summary>
		/// Event handler for Click Event of 
		/// the Send Button user-interface on this form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Send_Click(object sender, EventArgs e)
		{
			// Disabling both buttons prevents a second submission or a close while the call is in
			// progress.
			_cmdSend.Enabled = false;
			_cmdNo.Enabled = false;

			_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.Submitting");

			this.Cursor = Cursors.WaitCursor;
			// DoEvents lets the label text and wait cursor paint before the blocking web service
			// call holds the UI thread.
			Application.DoEvents();

			// submit our report
			ServerServicesWS.Services svrReport = new Certes.AuctionSearcher.Client.ServerServicesWS.Services();
			
			svrReport.Url = "http://www.vendor.example/AuctionSearcher/services.asmx";
			try
			{
                // Network or service errors show as a failed submission; the cursor and Close
                // button are restored either way.
                bool result = svrReport.SubmitErrorReport(this.ErrorMessage, _txtNotes.Text);
				// A false reply from the service gets the same failure text as an exception.
				if(result == true)
				{
					_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.SubmitCompleteSuccess");
				}
				else
				{
					_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.SubmitCompleteFailure");
				}
              

			}
			catch
			{
				_lblProgress.Text = _rmIntlResources.GetString("ErrorSubmitionForm.Progress.SubmitCompleteFailure");
			}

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
			// Closes without sending anything.
			this.Close();
		}		

		/// <summary>
		/// Runs on every focus, not only the first; Replace strips every copy of the placeholder,
		/// including one the user pasted among their own notes.
		/// </summary>
		private void Notes_GotFocus(object sender, EventArgs e)
		{
			// Clear the template tect the first time the user 
			// gets focus on the notes field
			_txtNotes.Text = _txtNotes.Text.Replace(_rmIntlResources.GetString("ErrorSubmissionForm.PleaseIncludeEmail"), string.Empty);
		}

		/// <summary>
		/// Whitespace-only notes count as empty and get the placeholder back, so the placeholder is
		/// submitted in their place.
		/// </summary>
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
