/*
 * Splits a layout pattern into tokens. Literal text becomes TextTokens, and each placeholder in
 * braces, such as {levelname:w10;ar}, becomes a context-property, event-property, event, message
 * or data token. Two static maps are built once in the static constructor: one keys each
 * placeholder name and alias to a TokenInfo, the other keys each formatting-hint name and suffix
 * to a FormattingHintInfo. Parse finds brace pairs and passes the inner text to ParseToken.
 * ParseToken splits off the name, an optional property name in parentheses, and the hints after
 * the last colon, then checks this instance's enable flags. ParseFormattingHints lays the hints
 * over defaults for each kind.
 */
using System;
using System.Collections;

namespace Certes.Diagnostics.Common.Pattern
{
	internal sealed class PatternParser
	{
		private const string BLANK_STRING = "";

		private const char COLON_CHAR = ':';

		private const char OPEN_PARENTHESIS_CHAR = '(';

		private const char CLOSE_PARENTHESIS_CHAR = ')';

		private const char OPEN_CURLY_BRACE_CHAR = '{';

		private const char CLOSE_CURLY_BRACE_CHAR = '}';

		private const char EQUALS_SIGN_CHAR = '=';

		/// <summary>
		/// One shared token, returned whenever a pattern yields nothing else.
		/// </summary>
		private static TextToken EMPTY_TEXT_TOKEN = new TextToken(BLANK_STRING);

		private static char[] EMPTY_CHAR_ARRAY = new char[0];

		private static char[] FORMATTING_HINT_SEPARATORS = new char[]{';', ','};

		/// <summary>
		/// Every line break in a pattern is normalised to this "\r\n" form before scanning.
		/// </summary>
		private static string NEW_LINE = new string(new char[]{'\r', '\n'});

		private static string NEW_LINE_CHAR = "\n";

		/// <summary>
		/// Hashtable.Add throws on a repeated key, so every name and alias in this table must
		/// differ from all the others. Entries with a null alias can only be reached by their full
		/// name. Lookups are lowercased, so all keys must be lowercase.
		/// </summary>
		private static TokenInfo[] tokenInfoArray = new TokenInfo[]{
			new ContextPropertyTokenInfo("applicationname", "an", ContextPropertyType.ApplicationName), new ContextPropertyTokenInfo("systemname", "sn", ContextPropertyType.SystemName), new ContextPropertyTokenInfo("username", "un", ContextPropertyType.UserName), new ContextPropertyTokenInfo("threadname", "tn", ContextPropertyType.ThreadName), new ContextPropertyTokenInfo("threadpriority", "tp", ContextPropertyType.ThreadPriority), new ContextPropertyTokenInfo("property", "p", ContextPropertyType.Property), new EventPropertyTokenInfo("levelid", "li", EventPropertyType.LevelID), new EventPropertyTokenInfo("levelname", "ln", EventPropertyType.LevelName), new EventPropertyTokenInfo("levelpriority", "lp", EventPropertyType.LevelPriority), new EventPropertyTokenInfo("id", null, EventPropertyType.ID), 
			new EventPropertyTokenInfo("category", "cat", EventPropertyType.Category), new EventPropertyTokenInfo("code", "cod", EventPropertyType.Code), new EventPropertyTokenInfo("year", "yyyy", EventPropertyType.Year), new EventPropertyTokenInfo("month", "mm", EventPropertyType.Month), new EventPropertyTokenInfo("day", "dd", EventPropertyType.Day), new EventPropertyTokenInfo("hour", "h", EventPropertyType.Hour), new EventPropertyTokenInfo("minute", "m", EventPropertyType.Minute), new EventPropertyTokenInfo("second", "s", EventPropertyType.Second), new EventPropertyTokenInfo("millisecond", "ms", EventPropertyType.Millisecond), new EventPropertyTokenInfo("date", "dt", EventPropertyType.Date), 
			new EventPropertyTokenInfo("time", "tm", EventPropertyType.Time), new EventPropertyTokenInfo("timestamp", "ts", EventPropertyType.Timestamp), new EventPropertyTokenInfo("zone", "z", EventPropertyType.TimeZone), new EventPropertyTokenInfo("monthname", "mn", EventPropertyType.MonthName), new EventPropertyTokenInfo("monthshortname", "msn", EventPropertyType.MonthShortName), new EventPropertyTokenInfo("weekday", "wd", EventPropertyType.Weekday), new EventPropertyTokenInfo("weekdayname", "wdn", EventPropertyType.WeekdayName), new EventPropertyTokenInfo("weekdayshortname", "wdsn", EventPropertyType.WeekdayShortName), new EventPropertyTokenInfo("dayofyear", "doy", EventPropertyType.DayOfYear), new EventPropertyTokenInfo("weekofmonth", "wom", EventPropertyType.WeekOfMonth), 
			new EventPropertyTokenInfo("weekofyear", "woy", EventPropertyType.WeekOfYear), new EventTokenInfo("event", null), new MessageTokenInfo("message", "msg"), new DataTokenInfo("data", null)
		};

