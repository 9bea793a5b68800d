using System;
using System.Globalization;

namespace Certes.Util
{
	/// <summary>
	/// Conversions that never throw: a value that does not convert gives the type's default.
	/// </summary>
	public class ConvertEx
	{
		public static int SafeToInt32(object value)
		{
			try { return Convert.ToInt32(value); }
			catch { return 0; }
		}

		public static double SafeToDouble(object value)
		{
			try { return Convert.ToDouble(value); }
			catch { return 0.0; }
		}

		public static bool SafeToBoolean(object value)
		{
			try { return Convert.ToBoolean(value); }
			catch { return false; }
		}

		/// <summary>
		/// True when the text reads as a number in the current culture.
		/// </summary>
		public static bool IsNumeric(string value)
		{
			double result;
			return double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result);
		}
	}
}
