/*
 * Builds a fixed-size About dialog that shows a logo, three registration labels and a Register
 * button. The constructor lays out the controls and then fills the labels. Each label starts with
 * a localized prefix, and LoadData appends the matching value read from the current user's
 * registry. When the registration dialog opened from the button returns OK, the prefixes are reset
 * before LoadData runs again, so values are not appended twice.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Certes.Windows.Forms;
using Certes.AuctionSearcher.Client.ResX;

namespace Certes.AuctionSearcher.Client.UI
{
	public partial class AboutForm : ThemedForm
	{
		#region Private Inputs
		Button                    _cmdRegister               = new Button();
		PictureBox                _picSubscribeLogo          = new PictureBox();
		Label                     _lblRegisteredUser         = new Label();
		Label                     _lblRegistrationId         = new Label();
		Label                     _lblRegisteredDate         = new Label();
		System.Resources.ResourceManager _rmResources		 = ResourceLoader.Resources;
		System.Resources.ResourceManager _rmIntlResources	 = ResourceLoader.IntlResources;
		#endregion Private Inputs

		#region Constructors
		public AboutForm()
		{
			InitializeUI();
		}
		#endregion Constructors

		#region Private Methods
		private void InitializeUI()
		{
			_picSubscribeLogo.Image = (System.Drawing.Image)_rmResources.GetObject("AboutForm.SubscribeLogo");
			_picSubscribeLogo.Location = new System.Drawing.Point(10, 10);
			_picSubscribeLogo.Size = new System.Drawing.Size(100, 100);

			Label[] labels = new Label[] { _lblRegisteredUser, _lblRegistrationId, _lblRegisteredDate };
			for (int i = 0; i < labels.Length; i++)
			{
				// Stacks the three labels 25 pixels apart in a column to the right of the logo, at
				// y = 15, 40 and 65.
				labels[i].Location = new System.Drawing.Point(120, 15 + i * 25);
				labels[i].Size = new System.Drawing.Size(300, 20);
			}
			_lblRegisteredUser.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredUser" );
			_lblRegistrationId.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredRegistrationKey" );
			_lblRegisteredDate.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredDate" );

			_cmdRegister.Text = _rmIntlResources.GetString("AboutForm.Register");
			// Places the button so its right edge sits at x = 420, which leaves 10 pixels to the
			// edge of the 430-pixel-wide client area.
			_cmdRegister.Location = new System.Drawing.Point(420 - Constants.BUTTON_NORMAL_WIDTH, 90);
			_cmdRegister.Width = Constants.BUTTON_NORMAL_WIDTH;
			_cmdRegister.Click += new EventHandler(Register_Click);

			// The localized title is a format string whose placeholder receives the product
			// version.
			this.Text = string.Format(_rmIntlResources.GetString("AboutForm.Text"), Application.ProductVersion);
			this.Icon = (System.Drawing.Icon)_rmResources.GetObject("MainForm.Icon");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new System.Drawing.Size(430, 125);
			this.Controls.AddRange(new Control[] { _picSubscribeLogo, _lblRegisteredUser, _lblRegistrationId, _lblRegisteredDate, _cmdRegister });

			// Runs last because it appends to the label prefixes assigned above.
			this.LoadData();
		}
		#endregion

		#region Data Methods
		private void LoadData()
		{
			// If the registration key is absent, nothing is appended and the labels show only
			// their prefixes. A value missing under an existing key appends an empty string after
			// the space.
			RegistryKey key = Registry.CurrentUser.OpenSubKey( Constants.CLIENT_REGISTRY_REGISTRATION__ROOT );
			if (key != null)
			{
				_lblRegisteredUser.Text = _lblRegisteredUser.Text + " " + ( (string) key.GetValue( Constants.CLIENT_REGISTRY_REGISTRATION_USER, string.Empty ) );
				_lblRegistrationId.Text = _lblRegistrationId.Text + " " + ( (string) key.GetValue( Constants.CLIENT_REGISTRY_REGISTRATION_REG, string.Empty ) );
				_lblRegisteredDate.Text = _lblRegisteredDate.Text + " " + ( (string) key.GetValue( Constants.CLIENT_REGISTRY_REGISTRATION_DATE, string.Empty ) );
			}
		}
		#endregion

		#region Event Handling
		private void Register_Click(object sender, EventArgs e) 
		{
			RegistrationForm f = new RegistrationForm();
			DialogResult res = f.ShowDialog(this);
			if (res==DialogResult.OK)
			{
				// Restores the bare prefixes first. LoadData only appends, so without this the old
				// values would stay in front of the new ones.
				_lblRegisteredUser.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredUser" );
				_lblRegistrationId.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredRegistrationKey" );
				_lblRegisteredDate.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredDate" );
				this.LoadData();
			}
		}
		#endregion
	}
}
