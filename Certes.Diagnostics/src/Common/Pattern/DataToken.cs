namespace Certes.Diagnostics.Common.Pattern {
	#region Using Directives

	#endregion

	/// <summary>
	/// Represents a data token in a Pattern.
	/// </summary>
	internal sealed class DataToken : Token {
		#region Hidden Constructors

		/// <summary>
		/// Hidden, so a data token always carries its type and text.
		/// </summary>
		private DataToken() {
		}
		/// <summary>
		/// Instantiate a new instance of this class with the specified pattern string
		/// as token text.
		/// </summary>
		/// <param name="_text">Token.Text().</param>
		public DataToken(string _text) {
			type = TokenType.Data;
			text = _text;
		}
		#endregion
	}
}
