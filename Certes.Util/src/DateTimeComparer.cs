using System;
using System.Collections;

namespace Certes.Util
{
	/// <summary>
	/// Compares texts as dates in the current culture; text that is not a date comes first.
	/// </summary>
	public class DateTimeComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return ToDateTime(x).CompareTo(ToDateTime(y));
		}

		private static DateTime ToDateTime(object value)
		{
			DateTime result;
			return DateTime.TryParse(System.Convert.ToString(value), out result) ? result : DateTime.MinValue;
		}
	}
}
