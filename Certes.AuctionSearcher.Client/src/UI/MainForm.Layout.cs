/*
 * Builds two parts of the main form: the left navigation panel holding the saved-search list, and
 * the tool bar. Each tool bar button takes its caption from the localized resources, and its id
 * and image from the other resource manager.
 */
namespace Certes.AuctionSearcher.Client.UI
{
	using System.Drawing;
	using System.Windows.Forms;
	using Certes.Windows.Forms;

	public partial class MainForm
	{
		/// <summary>
		/// The panel on the left holding the list of saved searches.
		/// </summary>
		private void InitializeNavPanel()
		{
			// The list view is built from _dataManager, so that field must be set before this
			// method runs. Fill docking makes the list take all of the navigation panel.
			_searchView = new SearchListView(_dataManager);
			_searchView.Dock = DockStyle.Fill;
			_searchView.BeforeLabelEdit += new LabelEditEventHandler(SearchView_BeforeLabelEdit);
			_searchView.AfterLabelEdit += new LabelEditEventHandler(SearchView_AfterLabelEdit);

			_navPanel = new ThemedPanel();
			_navPanel.Dock = DockStyle.Left;
			// The panel docks to the form's left edge at a fixed 200 px width.
			_navPanel.Width = 200;
			_navPanel.Controls.Add(_searchView);
		}

		/// <summary>
		/// The tool bar buttons; each button's id (the resource "MainForm.ToolBar.*.Id") is held in its Tag.
		/// </summary>
		private void InitializeToolBar()
		{
			_toolBar.Appearance = ToolBarAppearance.Flat;
			_toolBar.TextAlign = ToolBarTextAlign.Right;
			_toolBar.ShowToolTips = true;
			// A fresh image list is made here because CreateToolBarButton appends one image per
			// button. Buttons must therefore be created after this line, and their image order
			// follows their creation order.
			_toolBar.ImageList = new ImageList();

			_tbbNewSearch = CreateToolBarButton("NewSearch", ToolBarButtonStyle.PushButton);
			_tbbShowSearches = CreateToolBarButton("ShowSearches", ToolBarButtonStyle.ToggleButton);
			_tbbSaveSearch = CreateToolBarButton("Save", ToolBarButtonStyle.PushButton);
			_tbbSaveAllSearch = CreateToolBarButton("SaveAllSearch", ToolBarButtonStyle.PushButton);
			_tbbPreviewResults = CreateToolBarButton("PreviewResults", ToolBarButtonStyle.PushButton);
			_tbbRunSearch = CreateToolBarButton("RunSearch", ToolBarButtonStyle.PushButton);
			_tbbRunAllSearch = CreateToolBarButton("RunAllSearch", ToolBarButtonStyle.PushButton);
			_tbbStopSearch = CreateToolBarButton("StopSearch", ToolBarButtonStyle.PushButton);
			_tbbHelp = CreateToolBarButton("Help", ToolBarButtonStyle.PushButton);

			// Separators add no image, so the image indices set on the buttons stay matched to
			// their images.
			_toolBar.Buttons.AddRange(new ToolBarButton[] {
				_tbbNewSearch, _tbbShowSearches, CreateToolBarSeparator(),
				_tbbSaveSearch, _tbbSaveAllSearch, CreateToolBarSeparator(),
				_tbbPreviewResults, _tbbRunSearch, _tbbRunAllSearch, _tbbStopSearch, CreateToolBarSeparator(),
				_tbbHelp });
		}

		private ToolBarButton CreateToolBarButton(string name, ToolBarButtonStyle style)
		{
			ToolBarButton button = new ToolBarButton(_rmIntlResources.GetString("MainForm.ToolBar." + name));
			button.Style = style;
			button.Tag = _rmResources.GetString("MainForm.ToolBar." + name + ".Id");
			// The tool tip repeats the localized caption.
			button.ToolTipText = button.Text;
			_toolBar.ImageList.Images.Add((Image)_rmResources.GetObject("MainForm.ToolBar." + name + ".Image"));
			// The index is that of the image just added; for example, the third button created
			// gets index 2.
			button.ImageIndex = _toolBar.ImageList.Images.Count - 1;
			return button;
		}

		private ToolBarButton CreateToolBarSeparator()
		{
			ToolBarButton separator = new ToolBarButton();
			separator.Style = ToolBarButtonStyle.Separator;
			return separator;
		}
	}
}
