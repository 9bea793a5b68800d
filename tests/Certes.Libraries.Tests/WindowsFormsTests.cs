/*
 * Drives the Certes Windows Forms controls on real forms: typed ListView sorting, window placement
 * kept in the registry, the auto-sizing grid, the themed controls and the toolbar. Each test
 * builds its controls, shows them where layout or events need a handle, and checks the result on
 * the controls or on the data behind them. The placement tests write under a fresh key below the
 * current user and delete it on dispose. Some tests call non-public handlers by reflection, or set
 * state before a form shows, so they work without a window manager.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Certes.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Certes.Libraries.Tests
{
	public class SortingTests
	{
		/// <summary>
		/// Builds a list with typed columns for text, double, date and int, so each sort can take
		/// its column's type.
		/// </summary>
		private static ListView List(params string[][] rows)
		{
			ListView list = new ListView();
			// Mono's ListView sorts only once its handle exists.
			list.Handle.ToInt64();
			list.Columns.AddRange(new ColumnHeader[] {
				new TypedColumnHeader("Name", 50, HorizontalAlignment.Left, typeof(string)),
				new TypedColumnHeader("Price", 50, HorizontalAlignment.Right, typeof(double)),
				new TypedColumnHeader("Ends", 50, HorizontalAlignment.Left, typeof(DateTime)),
				new TypedColumnHeader("Bids", 50, HorizontalAlignment.Right, typeof(int)) });
			foreach (string[] row in rows)
				list.Items.Add(new ListViewItem(row));
			return list;
		}

		/// <summary>Sorts as the client's lists do on a column click and gives the first cells.</summary>
		private static string Sort(ListView list, int column, SortOrder order)
		{
			ListViewItemSorter sorter = new ListViewItemSorter();
			sorter.SortColumn = column;
			sorter.Order = order;
			// The declared type decides how cells compare, which is what puts 9.5 below 10 in the
			// price column.
			sorter.DataType = ((TypedColumnHeader)list.Columns[column]).DataType;
			list.ListViewItemSorter = sorter;
			// Sort runs explicitly so the new order holds before the item texts are read back.
			list.Sort();
			return string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text));
		}

		[Fact]
		public void SortsByTextNumbersAndDatesBothWays()
		{
			// d2 is 10 January and d1 is 9 January, so text order and date order can differ; d3
			// falls in the year before.
			string d1 = new DateTime(2006, 1, 9).ToString(), d2 = new DateTime(2006, 1, 10).ToString(), d3 = new DateTime(2005, 12, 31).ToString();
			ListView list = List(new[] { "b", "10", d1, "2" }, new[] { "C", "9.5", d2, "10" }, new[] { "a", "100", d3, "9" });
			// a,b,C shows the text comparison ignores case, since an ordinal one would put C
			// first.
			Assert.Equal("a,b,C", Sort(list, 0, SortOrder.Ascending));
			Assert.Equal("C,b,a", Sort(list, 0, SortOrder.Descending));
			// Prices are 10, 9.5 and 100 for b, C and a; ascending numbers 9.5, 10, 100 give
			// C,b,a.
			Assert.Equal("C,b,a", Sort(list, 1, SortOrder.Ascending));
			Assert.Equal("a,b,C", Sort(list, 1, SortOrder.Descending));
			// a ends 31 December 2005, b on 9 January and C on 10 January, so date order is a,b,C.
			Assert.Equal("a,b,C", Sort(list, 2, SortOrder.Ascending));
			Assert.Equal("C,b,a", Sort(list, 2, SortOrder.Descending));
			// Bids are 2, 10 and 9 for b, C and a; numbers give 2, 9, 10, that is b,a,C, where
			// text would put 10 before 2.
			Assert.Equal("b,a,C", Sort(list, 3, SortOrder.Ascending));
		}

		[Fact]
		public void NoSortOrderTreatsAllItemsAsEqual()
		{
			ListView list = List(new[] { "b", "1", "", "" }, new[] { "a", "2", "", "" });
			// A sorter whose order was never set returns 0 even for items whose texts differ.
			Assert.Equal(0, new ListViewItemSorter().Compare(list.Items[0], list.Items[1]));
		}
	}

	public class PersistWindowStateTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own GUID key and reads
		/// no other test's saved placement.
		/// </summary>
		private readonly string _path = @"Software\Certes.Libraries.Tests." + Guid.NewGuid().ToString("N");

		public void Dispose()
		{
			// Removes the key and all below it; false means no error if the test never made the
			// key.
			Registry.CurrentUser.DeleteSubKeyTree(_path, false);
		}

		/// <summary>Shows a form whose placement is kept under the test's key, set up before it shows.</summary>
		private Form Show(bool allowMinimized, Action<Form> setup)
		{
			Form form = new Form();
			form.StartPosition = FormStartPosition.CenterScreen;
			// The option is set before setup and Show run, so it is in place for every event the
			// form raises.
			new PersistWindowState(form, _path).AllowSaveMinimized = allowMinimized;
			setup(form);
			form.Show();
			// Pumps the pending messages so loading and layout have run before the test reads the
			// form.
			Application.DoEvents();
			return form;
		}

		[Fact]
		public void SavesBoundsWhenClosingAndRestoresThemWhenLoading()
		{
			Form first = Show(false, f => { });
			first.Bounds = new Rectangle(40, 50, 320, 210);
			first.Close();
			// Closing wrote the placement; Width is read straight from the key as an int.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_path))
				Assert.Equal(320, (int)key.GetValue("Width"));

			// A second form on the same key must come back at 40,50 sized 320 by 210, not centered
			// as StartPosition asks.
			Form restored = Show(false, f => { });
			Assert.Equal(new Rectangle(40, 50, 320, 210), restored.Bounds);
			restored.Close();
		}

		/// <summary>
		/// Xvfb has no window manager to minimize a shown window, so the form is minimized
		/// before it shows; the component reads the state when the form moves.
		/// </summary>
		[Theory]
		[InlineData(false, FormWindowState.Normal)]
		[InlineData(true, FormWindowState.Minimized)]
		public void MinimizedStateIsSavedOnlyWhenAllowed(bool allow, FormWindowState saved)
		{
			// Setting Location after the state moves the form, which is when the state is read,
			// and Close then saves it: Normal when minimizing is not allowed, Minimized when it
			// is.
			Show(allow, f => { f.WindowState = FormWindowState.Minimized; f.Location = new Point(30, 30); }).Close();
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_path))
				Assert.Equal((int)saved, (int)key.GetValue("WindowState"));
		}
	}

	public class GridTests
	{
		/// <summary>
		/// Builds a two-row table with text columns C0, C1 and so on, and binds it to a borderless
		/// grid 401 pixels wide.
		/// </summary>
		private static AutoGrid Grid(Form form, int columns)
		{
			DataTable table = new DataTable("Items");
			for (int i = 0; i < columns; i++)
				table.Columns.Add("C" + i);
			table.Rows.Add(Enumerable.Range(0, columns).Select(i => (object)"x").ToArray());
			table.Rows.Add(Enumerable.Range(0, columns).Select(i => (object)"y").ToArray());
			AutoGrid grid = new AutoGrid();
			grid.BorderStyle = BorderStyle.None;
			grid.Size = new Size(401, 300);
			form.Controls.Add(grid);
			grid.DataSource = table;
			// Row headers are hidden, so the 401 pixels go to the columns alone.
			grid.TableStyles[0].RowHeadersVisible = false;
			return grid;
		}

		private static int[] Widths(AutoGrid grid)
		{
			return grid.TableStyles[0].GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.Width).ToArray();
		}

		[Fact]
		public void SizesColumnsToTheGridWidthByRelativeWidth()
		{
			using (Form form = new Form())
			{
				AutoGrid grid = Grid(form, 3);
				// Column 0 gets relative width 2; the expected widths show the other columns count
				// as 1.
				grid.SpecifyRelativeColumnWidth(0, 2);
				form.Show();
				grid.PerformLayout();
				// 401 shared 2:1:1 is 200.5, 100.25 and 100.25; the whole-pixel widths 201, 100,
				// 100 still add up to 401.
				Assert.Equal(new[] { 201, 100, 100 }, Widths(grid));

				// With a 150 minimum each single share rises to 150 and column 0 keeps twice that,
				// 300, so the columns outgrow the grid; no further PerformLayout is called.
				grid.MinimumColumnWidth = 150;
				Assert.Equal(new[] { 300, 150, 150 }, Widths(grid));
			}
		}

		/// <summary>Moves the pointer onto the cell and presses there, as a click does.</summary>
		private static void Click(AutoGrid grid, int row, int column)
		{
			Rectangle cell = grid.GetCellBounds(row, column);
			// Two pixels in from the cell's top-left corner keeps the point inside the cell.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 2, cell.Y + 2, 0);
			// OnMouseMove comes before OnMouseDown, as with a real pointer; both are non-public,
			// so they are reached by reflection.
			foreach (string handler in new[] { "OnMouseMove", "OnMouseDown" })
				typeof(AutoGrid).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { e });
		}

		[Fact]
		public void ClickOnACheckBoxCellTogglesItAndANullValueReadsAsUnchecked()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable("Items");
				table.Columns.Add("C0", typeof(bool));
				// The column is typed bool, and rows 0 and 2 hold DBNull.
				table.Rows.Add(DBNull.Value);
				table.Rows.Add(true);
				table.Rows.Add(DBNull.Value);
				AutoGrid grid = new AutoGrid();
				form.Controls.Add(grid);
				grid.DataSource = table;
				form.Show();
				Click(grid, 0, 0);
				Click(grid, 1, 0);
				// Row 0 went from null to true, and row 1 from true to false.
				Assert.Equal(new object[] { true, false }, new[] { table.Rows[0][0], table.Rows[1][0] });

				// Mono's cell edit turns a null into false before the grid's handler reads it; a
				// read-only grid starts no edit, so the handler gets the null itself.
				grid.ReadOnly = true;
				// No assert follows: the test passes as long as this click on a null cell does not
				// throw.
				Click(grid, 2, 0);
			}
		}

		[Fact]
		public void ANewDataSourceWithoutTheDataMemberBindsItsOwnList()
		{
			using (Form form = new Form())
			{
				DataSet first = new DataSet();
				first.Tables.Add("Items").Columns.Add("C0");
				DataTable second = new DataTable("Other");
				second.Columns.Add("C1");
				second.Rows.Add("x");
				AutoGrid grid = new AutoGrid();
				form.Controls.Add(grid);
				// Binds a DataSet with a data member naming its Items table.
				grid.SetDataBinding(first, "Items");
				form.Show();
				// The old member Items is still set when a plain table replaces the source, yet
				// the grid must show that table's own rows.
				grid.DataSource = second;
				Assert.Equal("x", grid[0, 0]);
				// The new table gets a table style under its own name.
				Assert.True(grid.TableStyles.Contains("Other"));
			}
		}

		[Fact]
		public void NoActiveCellColumnSelectsTheRowInsteadOfEditing()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable("Items");
				table.Columns.Add("C0");
				table.Rows.Add("x");
				table.Rows.Add("y");
				// A stock DataGrid, not AutoGrid, with the column style mapped to the table and
				// column by name.
				DataGridTableStyle style = new DataGridTableStyle { MappingName = "Items" };
				DataGridNoActiveCellColumn column = new DataGridNoActiveCellColumn { MappingName = "C0" };
				style.GridColumnStyles.Add(column);
				System.Windows.Forms.DataGrid grid = new System.Windows.Forms.DataGrid();
				grid.TableStyles.Add(style);
				form.Controls.Add(grid);
				grid.DataSource = table;
				form.Show();
				// Moving from row 0 to row 1 must select row 1 only and leave the column's text
				// box hidden, so no edit starts.
				grid.CurrentCell = new DataGridCell(0, 0);
				grid.CurrentCell = new DataGridCell(1, 0);
				Assert.False(grid.IsSelected(0));
				Assert.True(grid.IsSelected(1));
				Assert.False(column.TextBox.Visible);
			}
		}
	}

	public class ThemedControlTests
	{
		[Fact]
		public void ThemedControlsCreateAndPaintWithThemingOff()
		{
			using (ThemedForm form = new ThemedForm())
			{
				ThemedPanel panel = new ThemedPanel { Dock = DockStyle.Top };
				Button button = new Button { Text = "Go" };
				ThemedCheckBox check = new ThemedCheckBox(true) { Text = "Check", Checked = true };
				ThemedGroupBox group = new ThemedGroupBox(true) { Text = "Group" };
				ThemedTabPage page = new ThemedTabPage(true);
				TabControl tabs = new TabControl { Dock = DockStyle.Bottom };
				panel.Controls.AddRange(new Control[] { new ThemedLabel { Text = "Label" }, button, check });
				tabs.TabPages.Add(page);
				form.Controls.AddRange(new Control[] { panel, group, tabs });
				form.Show();
				Application.DoEvents();

				// These are the values the controls take with theming off: no theme, black check
				// text, system-style group box, a light tab page and a standard button.
				Assert.False(check.UseTheme);
				Assert.Equal(Color.Black, check.TextColor);
				Assert.Equal(FlatStyle.System, group.FlatStyle);
				Assert.Equal(SystemColors.ControlLightLight, page.BackColor);
				Assert.Equal(FlatStyle.Standard, button.FlatStyle);
				// Drawing the whole form to a bitmap runs every control's paint path; the test
				// passes if nothing throws.
				using (Bitmap bitmap = new Bitmap(form.Width, form.Height))
					form.DrawToBitmap(bitmap, new Rectangle(Point.Empty, form.Size));
			}
		}
	}

	public class ToolBarExTests
	{
		[Fact]
		public void EnablesAndDisablesButtonsById()
		{
			ToolBarEx toolBar = new ToolBarEx();
			// Buttons are found by their Tag; the third has none.
			ToolBarButton run = new ToolBarButton { Tag = "Run" }, stop = new ToolBarButton { Tag = "Stop" };
			toolBar.Buttons.AddRange(new[] { run, stop, new ToolBarButton() });
			toolBar.DisableToolBarButton("Run");
			Assert.False(run.Enabled);
			Assert.True(stop.Enabled);
			toolBar.EnableToolBarButton("Run");
			// An unknown id changes nothing and does not throw, while EnableToolBarButton brings
			// Run back.
			toolBar.DisableToolBarButton("Unknown");
			Assert.True(run.Enabled && stop.Enabled);
		}
	}
}
