/*
 * Renders one event property as text for a pattern token, such as the level, identifier, category,
 * code or a part of the timestamp. The constructor fixes the property type and the width,
 * alignment and case modifiers, and both Format overloads then switch on the property type.
 * Numeric date parts and the composite date, time and timestamp strings are built from the static
 * lookup tables and returned or appended at once, without applying the modifiers. Level,
 * identifier, category, code and month or weekday names fall through to a shared tail that pads,
 * truncates and changes case. The string overload returns the result, while the StringBuilder
 * overload appends it to the caller's builder.
 */
namespace Certes.Diagnostics.Common.Pattern {
	#region Using Directives

	using System;
	using System.Text;
	#endregion

	/// <summary>
	/// Represents an event property token in a Pattern.
	/// </summary>
	internal sealed class EventPropertyToken : Token {
		#region Constant Fields

		const char	COLON_CHAR	= ':';
		const char	HYPHEN_CHAR	= '-';
		const char	PERIOD_CHAR	= '.';
		const char	SPACE_CHAR	= ' ';

		const string	BLANK_STRING = "";
		#endregion

		#region Class Fields

		/// <summary>
		/// Tables taken from Constants when the type is initialized; the formatting cases index
		/// them directly with a timestamp part, as in dateStrings[e.Timestamp.Month], so each table
		/// needs an entry for every index its cases can produce.
		/// </summary>
		static string			julyTimeZone			= Constants.ISO_8601_JULY_TIME_ZONE;
		static string			januaryTimeZone			= Constants.ISO_8601_JANUARY_TIME_ZONE;
		static string[]				monthNames				= Constants.MonthNames;
		static string[]				monthShortNames			= Constants.MonthShortNames;
		static string[]				weekdayNames			= Constants.WeekdayNames;
		static string[]				weekdayShortNames		= Constants.WeekdayShortNames;
		/// <summary>
		/// yearStrings is consulted only when the year is below its length; larger years fall back
		/// to int.ToString().
		/// </summary>
		static string[]				yearStrings				= Constants.YearStrings;
		static string[]				dateStrings				= Constants.DateStrings;
		/// <summary>
		/// millisecondStrings is indexed both by Millisecond and by DayOfYear, so it serves two
		/// ranges.
		/// </summary>
		static string[]				millisecondStrings		= Constants.MillisecondStrings;
		#endregion

		#region Instance Fields

		//Write modifiers
		Alignment		alignment;
		/// <summary>
		/// These modifiers act only on values that reach the padding tail; cases that return early
		/// never see them.
		/// </summary>
		Case			__case;
		int				minimumWidth;
		int				maximumWidth;

		//Property info
		EventPropertyType	propertyType;
		#endregion

		#region Hidden Constructors

		private EventPropertyToken() {
		}

		/// <summary>
		/// Instantiates a new instance of this class with the specified event property type,
		/// text, minimum and maximum widths, alignment and case.
		/// </summary>
		/// <param name="_propertyType">EventPropertyToken.Type.</param>
		/// <param name="_text">Token.Text.</param>
		/// <param name="_minimumWidth">EventPropertyToken.MinimumWith.</param>
		/// <param name="_maximumWidth">EventPropertyToken.MaximumWith.</param>
		/// <param name="_alignment">EventPropertyToken.Alignment.</param>
		/// <param name="_case">EventPropertyToken.Case.</param>
		public EventPropertyToken(EventPropertyType _propertyType, string _text, int _minimumWidth, int _maximumWidth, Alignment _alignment, Case _case) {
			type         = TokenType.EventProperty;

			propertyType = _propertyType;
			text         = _text;

			// Negative minimum widths are clamped to 0 and the maximum is raised to at least the
			// minimum: a minimum of 8 with a maximum of 5 becomes 8 and 8, and a minimum of -3
			// with a maximum of 4 becomes 0 and 4.
			minimumWidth = Math.Max(_minimumWidth, 0);
			maximumWidth = Math.Max(minimumWidth, _maximumWidth);
			alignment    = _alignment;
			__case        = _case;
		}
		#endregion

		/// <summary>
		/// Gets the event property type.
		/// </summary>
		public EventPropertyType PropertyType {
			get {
				return propertyType;
			}
		}



		/// <summary>
		/// Returns the alignment of this token.
		/// </summary>
		public Alignment Alignment {
			get {
				return alignment;
			}
		}