		private static Hashtable tokenInfoMap = new Hashtable(111);

		private static Hashtable formattingHintInfoMap = new Hashtable(111);

		/// <summary>
		/// When a kind is disabled, ParseToken returns null, and Parse then leaves that placeholder
		/// in the output as literal text.
		/// </summary>
		private bool isContextPropertyEnabled;

		private bool isEventPropertyEnabled;

		private bool isEventEnabled;

		private bool isDataEnabled;

		private bool isMessageEnabled;

		private char[] separators;

		static PatternParser()
		{
			for (int index = 0; index < tokenInfoArray.Length; index++)
			{
				TokenInfo tokenInfo = tokenInfoArray[index];
				// Full names and aliases go into one map, so either spelling finds the same
				// TokenInfo.
				tokenInfoMap.Add(tokenInfo.Name, tokenInfo);
				if (tokenInfo.AlternateName != null)
				{
					tokenInfoMap.Add(tokenInfo.AlternateName, tokenInfo);
				}
			}
			FormattingHintInfo formattingHintInfo;
			// Each hint is stored under its full name and its one-letter suffix. The suffixes l,
			// s, w, a and c must stay distinct from one another and from the full names.
			formattingHintInfo = new MaximumWidthHintInfo("maxwidth", "l");
			formattingHintInfoMap.Add(formattingHintInfo.Name, formattingHintInfo);
			formattingHintInfoMap.Add(formattingHintInfo.Suffix, formattingHintInfo);
			formattingHintInfo = new MinimumWidthHintInfo("minwidth", "s");
			formattingHintInfoMap.Add(formattingHintInfo.Name, formattingHintInfo);
			formattingHintInfoMap.Add(formattingHintInfo.Suffix, formattingHintInfo);
			formattingHintInfo = new WidthHintInfo("width", "w");
			formattingHintInfoMap.Add(formattingHintInfo.Name, formattingHintInfo);
			formattingHintInfoMap.Add(formattingHintInfo.Suffix, formattingHintInfo);
			AlignmentHintInfo alignmentHintInfo = new AlignmentHintInfo("align", "a");
			alignmentHintInfo.AddAlignment("c", Alignment.Center);
			alignmentHintInfo.AddAlignment("center", Alignment.Center);
			alignmentHintInfo.AddAlignment("l", Alignment.Left);
			alignmentHintInfo.AddAlignment("left", Alignment.Left);
			alignmentHintInfo.AddAlignment("r", Alignment.Right);
			alignmentHintInfo.AddAlignment("right", Alignment.Right);
			formattingHintInfoMap.Add(alignmentHintInfo.Name, alignmentHintInfo);
			formattingHintInfoMap.Add(alignmentHintInfo.Suffix, alignmentHintInfo);
			CaseHintInfo caseHintInfo = new CaseHintInfo("case", "c");
			caseHintInfo.AddCase("l", Case.Lower);
			caseHintInfo.AddCase("lower", Case.Lower);
			caseHintInfo.AddCase("u", Case.Upper);
			caseHintInfo.AddCase("upper", Case.Upper);
			formattingHintInfoMap.Add(caseHintInfo.Name, caseHintInfo);
			formattingHintInfoMap.Add(caseHintInfo.Suffix, caseHintInfo);
		}

