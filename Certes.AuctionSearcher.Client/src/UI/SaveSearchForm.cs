/*
 * Shows a dialog with one name box. OK checks the name first with ValidateInput and then against
 * the name of each search the data manager returns. The dialog closes with OK only when both
 * checks pass; otherwise it shows the message and stays open.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Asks for the name of a search being saved; the name must not be empty or held by another
	/// search of the data file.
	/// </summary>
	public class SaveSearchForm : ThemedForm
	{
		/// <summary>
		/// The field is static so the static ValidateInput can read its message text.
		/// </summary>
		private static ResourceManager _rmIntlResources = ResourceLoader.IntlResources;
		/// <summary>
		/// The data manager is used only to list existing searches for the duplicate check.
		/// </summary>
		private XmlDataManager _dataManager;
		private Label _lblName = new Label();
		private TextBox _txtName = new TextBox();
		private Button _cmdOk = new Button();
		private Button _cmdCancel = new Button();

		public SaveSearchForm(XmlDataManager dm)
		{
			_dataManager = dm;

			_lblName.Text = _rmIntlResources.GetString("SaveSearchForm.SearchName");
			_lblName.SetBounds(10, 15, 90, 20);
			_txtName.SetBounds(100, 12, 220, 20);
			_cmdOk.Text = _rmIntlResources.GetString("SaveSearchForm.OK");
			_cmdOk.SetBounds(165, 45, Constants.BUTTON_SMALL_WIDTH, 23);
			_cmdOk.Click += new EventHandler(Ok_Click);
			_cmdCancel.Text = _rmIntlResources.GetString("SaveSearchForm.Cancel");
			_cmdCancel.SetBounds(245, 45, Constants.BUTTON_SMALL_WIDTH, 23);
			_cmdCancel.DialogResult = DialogResult.Cancel;

			this.Text = _rmIntlResources.GetString("SaveSearchForm.Text");
			this.ClientSize = new Size(330, 80);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AcceptButton = _cmdOk;
			this.CancelButton = _cmdCancel;
			this.Controls.AddRange(new Control[] { _lblName, _txtName, _cmdOk, _cmdCancel });
		}

		/// <summary>
		/// The name comes back untrimmed, while the duplicate check compares the trimmed name.
		/// </summary>
		public string SearchName
		{
			get { return _txtName.Text; }
		}

		/// <summary>
		/// Checks a search name; a blank name is refused with the message to show.
		/// </summary>
		public static bool ValidateInput(string name, out string errorMessage)
		{
			errorMessage = string.Empty;
			if (name == null || name.Trim().Length == 0)
			{
				errorMessage = _rmIntlResources.GetString("SaveSearchForm.NameMissing");
			}
			// Success is signalled by the message still being empty. For example, "  " trims to
			// length 0, the message is set and the result is false.
			return errorMessage.Length == 0;
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			string errorMessage;
			if (ValidateInput(SearchName, out errorMessage))
			{
				foreach (SearchCommand search in _dataManager.GetSearchCommands())
				{
					// The comparison ignores case and trims only the entered name, so "Shoes"
					// matches " shoes ". The loop does not stop on a match; a further match only
					// sets the same message again.
					if (string.Compare(search.Name, SearchName.Trim(), true) == 0)
					{
						errorMessage = string.Format(_rmIntlResources.GetString("SaveSearchForm.NameExists"), SearchName);
					}
				}
			}

			if (errorMessage.Length == 0)
			{
				// Only an empty message closes the dialog, and it closes with OK.
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				MessageBox.Show(this, errorMessage, _rmIntlResources.GetString("SaveSearchForm.ValidationErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
