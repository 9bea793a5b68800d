/*
 * A details-view list of saved searches that mirrors an XmlDataManager: it loads all searches on
 * request, then follows the manager's SearchUpdated events to add, refresh or drop items. Folders
 * never appear; only non-folder commands become SearchListItems. Users can sort by clicking a
 * column header, rename a search in place (validated and saved back through the manager), delete
 * selected searches after confirmation, and double-click to open a search in the MainForm's
 * dialog. Several actions cast FindForm() to MainForm, so the control must be hosted on that form.
 */
using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.DEBUG;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;
using Certes.AuctionSearcher.Common;
using Certes.Diagnostics;
using Certes.Util;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI
{
	public class SearchListView	:	ListView, IDelete
	{
		private int									CONST_SEARCHNAME_COL_WIDTH = 30;
		/// <summary>
		/// All three icon indexes stay 0, pointing at the single image the constructor puts in
		/// SmallImageList.
		/// </summary>
		private int									_searchFolderIconIndex = 0;
		private int									_searchIconIndex = 0;
		private int									_defaultIconIndex = 0;
		private ListViewItemSorter					_sorter = null;
		private TypedColumnHeader					_colSearchName;
		private XmlDataManager						_dataManager = null;

		private System.Resources.ResourceManager	_rmResources = ResourceLoader.Resources;
		private System.Resources.ResourceManager	_rmIntlResources = ResourceLoader.IntlResources;

		public SearchListView(XmlDataManager dm)
		{
			_dataManager = dm;
			// Subscribes in the constructor, so the list follows the manager from creation; items
			// already present are only shown after AddAllListItems.
			_dataManager.SearchUpdated += new SearchUpdatedEventHandler(DataManager_SearchUpdated);

			this.View = View.Details;
			this.LabelEdit = true;
			this.FullRowSelect = true;
			this.HideSelection = false;
			this.SmallImageList = new ImageList();
			// The resource is fetched as an object and cast to Image, so it must hold an image.
			this.SmallImageList.Images.Add((System.Drawing.Image)_rmResources.GetObject("SearchListView.Search.Image"));

			this.CreateColumns();
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			if (_sorter == null)
			{
				_sorter = new ListViewItemSorter();
				this.ListViewItemSorter = _sorter;
			}

			_sorter.SortColumn = e.Column;
			// The order flips on every click, including a click on a different column than last
			// time.
			_sorter.Order = (_sorter.Order == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;

			// The cast requires every column to be a TypedColumnHeader, which holds for the single
			// column CreateColumns adds.
			TypedColumnHeader colHeader = (TypedColumnHeader)Columns[e.Column];
			_sorter.DataType = colHeader.DataType;

			this.Sort();

			this.Cursor = Cursors.Default;

			base.OnColumnClick( e );
		}

		public void Delete()
		{
			DialogResult		dr;

			foreach (SearchListItem sli in this.SelectedItems)
			{
				// A search that MainForm reports as pending to run is refused with an error
				// message instead.
				if (!((MainForm)this.FindForm()).ContainsSearchToRun( sli.SearchCommand ))
				{
                    dr = MessageBox.Show( this.TopLevelControl, 
                        string.Format(_rmIntlResources.GetString("MainForm.DeleteSearchWarningMessage"), sli.SearchCommand.Name), 
                        _rmIntlResources.GetString("MainForm.ConfirmDelete"), 
                        MessageBoxButtons.YesNo, 
                        MessageBoxIcon.Exclamation);

					switch (dr)
					{
                        case DialogResult.Yes:
							// Removal goes through the data manager; the list itself is not
							// changed here.
							_dataManager.RemoveSearch( sli.SearchCommand.Id );
							break;
						default:
							break;
					}
				}
                else
                {
                    MessageBox.Show( this.TopLevelControl, 
                        string.Format(_rmIntlResources.GetString("MainForm.CanNotDeleteRunningSearch"), sli.SearchCommand.Name), 
                        _rmIntlResources.GetString("ApplicationName"), 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                }
			}
		}

		protected override void OnAfterLabelEdit(LabelEditEventArgs e)
		{
			string			errorMessage = string.Empty;
			bool			validated = false;
			SearchCommand	search;

			// Label is null when the user cancels the edit, so nothing is saved.
			if (e.Label == null)
			{
				e.CancelEdit = true;
			}
			else
			{
				validated = SaveSearchForm.ValidateInput(e.Label, out errorMessage);

				if (validated)
				{
					search = ((SearchListItem)this.Items[e.Item]).SearchCommand;
					search.Name = e.Label;

					_dataManager.UpdateSearch( search );
				}
				else
				{
					// Cancelling puts back the old label, since the name was not saved.
					e.CancelEdit = true;

					MessageBox.Show( this, 
						errorMessage, 
						_rmIntlResources.GetString("SaveSearchForm.ValidationErrorCaption"), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Information );
				}
			}

			base.OnAfterLabelEdit (e);
		}

		/// <summary>
		/// Keeps the list in step with the data manager. Folders get no item, and a Change or Remove
		/// for a search that is not shown leaves the list as it is.
		/// </summary>
		private void DataManager_SearchUpdated(object sender, SearchUpdatedEventArgs e)
		{
			DataUpdateType	updateType = e.UpdateType;
			SearchListItem	sli = null;

			switch (updateType)
			{
				case DataUpdateType.Add:
					sli = this.CreateSearchItem( e.UpdatedSearch );
					if (sli != null)
						this.Items.Add( sli );

					break;
				case DataUpdateType.Change:
					sli = this.GetSearchListItem( e.UpdatedSearch.Id );
					if (sli != null)
						sli.SearchCommand = e.UpdatedSearch;

					break;
				case DataUpdateType.Remove:
					sli = this.GetSearchListItem( e.UpdatedSearch.Id );
					this.Items.Remove( sli );

					break;
			}
		}

		/// <summary>
		/// Linear scan that returns the first item with the given id, or null when none matches.
		/// </summary>
		public SearchListItem GetSearchListItem(Int32 searchId)
		{
			SearchListItem	sli = null;

			foreach (SearchListItem item in this.Items)
			{
				if (item.SearchCommand.Id == searchId)
				{
					sli = item;
					break;
				}
			}

			return sli;
		}

		private void CreateColumns()
		{
			_colSearchName = new TypedColumnHeader( _rmIntlResources.GetString("SearchListView.ColumnText.SearchName"), -2, HorizontalAlignment.Left, typeof(string) );

			// Add these columns to the listview
			this.Columns.AddRange( new ColumnHeader[] {_colSearchName} );
		}

		public void AddAllListItems()
		{
			ArrayList		searches = _dataManager.GetSearchCommands();
			// Cleared first so that reloading does not duplicate items.
			this.Items.Clear();
			SearchListItem	sli;

			foreach (SearchCommand sc in searches)
			{
				sli = this.CreateSearchItem( sc );
				// CreateSearchItem returns null for folders and null commands; they get no item.
				if (sli != null)
					this.Items.Add( sli );
			}
		}

		public SearchListItem CreateSearchItem(SearchCommand sc)
		{
			SearchListViewItemType			sliType = SearchListViewItemType.Default;
			SearchListItem	sli = null;

			// A null command keeps the Default type, which, like Folder, produces no item.
			if (sc != null)
				sliType = (sc.IsFolder ? SearchListViewItemType.Folder : SearchListViewItemType.Search);

			if (sliType == SearchListViewItemType.Search)
			{
				sli = new SearchListItem(sc, sliType);
				sli.ImageIndex = _searchIconIndex;
				sli.StateImageIndex = _searchIconIndex;
			}

			return sli;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// FocusedItem is null when no item has focus; then nothing is opened.
			SearchListItem	sli = (SearchListItem)this.FocusedItem;

			if (sli != null && sli.ItemType == SearchListViewItemType.Search)
			{
				((MainForm)this.FindForm()).ShowNewSearchDialog( sli.SearchCommand );
			}

			base.OnDoubleClick (e);
		}
	}
}
