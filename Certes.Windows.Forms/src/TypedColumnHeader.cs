using System;
using System.Windows.Forms;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Column header that names the type its cells hold, so ListViewItemSorter can pick a comparer.
	/// </summary>
	public class TypedColumnHeader : ColumnHeader
	{
		private Type _dataType;

		public TypedColumnHeader(string text, int width, HorizontalAlignment textAlign, Type dataType)
		{
			Text = text;
			Width = width;
			TextAlign = textAlign;
			_dataType = dataType;
		}

		public Type DataType
		{
			get { return _dataType; }
		}
	}
}
