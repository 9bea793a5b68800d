/*
 * Builds lookup tables of padded number strings and calendar names for date and time text. The
 * static constructor fills every table once, before first use. Millisecond strings always have
 * three digits, date strings two digits, and year strings exist only for 1900 to 2100. The four
 * name properties hand out a fresh copy on each call, so edits to it never reach the shared array.
 * The three number-string properties return the shared arrays themselves.
 */
using System;

namespace Certes.Diagnostics.Common
{
	internal sealed class Constants
	{
		/// <summary>
		/// The local offsets in force on 1 July and on 1 January; which of them is daylight-saving
		/// time depends on the local hemisphere.
		/// </summary>
		internal static readonly string ISO_8601_JULY_TIME_ZONE = new DateTime(2000, 7, 1).ToString("zzz");

		/// <summary>
		/// The "zzz" format gives the sign, hours and minutes of the local offset on that date,
		/// such as "+01:00".
		/// </summary>
		internal static readonly string ISO_8601_JANUARY_TIME_ZONE = new DateTime(2000, 1, 1).ToString("zzz");

		internal static readonly Version VERSION = new Version(1, 0);

		/// <summary>
		/// Indexes 0 to 60 are filled, and 0 to 9 gain a leading zero, so 7 becomes "07".
		/// </summary>
		private static string[] dateStrings = new string[61];

		private static string[] millisecondStrings = new string[1000];

		/// <summary>
		/// Indexed by the year value itself; slots outside 1900 to 2100 stay null.
		/// </summary>
		private static string[] yearStrings = new string[2101];

		/// <summary>
		/// The blank entry at index 0 lets a month number from 1 to 12 index the array directly.
		/// </summary>
		private static string[] monthNames = new string[]{
			"", "January", "February", "March", "April", "May", "June", "July", "August", "September", 
			"October", "November", "December"
		};

		private static string[] monthShortNames = new string[]{
			"", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", 
			"Oct", "Nov", "Dec"
		};

		/// <summary>
		/// Sunday sits at index 0, matching the numbering of DayOfWeek.
		/// </summary>
		private static string[] weekdayNames = new string[]{
			"Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday"
		};

		private static string[] weekdayShortNames = new string[]{"Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"};

		internal static string[] MonthNames
		{
			get
			{
				string[] copy = new string[monthNames.Length];
				Array.Copy(monthNames, 0, copy, 0, copy.Length);
				return copy;
			}
		}

		internal static string[] MonthShortNames
		{
			get
			{
				string[] copy = new string[monthShortNames.Length];
				Array.Copy(monthShortNames, 0, copy, 0, copy.Length);
				return copy;
			}
		}

		internal static string[] WeekdayNames
		{
			get
			{
				string[] copy = new string[weekdayNames.Length];
				Array.Copy(weekdayNames, 0, copy, 0, copy.Length);
				return copy;
			}
		}

		internal static string[] WeekdayShortNames
		{
			get
			{
				string[] copy = new string[weekdayShortNames.Length];
				Array.Copy(weekdayShortNames, 0, copy, 0, copy.Length);
				return copy;
			}
		}

		static Constants()
		{
			string text = "00";
			for (int i = 0; i < 10; i++)
			{
				// For example, 5 becomes "005" and, in the next loop, 42 becomes "042".
				millisecondStrings[i] = text + i;
			}
			text = "0";
			for (int i = 10; i < 100; i++)
			{
				millisecondStrings[i] = text + i;
			}
			for (int i = 100; i < 1000; i++)
			{
				millisecondStrings[i] = i.ToString();
			}
			text = "0";
			for (int i = 0; i < 10; i++)
			{
				dateStrings[i] = text + i;
			}
			for (int i = 10; i <= 60; i++)
			{
				dateStrings[i] = i.ToString();
			}
			for (int i = 1900; i <= 2100; i++)
			{
				yearStrings[i] = i.ToString();
			}
		}

		/// <summary>
		/// Private, so no instance is ever made; every member is static.
		/// </summary>
		private Constants()
		{
		}

		internal static string[] DateStrings
		{
			get
			{
				return dateStrings;
			}
		}

		internal static string[] MillisecondStrings
		{
			get
			{
				return millisecondStrings;
			}
		}

		internal static string[] YearStrings
		{
			get
			{
				return yearStrings;
			}
		}
	}
}
