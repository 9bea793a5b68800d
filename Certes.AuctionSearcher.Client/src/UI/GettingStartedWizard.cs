using System;
using System.Drawing;
using System.Windows.Forms;

using Certes.Windows.Forms;
using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Client.Data;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.ResX;
using Certes.AuctionSearcher.Common.Security; 
using System.Resources;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Dialog box that gives new users instructions on how to get started.  Program should always provide a link 
	/// that will show this wizard so helpful hints arent lost
	/// </summary>
	public partial class GettingStartedWizard : ThemedForm
	{
		#region Variable Declarations

		#region UI Declarations

		private WizardStepPanel _step1           = null;
		private WizardStepPanel _step2           = null;
		private WizardStepPanel _step3           = null;

		private ThemedCheckBox _cbxDontShow      = null;

		#endregion //UI Declarations

		#region Internal vars

		private bool _registrationComplete       = false;
		private bool _dataComplete               = false;

		private XmlDataManager         _dataManager      = null;

		// resource manager
		private ResourceManager _rmResources     = ResX.ResourceLoader.Resources;
		private ResourceManager _rmIntlResources = ResX.ResourceLoader.IntlResources;

		#endregion //Internal vars

		#endregion //Variable Declarations

		#region Properties

		/// <summary>
		/// Sets whether or not the user has successfully registered
		/// </summary>
		public bool RegistrationComplete
		{
			set
			{
				_registrationComplete = value;
				// Every change to either flag re-evaluates the checkbox, so it can also be
				// unchecked again.
				AutomaticCheckDoNotShow();
			}
		}

		/// <summary>
		/// Sets whether or not the user has successfully provided a valid data source file
		/// </summary>
		public bool DataConfigComplete
		{
			set
			{
				_dataComplete = value;
				AutomaticCheckDoNotShow();
			}
		}
		#endregion //Properties

		#region Constructors

		public GettingStartedWizard(XmlDataManager dm)
		{
			_dataManager = dm;

			InitializeUI();
		}

		#endregion //Constructors

		#region Event Handlers
	
		/// <summary>
		/// Event handler for CheckChanged Property for DontShow user-interface on  
		/// GettingStartedWizard when the user wants to disable
		/// the Getting Started form showing up when the client opens
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DontShow_CheckChanged(object sender, EventArgs e)
		{
			// The preference is written as soon as the box changes, including when
			// AutomaticCheckDoNotShow changes it rather than the user.
			ToolsOptions.StartupOptions.HideGettingStartedWizard = _cbxDontShow.Checked;
		}

		/// <summary>
		/// Event handler for Click Event of ActionLink user-interface on
		/// every wizard step
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ActionLink_Click(object sender, EventArgs e)
		{
			if(sender == _step1)
			{
				// go to the registration form
				RegistrationForm frm = new RegistrationForm();
				frm.Owner = this;
				frm.ShowDialog();

				// Completion is taken from the stored authentication info after the dialog closes,
				// not from the dialog result.
				_step1.StepCompleted = this.CheckForRegistrationInfo();
			}
			else if(sender == _step2)
			{
				// configure data source file location
				// if the user has selected an existing file, we need to CHANGE it to 
				// the name of a non existing file to accomplish this 

				DialogResult saveResult = DialogResult.None;
			
				SaveFileDialog saveDlg = new SaveFileDialog();
				saveDlg.DefaultExt     = _rmResources.GetString("FileDialog.NewFileExt");
				saveDlg.Filter         = string.Format(
					"{0} (*.{2})|*.{2}|{1} (*.*)|*.*"
					, _rmIntlResources.GetString("FileDialog.NewFileTypeDescription")
					, _rmIntlResources.GetString("FileDialog.AllFileTypeDescription")
					, saveDlg.DefaultExt);

				saveDlg.Title          = _rmIntlResources.GetString("FileDialog.New.Title");
				saveDlg.FileName       = string.Format("{0}.{1}", _dataManager.SEARCHFILENAME_DEFAULT, saveDlg.DefaultExt);

				saveResult = saveDlg.ShowDialog(this);

				if(saveResult == DialogResult.OK)
				{
					this.Cursor = Cursors.WaitCursor;

					// The current file is closed before the new one is created, so if creation
					// fails no file is left open.
					_dataManager.Close();

					// this delay is needed;
					// it allows the data manager to ultimately release its lock on
					// the file 
					System.Threading.Thread.Sleep(2000); 

					// When CreateNewFile returns false the step is left unchanged and the user
					// gets no message.
					bool success = _dataManager.CreateNewFile(saveDlg.FileName);
					if(success == true)
					{
						// after creating the file, open the file data manager
						// throw an exception here if the file to save was not of the results type
						// notify the user
						_dataManager.Filename = saveDlg.FileName;
						try
						{
							// Opening throws XmlDataManagerException when the file is not in
							// search file format; the step is then marked incomplete.
							_dataManager.Open();
							_step2.StepCompleted = true;
							DataConfigComplete = true;
						}
						catch (XmlDataManagerException)
						{
							_step2.StepCompleted = false;
							MessageBox.Show(this,
								_rmIntlResources.GetString("FileOpen.SearchFileInWrongFormat"), 
								_rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK, 
								MessageBoxIcon.Stop);
						}
				
					}

					this.Cursor = Cursors.Default;
				}
			}
			else if(sender == _step3)
			{
				// close so the user can make a test search
				this.Close();
			}
		}

		/// <summary>
		/// Event handler for Click Event of HelpLink user-interface on 
		/// GettingStartedWizard
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HelpLink_Click(object sender, EventArgs e)
		{
			if(sender == _step1)
			{
				// subscription info
				Help.ShowHelp(this, Constants.HELP_CHM, HelpNavigator.Topic, Constants.HELP_TOPIC_SUBSCRIPTION);
			}
			else if(sender == _step2)
			{
				// new file info
				Help.ShowHelp(this, Constants.HELP_CHM, HelpNavigator.Topic, Constants.HELP_TOPIC_NEW_FILE);
			}
		}

		/// <summary>
		/// Event handler for Click event of AskQuestion user-interface on GettingStartedWizard
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AskQuestion_Click(object sender, System.EventArgs e)
		{
			// call up the browser to get redirected to a place to send us email.
			System.Diagnostics.Process.Start(Constants.GetRedirectUrl(_rmResources.GetString("RedirectId.EmailTechSupport")));
		}

		#endregion //Event Handlers

		#region Private methods

		private void InitializeUI()
		{
			_step1 = new WizardStepPanel();
			_step2 = new WizardStepPanel();
			_step3 = new WizardStepPanel();
			foreach(WizardStepPanel step in new WizardStepPanel[] { _step1, _step2, _step3 })
			{
				step.Dock = DockStyle.Top;
				step.ActionLinkClick += new EventHandler(ActionLink_Click);
				step.HelpLinkClick += new EventHandler(HelpLink_Click);
			}

			_step1.NumberImage = (Image)_rmResources.GetObject("GettingStartedWizard.Step1.Image");
			_step1.Heading = _rmIntlResources.GetString("GettingStartedWizard.Step1.Heading");
			_step1.Description = _rmIntlResources.GetString("GettingStartedWizard.Step1.Description");
			_step1.ActionLink = _rmIntlResources.GetString("GettingStartedWizard.Step1.ActionLink");

			_step2.NumberImage = (Image)_rmResources.GetObject("GettingStartedWizard.Step2.Image");
			_step2.Heading = _rmIntlResources.GetString("GettingStartedWizard.Step2.Heading");
			_step2.Description = _rmIntlResources.GetString("GettingStartedWizard.Step2.Description");
			_step2.ActionLink = _rmIntlResources.GetString("GettingStartedWizard.Step2.ActionLink");

			_step3.NumberImage = (Image)_rmResources.GetObject("GettingStartedWizard.Step3.Image");
			_step3.Heading = _rmIntlResources.GetString("GettingStartedWizard.Step3.Heading");
			_step3.Description = _rmIntlResources.GetString("GettingStartedWizard.Step3.Description");
			_step3.ActionLink = _rmIntlResources.GetString("GettingStartedWizard.Step3.ActionLink");
			_step3.ShowHelp = false;

			_cbxDontShow = new ThemedCheckBox(ToolsOptions.StartupOptions.EnableThemeing);
			_cbxDontShow.Text = _rmIntlResources.GetString("GettingStartedWizard.DontShow");
			_cbxDontShow.Location = new Point(10, 5);
			_cbxDontShow.Size = new Size(280, 23);
			_cbxDontShow.CheckedChanged += new EventHandler(DontShow_CheckChanged);

			LinkLabel lnkAskQuestion = new LinkLabel();
			lnkAskQuestion.Text = _rmIntlResources.GetString("GettingStartedWizard.AskQuestion");
			lnkAskQuestion.Location = new Point(330, 10);
			lnkAskQuestion.Size = new Size(130, 20);
			lnkAskQuestion.Click += new EventHandler(AskQuestion_Click);

			ThemedPanel pnlBottom = new ThemedPanel();
			pnlBottom.Dock = DockStyle.Bottom;
			pnlBottom.Height = 33;
			pnlBottom.Controls.AddRange(new Control[] { _cbxDontShow, lnkAskQuestion });

			this.Text = _rmIntlResources.GetString("GettingStartedWizard.Text");
			this.Icon = (Icon)_rmResources.GetObject("MainForm.Icon");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(470, 3 * 135 + 33);
			// docked controls are laid out in reverse order: bottom to top
			this.Controls.AddRange(new Control[] { pnlBottom, _step3, _step2, _step1 });

			_step1.StepCompleted = CheckForRegistrationInfo();
			_step2.StepCompleted = CheckForDataInfo();
		}

		/// <summary>
		/// Checks if registration or data info has been configured.  If one method returns true
		/// before the other, nothing will happen.  Once this method returns true for the data
		/// and registration methods, the "don't show this" checkbox will automatically be checked.
		/// </summary>
		private void AutomaticCheckDoNotShow()
		{
			// The "don't show" box is ticked only when both registration and data setup are
			// complete.
			if(_registrationComplete == true && _dataComplete == true)
			{
				_cbxDontShow.Checked = true;
			}
			else
			{
				_cbxDontShow.Checked = false;
			}
		}

		/// <summary>
		/// Checks if registration info is valid
		/// </summary>
		/// <returns></returns>
		private bool CheckForRegistrationInfo()
		{
			bool result = false;

			AuthenticationInfo info = Certes.AuctionSearcher.Client.Constants.AuthenticationInformation;
			// Every one of the three ids must be non-empty; a null id does not equal string.Empty
			// and so counts as present.
			if(info.PayerId == string.Empty || info.RegistrationId == string.Empty || info.ProductId == string.Empty)
			{
				result = false;
			}
			else
			{
				result = true;
			}

			RegistrationComplete = result;
			
			return result;
		}
		/// <summary>
		/// Checks if the data config has been made
		/// </summary>
		/// <returns></returns>
		private bool CheckForDataInfo()
		{
			bool result = false;

			if(_dataManager.Filename == null)
			{
				result = false;
			}
			else
			{
				// try to attach to the data - if successful the user has attached a file
				// if the file is not a type we are interested in,
				// we will get an error, then we know the user should pick another file to attach
				try
				{
					// Any exception while opening means the file cannot be used, so the step is
					// reported as incomplete.
					_dataManager.Open();
					result = true;
				}
				catch(Exception)
				{
					result = false;
				}
			}
		
			DataConfigComplete = result;

			return result; 
		}

		#endregion //Private methods

	}
}
