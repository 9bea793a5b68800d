/*
 * Shows the results table of a SearchCommand as rows in a details-view ListView and keeps the list
 * and the table in step. Setting Search marks the view stale. RefreshData clears the list and then
 * either appends table rows through ShowItemsInListView or shows one placeholder row. A stale
 * control that is hidden refreshes itself when it becomes visible. Delete removes selected entries
 * from both the list and the table, and a column click sorts by that column's declared type. Every
 * add, remove or clear raises ListViewContentChanged so a host can update its counts.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Certes.Windows.Forms;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;

namespace Certes.AuctionSearcher.Client.UI
{	
	/// <summary>
	/// Carries the kind of change made to the list in a ListViewContentChanged event.
	/// </summary>
	public class ListViewContentChangedEventArgs : EventArgs
	{
		private readonly ListViewContentUpdateType _type;

		public ListViewContentChangedEventArgs(ListViewContentUpdateType type)
		{
			this._type              = type;
		}

		public ListViewContentUpdateType UpdateType
		{
			get { return this._type; }
		}
	}

	public class AuctionListView : ListView, IDelete
	{
		#region Private Inputs
		SearchCommand                       _searchCommand = null;
		/// <summary>
		/// Set when Search changes or when the placeholder row is shown. Cleared once real rows are
		/// appended. OnVisibleChanged reads it to decide whether to redraw.
		/// </summary>
		bool                                _updateRequired = false;
		bool                                _isUpdating     = false;
		/// <summary>
		/// Created on the first column click and kept afterwards, so the sort direction carries
		/// over from one click to the next.
		/// </summary>
		ListViewItemSorter                  _sorter         = null;
        #endregion Private Inputs
		
		#region Column Defs
		private static System.Resources.ResourceManager     _rmIntlResources    = ResourceLoader.IntlResources;
		/// <summary>
		/// The type passed last to each header is what OnColumnClick hands to the sorter, so values
		/// are compared as strings, doubles, ints or dates.
		/// </summary>
		TypedColumnHeader _colItemNumber        = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.ItemNumber" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colTitle             = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.Title" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colHighBid           = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.HighBid" ), -2, HorizontalAlignment.Right, typeof(double) );
		TypedColumnHeader _colBids              = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.Bids" ), -2, HorizontalAlignment.Right, typeof(int) );
		TypedColumnHeader _colEndDate           = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.EndDate" ), -2, HorizontalAlignment.Left, typeof(DateTime) );
        TypedColumnHeader _colSubTitle          = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.SubTitle" ), -2, HorizontalAlignment.Left, typeof(string) );
        TypedColumnHeader _colHasGalleryPicture = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.HasGalleryPicture" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colHasPicture        = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.HasPicture" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colIsGift            = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.IsGift" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colAcceptsPayPal     = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.AcceptsPayPal" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colHasPayPalBuyerProtection = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.HasPayPalBuyerProtection" ), -2, HorizontalAlignment.Left, typeof(string) );
		TypedColumnHeader _colHasBuyItNow       = new TypedColumnHeader( _rmIntlResources.GetString( "AuctionListView.ColumnText.HasBuyItNow" ), -2, HorizontalAlignment.Left, typeof(string) );
		#endregion Column Defs

		#region Events
		public event ListViewContentChangedEventHandler ListViewContentChanged;
		/// <summary>
		/// Raises the event only when a handler is attached.
		/// </summary>
		protected virtual void OnListViewContentChanged( ListViewContentChangedEventArgs e ) 
		{
			if (this.ListViewContentChanged != null)
			{
				ListViewContentChanged(this, e);
			}
		}
		#endregion Events

		#region Constructors
		public AuctionListView(SearchCommand search)
		{
			// Goes through the property so the view is also marked as needing an update.
			this.Search                           = search;

            AllowColumnReorder                    = true;
            CheckBoxes                            = false;
            LabelEdit                             = false;
            Scrollable                            = true;
            FullRowSelect                         = true;
            MultiSelect                           = true;
			// This later assignment is the one in effect, so columns cannot be dragged into a new
			// order.
			AllowColumnReorder                    = false;
            Sorting                               = SortOrder.None;
            View                                  = View.Details;
                               
            // The order here fixes each column's index, and ShowItemsInListView builds its
            // sub-item strings in the same order. The subtitle column comes last here even though
            // it is declared earlier.
            Columns.AddRange( new TypedColumnHeader[] { 
                                                     _colItemNumber,
                                                     _colTitle,
                                                     _colHighBid,
                                                     _colBids,
                                                     _colEndDate,
                                                     _colHasPicture,
                                                     _colIsGift,
                                                     _colAcceptsPayPal,
                                                     _colHasPayPalBuyerProtection,
                                                     _colHasBuyItNow,
                                                     _colSubTitle
                                                 } );
		}
		#endregion  Constructors

		#region Data Methods     		  
		/// <summary>
		/// Defers redrawing. A control that received a new search while hidden, or that last showed
		/// the placeholder, redraws the first time it becomes visible, provided a command is set.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if ((this._updateRequired) && (base.Visible) && (this._searchCommand != null))
			{
				this.RefreshData();
			}
		}
		#endregion Data Methods

		#region IDelete Members
		/// <summary>
		/// Asks for confirmation, showing the number of selected items, and does nothing if none
		/// are selected or the answer is No. On Yes, it removes from the table each row whose item
		/// number matches a selected list item, then removes that item from the list.
		/// </summary>
		public void Delete()
		{            
			int nItems                                   = 0;
            bool updated                                 = false;
            nItems                                       = base.SelectedItems.Count;
			if (nItems > 0)
			{
				DialogResult res = MessageBox.Show( this, 
					string.Format( _rmIntlResources.GetString( "AuctionListView.DeleteResultsWarningMessage" ), nItems), 
					_rmIntlResources.GetString( "AuctionListView.ConfirmDelete"), 
                    MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning );

				if (res == DialogResult.Yes)
				{
					foreach (ListViewItem item in base.SelectedItems)
					{
						// Finds the item-number column by its header object rather than assuming
						// index 0.
						string itemNumber                = item.SubItems[this.Columns.IndexOf( this._colItemNumber )].Text;
						// Select() returns the rows as an array, so removing rows from the table
						// inside this loop does not disturb the enumeration. Every row with a
						// matching item number is removed, including duplicates.
						foreach (DataRow row in this.Data.Select())
						{
							if (row[SearchCommand.DATATABLE_ITEMNUMBER].ToString() == itemNumber)
							{
								this.Data.Rows.Remove(row);
								updated              = true;
							}
						}

						// The list item is removed, and one Remove event is raised, only if at
						// least one table row matched. The flag is then reset so the next selected
						// item is judged on its own.
						if (updated) 
						{
							base.Items.Remove(item);

							this.OnListViewContentChanged( new ListViewContentChangedEventArgs( ListViewContentUpdateType.Remove ) );

							updated      = false;
						}
					}
				}
			}
		}
		#endregion IDelete Members
		
		#region Sorting Methods
		/// <summary>
		/// Sorts by the clicked column using its declared data type. The direction flips on every
		/// click, whichever column is clicked: after an ascending sort the next is descending, and
		/// any other state becomes ascending.
		/// </summary>
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			if (_sorter == null) 
			{
				_sorter                                  = new ListViewItemSorter();
				// Assigning the sorter to the base ListView makes Sort use this comparer.
				base.ListViewItemSorter                  = _sorter;
			}
			this._sorter.SortColumn                      = e.Column;
			this._sorter.Order                           = (this._sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending);
            
			TypedColumnHeader col                        = (TypedColumnHeader) base.Columns[e.Column];
			this._sorter.DataType                        = col.DataType;
			base.Sort();
			this.Cursor = Cursors.Default;
			base.OnColumnClick (e);
		}
		#endregion Sorting Methods

		#region UI Methods
		/// <summary>
		/// Always raises Clear first, followed by either one Add per appended row or one Add for
		/// the placeholder row.
		/// </summary>
		public void RefreshData()
		{
			// Clear the control
			base.Items.Clear();
			this.OnListViewContentChanged( new ListViewContentChangedEventArgs( ListViewContentUpdateType.Clear ) );
					
			// Redisplay based on current display options
			if (this.Data != null && this.Data.Rows.Count > 0)
			{
				// Passing int.MaxValue removes the per-call cap, so every remaining table row is
				// appended.
				this.ShowItemsInListView( int.MaxValue );
			}
			else
			{
				this.ShowNoItemsToDisplayMessage();
			}
		}

		/// <summary>
		/// Adds one row whose first cell holds the localized no-data text. _updateRequired is left
		/// true so the view redraws the next time it becomes visible.
		/// </summary>
		private void ShowNoItemsToDisplayMessage()
		{
			this.Cursor = Cursors.WaitCursor;
			this.BeginUpdate();

			ListViewItem item              = new ListViewItem( new string[] {  _rmIntlResources.GetString( "AuctionResultsPanel.NoDataAvailable" ),
																			  string.Empty,
																			  string.Empty,
																			  string.Empty,
																			  string.Empty,
																			  string.Empty,
																			  string.Empty,
																			  string.Empty,
																			  string.Empty,
																			  string.Empty } );
			base.Items.Add( item );

			this.OnListViewContentChanged( new ListViewContentChangedEventArgs( ListViewContentUpdateType.Add ) );

			foreach (ColumnHeader col in this.Columns)
			{
				col.Width                      = -2;
			}
			this.EndUpdate();
			this._updateRequired                       = true;
			this.Cursor = Cursors.Default;

		}

		/// <summary>
		/// Appends table rows to the end of the list, taking the row whose index equals the current
		/// item count, so list items line up by position with the first rows of the table. It stops
		/// when all rows are shown or when itemsToShow items have been added in this call. Example:
		/// with 3 items, 10 rows and itemsToShow 4, rows 3 to 6 are added and the list ends with 7
		/// items.
		/// </summary>
		public void ShowItemsInListView(int itemsToShow)
		{
			this.Cursor = Cursors.WaitCursor;
			// When the list already has as many items as the table has rows, nothing changes and
			// _updateRequired keeps its value.
			if (this.Items.Count < this.Data.Rows.Count)
			{
				this.BeginUpdate();
				int nItems                     = 0;
				while (this.Items.Count < this.Data.Rows.Count && nItems < itemsToShow)
				{
					DataRow row                = this.Data.Rows[base.Items.Count];

					// Values are formatted through the SafeTo conversions: price with two decimals
					// and grouping (N2), bids as an integer, and flags as True or False text.
					ListViewItem item          = new ListViewItem( new string[] {  row["ItemNumber"].ToString(),
																				  row["Title"].ToString(),
                                                                                  Certes.Util.ConvertEx.SafeToDouble( row["Price"] ).ToString( "N2" ),
                                                                                  Certes.Util.ConvertEx.SafeToInt32( row["Bids"] ).ToString(),
																				  row["Ends"].ToString(),
																				  Certes.Util.ConvertEx.SafeToBoolean( row["Pic"] ).ToString(),
																				  Certes.Util.ConvertEx.SafeToBoolean( row["Gift"] ).ToString(),
																				  Certes.Util.ConvertEx.SafeToBoolean( row["AcceptPP"] ).ToString(),
																				  Certes.Util.ConvertEx.SafeToBoolean( row["PPProtect"] ).ToString(),
																				  Certes.Util.ConvertEx.SafeToBoolean( row["BIN"] ).ToString(),
                                                                                  row["SubTitle"].ToString() } );
					base.Items.Add( item );
					nItems++;

					this.OnListViewContentChanged( new ListViewContentChangedEventArgs( ListViewContentUpdateType.Add ) );
				}
				// Re-applies width -2 to every column once the batch of new rows is in place.
				foreach (ColumnHeader col in this.Columns)
				{
					col.Width                      = -2;
				}
				this.EndUpdate();
				this._updateRequired                       = false;
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Wraps the base batching call and records in _isUpdating that a batch is open.
		/// </summary>
		public void BeginUpdate()
		{
			base.BeginUpdate ();
			this._isUpdating             = true;
		}

		public void EndUpdate()
		{
			this._isUpdating             = false;
			base.EndUpdate ();
		}
		#endregion UI Methods

		#region Properties
		public SearchCommand Search
		{
			get {return this._searchCommand;}
			set 
			{
				_searchCommand           = value;
				this._updateRequired     = true;
			}
		}
		
		/// <summary>
		/// Returns the results table of the current command, or null when no command is set.
		/// RefreshData treats null the same as an empty table.
		/// </summary>
		public DataTable Data
		{
			get 
			{
				if (this._searchCommand == null)
				{
					return null;
				}
				else
				{
					return this._searchCommand.SearchResultsTable;
				}
			}
		}
		#endregion Properties
	}
}
