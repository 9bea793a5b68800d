/*
 * Shows a fixed-size dialog with a description and three labelled text boxes. OK writes the
 * trimmed entries as values under one key of the current user's registry hive and closes with OK.
 * Cancel closes without writing anything.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;

using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Dialog that takes the user, registration and product ids of a purchase into the registry
	/// </summary>
	public class RegistrationForm : ThemedForm
	{
		#region UI Declarations
		/// <summary>
		/// The controls are created at declaration so that InitializeUI, called from the
		/// constructor, can lay them out at once.
		/// </summary>
		private Label        _lblDescription  = new Label();
		private TextBox      _txtUser         = new TextBox();
		private TextBox      _txtRegistration = new TextBox();
		private TextBox      _txtProduct      = new TextBox();
		private Button       _cmdOK           = new Button();
		private Button       _cmdCancel       = new Button();
		private ResourceManager _rmResources     = ResX.ResourceLoader.Resources;
		private ResourceManager _rmIntlResources = ResX.ResourceLoader.IntlResources;
		#endregion //UI Declarations

		#region Constructors
		public RegistrationForm()
		{
			InitializeUI();
		}
		#endregion //Constructors

		#region Private Methods
		private void InitializeUI()
		{
			_lblDescription.Text = _rmIntlResources.GetString("RegistrationForm.Description");
			_lblDescription.Location = new Point(10, 10);
			_lblDescription.Size = new Size(360, 35);

			// Captions and boxes are parallel arrays: index i pairs a caption with its box. Rows
			// are 28 px apart, so at i = 0 the label is at y 53 and the box at 50, and at i = 2
			// they are at 109 and 106. The 3 px offset lines the label text up with the box text.
			string[] captions = new string[] { _rmIntlResources.GetString("RegistrationForm.User"),
				_rmIntlResources.GetString("RegistrationForm.Registration"),
				_rmIntlResources.GetString("RegistrationForm.Product") };
			TextBox[] boxes = new TextBox[] { _txtUser, _txtRegistration, _txtProduct };
			for(int i = 0; i < boxes.Length; i++)
			{
				Label lbl = new Label();
				lbl.Text = captions[i];
				lbl.Location = new Point(10, 53 + i * 28);
				lbl.Size = new Size(120, 20);
				boxes[i].Location = new Point(135, 50 + i * 28);
				boxes[i].Size = new Size(235, 20);
				this.Controls.AddRange(new Control[] { lbl, boxes[i] });
			}

			_cmdOK.Text = _rmIntlResources.GetString("RegistrationForm.OK");
			// Cancel's right edge sits at 370, and OK is placed 5 px to its left. The 380 px
			// client width leaves a 10 px right margin.
			_cmdOK.Location = new Point(370 - 2 * Constants.BUTTON_SMALL_WIDTH - 5, 140);
			_cmdOK.Width = Constants.BUTTON_SMALL_WIDTH;
			_cmdOK.Click += new EventHandler(OK_Click);

			_cmdCancel.Text = _rmIntlResources.GetString("RegistrationForm.Cancel");
			_cmdCancel.Location = new Point(370 - Constants.BUTTON_SMALL_WIDTH, 140);
			_cmdCancel.Width = Constants.BUTTON_SMALL_WIDTH;
			// Cancel closes the dialog through its DialogResult alone, with no handler, so nothing
			// is written to the registry.
			_cmdCancel.DialogResult = DialogResult.Cancel;

			this.Text = _rmIntlResources.GetString("RegistrationForm.Text");
			this.Icon = (Icon)_rmResources.GetObject("MainForm.Icon");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(380, 175);
			// Enter runs OK_Click through AcceptButton; Escape acts as Cancel.
			this.AcceptButton = _cmdOK;
			this.CancelButton = _cmdCancel;
			this.Controls.AddRange(new Control[] { _lblDescription, _cmdOK, _cmdCancel });
		}
		#endregion //Private Methods

		#region Event Handlers
		/// <summary>
		/// Stores the ids where Constants.AuthenticationInformation reads them
		/// </summary>
		private void OK_Click(object sender, EventArgs e)
		{
			// CreateSubKey opens the key if it exists and creates it otherwise. Each save
			// overwrites the three values, and an empty box is stored as an empty string.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.CLIENT_REGISTRY_REGISTRATION__ROOT);
			key.SetValue(Constants.CLIENT_REGISTRY_REGISTRATION_USER, _txtUser.Text.Trim());
			key.SetValue(Constants.CLIENT_REGISTRY_REGISTRATION_REG, _txtRegistration.Text.Trim());
			key.SetValue(Constants.CLIENT_REGISTRY_REGISTRATION_PROD, _txtProduct.Text.Trim());
			key.Close();

			// Setting DialogResult closes the modal dialog and returns OK to the ShowDialog
			// caller.
			this.DialogResult = DialogResult.OK;
		}
		#endregion //Event Handlers
	}
}