		/// <summary>
		/// Immutable settings, clamped in the same way as MessageToken: minimum at least 0 and
		/// maximum at least the minimum.
		/// </summary>
		private class FormattingHints
		{
			public readonly int MinimumWidth;

			public readonly int MaximumWidth;

			public readonly Alignment Alignment;

			public readonly Case Case;

			private FormattingHints()
			{
			}

			public FormattingHints(int minimumWidth, int maximumWidth, Alignment alignment, Case _case)
			{
				MinimumWidth = Math.Max(minimumWidth, 0);
				MaximumWidth = Math.Max(MinimumWidth, maximumWidth);
				this.Alignment = alignment;
				this.Case = _case;
			}
		}

		private abstract class FormattingHintInfo
		{
			/// <summary>
			/// These codes let ParseFormattingHints switch on a hint's kind and then cast to the
			/// matching subclass.
			/// </summary>
			public const int ALIGNMENT = 0;

			public const int CASE = 1;

			public const int MAXIMUM_WIDTH = 2;

			public const int MINIMUM_WIDTH = 3;

			public const int WIDTH = 4;

			public int FormattingHintType;

			public string Name;

			public string Suffix;

			protected FormattingHintInfo()
			{
			}
		}

		private sealed class AlignmentHintInfo : FormattingHintInfo
		{
			/// <summary>
			/// Keys must be lowercase, because ParseFormattingHints lowercases each value before
			/// the lookup.
			/// </summary>
			private Hashtable alignmentMap = new Hashtable(50);

			private AlignmentHintInfo()
			{
			}

			public AlignmentHintInfo(string name, string suffix)
			{
				FormattingHintType = ALIGNMENT;
				Name = name;
				Suffix = suffix;
			}

			public void AddAlignment(string key, Alignment a)
			{
				alignmentMap.Add(key, a);
			}

			public bool HasMapping(string s)
			{
				return alignmentMap.ContainsKey(s);
			}

			/// <summary>
			/// Call only after HasMapping returns true; unboxing the null returned for a missing
			/// key throws.
			/// </summary>
			public Alignment GetAlignment(string s)
			{
				return (Alignment)alignmentMap[s];
			}
		}

		private sealed class CaseHintInfo : FormattingHintInfo
		{
			private Hashtable caseMap = new Hashtable(50);

			private CaseHintInfo()
			{
			}

			public CaseHintInfo(string name, string suffix)
			{
				FormattingHintType = CASE;
				Name = name;
				Suffix = suffix;
			}

			public void AddCase(string key, Case c)
			{
				caseMap.Add(key, c);
			}

			public bool HasMapping(string s)
			{
				return caseMap.ContainsKey(s);
			}

			public Case GetCase(string s)
			{
				return (Case)caseMap[s];
			}
		}

		private sealed class MaximumWidthHintInfo : FormattingHintInfo
		{
			private MaximumWidthHintInfo()
			{
			}

			public MaximumWidthHintInfo(string name, string suffix)
			{
				FormattingHintType = MAXIMUM_WIDTH;
				Name = name;
				Suffix = suffix;
			}
		}

		private sealed class MinimumWidthHintInfo : FormattingHintInfo
		{
			private MinimumWidthHintInfo()
			{
			}

			public MinimumWidthHintInfo(string name, string suffix)
			{
				FormattingHintType = MINIMUM_WIDTH;
				Name = name;
				Suffix = suffix;
			}
		}

		private sealed class WidthHintInfo : FormattingHintInfo
		{
			private WidthHintInfo()
			{
			}

			public WidthHintInfo(string name, string suffix)
			{
				FormattingHintType = WIDTH;
				Name = name;
				Suffix = suffix;
			}
		}

		private abstract class TokenInfo
		{
			public string Name;

			public string AlternateName;

			public TokenType TokenType;

			protected TokenInfo()
			{
			}
		}

		private sealed class ContextPropertyTokenInfo : TokenInfo
		{
			/// <summary>
			/// Default: no minimum, unlimited maximum, left alignment, case unchanged.
			/// </summary>
			public static readonly FormattingHints DefaultFormattingHints = new FormattingHints(0, int.MaxValue, Alignment.Left, Case.Default);

