using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using Certes.Util;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// A DataGrid that automatically sizes its columns to fit the grids full width.
	/// </summary>
	public class AutoGrid : System.Windows.Forms.DataGrid
	{
		#region Private Fields

		/// <summary>
		/// Lower bound, in pixels, for each share of width a non-checkbox column receives during
		/// layout.
		/// </summary>
		private const int MINIMUM_COLUMN_WIDTH_DEFAULT = 30;

		private static readonly object EventMinimumColumnWidthChanged = new object();

		/// <summary>
		/// Guards EnsureTableStyleExists against re-entry, since setting DataSource or DataMember
		/// can raise binding events that call it again.
		/// </summary>
		private bool inEnsureTableStyleExists;

		private int minimumColumnWidth = MINIMUM_COLUMN_WIDTH_DEFAULT;

		private int m_HitRow;
		private int m_HitCol;
		private ToolTip m_ToolTip;
		private DateTime m_GridMouseDownTime;
		/// <summary>
		/// Maps a column index to its relative width weight; columns without an entry weigh 1.
		/// </summary>
		private Hashtable m_htColWidths = new Hashtable();

		#endregion Private Fields


		#region Public Methods

		/// <summary>
		/// Throws if the same index is specified twice, because Hashtable.Add rejects duplicate
		/// keys.
		/// </summary>
		public void SpecifyRelativeColumnWidth(int index, int relativeWidth)
		{
			m_htColWidths.Add(index, relativeWidth);
		}

		#endregion Public Methods


		#region Constructors

		public AutoGrid()
		{
			RowHeadersVisible = false;
			Navigate += OnNavigate;

			m_HitRow = -1;
			m_HitCol = -1;
			m_ToolTip = new ToolTip();
			m_ToolTip.InitialDelay = 1000;

			MouseMove += HandleMouseMove;
		}

		#endregion Constructors


		#region Private Properties

		/// <summary>
		/// Shows the cell's text as a tooltip, updating it only when the pointer moves onto a
		/// different cell.
		/// </summary>
		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			System.Windows.Forms.DataGrid.HitTestInfo hit = HitTest(new Point(e.X, e.Y));
			if (hit.Type == HitTestType.Cell)
			{
				if (hit.Row != m_HitRow || hit.Column != m_HitCol)
				{
					m_HitRow = hit.Row;
					m_HitCol = hit.Column;
					if (m_ToolTip != null && m_ToolTip.Active)
					{
						m_ToolTip.Active = false;
					}
					// The indexer throws IndexOutOfRangeException when no binding context defines
					// the cell, so the tooltip is turned off instead.
					try
					{
						m_ToolTip.SetToolTip(this, Convert.ToString(this[m_HitRow, m_HitCol]));
						m_ToolTip.Active = true;
					}
					catch (IndexOutOfRangeException)
					{
						m_ToolTip.Active = false;
					}
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Base handling is skipped over resize zones.
			if (!ResizingColumn(e))
			{
				base.OnMouseDown(e);
			}
			m_GridMouseDownTime = DateTime.Now;
			System.Windows.Forms.DataGrid.HitTestInfo hit = HitTest(new Point(e.X, e.Y));
			if (hit.Type == HitTestType.Cell)
			{
				Select(hit.Row);
				DataGridColumnStyle column = GetCurrentTableStyle().GridColumnStyles[hit.Column];
				// Boolean cells toggle on a single press; only an exact DataGridBoolColumn
				// qualifies, not subclasses. A null value reads as unchecked.
				if (column.GetType() == typeof(DataGridBoolColumn))
				{
					this[hit.Row, hit.Column] = !ConvertEx.SafeToBoolean(this[hit.Row, hit.Column]);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!ResizingColumn(e))
			{
				base.OnMouseMove(e);
			}
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			// Keeps the whole row highlighted whenever the current cell moves.
			this.Select(CurrentCell.RowNumber);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			/* Do not allow double click to erase anything in the datagrid. We're allowing users to select
			 * a grid cell with one click, but don't want any accidental text edits in a DataGridTextBoxColumn
			 * when the users are double-clicking very quickly from row to row.
			 */
		}

		/// <summary>
		/// True when the point is on a column or row resize edge.
		/// </summary>
		private bool ResizingColumn(MouseEventArgs e)
		{
			System.Windows.Forms.DataGrid.HitTestInfo hit = HitTest(new Point(e.X, e.Y));
			return (hit.Type == HitTestType.ColumnResize || hit.Type == HitTestType.RowResize);
		}

		private int BorderWidth
		{
			get
			{
				// A single border counts as 2 pixels; no border contributes nothing.
				if (BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D)
					return SystemInformation.Border3DSize.Width;
				else if (BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
					return 2;
				else
					return 0;
			}
		}

		#endregion Private Properties


		#region Protected Properties

		[DefaultValue(AutoGrid.MINIMUM_COLUMN_WIDTH_DEFAULT)]
		public int MinimumColumnWidth
		{
			get { return minimumColumnWidth; }
			set
			{
				if (minimumColumnWidth != value)
				{
					minimumColumnWidth = value;
					// Triggers OnLayout so columns are redistributed with the new minimum.
					PerformLayout(this, "MinimumColumnWidth");
					OnMinimumColumnWidthChanged(EventArgs.Empty);
				}
			}
		}

		#endregion Protected Properties


		#region Public Properties

		/// <summary>
		/// Hides the base property so a table style exists before the base binds.
		/// </summary>
		public string DataMember
		{
			get { return base.DataMember; }
			set
			{
				EnsureTableStyleExists(this.DataSource, value);
				base.DataMember = value;
			}
		}

		public object DataSource
		{
			get { return base.DataSource; }
			set
			{
				// The style is created before binding so layout finds it by list name. The base
				// drops a data member that the new source lacks, so the style is then made without it.
				try
				{
					EnsureTableStyleExists(value, this.DataMember);
				}
				catch (ArgumentException)
				{
					EnsureTableStyleExists(value, string.Empty);
				}
				base.DataSource = value;
			}
		}

		#endregion Public Properties


		#region Events

		public event EventHandler MinimumColumnWidthChanged
		{
			add { Events.AddHandler(EventMinimumColumnWidthChanged, value); }
			remove { Events.RemoveHandler(EventMinimumColumnWidthChanged, value); }
		}

		#endregion Events


		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Navigate -= OnNavigate;
				m_ToolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates a table style for the bound list if none matches its list name, then hooks every
		/// text box column's MouseDown.
		/// </summary>
		private void EnsureTableStyleExists(object dataSource, string dataMember)
		{
			// Prevent re-entrancy while executing our logic
			if (inEnsureTableStyleExists)
				return;
			inEnsureTableStyleExists = true;

			try
			{
				if (dataSource != null && BindingContext != null && dataSource != System.Convert.DBNull)
				{
					// BindingContext returns the manager shared by this source and member pair.
					CurrencyManager manager = (CurrencyManager)BindingContext[dataSource, dataMember];
					if (manager != null)
					{
						string listName = GetListName(dataSource, manager);

						// If we don't currently contain a table style using the
						// current information, create one and add it to the table
						// style collection.

						if (!this.TableStyles.Contains(listName))
						{
							DataGridTableStyle tableStyle = new DataGridTableStyle(manager);
							// Mono's constructor leaves the mapping name empty; the lookup below needs it.
							tableStyle.MappingName = listName;
							this.TableStyles.Add(tableStyle);
						}
						// Looked up by list name again, so the name must match what GetListName
						// produced when the style was added.
						DataGridTableStyle defaultStyle = this.TableStyles[GetListName(dataSource, manager)];

						for (int i = 0; i < defaultStyle.GridColumnStyles.Count; i++)
						{
							DataGridColumnStyle column = defaultStyle.GridColumnStyles[i];
							if (column is DataGridTextBoxColumn)
							{
								((DataGridTextBoxColumn)column).TextBox.MouseDown += new MouseEventHandler(TextBoxMouseDownHandler);
							}
						}
					}
				}
			}
			finally
			{
				inEnsureTableStyleExists = false;
			}
		}

		private void TextBoxMouseDownHandler(object sender, MouseEventArgs e)
		{
			if (DateTime.Now < m_GridMouseDownTime.AddMilliseconds(SystemInformation.DoubleClickTime))
			{
				//ignore
			}
		}

		/// <summary>
		/// Get the active table style for the current data binding context.
		/// </summary>
		private DataGridTableStyle GetCurrentTableStyle()
		{
			DataGridTableStyle style = null;
			if (DataSource != null && BindingContext != null)
			{
				string tableName = GetListName(DataSource, (CurrencyManager)BindingContext[DataSource, DataMember]);
				if (TableStyles.Contains(tableName))
					style = TableStyles[tableName];
			}
			return style;
		}

		/// <summary>
		/// Determines how much width is available for properly sizing columns.
		/// </summary>
		private int GetFullWidth(DataGridTableStyle tableStyle)
		{
			// Example: width 500, Fixed3D border 2, scrollbar 17, no row headers gives 500 - 4 -
			// 17 = 479.
			return
				Width - (2 * BorderWidth) -
				(VertScrollBar.Visible ? VertScrollBar.Width : 0) -
				(tableStyle.RowHeadersVisible ? tableStyle.RowHeaderWidth : 0);
		}

		/// <summary>
		/// Mirrors how DataGrid names its table styles so lookups by name match; returns an empty
		/// string when no name can be found.
		/// </summary>
		private string GetListName(object dataSource, CurrencyManager listManager)
		{
			// Logic taken from System.Windows.Forms.DataGrid.CreateGridTable in Shared source

			string listName = null;

			IList list = listManager.List;
			if (list != null && list is ITypedList)
			{
				listName = ((ITypedList)listManager.List).GetListName(null);
			}
			else
			{
				Type listType = null;
				object currentList = dataSource;

				if (currentList is Array)
				{
					listType = dataSource.GetType();
				}
				if (currentList is IListSource)
				{
					currentList = ((IListSource)currentList).GetList();
				}
				if (currentList is IList && listType == null)
				{
					listType = currentList.GetType();
				}
				if (listType != null)
				{
					listName = listType.Name;
				}
			}

			if (listName == null)
				listName = string.Empty;

			return listName;
		}

		protected override void OnBindingContextChanged(EventArgs e)
		{
			EnsureTableStyleExists(this.DataSource, this.DataMember);
			base.OnBindingContextChanged(e);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// The base lays out first so scrollbar visibility and widths are current.
			base.OnLayout(levent);

			// Get current table style and determine full width
			DataGridTableStyle tableStyle = GetCurrentTableStyle();
			if (tableStyle != null)
			{
				int fullWidth = GetFullWidth(tableStyle);
				if (fullWidth > 0)
				{
					bool vertScrollBarVisible;
					// Repeats while resizing columns changes scrollbar visibility, because that
					// alters the available width.
					do // while (vertScrollBarVisible != VertScrollBar.Visible)
					{
						vertScrollBarVisible = VertScrollBar.Visible;

						// Allocate width proportionally between all visible column sizes
						int minTotal = 0;
						for (int i = 0; i < tableStyle.GridColumnStyles.Count; i++)
						{
							DataGridColumnStyle column = tableStyle.GridColumnStyles[i];
							// Checkbox columns keep their width and are removed from the pool.
							if (column is DataGridBoolColumn)
							{
								// No Width Changes to Checkboxes
								fullWidth -= column.Width;
							}
							else if (m_htColWidths[i] != null)
							{
								minTotal += (int)m_htColWidths[i];
							}
							else
							{
								minTotal += 1;
							}
						}

						if (minTotal > 0)
						{
							// Example: 479 pixels over 4 units gives 119 per unit with 3 left
							// over, so the first 3 units get 120.
							int minWidth = fullWidth / minTotal;
							int remainderWidth = fullWidth % minTotal;

							int columnUnits = 1;
							int i_min = 0;
							bool widthsChanged = false;
							for (int i = 0; i < tableStyle.GridColumnStyles.Count; i++)
							{
								DataGridColumnStyle column = tableStyle.GridColumnStyles[i];
								if (!(column is DataGridBoolColumn))
								{
									columnUnits = m_htColWidths[i] != null ? (int)m_htColWidths[i] : 1;

									int newWidth = 0;

									for (int j = 0; j < columnUnits; j++)
									{
										// Each unit of a weighted column gets minWidth or minWidth
										// + 1, never below MinimumColumnWidth, so the total may
										// exceed the full width.
										newWidth += (i_min + j < remainderWidth ? Math.Max(minWidth + 1, MinimumColumnWidth) : Math.Max(minWidth, MinimumColumnWidth));
									}

									if (column.Width != newWidth)
									{
										column.Width = newWidth;
										widthsChanged = true;
									}
									// Advances the unit counter so the remainder pixels go to the
									// earliest units across columns.
									i_min += columnUnits;
								}
							}

							// Lay out the grid again when the widths have changed
							if (widthsChanged)
							{
								base.OnLayout(levent);
							}
						}
						// Make sure we have enough room, taking the scrollbar
						// status into account: bug #127147
						fullWidth = GetFullWidth(tableStyle);
					} while (vertScrollBarVisible != VertScrollBar.Visible);
				}
			}
		}

		protected virtual void OnMinimumColumnWidthChanged(EventArgs e)
		{
			EventHandler handler = Events[EventMinimumColumnWidthChanged] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void OnNavigate(object sender, NavigateEventArgs ne)
		{
			// A navigation can switch to another list, which needs its own table style and fresh
			// widths.
			EnsureTableStyleExists(DataSource, DataMember);
			OnLayout(new LayoutEventArgs(null, null));
		}

		// Called once to "bind" the grid, so that later we can ensure the table style
		public void SetDataBinding(object dataSource, string dataMember)
		{
			EnsureTableStyleExists(dataSource, dataMember);
			base.SetDataBinding(dataSource, dataMember);
		}

		#endregion Protected Methods
	}
}