		/// <summary>
		/// Returns the case of this token.
		/// </summary>
		public Case Case {
			get {
				return __case;
			}
		}

		/// <summary>
		/// Returns the minimum width of this token.
		/// </summary>
		public int MinimumWidth {
			get {
				return minimumWidth;
			}
		}

		/// <summary>
		/// Returns the maximum width of this token.
		/// </summary>
		public int MaximumWidth {
			get {
				return maximumWidth;
			}
		}




		#region Instance Methods

		/// <summary>
		/// Formats the specified event into a string, and returns the resulting string.
		/// </summary>
		public override string Format(Event e) {
			string	val = null;
			int		year;
			StringBuilder	dateStringBuilder;
			int		dateYear;
			StringBuilder	timeStringBuilder;

			StringBuilder	timestampStringBuilder;
			int		timestampYear;
			int		datePart;

			// Cases that set val and break go on to padding, truncation and case conversion below;
			// cases that return hand back their table entry or built string as is.
			switch (propertyType) {
				case EventPropertyType.LevelID:
					val = e.Level.IDString;
					break;

				case EventPropertyType.LevelName:
					val = e.Level.Name;
					break;

				case EventPropertyType.LevelPriority:
					val = e.Level.PriorityString;
					break;

				case EventPropertyType.ID:
					val = e.ID;
					break;

				case EventPropertyType.Category:
					val = e.Category;
					break;

				case EventPropertyType.Code:
					val = e.Code;
					break;

				case EventPropertyType.Year:
					// The year and the composite cases below share this rule, so a year within the
					// table length yields its table entry and any later year yields its plain
					// decimal digits.
					year = e.Timestamp.Year;
					if (year < yearStrings.Length)
						return yearStrings[year];
					else
						return year.ToString();
					
				case EventPropertyType.Month:
					return dateStrings[e.Timestamp.Month];

				case EventPropertyType.Day:
					return dateStrings[e.Timestamp.Day];

				case EventPropertyType.Hour:
					return dateStrings[e.Timestamp.Hour];

				case EventPropertyType.Minute:
					return dateStrings[e.Timestamp.Minute];

				case EventPropertyType.Second:
					return dateStrings[e.Timestamp.Second];

				case EventPropertyType.Millisecond:
					return millisecondStrings[e.Timestamp.Millisecond];

				case EventPropertyType.Date:
					// Year, month and day are joined by hyphens in that order, with the year
					// chosen by the same table-or-ToString rule as the Year case.
					dateStringBuilder = new StringBuilder(10);
					dateYear = e.Timestamp.Year;
					if (dateYear < yearStrings.Length)
						dateStringBuilder.Append(yearStrings[dateYear]).Append(HYPHEN_CHAR);
					else
						dateStringBuilder.Append(dateYear.ToString()).Append(HYPHEN_CHAR);

					dateStringBuilder.Append(dateStrings[e.Timestamp.Month]).Append(HYPHEN_CHAR);
					dateStringBuilder.Append(dateStrings[e.Timestamp.Day]);
					
					return dateStringBuilder.ToString();

				case EventPropertyType.Time:
					// Hour, minute and second are joined by colons, and the milliseconds follow a
					// period.
					timeStringBuilder = new StringBuilder(12);
					timeStringBuilder.Append(dateStrings[e.Timestamp.Hour]).Append(COLON_CHAR);
					timeStringBuilder.Append(dateStrings[e.Timestamp.Minute]).Append(COLON_CHAR);
					timeStringBuilder.Append(dateStrings[e.Timestamp.Second]).Append(PERIOD_CHAR);
					timeStringBuilder.Append(millisecondStrings[e.Timestamp.Millisecond]);
					
					return timeStringBuilder.ToString();

				case EventPropertyType.Timestamp:
					// The Date and Time layouts are joined by a single space, reading the same
					// Timestamp once per part.
					timestampStringBuilder = new StringBuilder(23);
					timestampYear = e.Timestamp.Year;
					if (timestampYear < yearStrings.Length)
						timestampStringBuilder.Append(yearStrings[timestampYear]).Append(HYPHEN_CHAR);
					else
						timestampStringBuilder.Append(timestampYear.ToString()).Append(HYPHEN_CHAR);

					timestampStringBuilder.Append(dateStrings[e.Timestamp.Month]).Append(HYPHEN_CHAR);
					timestampStringBuilder.Append(dateStrings[e.Timestamp.Day]).Append(SPACE_CHAR);

					timestampStringBuilder.Append(dateStrings[e.Timestamp.Hour]).Append(COLON_CHAR);
					timestampStringBuilder.Append(dateStrings[e.Timestamp.Minute]).Append(COLON_CHAR);
					timestampStringBuilder.Append(dateStrings[e.Timestamp.Second]).Append(PERIOD_CHAR);
					timestampStringBuilder.Append(millisecondStrings[e.Timestamp.Millisecond]);
					
					return timestampStringBuilder.ToString();

				case EventPropertyType.TimeZone:
					// April switches after day 2, and October switches from day 30.
					datePart = e.Timestamp.Month;
					switch (datePart) {
						//Jan, Feb, Mar ==> Winter
						case 1:		case 2:		case 3:
							return januaryTimeZone;

						//Apr ==> Depends
						case 4:
							if (e.Timestamp.Day > 2)
								return julyTimeZone;
							else
								return januaryTimeZone;

						//May, Jun, Jul, Aug, Sep ==> Summer
						case 5:		case 6:		case 7:		case 8:		case 9:
							return julyTimeZone;

						//Oct ==> Depends
						case 10:
							if (e.Timestamp.Day < 30)
								return julyTimeZone;
							else
								return januaryTimeZone;

						//Nov, Dec ==> Winter
						case 11:	case 12:
							return januaryTimeZone;

						// A month value outside 1 to 12 reaches this branch and gets julyTimeZone.
						default:
							return julyTimeZone;
					
					}

				case EventPropertyType.MonthName:
					// Month names are looked up and then padded and cased like any other text
					// value, unlike the numeric Month case.
					val = monthNames[e.Timestamp.Month];
					break;

				case EventPropertyType.MonthShortName:
					val = monthShortNames[e.Timestamp.Month];
					break;

				case EventPropertyType.Weekday:
					// DayOfWeek counts Sunday as 0, so the +1 gives 1 for Sunday through 7 for
					// Saturday; the number is returned without padding.
					datePart = (int)e.Timestamp.DayOfWeek + 1;
					return datePart.ToString();

				case EventPropertyType.WeekdayName:
					val = weekdayNames[(int)e.Timestamp.DayOfWeek];
					break;

				case EventPropertyType.WeekdayShortName:
					val = weekdayShortNames[(int)e.Timestamp.DayOfWeek];
					break;

				case EventPropertyType.DayOfYear:
					// DayOfYear runs up to 366, so this lookup needs millisecondStrings to have
					// entries at least that far.
					return millisecondStrings[e.Timestamp.DayOfYear];

				case EventPropertyType.WeekOfMonth:
					// Integer division: day 6 gives 1, day 7 gives 2, day 31 gives 5.
					datePart = e.Timestamp.Day / 7 + 1;
					return datePart.ToString();

				case EventPropertyType.WeekOfYear:
					// Day 45 gives 45 / 7 + 1 = 7 and day 366 gives 53, each looked up in
					// dateStrings.
					return dateStrings[e.Timestamp.DayOfYear / 7 + 1];

			}

			//If unresolved, return blank string
			if (val == null) {
				// A null name or text value still yields exactly minimumWidth spaces, so
				// fixed-width columns keep their width; with a minimum of 0 the result is empty.
				if (minimumWidth == 0) {
					val = BLANK_STRING;
				} else {
					val = BLANK_STRING.PadLeft(minimumWidth, SPACE_CHAR);
				}
			} else {
				//Process alignment, if needed
				if (val.Length < minimumWidth) {
					// Padding never goes past minimumWidth, which the constructor keeps at or
					// below maximumWidth, so the truncation below cuts only values already longer
					// than maximumWidth.
					switch (alignment) {
						case Alignment.Center:
							// The smaller half of the gap goes on the left: minimum 10 and "abc"
							// give leftLen 7 / 2 = 3, then PadRight fills to 10, leaving 3 spaces
							// before and 4 after; a gap of 1 gives leftLen 0 and pads only on the
							// right.
							int	leftLen = (minimumWidth - val.Length) / 2;
							if (leftLen > 0)
								val = val.PadLeft(val.Length + leftLen, SPACE_CHAR);

							val = val.PadRight(minimumWidth, SPACE_CHAR);
							break;

						case Alignment.Left:
							val = val.PadRight(minimumWidth, SPACE_CHAR);
							break;

						case Alignment.Right:
							val = val.PadLeft(minimumWidth, SPACE_CHAR);
							break;

						case Alignment.Default:
							val = val.PadRight(minimumWidth, SPACE_CHAR);
							break;
					}
				}

				//Cut off excessive length
				if (val.Length > maximumWidth)
					val = val.Substring(0, maximumWidth);
			}

			//Convert to correct case
			switch (__case) {
				// ToLower and ToUpper follow the current culture; Default and any other Case value
				// leave val unchanged.
				case Case.Lower:
					val = val.ToLower();
					break;

				case Case.Upper:
					val = val.ToUpper();
					break;
			}

			return val;
		}

