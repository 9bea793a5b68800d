using System.Collections;

namespace Certes.Util
{
	/// <summary>
	/// Compares texts as numbers; text that is not a number counts as 0.
	/// </summary>
	public class DoubleComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return ConvertEx.SafeToDouble(x).CompareTo(ConvertEx.SafeToDouble(y));
		}
	}
}
