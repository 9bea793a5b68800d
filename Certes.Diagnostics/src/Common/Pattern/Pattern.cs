namespace Certes.Diagnostics.Common.Pattern {
	#region Using Directives

	using System;
	using System.Text;
	#endregion

	/// <summary>
	/// Represents a pattern.
	/// </summary>
	internal abstract class Pattern {
		#region Instance Fields

		/// <summary>
		/// Pattern source string.
		/// </summary>
		protected string	source;

		/// <summary>
		/// Tokens of this pattern.
		/// </summary>
		protected Token[]	tokens;
		#endregion

		//Abstract methods to be overridden by subclasses
		/// <summary>
		/// Formats the specified event into a string using the relevant pattern.
		/// </summary>
		public abstract string Format(Event e);
			
		/// <summary>
		/// Formats the specified event into a string using the relevant pattern, and appends the resulting
		/// string to the specified StringBuilder.
		/// </summary>
		public abstract void Format(Event e, StringBuilder sb);



		#region Hidden Constructors

		/// <summary>
		/// Hidden, so every instance goes through a constructor that parses the source.
		/// </summary>
		private Pattern() {
		}


		/// <summary>
		/// Instantiates a new instance of this class with the specified source pattern string.
		/// </summary>
		/// <param name="_source">Source pattern string.</param>
		protected Pattern(string _source) : this(_source, true, true, true, true, true) {
		}

		/// <summary>
		/// Instantiates a new instance of this class with the specified source pattern string,
		/// permissions of:
		/// <ul>
		///		<li>whether to allow context property token.</li>
		///		<li>whether to allow event property token.</li>
		///		<li>whether to allow event token.</li>
		///		<li>whether to allow message token.</li>
		///		<li>whether to allow data token.</li>
		/// </ul>
		/// </summary>
		/// <param name="_source">Source pattern string.</param>
		/// <param name="_isContextPropertyEnabled">Whether to allow context property token.</param>
		/// <param name="_isEventPropertyEnabled">Whether to allow event property token.</param>
		/// <param name="_isEventEnabled">Whether to allow event token.</param>
		/// <param name="_isMessageEnabled">Whether to allow message token.</param>
		/// <param name="_isDataEnabled">Whether to allow data token.</param>
		protected Pattern(string _source, bool _isContextPropertyEnabled, bool _isEventPropertyEnabled, bool _isEventEnabled, bool _isMessageEnabled, bool _isDataEnabled) {
			// A null source is rejected before parsing. The parser always receives a string.
			if (_source == null)
				throw new ArgumentNullException();

			source = _source;

			//Parse the source pattern string
			PatternParser	patternParser = new PatternParser(_isContextPropertyEnabled, _isEventPropertyEnabled, _isEventEnabled, _isMessageEnabled, _isDataEnabled);
			// Tokens are parsed once here and then reused for every event this pattern formats.
			tokens = patternParser.Parse(source);
		}
		
		/// <summary>
		/// Instantiates a new instance of this class with the specified source pattern string,
		/// permissions of:
		/// <ul>
		///		<li>whether to allow context property token.</li>
		///		<li>whether to allow event property token.</li>
		///		<li>whether to allow event token.</li>
		///		<li>whether to allow message token.</li>
		///		<li>whether to allow data token.</li>
		/// </ul>
		/// and a separator list.
		/// </summary>
		/// <param name="_source">Source pattern string.</param>
		/// <param name="_isContextPropertyEnabled">Whether to allow context property token.</param>
		/// <param name="_isEventPropertyEnabled">Whether to allow event property token.</param>
		/// <param name="_isEventEnabled">Whether to allow event token.</param>
		/// <param name="_isMessageEnabled">Whether to allow message token.</param>
		/// <param name="_isDataEnabled">Whether to allow data token.</param>
		/// <param name="_separators">Separator list.</param>
		protected Pattern(string _source, bool _isContextPropertyEnabled, bool _isEventPropertyEnabled, bool _isEventEnabled, bool _isMessageEnabled, bool _isDataEnabled, char[] _separators) {
			// Same as the constructor above, except that the parser also receives the separator
			// list.
			if (_source == null)
				throw new ArgumentNullException();

			source = _source;

			//Parse the source pattern string
			PatternParser	patternParser = new PatternParser(_isContextPropertyEnabled, _isEventPropertyEnabled, _isEventEnabled, _isMessageEnabled, _isDataEnabled, _separators);
			tokens = patternParser.Parse(source);
		}
		#endregion




		/// <summary>
		/// Gets the source pattern string.
		/// </summary>
		public string Source {
			get {
				return source;
			}
		}
		
		/// <summary>
		/// Gets tokens contained in this pattern.
		/// </summary>
		public Token[] Tokens {
			get {
				// Returns a copy of the array so callers cannot reorder or replace the pattern's
				// tokens. The Token objects themselves are shared with the pattern.
				Token[]	tokenCopy = new Token[tokens.Length];
				Array.Copy(tokens, 0, tokenCopy, 0, tokens.Length);

				return tokenCopy;
			}
		}
	}
}