			public ContextPropertyType PropertyType;

			private ContextPropertyTokenInfo()
			{
			}

			public ContextPropertyTokenInfo(string name, string alternateName, ContextPropertyType propertyType)
			{
				TokenType = TokenType.ContextProperty;
				Name = name;
				AlternateName = alternateName;
				PropertyType = propertyType;
			}
		}

		private sealed class EventPropertyTokenInfo : TokenInfo
		{
			public static readonly FormattingHints DefaultFormattingHints = new FormattingHints(0, int.MaxValue, Alignment.Left, Case.Default);

			public EventPropertyType PropertyType;

			private EventPropertyTokenInfo()
			{
			}

			public EventPropertyTokenInfo(string name, string alternateName, EventPropertyType propertyType)
			{
				TokenType = TokenType.EventProperty;
				Name = name;
				AlternateName = alternateName;
				PropertyType = propertyType;
			}
		}

		private sealed class EventTokenInfo : TokenInfo
		{
			private EventTokenInfo()
			{
			}

			public EventTokenInfo(string name, string alternateName)
			{
				TokenType = TokenType.Event;
				Name = name;
				AlternateName = alternateName;
			}
		}

		private sealed class MessageTokenInfo : TokenInfo
		{
			public static readonly FormattingHints DefaultFormattingHints = new FormattingHints(0, int.MaxValue, Alignment.Left, Case.Default);

			private MessageTokenInfo()
			{
			}

			public MessageTokenInfo(string name, string alternateName)
			{
				TokenType = TokenType.Message;
				Name = name;
				AlternateName = alternateName;
			}
		}

		private sealed class DataTokenInfo : TokenInfo
		{
			private DataTokenInfo()
			{
			}

			public DataTokenInfo(string name, string alternateName)
			{
				TokenType = TokenType.Data;
				Name = name;
				AlternateName = alternateName;
			}
		}

		/// <summary>
		/// Enables every placeholder kind and uses no separators.
		/// </summary>
		public PatternParser()
			: this(true, true, true, true, true, null)
		{
		}

		public PatternParser(bool _isContextPropertyEnabled, bool _isEventPropertyEnabled, bool _isEventEnabled, bool _isMessageEnabled, bool _isDataEnabled)
			: this(_isContextPropertyEnabled, _isEventPropertyEnabled, _isEventEnabled, _isMessageEnabled, _isDataEnabled, null)
		{
		}

		public PatternParser(bool _isContextPropertyEnabled, bool _isEventPropertyEnabled, bool _isEventEnabled, bool _isMessageEnabled, bool _isDataEnabled, char[] _separators)
		{
			isContextPropertyEnabled = _isContextPropertyEnabled;
			isEventPropertyEnabled = _isEventPropertyEnabled;
			isEventEnabled = _isEventEnabled;
			isMessageEnabled = _isMessageEnabled;
			isDataEnabled = _isDataEnabled;
			// A null or empty array becomes the shared empty array. Any other array is copied, so
			// later changes by the caller do not reach this parser.
			if (_separators == null || _separators.Length == 0)
			{
				separators = EMPTY_CHAR_ARRAY;
				return;
			}
			separators = new char[_separators.Length];
			Array.Copy(_separators, 0, separators, 0, separators.Length);
		}

		public bool IsContextPropertyEnabled
		{
			get
			{
				return isContextPropertyEnabled;
			}
			set
			{
				isContextPropertyEnabled = value;
			}
		}

		public bool IsEventEnabled
		{
			get
			{
				return isEventEnabled;
			}
			set
			{
				isEventEnabled = value;
			}
		}

		public bool IsEventPropertyEnabled
		{
			get
			{
				return isEventPropertyEnabled;
			}
			set
			{
				isEventPropertyEnabled = value;
			}
		}

		public bool IsDataEnabled
		{
			get
			{
				return isDataEnabled;
			}
			set
			{
				isDataEnabled = value;
			}
		}

