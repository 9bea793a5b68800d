/*
 * Edits one search command for the panel's form. Two radio buttons pick a title search or a seller
 * search and enable the matching fields. ValidateInput checks the required field and that every
 * numeric field is numeric or empty. SetSearchCommand and GetSearchCommand copy the command's
 * parameters into and out of the controls, and both clear the dirty flag that
 * Parameter_ParamChanged sets, so IsDirty tells whether the controls differ from the last command
 * loaded or saved. Save and Run only hand off to the owning SearchForm and to the main form's
 * active MDI child search.
 */
#region Namespaces
using System.Windows.Forms;
using System;
using System.Resources;
using System.Diagnostics;

using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX; 
using Certes.AuctionSearcher.Common.Security; 
using Certes.AuctionSearcher.Client; 
using Certes.Diagnostics; 
using Certes.Windows.Forms;
using Certes.Util;
#endregion //Namespace

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// UI Panel for performing search related duties
	/// </summary>
	public partial class AuctionSearchPanel : ThemedPanel
	{
		#region Constructors

		public AuctionSearchPanel()
		{
			// Every control field below starts null, and the handlers and public methods
			// dereference them directly, so they all depend on this call having run first.
			this.Initialize();
		} 
		#endregion //Constructors

		#region Properties
		/// <summary>
		/// Returns/Sets whether the search parameters have changed since the last load or save
		/// </summary>
		public bool IsDirty
		{
			// True after Parameter_ParamChanged fires; reset to false only by a SetSearchCommand
			// or GetSearchCommand that succeeds.
			get { return _isDirty; }
			set { _isDirty = value; }
		}
		#endregion //Properties

		#region Variable Declarations
		/// <summary>
		/// Static, so the resource managers are shared by every panel instance.
		/// </summary>
		private static ResourceManager _rmResources     = ResourceLoader.Resources;
		private static ResourceManager _rmIntlResources = ResourceLoader.IntlResources;

		//
		// UI variables
		//
		private Label _lblHeading                       = null;

		private GroupBox _gBoxRequired                  = null;
		private RadioButton _rdoTitle                   = null;
		private Label _lblTitle 						= null;
		private RadioButton _rdoSeller					= null;
		private Label _lblSeller						= null;

		private Label _lblMaxResults			        = null;
		private TextBox _txtTitle                       = null;       
		private TextBox _txtSellerId                    = null;
		private ComboBox _cmbMaxResults                 = null;
	
		private PictureBox _picHelpTitle                = null;
		
		private GroupBox _gBoxOptional                  = null;
		private Label _lblCategory			            = null;
		private Label _lblEbaySite                      = null;
		private ComboBox _cmbEbaySite                   = null;
		private Label _lblMinPrice			            = null;
		private Label _lblMaxPrice			            = null;
		private TextBox _txtCategory		            = null;
		private TextBox _txtMinPrice		            = null;
		private TextBox _txtMaxPrice		            = null;

		private PictureBox _picHelpCategory             = null;

		private Button _cmdSave                         = null;
		private Button _cmdRun                          = null;

		private CheckBox _cbxSearchTitleAndDescription  = null;

		private bool _isDirty = false;
		#endregion // Variable Declarations

		#region Event Handlers
		/// <summary>
		/// Event handler for Checked Property for 
		/// Radio Button user interface on SearchPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SearchType_CheckChanged(object sender, EventArgs e)
		{
			// Senders other than the two radio buttons change nothing. The max-results and site
			// combo boxes are left enabled in both modes.
			if(sender == _rdoSeller)
			{
				_txtTitle.Enabled = false;
				_txtSellerId.Enabled = true;
				_txtCategory.Enabled = false;
				_txtMaxPrice.Enabled = false;
				_txtMinPrice.Enabled = false;
				_cbxSearchTitleAndDescription.Enabled = false;
			}
			else if(sender == _rdoTitle)
			{
				_txtTitle.Enabled = true;
				_txtSellerId.Enabled = false;
				_txtCategory.Enabled = true;
				_txtMaxPrice.Enabled = true;
				_txtMinPrice.Enabled = true;
				_cbxSearchTitleAndDescription.Enabled = true;
			}
		}

		/// <summary>
		/// Event handler for Click Property for Save user interface on SearchPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Save_Click(object sender, EventArgs e)
		{
			// FindForm must return a SearchForm: on any other form the cast throws
			// InvalidCastException, and with no form yet SaveSearch is called on null.
			SearchForm frm = (SearchForm)this.FindForm();
			frm.SaveSearch();
		}

		/// <summary>
		/// Event handler for Click Property for Run user interface on SearchPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Run_Click(object sender, EventArgs e)
		{
			// The search that runs belongs to whichever MDI child is active on the main form, with
			// this click's sender and args passed through.
			MainForm main = Startup.MainApplicationForm;
			main.RunActiveMdiChildSearch(sender, e);
		}

		/// <summary>
		/// This sets the state of the search panel depending on what the 
		/// search is currently doing
		/// </summary>
		/// <param name="isRunning"></param>
		public void SetSearchRunningState(bool isRunning)
		{
			// Run stays disabled while a search is in progress so it cannot be started again; any
			// false value re-enables it.
			if(isRunning == true)
			{
				_cmdRun.Enabled = false;
			}
			else
			{
				_cmdRun.Enabled = true;
			}
		}

		/// <summary>
		/// Provides context sensative help
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HelpImage_Click(object sender, EventArgs e)
		{
			if(sender == _picHelpTitle)
			{
				Help.ShowHelp(this, Constants.HELP_CHM, HelpNavigator.Topic, Constants.HELP_TOPIC_TITLE_OPTIONS);
			}
			else if(sender == _picHelpCategory)
			{
				// Builds the categories page address from a resource redirect id and the site enum
				// parsed from the site combo box text, then opens it with the shell's default
				// handler.
				Process.Start(Constants.GetRedirectUrl(_rmResources.GetString("RedirectId.CategoriesWithNumber"), CommonConstants.ConvertToEbaySiteEnum(_cmbEbaySite.Text)));
			}
		}

		private void Parameter_ParamChanged(object sender, EventArgs e)
		{
			// Sets the flag without comparing values, so typing an edit and then undoing it still
			// leaves the panel dirty.
			_isDirty = true;
		}
		#endregion // Event Handlers

		#region Public methods
		/// <summary>
		/// Determines if the data provided by the user 
		/// to this Search Panel is valid and should be searched
		/// </summary>
		/// <returns></returns>
		public bool ValidateInput()
		{
			// Starts false, so with neither radio button checked the input is invalid. Title mode
			// needs a title that is not blank after trimming, or a numeric category. Seller mode
			// needs a seller id that is not empty, with no trim, so spaces pass. In both modes max
			// results, category and the two prices must be numeric or empty even when disabled, so
			// stale text in a disabled field still fails. Example: a blank title with category
			// "123" is valid; title "lamp" with min price "abc" is not.
			bool isValid = false;

			if(_rdoTitle.Checked == true)
			{
				if(((_txtTitle.Text.Trim() != string.Empty) || (ConvertEx.IsNumeric(_txtCategory.Text) == true && _txtCategory.Text != string.Empty))
					&& (ConvertEx.IsNumeric(_cmbMaxResults.Text) == true || _cmbMaxResults.Text == string.Empty)
					&& (ConvertEx.IsNumeric(_txtCategory.Text) == true || _txtCategory.Text == string.Empty)
					&& (ConvertEx.IsNumeric(_txtMinPrice.Text) == true || _txtMinPrice.Text == string.Empty)
					&& (ConvertEx.IsNumeric(_txtMaxPrice.Text) == true || _txtMaxPrice.Text == string.Empty)
					)
				{
					isValid = true;
				}
			}
			else if(_rdoSeller.Checked == true)
			{
				if(_txtSellerId.Text != string.Empty
					&& (ConvertEx.IsNumeric(_cmbMaxResults.Text) == true || _cmbMaxResults.Text == string.Empty)
					&& (ConvertEx.IsNumeric(_txtCategory.Text) == true || _txtCategory.Text == string.Empty)
					&& (ConvertEx.IsNumeric(_txtMinPrice.Text) == true || _txtMinPrice.Text == string.Empty)
					&& (ConvertEx.IsNumeric(_txtMaxPrice.Text) == true || _txtMaxPrice.Text == string.Empty)
					)
				{
					isValid = true;
				}
			}

			return isValid;
		}

		/// <summary>
		/// Sets the user-interface to match the specified
		/// <see cref="SearchCommand" />
		/// </summary>
		/// <param name="command">value that should be used to populate instance with values matching those of
		/// value</param>
		/// <returns></returns>
		public bool SetSearchCommand(Certes.AuctionSearcher.Client.Net.eBay.SearchCommand command)
		{
			// Any exception while copying, such as a missing parameter or a
			// SearchTitleAndDescription value that Convert.ToBoolean rejects, returns false.
			// Controls already set keep their new values, and the dirty flag is not changed.
			bool success = false;

			try
			{
				// A search type that is neither Auction nor Seller leaves both radio buttons
				// unchecked, which ValidateInput then treats as invalid.
				_rdoTitle.Checked               = (command.SearchType == SearchType.Auction);
				_rdoSeller.Checked              = (command.SearchType == SearchType.Seller);

				_txtTitle.Text                  = ((SearchParameter)command.Parameters[SearchProperty.Title]).Value;
				_cmbMaxResults.Text             = ((SearchParameter)command.Parameters[SearchProperty.MaxResults]).Value;
				_txtCategory.Text               = ((SearchParameter)command.Parameters[SearchProperty.Category]).Value;
				// The site is stored as an integer in text form: it is converted to the enum, then
				// to the combo box display string, and GetSearchCommand reverses this.
				_cmbEbaySite.Text               = CommonConstants.ConvertToEbaySiteString((EbaySite)ConvertEx.SafeToInt32(((SearchParameter)command.Parameters[SearchProperty.EbaySite]).Value));
				_txtSellerId.Text               = ((SearchParameter)command.Parameters[SearchProperty.Seller]).Value;
				_txtMinPrice.Text               = ((SearchParameter)command.Parameters[SearchProperty.MinPrice]).Value;
				_txtMaxPrice.Text               = ((SearchParameter)command.Parameters[SearchProperty.MaxPrice]).Value;
				// Convert.ToBoolean accepts the "True" or "False" text that GetSearchCommand
				// writes from Checked.ToString().
				_cbxSearchTitleAndDescription.Checked = System.Convert.ToBoolean(((SearchParameter)command.Parameters[SearchProperty.SearchTitleAndDescription]).Value);
                
				// set focus and validate state
				_txtTitle.Focus();

				_isDirty = false;
				success = true;
			}
			catch(Exception) { success = false; }

			return success;
		}

		/// <summary>
		/// Overwrites command with the state of the current user-interface
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public bool GetSearchCommand(ref Certes.AuctionSearcher.Client.Net.eBay.SearchCommand command)
		{
			// Returns false and leaves command untouched when ValidateInput fails. On success
			// every parameter is written in either mode, so a seller search still carries the
			// title, category and price text from the disabled fields.
			bool success = false;

			if((this.ValidateInput() == true))
			{
				if(_rdoTitle.Checked == true)
				{
					command.SearchType                                                     = SearchType.Auction;
				}
				if(_rdoSeller.Checked == true)
				{
					command.SearchType                                                     = SearchType.Seller;
				}
                
			
				((SearchParameter)command.Parameters[SearchProperty.Title]).Value          = _txtTitle.Text;
				((SearchParameter)command.Parameters[SearchProperty.MaxResults]).Value     = _cmbMaxResults.Text;
				((SearchParameter)command.Parameters[SearchProperty.Category]).Value       = _txtCategory.Text;
				((SearchParameter)command.Parameters[SearchProperty.EbaySite]).Value       = ((int)CommonConstants.ConvertToEbaySiteEnum(_cmbEbaySite.Text)).ToString();
				((SearchParameter)command.Parameters[SearchProperty.Seller]).Value         = _txtSellerId.Text;
				((SearchParameter)command.Parameters[SearchProperty.MinPrice]).Value       = _txtMinPrice.Text;
				((SearchParameter)command.Parameters[SearchProperty.MaxPrice]).Value       = _txtMaxPrice.Text;
				((SearchParameter)command.Parameters[SearchProperty.SearchTitleAndDescription]).Value = _cbxSearchTitleAndDescription.Checked.ToString();

				// The controls now match the saved command, so the panel is no longer dirty.
				_isDirty = false;
				success = true;
			}

			return success;
		} 
		#endregion // Public methods	
	}

}
