namespace Certes.Diagnostics.Common.Pattern.Patterns {
	#region Using Directives

	using System;
	using System.Text;

	using Certes.Diagnostics.Common.Pattern;
	#endregion

	/// <summary>
	/// Represents a summary pattern.
	/// </summary>
	internal sealed class SummaryPattern : Pattern {
		#region Constant Fields

		/// <summary>
		/// The constructor disallows event and data tokens, so the switch below only handles the
		/// token types that can occur.
		/// </summary>
		const string	BLANK_STRING	= "";
		#endregion

		/// <summary>
		/// Initializes a new instance of this class with the specified pattern string.
		/// </summary>
		public SummaryPattern(string source) : base(source, true, true, false, true, false) {
		}




		/// <summary>
		/// Formats an event into a summary string.
		/// </summary>
		public override string Format(Event e) {
			// Token types without a case in the switch add nothing to the output.
			StringBuilder	sb = new StringBuilder(80);
			Token			token;

			for (int i = 0; i < tokens.Length; i++) {
				token = tokens[i];
				switch (token.Type) {
					case TokenType.Text:
						sb.Append(token.Text);
						break;

					case TokenType.Separator:
						sb.Append(token.Text);
						break;

					case TokenType.ContextProperty:
						token.Format(e, sb);
						break;

					case TokenType.EventProperty:
						token.Format(e, sb);
						break;

					case TokenType.Message:
						token.Format(e, sb);
						break;
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Formats an event into a summary string.
		/// </summary>
		public override void Format(Event e, StringBuilder sb) {
			// Appends to the caller's builder without clearing it.
			Token	token;

			for (int i = 0; i < tokens.Length; i++) {
				token = tokens[i];
				switch (token.Type) {
					case TokenType.Text:
						sb.Append(token.Text);
						break;

					case TokenType.Separator:
						sb.Append(token.Text);
						break;

					case TokenType.ContextProperty:
						token.Format(e, sb);
						break;

					case TokenType.EventProperty:
						token.Format(e, sb);
						break;

					case TokenType.Message:
						token.Format(e, sb);
						break;
				}
			}
		}
	}
}