		/// <summary>
		/// Always returns at least one token. For example, "{ln} x {bogus}" yields a LevelName
		/// EventPropertyToken followed by the text " x {bogus}", because the unknown placeholder
		/// stays as literal text.
		/// </summary>
		public Token[] Parse(string text)
		{
			if (text == null)
			{
				return new Token[]
				{
					EMPTY_TEXT_TOKEN
				};
			}

			// Bare "\n" is turned into "\r\n"; an existing "\r\n" is first made bare, so it stays
			// "\r\n".
			text = text.Replace(NEW_LINE, NEW_LINE_CHAR).Replace(NEW_LINE_CHAR, NEW_LINE);
			int length = text.Length;
			// The emptiness check comes after normalisation, and the scan below works on the
			// normalised text.
			if (length == 0)
			{
				return new Token[]
				{
					EMPTY_TEXT_TOKEN
				};
			}

			ArrayList tokens = new ArrayList(50);
			int textStart = 0;
			int closeIndex = 0;
			int openIndex = text.IndexOf(OPEN_CURLY_BRACE_CHAR, textStart);

			while (openIndex >= 0)
			{
				Token token = null;
				// Takes the first '}' after the '{', so the inner text may itself contain a '{'.
				// For "{a{ln}", the parse of "a{ln" fails, the scan resumes at the next '{', and
				// the result is the text "{a" followed by the ln token.
				closeIndex = text.IndexOf(CLOSE_CURLY_BRACE_CHAR, openIndex);
				if (closeIndex < 0)
				{
					// An unmatched '{' ends the scan, and everything from textStart onward becomes
					// one trailing text token.
					break;
				}
				token = ParseToken(text.Substring(openIndex + 1, closeIndex - openIndex - 1));
				if (token != null)
				{
					if (openIndex > textStart)
					{
						// Literal text between the previous token and this '{' is emitted only
						// when a token succeeds. A failed placeholder therefore stays inside the
						// surrounding text run.
						tokens.Add(new TextToken(text.Substring(textStart, openIndex - textStart)));
					}
					tokens.Add(token);
					textStart = closeIndex + 1;
				}
				if (token != null)
				{
					// closeIndex holds a '}', so searching from there is the same as searching
					// from the character after it.
					openIndex = text.IndexOf(OPEN_CURLY_BRACE_CHAR, closeIndex);
				}
				else if (openIndex < text.Length - 1)
				{
					openIndex = text.IndexOf(OPEN_CURLY_BRACE_CHAR, openIndex + 1);
				}
			}
			if (textStart < length)
			{
				tokens.Add(new TextToken(text.Substring(textStart, text.Length - textStart)));
			}
			if (tokens.Count == 0)
			{
				return new Token[]
				{
					EMPTY_TEXT_TOKEN
				};
			}
			Token[] result = new Token[tokens.Count];
			tokens.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Accepts name, name(property), name:hints or name(property):hints. The colon is found by
		/// its last occurrence and the parenthesis by its first. Returns null for an empty text, an
		/// unknown name, a disabled kind, or a leading colon or parenthesis.
		/// </summary>
		public Token ParseToken(string text)
		{
			if (text == null || text.Length == 0)
			{
				return null;
			}
			string tokenName = null;
			string propertyName = null;
			string hintsText = null;
			int colonIndex = text.LastIndexOf(COLON_CHAR);
			int parenIndex = text.IndexOf(OPEN_PARENTHESIS_CHAR);
			if (parenIndex < 0)
			{
				if (colonIndex < 0)
				{
					tokenName = text;
				}
				else
				{
					if (colonIndex == 0)
					{
						return null;
					}
					tokenName = text.Substring(0, colonIndex);
					// A trailing colon leaves hintsText null, so the defaults apply.
					if (colonIndex < text.Length - 1)
					{
						hintsText = text.Substring(colonIndex + 1, text.Length - (colonIndex + 1));
					}
				}
			}
			else
			{
				if (parenIndex == 0)
				{
					return null;
				}
				if (colonIndex < 0)
				{
					tokenName = text.Substring(0, parenIndex);
					// For "p(" there is nothing after the parenthesis. For "p()" the closing
					// parenthesis is not past parenIndex + 1. In both cases propertyName stays
					// null.
					if (parenIndex < text.Length - 1)
					{
						int closeIndex = text.LastIndexOf(CLOSE_PARENTHESIS_CHAR);
						if (closeIndex > parenIndex + 1)
						{
							propertyName = text.Substring(parenIndex + 1, closeIndex - parenIndex - 1);
						}
					}
				}
				else if (parenIndex < colonIndex)
				{
					// For "p(user.id):w12" this takes "p(user.id)" and cuts it to "p". The last
					// ')' then gives "user.id", and the hints are "w12".
					tokenName = text.Split(new char[]
					{
						COLON_CHAR
					})[0];
					tokenName = tokenName.Substring(0, parenIndex);
					int closeIndex = text.LastIndexOf(CLOSE_PARENTHESIS_CHAR);
					if (closeIndex > parenIndex + 1)
					{
						propertyName = text.Substring(parenIndex + 1, closeIndex - parenIndex - 1);
					}
					if (colonIndex < text.Length - 1)
					{
						hintsText = text.Substring(colonIndex + 1, text.Length - (colonIndex + 1));
					}
				}
				else
				{
					// Here the last colon comes before the first parenthesis, so any parentheses
					// fall inside the hints text and no property name is taken.
					if (colonIndex == 0)
					{
						return null;
					}
					tokenName = text.Substring(0, colonIndex);
					if (colonIndex < text.Length - 1)
					{
						hintsText = text.Substring(colonIndex + 1, text.Length - (colonIndex + 1));
					}
				}
			}
			// Trimming and lowercasing make names case- and space-insensitive, so " LN " matches
			// "ln".
			tokenName = tokenName.Trim().ToLower();
			FormattingHints formattingHints;
			if (tokenInfoMap.ContainsKey(tokenName))
			{
				TokenInfo tokenInfo = (TokenInfo)tokenInfoMap[tokenName];
				TokenType tokenType = tokenInfo.TokenType;
				switch (tokenType)
				{
					case TokenType.ContextProperty:
						if (isContextPropertyEnabled)
						{
							FormattingHints contextHints = ContextPropertyTokenInfo.DefaultFormattingHints;
							if (hintsText != null)
							{
								contextHints = ParseFormattingHints(hintsText, contextHints);
							}
							ContextPropertyTokenInfo contextPropertyTokenInfo = (ContextPropertyTokenInfo)tokenInfo;
							// Only "property"/"p" needs a property name, and it is rejected
							// without one. The other context kinds ignore any name in parentheses.
							if (contextPropertyTokenInfo.PropertyType == ContextPropertyType.Property)
							{
								if (propertyName == null)
								{
									return null;
								}
								// The token text is the whole placeholder, with its braces put
								// back.
								return new ContextPropertyToken(contextPropertyTokenInfo.PropertyType, propertyName, '{' + text + '}', contextHints.MinimumWidth, contextHints.MaximumWidth, contextHints.Alignment, contextHints.Case);
							}
							else
							{
								return new ContextPropertyToken(contextPropertyTokenInfo.PropertyType, null, '{' + text + '}', contextHints.MinimumWidth, contextHints.MaximumWidth, contextHints.Alignment, contextHints.Case);
							}
						}
						return null;
					case TokenType.EventProperty:
						if (isEventPropertyEnabled)
						{
							FormattingHints eventHints = EventPropertyTokenInfo.DefaultFormattingHints;
							if (hintsText != null)
							{
								eventHints = ParseFormattingHints(hintsText, eventHints);
							}
							EventPropertyTokenInfo eventPropertyTokenInfo = (EventPropertyTokenInfo)tokenInfo;
							return new EventPropertyToken(eventPropertyTokenInfo.PropertyType, '{' + text + '}', eventHints.MinimumWidth, eventHints.MaximumWidth, eventHints.Alignment, eventHints.Case);
						}
						return null;
					case TokenType.Event:
						if (isEventEnabled)
						{
							return new EventToken('{' + text + '}');
						}
						return null;
					case TokenType.Message:
						if (isMessageEnabled)
						{
							formattingHints = MessageTokenInfo.DefaultFormattingHints;
							if (hintsText != null)
							{
								formattingHints = ParseFormattingHints(hintsText, formattingHints);
							}
							return new MessageToken('{' + text + '}', formattingHints.MinimumWidth, formattingHints.MaximumWidth, formattingHints.Alignment, formattingHints.Case);
						}
						return null;
					case TokenType.Data:
						if (isDataEnabled)
						{
							return new DataToken('{' + text + '}');
						}
						return null;
				}
			}
			// Names not found in tokenInfoMap also end here.
			return null;
		}

		/// <summary>
		/// Hints are separated by ';' or ','. Each one is either key=value or a value ending in a
		/// one-letter suffix, and all are lowercased. Later hints override earlier ones, and width
		/// sets both limits. Unknown keys, unknown values and non-numeric widths are ignored. The
		/// result is clamped by the FormattingHints constructor, so "s5,l3" ends as minimum 5 and
		/// maximum 5, and "w10;ar" gives width 10 aligned right.
		/// </summary>
		private static FormattingHints ParseFormattingHints(string text, FormattingHints defaults)
		{
			if (text == null)
			{
				return defaults;
			}
			Alignment alignment = defaults.Alignment;
			Case @case = defaults.Case;
			int maximumWidth = defaults.MaximumWidth;
			int minimumWidth = defaults.MinimumWidth;
			string[] hints = text.Split(FORMATTING_HINT_SEPARATORS);

			for (int i = 0; i < hints.Length; i++)
			{
				string value;
				string key;
				string hint = hints[i];
				value = hint.Trim();
				value = value.ToLower();
				// Requires '=' after position 0, so "=5" takes the suffix path instead: its key
				// "5" is not found, and the hint is ignored.
				if (value.IndexOf(EQUALS_SIGN_CHAR) > 0)
				{
					string[] parts = value.Split(new char[]
					{
						EQUALS_SIGN_CHAR
					});
					key = parts[0].Trim();
					// With more than one '=', only the text between the first and second one is
					// used, so "a=c=x" means centre.
					value = parts[1].Trim();
				}
				else
				{
					if (value.Length < 2)
					{
						// A hint of one character, such as "w", has no value to go with its
						// suffix.
						continue;
					}
					// The suffix form only ever reads one letter as the key, so full names like
					// "maxwidth" work only as key=value. Suffixes work in both forms, as in "l=20"
					// or "20l".
					key = value.Substring(value.Length - 1, 1).Trim();
					value = value.Substring(0, value.Length - 1).Trim();
				}
				// The Hashtable indexer returns null for a missing key, which skips the hint.
				FormattingHintInfo formattingHintInfo = (FormattingHintInfo)formattingHintInfoMap[key];
				if (formattingHintInfo != null)
				{
					switch (formattingHintInfo.FormattingHintType)
					{
						case FormattingHintInfo.ALIGNMENT:
							AlignmentHintInfo alignmentHintInfo = (AlignmentHintInfo)formattingHintInfo;
							if (alignmentHintInfo.HasMapping(value))
							{
								alignment = alignmentHintInfo.GetAlignment(value);
							}
							break;
						case FormattingHintInfo.CASE:
							CaseHintInfo caseHintInfo = (CaseHintInfo)formattingHintInfo;
							if (caseHintInfo.HasMapping(value))
							{
								@case = caseHintInfo.GetCase(value);
							}
							break;
						case FormattingHintInfo.MAXIMUM_WIDTH:
							try
							{
								// A failed parse keeps the previous value.
								maximumWidth = int.Parse(value);
							}
							catch
							{
							}
							break;
						case FormattingHintInfo.MINIMUM_WIDTH:
							try
							{
								minimumWidth = int.Parse(value);
							}
							catch
							{
							}
							break;
						case FormattingHintInfo.WIDTH:
							try
							{
								int width = int.Parse(value);
								maximumWidth = width;
								minimumWidth = width;
							}
							catch
							{
							}
							break;
					}
				}
			}
			return new FormattingHints(minimumWidth, maximumWidth, alignment, @case);
		}
	}
}
