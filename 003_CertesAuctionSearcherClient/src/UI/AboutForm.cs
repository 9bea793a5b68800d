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

		#region Data Methods
		private void LoadData()
		{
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
				_lblRegisteredUser.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredUser" );
				_lblRegistrationId.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredRegistrationKey" );
				_lblRegisteredDate.Text   = _rmIntlResources.GetString( "AboutForm.RegisteredDate" );
				this.LoadData();
			}
		}
		#endregion
	}
}
