using System;
using System.Collections;
using System.Windows.Forms;
using Certes.Util;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// This class is an implementation of the 'IComparer' interface.
	/// </summary>
	public class ListViewItemSorter : IComparer
	{
		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		private int _columnToSort;
		/// <summary>
		/// Specifies the order in which to sort (i.e. 'Ascending').
		/// </summary>
		private SortOrder _orderOfSort;
		/// <summary>
		/// Data type for comparison
		/// </summary>
		private Type _dataType;
		/// <summary>
		/// Comparer instance
		/// </summary>
		private IComparer _comparer;

		/// <summary>
		/// Column index for ordering.
		/// </summary>
		public int SortColumn
		{
			get { return _columnToSort; }
			set { _columnToSort = value;}
		}

		/// <summary>
		/// Sort order.
		/// </summary>
		public SortOrder Order
		{
			get { return _orderOfSort; }
			set { _orderOfSort = value; }
		}

		/// <summary>
		/// Attribute type for value comparison.
		/// <see cref="DoubleComparer"/>
		/// <see cref="DateTimeComparer"/>
		/// </summary>
		public Type DataType
		{
			get { return _dataType; }
			set 
			{
				_dataType = value;

				// determine comparator
				if (_dataType == typeof(double) || _dataType == typeof(int))
					_comparer = new DoubleComparer();
				else if (_dataType == typeof(DateTime))
					_comparer = new DateTimeComparer();
				else
					// default
					_comparer = new CaseInsensitiveComparer();
			}
		}

		/// <summary>
		/// Class constructor.  Initializes various elements
		/// </summary>
		public ListViewItemSorter()
		{
			// Initialize the column to '0'
			SortColumn = 0;

			// Initialize the sort order to 'none'
			Order = SortOrder.None;

			// default data type
			DataType = typeof(string);
		}

		/// <summary>
		/// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
		/// </summary>
		/// <param name="x">First object to be compared</param>
		/// <param name="y">Second object to be compared</param>
		/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
		public int Compare(object x, object y)
		{
			// the result of the comparison
			int compareResult;
			ListViewItem lItemX;
			ListViewItem lItemY;

			// Cast the objects to be compared to ListViewItem objects
			lItemX = (System.Windows.Forms.ListViewItem)x;
			lItemY = (System.Windows.Forms.ListViewItem)y;

			// Compare the two items
			compareResult = _comparer.Compare(lItemX.SubItems[_columnToSort].Text, lItemY.SubItems[_columnToSort].Text);
        
			switch (_orderOfSort)
			{
				case SortOrder.Ascending:
				{
					// return the result of the comparison
					return compareResult;
				}

				case SortOrder.Descending:
				{
					// return the negative result of the comparison
					return (-compareResult);
				}

				// SortOrder.None treats all items as equal, leaving order unsorted.
				default:
				{
					// return '0' to indicate they are equal
					return 0; 
				}
			}
		}
	}
}
