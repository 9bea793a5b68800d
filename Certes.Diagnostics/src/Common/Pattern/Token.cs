namespace Certes.Diagnostics.Common.Pattern {
	#region Using Directives

	using System;
	using System.Text;

	using Certes.Diagnostics.Common.Pattern;
	#endregion

	/// <summary>
	/// Represents a token in a Pattern.
	/// </summary>
	internal abstract class Token {
		#region Instance Fields

		/// <summary>
		/// Pattern text.
		/// </summary>
		protected string	text;

		/// <summary>
		/// Token type.
		/// </summary>
		protected TokenType	type;
		#endregion

		///	<summary>
		///	Instantiate a new instance of this class.
		///	</summary>
		protected Token() {
		}




		/// <summary>
		/// Gets the token type.
		/// </summary>
		public TokenType Type {
			get {
				return type;
			}
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		public string Text {
			get {
				return text;
			}
			// Settable so a pattern can store a rewritten form of the text, as FilePathPattern
			// does when escaping.
			set {
				text = value;
			}
		}




		/// <summary>
		/// Formats the specified event object and appends the result string
		/// to a StringBuilder.
		/// </summary>
		public virtual void Format(Event e, StringBuilder sb) {
			// The base behaviour writes the literal text. Subclasses override this to produce
			// per-event values.
			sb.Append(text);
		}

		/// <summary>
		/// Formats the specified event object and returns the result string.
		/// </summary>
		public virtual string Format(Event e) {
			// Returns the stored text unchanged.
			return text;
		}
	}
}
