namespace Certes.Diagnostics.Common.Pattern.Patterns {
	#region Using Directives

	using System;
	using System.Text;

	using Certes.Diagnostics.Common.Pattern;
	#endregion

	/// <summary>
	/// Represents a full version pattern.
	/// </summary>
	internal class FullPattern : Pattern {
		#region Instance Fields
		/// <summary>
		/// The data formatter used by this pattern.
		/// </summary>
		DataFormatter			dataFormatter;
		#endregion

		/// <summary>
		/// Initializes a new instance of this class with the specified pattern source string and data formatter.
		/// </summary>
		/// <param name="_source">Pattern source string.</param>
		/// <param name="_dataFormatter">Data formatter used to format event data into string.</param>
		public FullPattern(string _source, DataFormatter _dataFormatter) : base(_source, true, true, false, true, true) {
			// A data formatter is required, because every Data token is formatted through it.
			if (_dataFormatter == null)
				throw new ArgumentNullException();

			dataFormatter = _dataFormatter;
		}




		/// <summary>
		/// Sets the data formatter used by this pattern.
		/// </summary>
		public DataFormatter DataFormatter {
			// Null is rejected so that Data tokens can always be formatted.
			set {
				if (value == null)
					throw new ArgumentNullException();
					
				dataFormatter = value;
			}
		}




		/// <summary>
		/// Formats the specified event, and returns the resulting string.
		/// </summary>
		/// <param name="e">The event to be formatted.</param>
		public override string Format(Event e) {
			// Data tokens go through the data formatter with the event data. All other tokens
			// format themselves.
			StringBuilder	sb = new StringBuilder(256);
			Token			token;

			for (int i = 0; i < tokens.Length; i++) {
				token = tokens[i];

				switch (token.Type) {
					case TokenType.Text: case TokenType.Separator:
						sb.Append(token.Text);
						break;

					case TokenType.ContextProperty: case TokenType.EventProperty:
						sb.Append(token.Format(e));
						break;

					case TokenType.Data:
						// The token itself is not used here. Only the formatter decides how event
						// data is rendered.
						sb.Append(dataFormatter.Format(e.Data));
						break;

					default:
						sb.Append(token.Format(e));
						break;
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Formats the specified event.
		/// </summary>
		/// <param name="e">The event to be formatted.</param>
		/// <param name="sb">The StringBuilder to append the resulting string to.</param>
		public override void Format(Event e, StringBuilder sb) {
			// Appends to the caller's builder without clearing it first.
			Token	token;

			for (int i = 0; i < tokens.Length; i++) {
				token = tokens[i];

				switch (token.Type) {
					case TokenType.Text: case TokenType.Separator:
						sb.Append(token.Text);
						break;

					case TokenType.ContextProperty: case TokenType.EventProperty:
						sb.Append(token.Format(e));
						break;

					case TokenType.Data:
						sb.Append(dataFormatter.Format(e.Data));
						break;

					default:
						sb.Append(token.Format(e));
						break;
				}
			}
		}
	}
}