		/// <summary>
		/// Formats the specified event.
		/// </summary>
		public override void Format(Event e, StringBuilder sb) {
			// Mirrors the string overload but writes into sb: early-return cases append their
			// parts straight to the caller's builder, and the unresolved path appends nothing when
			// minimumWidth is 0.
			string	val = null;
			int	year, dateYear, timestampYear;

			switch (propertyType) {
				case EventPropertyType.LevelID:
					val = e.Level.IDString;
					break;

				case EventPropertyType.LevelName:
					val = e.Level.Name;
					break;

				case EventPropertyType.LevelPriority:
					val = e.Level.PriorityString;
					break;

				case EventPropertyType.ID:
					val = e.ID;
					break;

				case EventPropertyType.Category:
					val = e.Category;
					break;

				case EventPropertyType.Code:
					val = e.Code;
					break;

				case EventPropertyType.Year:
					year = e.Timestamp.Year;
					if (year < yearStrings.Length)
						sb.Append(yearStrings[year]);
					else
						sb.Append(year.ToString());

					return;
					
				case EventPropertyType.Month:
					sb.Append(dateStrings[e.Timestamp.Month]);
					return;

				case EventPropertyType.Day:
					sb.Append(dateStrings[e.Timestamp.Day]);
					return;

				case EventPropertyType.Hour:
					sb.Append(dateStrings[e.Timestamp.Hour]);
					return;

				case EventPropertyType.Minute:
					sb.Append(dateStrings[e.Timestamp.Minute]);
					return;

				case EventPropertyType.Second:
					sb.Append(dateStrings[e.Timestamp.Second]);
					return;

				case EventPropertyType.Millisecond:
					sb.Append(millisecondStrings[e.Timestamp.Millisecond]);
					return;

				case EventPropertyType.Date:
					dateYear = e.Timestamp.Year;
					if (dateYear < yearStrings.Length)
						sb.Append(yearStrings[dateYear]).Append(HYPHEN_CHAR);
					else
						sb.Append(dateYear.ToString()).Append(HYPHEN_CHAR);

					sb.Append(dateStrings[e.Timestamp.Month]).Append(HYPHEN_CHAR);
					sb.Append(dateStrings[e.Timestamp.Day]);
					return;

				case EventPropertyType.Time:
					sb.Append(dateStrings[e.Timestamp.Hour]).Append(COLON_CHAR);
					sb.Append(dateStrings[e.Timestamp.Minute]).Append(COLON_CHAR);
					sb.Append(dateStrings[e.Timestamp.Second]).Append(PERIOD_CHAR);
					sb.Append(millisecondStrings[e.Timestamp.Millisecond]);
					
					return;

				case EventPropertyType.Timestamp:
					timestampYear = e.Timestamp.Year;
					if (timestampYear < yearStrings.Length)
						sb.Append(yearStrings[timestampYear]).Append(HYPHEN_CHAR);
					else
						sb.Append(timestampYear.ToString()).Append(HYPHEN_CHAR);

					sb.Append(dateStrings[e.Timestamp.Month]).Append(HYPHEN_CHAR);
					sb.Append(dateStrings[e.Timestamp.Day]).Append(SPACE_CHAR);

					sb.Append(dateStrings[e.Timestamp.Hour]).Append(COLON_CHAR);
					sb.Append(dateStrings[e.Timestamp.Minute]).Append(COLON_CHAR);
					sb.Append(dateStrings[e.Timestamp.Second]).Append(PERIOD_CHAR);
					sb.Append(millisecondStrings[e.Timestamp.Millisecond]);

					return;

				case EventPropertyType.TimeZone:
					switch (e.Timestamp.Month) {
						//Jan, Feb, Mar ==> Winter
						case 1:		case 2:		case 3:
							sb.Append(januaryTimeZone);
							return;

						//Apr ==> Depends
						case 4:
							if (e.Timestamp.Day > 2)
								sb.Append(julyTimeZone);
							else
								sb.Append(januaryTimeZone);

							return;

						//May, Jun, Jul, Aug, Sep ==> Summer
						case 5:		case 6:		case 7:		case 8:		case 9:
							sb.Append(julyTimeZone);
							return;

						//Oct ==> Depends
						case 10:
							if (e.Timestamp.Day < 30)
								sb.Append(julyTimeZone);
							else
								sb.Append(januaryTimeZone);

							return;

						//Nov, Dec ==> Winter
						case 11:	case 12:
							sb.Append(januaryTimeZone);
							return;

						default:
							sb.Append(julyTimeZone);
							return;
					
					}

				case EventPropertyType.MonthName:
					val = monthNames[e.Timestamp.Month];
					break;

				case EventPropertyType.MonthShortName:
					val = monthShortNames[e.Timestamp.Month];
					break;

				case EventPropertyType.Weekday:
					// Uses the int overload of Append, giving 1 for Sunday to 7 for Saturday
					// without a table lookup.
					sb.Append((int)e.Timestamp.DayOfWeek + 1);
					return;

				case EventPropertyType.WeekdayName:
					val = weekdayNames[(int)e.Timestamp.DayOfWeek];
					break;

				case EventPropertyType.WeekdayShortName:
					val = weekdayShortNames[(int)e.Timestamp.DayOfWeek];
					break;

				case EventPropertyType.DayOfYear:
					sb.Append(millisecondStrings[e.Timestamp.DayOfYear]);
					return;

				case EventPropertyType.WeekOfMonth:
					// Appends the week number as an int, by the same day / 7 + 1 rule as the
					// string overload.
					sb.Append(e.Timestamp.Day / 7 + 1);
					return;

				case EventPropertyType.WeekOfYear:
					sb.Append(dateStrings[e.Timestamp.DayOfYear / 7 + 1]);
					return;
			}

			//If unresolved, append blank string
			if (val == null) {
				if (minimumWidth == 0)
					return;

				sb.Append(BLANK_STRING.PadLeft(minimumWidth, SPACE_CHAR));
				return;
			} else {
				// valueLen is the length before padding, and both the centering arithmetic and the
				// later truncation check read it rather than val.Length.
				int	valueLen = val.Length;

				//Process alignment, if needed
				if (valueLen < minimumWidth) {
					switch (alignment) {
						case Alignment.Center:
							int	leftLen = (minimumWidth - valueLen) / 2;
							if (leftLen > 0)
								val = val.PadLeft(valueLen + leftLen, SPACE_CHAR);

							val = val.PadRight(minimumWidth, SPACE_CHAR);
							break;

						case Alignment.Left:
							val = val.PadRight(minimumWidth, SPACE_CHAR);
							break;

						case Alignment.Right:
							val = val.PadLeft(minimumWidth, SPACE_CHAR);
							break;

						case Alignment.Default:
							val = val.PadRight(minimumWidth, SPACE_CHAR);
							break;
					}
				}

				//Cut off excessive length
				if (valueLen > maximumWidth)
					val = val.Substring(0, maximumWidth);
			}

			//Convert to correct case
			switch (__case) {
				// The resolved text reaches sb only through these three branches, each appending
				// once.
				case Case.Lower:
					sb.Append(val.ToLower());
					break;

				case Case.Upper:
					sb.Append(val.ToUpper());
					break;

				case Case.Default:
					sb.Append(val);
					break;
			}
		}
		#endregion

		/// <summary>
		/// Returns the ISO 8601 time zone string that applies to the specified month and day.
		/// </summary>
		static string GetLocalTimeZone(int month, int day) {
			// Applies the same month and day rule as the TimeZone cases inside both Format
			// overloads, returning the chosen string instead of appending it.
			switch (month) {
				//Jan, Feb, Mar ==> Winter
				case 1:		case 2:		case 3:
					return januaryTimeZone;

				//Apr ==> Depends
				case 4:
					if (day > 2)
						return julyTimeZone;
					else
						return januaryTimeZone;

				//May, Jun, Jul, Aug, Sep ==> Summer
				case 5:		case 6:		case 7:		case 8:		case 9:
					return julyTimeZone;

				//Oct ==> Depends
				case 10:
					if (day < 30)
						return julyTimeZone;
					else
						return januaryTimeZone;

				//Nov, Dec ==> Winter
				case 11:	case 12:
					return januaryTimeZone;

				default:
					return julyTimeZone;
			}
		}
	}
}
