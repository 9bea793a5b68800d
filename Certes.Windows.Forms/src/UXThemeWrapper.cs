using System;
using System.Runtime.InteropServices;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Calls into uxtheme.dll with class, part and state names. Where the DLL is missing (Mono on
	/// Linux) the application counts as not themed.
	/// </summary>
	public class UXThemeWrapper
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int Left, Top, Right, Bottom;

			public RECT(int x, int y, int width, int height)
			{
				Left = x; Top = y; Right = x + width; Bottom = y + height;
			}
		}

		/// <summary>TMT_TEXTCOLOR property id.</summary>
		private const int TMT_TEXTCOLOR = 3803;

		/// <summary>Check box states in uxtheme order, numbered from 1.</summary>
		private static readonly string[] CheckBoxStates = {
			"UNCHECKEDNORMAL", "UNCHECKEDHOT", "UNCHECKEDPRESSED", "UNCHECKEDDISABLED",
			"CHECKEDNORMAL", "CHECKEDHOT", "CHECKEDPRESSED", "CHECKEDDISABLED",
			"MIXEDNORMAL", "MIXEDHOT", "MIXEDPRESSED", "MIXEDDISABLED" };

		[DllImport("uxtheme.dll", EntryPoint = "IsAppThemed")]
		private static extern bool NativeIsAppThemed();

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr OpenThemeData(IntPtr hwnd, string classList);

		[DllImport("uxtheme.dll")]
		private static extern int CloseThemeData(IntPtr hTheme);

		[DllImport("uxtheme.dll")]
		private static extern int GetThemeColor(IntPtr hTheme, int partId, int stateId, int propId, out int color);

		[DllImport("uxtheme.dll")]
		private static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT rect, ref RECT clipRect);

		[DllImport("uxtheme.dll", EntryPoint = "DrawThemeParentBackground")]
		private static extern int NativeDrawThemeParentBackground(IntPtr hwnd, IntPtr hdc, ref RECT rect);

		public static bool IsAppThemed()
		{
			try
			{
				return NativeIsAppThemed();
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the text color of the part in the given state; false when the theme has none.
		/// </summary>
		public static bool GetTextColor(string cls, string part, string state, out int r, out int g, out int b)
		{
			r = g = b = 0;
			if (!IsAppThemed())
				return false;

			IntPtr hTheme = OpenThemeData(IntPtr.Zero, cls);
			if (hTheme == IntPtr.Zero)
				return false;
			try
			{
				int color;
				if (GetThemeColor(hTheme, PartId(part), StateId(part, state), TMT_TEXTCOLOR, out color) != 0)
					return false;
				// COLORREF is 0x00BBGGRR.
				r = color & 0xFF;
				g = (color >> 8) & 0xFF;
				b = (color >> 16) & 0xFF;
				return true;
			}
			finally
			{
				CloseThemeData(hTheme);
			}
		}

		/// <summary>
		/// Draws the part's background in the rectangle x, y, w, h, clipped to cx, cy, cw, ch.
		/// </summary>
		public static void DrawBackground(string cls, string part, string state, IntPtr hdc, int x, int y, int w, int h, int cx, int cy, int cw, int ch)
		{
			IntPtr hTheme = OpenThemeData(IntPtr.Zero, cls);
			if (hTheme == IntPtr.Zero)
				return;
			try
			{
				RECT rect = new RECT(x, y, w, h);
				RECT clip = new RECT(cx, cy, cw, ch);
				DrawThemeBackground(hTheme, hdc, PartId(part), StateId(part, state), ref rect, ref clip);
			}
			finally
			{
				CloseThemeData(hTheme);
			}
		}

		/// <summary>
		/// Paints the parent's background behind the window's rectangle x, y, w, h.
		/// </summary>
		public static void DrawThemeParentBackground(IntPtr hwnd, IntPtr hdc, int x, int y, int w, int h)
		{
			RECT rect = new RECT(x, y, w, h);
			NativeDrawThemeParentBackground(hwnd, hdc, ref rect);
		}

		/// <summary>
		/// Part ids of the parts the themed controls draw (BP_CHECKBOX, BP_GROUPBOX, TABP_BODY).
		/// </summary>
		private static int PartId(string part)
		{
			switch (part)
			{
				case "CHECKBOX": return 3;
				case "GROUPBOX": return 4;
				case "BODY": return 10;
				default: return 0;
			}
		}

		/// <summary>
		/// State ids; a null state is 0, group box states are NORMAL 1 and DISABLED 2.
		/// </summary>
		private static int StateId(string part, string state)
		{
			if (state == null)
				return 0;
			if (part == "CHECKBOX")
				return Array.IndexOf(CheckBoxStates, state) + 1;
			return state == "DISABLED" ? 2 : 1;
		}
	}
}
