namespace Certes.Diagnostics.Common.Pattern {
	#region Using Directives

	using System;
	using System.Text;
	#endregion

	/// <summary>
	/// Represents a context data token in a Pattern.
	/// </summary>
	internal sealed class ContextPropertyToken : Token {
		#region Constant Fields

		const string	BLANK_STRING = "";
		const char		SPACE = ' ';
		#endregion

		#region Instance Fields
		
		//Write modifiers
		Alignment		alignment;
		/// <summary>
		/// Named with underscores to avoid clashing with the Case type and property.
		/// </summary>
		Case			__case;
		int				minimumWidth;
		int				maximumWidth;

		//Property info
		ContextPropertyType	propertyType;
		string				propertyName;
		#endregion

		#region Hidden Constructors

		private ContextPropertyToken() {
		}

		/// <summary>
		/// Instantiates a new instance of this class with the specified context property type, property name,
		/// text, minimum and maximum widths, alignment and case.
		/// </summary>
		/// <param name="_propertyType">Type of context property.</param>
		/// <param name="_propertyName">Name of context property.</param>
		/// <param name="_text">Token.Text.</param>
		/// <param name="_minimumWidth">ContextPropertyToken.MinimumWith.</param>
		/// <param name="_maximumWidth">ContextPropertyToken.MaximumWith.</param>
		/// <param name="_alignment">ContextPropertyToken.Alignment.</param>
		/// <param name="_case">ContextPropertyToken.Case.</param>
		public ContextPropertyToken(ContextPropertyType _propertyType, string _propertyName, string _text, int _minimumWidth, int _maximumWidth, Alignment _alignment, Case _case) {
			type         = TokenType.ContextProperty;

			propertyType = _propertyType;
			propertyName = _propertyName;

			text         = _text;

			// A negative minimum is clamped to 0, and the maximum is raised to at least the
			// minimum. For example, min 5 and max 3 give max 5, so truncation never cuts below the
			// padded width.
			minimumWidth = Math.Max(_minimumWidth, 0);
			maximumWidth = Math.Max(minimumWidth, _maximumWidth);
			alignment    = _alignment;
			__case        = _case;
		}
		#endregion




		#region Instance Accessors

		/// <summary>
		/// Gets the context property type.
		/// </summary>
		public ContextPropertyType PropertyType {
			get {
				return propertyType;
			}
		}
		
		/// <summary>
		/// Gets the context property name.
		/// </summary>
		public string PropertyName {
			get {
				return propertyName;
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
		#endregion




		#region Instance Methods

		/// <summary>
		/// Formats the specified event object into a string.
		/// </summary>
		public override string Format(Event _event) {
			//Obtain the correct context property value
			string	val		 = null;
			Context	context = _event.Context;

			// With no context, or a property that resolves to null, val stays null and falls to
			// the blank handling below.
			if (context != null) {
				switch (propertyType) {
					case ContextPropertyType.ApplicationName:
						val = context.ApplicationName;
						break;

					case ContextPropertyType.SystemName:
						val = context.SystemName;
						break;

					case ContextPropertyType.UserName:
						val = context.UserName;
						break;

					case ContextPropertyType.ThreadName:
						val = context.ThreadName;
						break;

					case ContextPropertyType.ThreadPriority:
						// The priority value is converted through its ToString result.
						val = context.ThreadPriority.ToString();
						break;

					case ContextPropertyType.Property:
						// A missing property or a null value is treated as unresolved.
						object	propertyValue = context.GetProperty(propertyName);
						if (propertyValue != null)
							val = propertyValue.ToString();

						break;
				}
			}
			
			//If unresolved, return blank string
			if (val == null) {
				// An unresolved value becomes minimumWidth spaces, so column layout is kept even
				// when the value is missing.
				if (minimumWidth == 0)
					val = BLANK_STRING;
				else
					val = BLANK_STRING.PadLeft(minimumWidth, SPACE);
			} else {
				//Process alignment, if needed
				if (val.Length < minimumWidth) {
					switch (alignment) {
						case Alignment.Center:
							// Centre padding puts the smaller half on the left. For example, "abc"
							// with minimum 8 gets 2 spaces on the left and 3 on the right.
							int	leftLen = (minimumWidth - val.Length) / 2;
							if (leftLen > 0)
								val = val.PadLeft(val.Length + leftLen, SPACE);

							val = val.PadRight(minimumWidth, SPACE);
							break;

						case Alignment.Left:
							val = val.PadRight(minimumWidth, SPACE);
							break;

						case Alignment.Right:
							val = val.PadLeft(minimumWidth, SPACE);
							break;

						case Alignment.Default:
							val = val.PadRight(minimumWidth, SPACE);
							break;
					}
				}

				//Cut off excessive length
				if (val.Length > maximumWidth)
					val = val.Substring(0, maximumWidth);
			}

			//Convert to correct case
			switch (__case) {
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
		/// Formats the specified event object.
		/// </summary>
		public override void Format(Event _event, StringBuilder sb) {
			//Obtain the correct context property value
			string	val		 = null;
			Context	context = _event.Context;

			if (context != null) {
				switch (propertyType) {
					case ContextPropertyType.ApplicationName:
						val = context.ApplicationName;
						break;

					case ContextPropertyType.SystemName:
						val = context.SystemName;
						break;

					case ContextPropertyType.UserName:
						val = context.UserName;
						break;

					case ContextPropertyType.ThreadName:
						val = context.ThreadName;
						break;

					case ContextPropertyType.ThreadPriority:
						val = context.ThreadPriority.ToString();
						break;

					case ContextPropertyType.Property:
						object	propertyValue = context.GetProperty(propertyName);
						if (propertyValue != null)
							val = propertyValue.ToString();

						break;
				}
			}
			
			//If unresolved, append blank string
			if (val == null) {
				// Nothing is appended when there is no value and no minimum width.
				if (minimumWidth == 0)
					return;

				sb.Append(BLANK_STRING.PadLeft(minimumWidth, SPACE));
				return;
			} else {
				//Process alignment, if needed
				if (val.Length < minimumWidth) {
					switch (alignment) {
						case Alignment.Center:
							int	leftLen = (minimumWidth - val.Length) / 2;
							if (leftLen > 0)
								val = val.PadLeft(val.Length + leftLen, SPACE);

							val = val.PadRight(minimumWidth, SPACE);
							break;

						case Alignment.Left:
							val = val.PadRight(minimumWidth, SPACE);
							break;

						case Alignment.Right:
							val = val.PadLeft(minimumWidth, SPACE);
							break;

						case Alignment.Default:
							val = val.PadRight(minimumWidth, SPACE);
							break;
					}
				}

				//Cut off excessive length
				if (val.Length > maximumWidth)
					val = val.Substring(0, maximumWidth);
			}

			//Convert to correct case
			switch (__case) {
				case Case.Lower:
					sb.Append(val.ToLower());
					break;

				case Case.Upper:
					sb.Append(val.ToUpper());
					break;

				// Only Lower, Upper and Default append output.
				case Case.Default:
					sb.Append(val);
					break;
			}
		}
		#endregion
	}
}
