/*
 * Renders an event's message using the width, alignment and case settings taken from a pattern
 * placeholder. The constructor clamps the limits so that 0 <= minimum <= maximum. Both Format
 * overloads apply the same steps in the same order: pad up to the minimum, cut down to the
 * maximum, then change the case. One returns a string and the other appends to a StringBuilder.
 */
using System;
using System.Text;

namespace Certes.Diagnostics.Common.Pattern
{
	internal sealed class MessageToken : Token
	{
		private const string BLANK_STRING = "";

		private const string ELLIPSIS = "...";

		private const char SPACE_CHAR = ' ';

		private Alignment alignment;

		private Case __case;

		private int minimumWidth;

		private int maximumWidth;

		private MessageToken()
		{
		}

		public MessageToken(string _text, int _minimumWidth, int _maximumWidth, Alignment _alignment, Case _case)
		{
			type = TokenType.Message;
			text = _text;
			// For example, (-5, 3) gives minimum 0 and maximum 3, while (10, 4) raises the maximum
			// to 10.
			minimumWidth = Math.Max(_minimumWidth, 0);
			maximumWidth = Math.Max(minimumWidth, _maximumWidth);
			alignment = _alignment;
			__case = _case;
		}

		public Alignment Alignment
		{
			get
			{
				return alignment;
			}
		}

		public Case Case
		{
			get
			{
				return __case;
			}
		}

		public int MinimumWidth
		{
			get
			{
				return minimumWidth;
			}
		}

		public int MaximumWidth
		{
			get
			{
				return maximumWidth;
			}
		}

		public override string Format(Event e)
		{
			string result = e.Message;
			if (result == null)
			{
				// A null message still takes up the minimum width as blanks, so columns stay
				// aligned.
				if (minimumWidth == 0)
				{
					result = "";
				}
				else
				{
					result = "".PadLeft(minimumWidth, SPACE_CHAR);
				}
			}
			else
			{
				if (result.Length < minimumWidth)
				{
					switch (alignment)
					{
						case Alignment.Center:
							// The left pad gets the smaller half. For "abc" at width 8, count is
							// 2, giving "  abc", and the right pad makes it "  abc   ".
							int count = (minimumWidth - result.Length) / 2;
							if (count > 0)
							{
								result = result.PadLeft(result.Length + count, SPACE_CHAR);
							}
							result = result.PadRight(minimumWidth, SPACE_CHAR);
							break;
						case Alignment.Left:
							result = result.PadRight(minimumWidth, SPACE_CHAR);
							break;
						case Alignment.Right:
							result = result.PadLeft(minimumWidth, SPACE_CHAR);
							break;
						case Alignment.Default:
							result = result.PadRight(minimumWidth, SPACE_CHAR);
							break;
					}
				}
				// Padding only reaches the minimum, which never exceeds the maximum, so this cut
				// only affects text that was already longer than the maximum.
				if (result.Length > maximumWidth)
				{
					// With a maximum of 10, a 15-character message keeps 7 characters plus "...",
					// for 10 in all. With a maximum of 5 it is simply cut to 5 characters, without
					// an ellipsis.
					if (maximumWidth > 7)
					{
						result = result.Substring(0, maximumWidth - 3) + ELLIPSIS;
					}
					else
					{
						result = result.Substring(0, maximumWidth);
					}
				}
			}
			// Case is changed after padding and cutting, so the lengths worked out above do not
			// change.
			switch (__case)
			{
				case Case.Lower:
					result = result.ToLower();
					break;
				case Case.Upper:
					result = result.ToUpper();
					break;
				case Case.Default:
					break;
			}
			return result;
		}

		/// <summary>
		/// Follows the same steps as the string overload, but writes straight into sb. A null
		/// message with a zero minimum appends nothing.
		/// </summary>
		public override void Format(Event e, StringBuilder sb)
		{
			string result = e.Message;
			if (result == null)
			{
				if (minimumWidth == 0)
				{
					return;
				}
				else
				{
					sb.Append("".PadLeft(minimumWidth, SPACE_CHAR));
					return;
				}
			}
			if (result.Length < minimumWidth)
			{
				switch (alignment)
				{
					case Alignment.Center:
						int count = (minimumWidth - result.Length) / 2;
						if (count > 0)
						{
							result = result.PadLeft(result.Length + count, SPACE_CHAR);
						}
						result = result.PadRight(minimumWidth, SPACE_CHAR);
						break;
					case Alignment.Left:
						result = result.PadRight(minimumWidth, SPACE_CHAR);
						break;
					case Alignment.Right:
						result = result.PadLeft(minimumWidth, SPACE_CHAR);
						break;
					case Alignment.Default:
						result = result.PadRight(minimumWidth, SPACE_CHAR);
						break;
				}
			}
			if (result.Length > maximumWidth)
			{
				if (maximumWidth > 7)
				{
					result = result.Substring(0, maximumWidth - 3) + ELLIPSIS;
				}
				else
				{
					result = result.Substring(0, maximumWidth);
				}
			}
			switch (__case)
			{
				case Case.Lower:
					sb.Append(result.ToLower());
					return;

				case Case.Upper:
					sb.Append(result.ToUpper());
					return;

				case Case.Default:
					sb.Append(result);
					return;
			}
		}
	}
}
