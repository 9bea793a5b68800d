/*
 * Builds the search panel's controls in code. Three helpers make the labels, text boxes and help
 * pictures, reading localized text and images from the panel's two resource managers, so both
 * managers must be set before Initialize runs. Every text box, the maximum-results combo, the site
 * list, the description check box and both radio buttons are wired to Parameter_ParamChanged, so
 * any edit reaches that one handler. Positions inside each group box are relative to the box,
 * which is why the y values restart near zero in the optional group.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Certes.AuctionSearcher.Common;

namespace Certes.AuctionSearcher.Client.UI
{
	public partial class AuctionSearchPanel
	{
		/// <summary>
		/// Lays out the search fields: the required group (title or seller search, maximum results)
		/// and the optional group (category, site, prices), then the Save and Run buttons.
		/// </summary>
		private void Initialize()
		{
			// The bold font is built from the panel's font at this moment, so a later change to
			// the panel's font does not reach the heading.
			_lblHeading = CreateLabel("AuctionSearchPanel.Heading", 0, 0, 500);
			_lblHeading.Font = new Font(this.Font, FontStyle.Bold);

			_rdoTitle = new RadioButton();
			_rdoTitle.Text = _rmIntlResources.GetString("AuctionSearchPanel.TitleSearch");
			_rdoTitle.SetBounds(10, 18, 400, 22);
			_lblTitle = CreateLabel("AuctionSearchPanel.Title", 30, 45, 120);
			_txtTitle = CreateTextBox(150, 42, 300);
			_picHelpTitle = CreateHelpPicture(460, 44);
			_cbxSearchTitleAndDescription = new CheckBox();
			_cbxSearchTitleAndDescription.Text = _rmIntlResources.GetString("AuctionSearchPanel.SearchTitleAndDescription");
			_cbxSearchTitleAndDescription.SetBounds(150, 68, 300, 22);
			_cbxSearchTitleAndDescription.CheckedChanged += new EventHandler(Parameter_ParamChanged);
			_rdoSeller = new RadioButton();
			_rdoSeller.Text = _rmIntlResources.GetString("AuctionSearchPanel.SellerSearch");
			_rdoSeller.SetBounds(10, 95, 400, 22);
			_lblSeller = CreateLabel("AuctionSearchPanel.Seller", 30, 122, 120);
			_txtSellerId = CreateTextBox(150, 119, 300);
			_lblMaxResults = CreateLabel("AuctionSearchPanel.MaxResults", 30, 152, 120);
			_cmbMaxResults = new ComboBox();
			// The combo keeps its default editable style, so the user may type a number that is
			// not in the list; TextChanged fires for typing and for picking an item alike.
			_cmbMaxResults.Items.AddRange(new object[] { "100", "200", "300", "500", "1000" });
			_cmbMaxResults.SetBounds(150, 149, 100, 21);
			_cmbMaxResults.TextChanged += new EventHandler(Parameter_ParamChanged);
			// Both radios sit in the same group box, so checking one unchecks the other. A switch
			// therefore raises CheckedChanged on both buttons, and each handler runs twice.
			foreach (RadioButton rdo in new RadioButton[] { _rdoTitle, _rdoSeller })
			{
				rdo.CheckedChanged += new EventHandler(SearchType_CheckChanged);
				rdo.CheckedChanged += new EventHandler(Parameter_ParamChanged);
			}

			_gBoxRequired = new GroupBox();
			_gBoxRequired.Text = _rmIntlResources.GetString("AuctionSearchPanel.Required");
			// The box starts at y 30, just under the 20 px heading, and is 185 high so its last
			// row (the combo at 149 plus 21) fits inside it.
			_gBoxRequired.SetBounds(0, 30, 500, 185);
			_gBoxRequired.Controls.AddRange(new Control[] { _rdoTitle, _lblTitle, _txtTitle, _picHelpTitle, _cbxSearchTitleAndDescription, _rdoSeller, _lblSeller, _txtSellerId, _lblMaxResults, _cmbMaxResults });

			_lblCategory = CreateLabel("AuctionSearchPanel.Category", 30, 25, 120);
			_txtCategory = CreateTextBox(150, 22, 100);
			_picHelpCategory = CreateHelpPicture(260, 24);
			_lblEbaySite = CreateLabel("AuctionSearchPanel.EbaySite", 30, 55, 120);
			_cmbEbaySite = new ComboBox();
			// DropDownList allows only the listed texts. A picked text can be turned back into an
			// EbaySite with CommonConstants.ConvertToEbaySiteEnum.
			_cmbEbaySite.DropDownStyle = ComboBoxStyle.DropDownList;
			_cmbEbaySite.Items.AddRange(CommonConstants.GetEbaySiteList());
			_cmbEbaySite.SetBounds(150, 52, 200, 21);
			_cmbEbaySite.SelectedIndexChanged += new EventHandler(Parameter_ParamChanged);
			_lblMinPrice = CreateLabel("AuctionSearchPanel.MinPrice", 30, 85, 120);
			_txtMinPrice = CreateTextBox(150, 82, 100);
			_lblMaxPrice = CreateLabel("AuctionSearchPanel.MaxPrice", 30, 115, 120);
			_txtMaxPrice = CreateTextBox(150, 112, 100);

			_gBoxOptional = new GroupBox();
			_gBoxOptional.Text = _rmIntlResources.GetString("AuctionSearchPanel.Optional");
			// The box starts at y 225, which is 30 + 185 for the required box plus a 10 px gap. It
			// ends at 375.
			_gBoxOptional.SetBounds(0, 225, 500, 150);
			_gBoxOptional.Controls.AddRange(new Control[] { _lblCategory, _txtCategory, _picHelpCategory, _lblEbaySite, _cmbEbaySite, _lblMinPrice, _txtMinPrice, _lblMaxPrice, _txtMaxPrice });

			_cmdSave = new Button();
			_cmdSave.Text = _rmIntlResources.GetString("AuctionSearchPanel.Save");
			// Run's right edge meets the group boxes' right edge at 500, and Save sits 10 px to
			// its left. The y of 385 is 10 px below the optional box's bottom at 375.
			_cmdSave.SetBounds(500 - 2 * Constants.BUTTON_NORMAL_WIDTH - 10, 385, Constants.BUTTON_NORMAL_WIDTH, 23);
			_cmdSave.Click += new EventHandler(Save_Click);
			_cmdRun = new Button();
			_cmdRun.Text = _rmIntlResources.GetString("AuctionSearchPanel.Run");
			_cmdRun.SetBounds(500 - Constants.BUTTON_NORMAL_WIDTH, 385, Constants.BUTTON_NORMAL_WIDTH, 23);
			_cmdRun.Click += new EventHandler(Run_Click);

			// The radio is checked after its handlers are attached, so SearchType_CheckChanged and
			// Parameter_ParamChanged run once during setup, before the controls are added to the
			// panel.
			_rdoTitle.Checked = true;
			this.Controls.AddRange(new Control[] { _lblHeading, _gBoxRequired, _gBoxOptional, _cmdSave, _cmdRun });
		}

		/// <summary>
		/// Every label is 20 px high; only its position and width vary.
		/// </summary>
		private Label CreateLabel(string key, int x, int y, int width)
		{
			Label label = new Label();
			label.Text = _rmIntlResources.GetString(key);
			label.SetBounds(x, y, width, 20);
			return label;
		}

		/// <summary>
		/// Wiring TextChanged here means callers need not attach Parameter_ParamChanged to each box
		/// themselves.
		/// </summary>
		private TextBox CreateTextBox(int x, int y, int width)
		{
			TextBox textBox = new TextBox();
			textBox.SetBounds(x, y, width, 20);
			textBox.TextChanged += new EventHandler(Parameter_ParamChanged);
			return textBox;
		}

		/// <summary>
		/// Both help pictures show the same image and share HelpImage_Click, so that handler's
		/// sender is the only thing telling the title help from the category help.
		/// </summary>
		private PictureBox CreateHelpPicture(int x, int y)
		{
			PictureBox picture = new PictureBox();
			picture.Image = (Image)_rmResources.GetObject("AuctionSearchPanel.Help.Image");
			picture.SetBounds(x, y, 16, 16);
			picture.Cursor = Cursors.Hand;
			picture.Click += new EventHandler(HelpImage_Click);
			return picture;
		}
	}
}
