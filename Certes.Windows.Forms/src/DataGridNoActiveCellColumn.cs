using System.Drawing;
using System.Windows.Forms;

namespace Certes.Windows.Forms
{
	// This DataGridColumn stops the misbehaviour of a DataGridColumn when a user tried to edit it.
	// The DataGrid rather quickly jumps the visible area so you can't edit what you where about to edit.
	public class DataGridNoActiveCellColumn: DataGridTextBoxColumn
	{
		int SelectedRow = -1;
		// Methods
		public DataGridNoActiveCellColumn()
		{
		}
		/// <summary>
		/// Replaces editing with row selection, unselecting the row picked before if it differs.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if(SelectedRow > -1 && SelectedRow != rowNum)
			{
				DataGridTableStyle.DataGrid.UnSelect(SelectedRow);
			}
			SelectedRow = rowNum;
			DataGridTableStyle.DataGrid.Select(SelectedRow);
		}
	}
}
