namespace Certes.Diagnostics.Common.Pattern.Patterns {
	#region Using Directives

	using System;
	using System.Text;

	using Certes.Diagnostics.Common.Pattern;
	#endregion

	/// <summary>
	/// Represents a file path pattern.
	/// </summary>
	internal sealed class FilePathPattern : Pattern {
		#region Constant Fields

		/// <summary>
		/// Characters replaced in static text. '\' and '/' are not in the list, so static text can
		/// still hold directory levels.
		/// </summary>
		const string	INVALID_FILE_PATH_CHARS		= ":*?\"<>|";
		const char		UNDERSCORE_CHAR				= '_';
		const char		COLON_CHAR					= ':';
		const char		ASTERISK_CHAR				= '*';
		const char		QUESTION_MARK_CHAR			= '?';
		const char		QUOTE_CHAR					= '"';
		const char		LESS_THAN_CHAR				= '<';
		const char		GREATER_THAN_CHAR			= '>';
		const char		PIPE_CHAR					= '|';
		const char		BACKSLASH_CHAR				= '\\';
		const char		FORWARD_SLASH_CHAR			= '/';

		const string	BLANK_STRING				= "";
		#endregion

		#region Instance Fields

		//Hierarchy information of the file path
		bool	isDirectoryPathStatic;
		bool	isDirectoryPathVolatile;
		bool	isFilePathStatic;
		bool	isFilePathVolatile;
		#endregion

		/// <summary>
		/// Initializes a new instance of this class with the specified path pattern string.
		/// </summary>
		public FilePathPattern(string source) : base(source, true, true, false, false, false) {
			// Because the loop runs backwards, this is true once a separator or path-bearing text
			// has been seen after the current token.
			bool	hasPath = false;

			isDirectoryPathStatic  = true;
			isDirectoryPathVolatile = false;
			isFilePathStatic     = true;
			isFilePathVolatile   = false;

			//Let us look at all the tokens
			Token	token;
			// Walks from the last token to the first. A property token met while hasPath is true
			// sits before a later separator, so it belongs to the directory part rather than the
			// file name.
			for (int i = tokens.Length - 1; i >= 0; i--) {
				token = tokens[i];

				switch (token.Type) {
					case TokenType.Text:
						//Any static text holding '\' or '/' (also a lone "/" between two properties), as best
						//as we can tell at this point, could only mean
						//that the pattern string has an actual path.
						if (token.Text.IndexOf(BACKSLASH_CHAR) >= 0 || token.Text.IndexOf(FORWARD_SLASH_CHAR) >= 0)
							hasPath = true;

						// The first token is left as written, so a leading drive colon as in
						// "c:\Logs" survives. Other tokens are escaped once here and stored back
						// into the token, so Format does not repeat the work per event.
						if (i > 0) {
							//This is not the last token.
							//And so we escape the token string once and forever
							token.Text = Escape(token.Text);
						}

						break;

					// Separators are escaped under the same first-token rule as text. They always
					// mark the pattern as holding a path.
					case TokenType.Separator:
						if (i > 0) {
							//This is not the last token.
							//And so we escape the token string once and forever
							token.Text = Escape(token.Text);
						}

						//Any static separator will either be '\' or '/'
						//The pattern string has an actual path.
						hasPath = true;
						break;

					// A context property makes the file path non-static but not volatile, since
					// its value does not change with every event.
					case TokenType.ContextProperty:
						if (hasPath)
							isDirectoryPathStatic = false;

						isFilePathStatic = false;
						break;

					case TokenType.EventProperty:
						if (hasPath)
							isDirectoryPathStatic = false;

						//Only tokens that change with every event are considered volatile.
						isFilePathStatic = false;

						// ID and the finer time parts change from event to event. They make the
						// file path volatile, and also the directory path when a separator follows
						// them.
						EventPropertyType	propertyType = ((EventPropertyToken)token).PropertyType;
						switch (propertyType) {
							case EventPropertyType.ID:
							case EventPropertyType.Millisecond: case EventPropertyType.Time:
							case EventPropertyType.Timestamp:
								if (hasPath)
									isDirectoryPathVolatile = true;

								isFilePathVolatile = true;
								break;
						}
						break;

					// Other token types add nothing to the file-path flags. They only make the
					// directory path non-static when a separator follows them.
					default:
						//Any other type of token means
						//the current directory path is not static
						if (hasPath)
							isDirectoryPathStatic = false;

						break;
				}
			}
		}



		/// <summary>
		/// Gets a boolean indicating whether the directory path portion of this pattern is static or point to
		/// a fixed location regardless of the state of the events formatted by it.
		/// 
		/// This will be true when the constituent tokens are all pattern text tokens and/or 
		/// separator tokens. For example, the pattern:
		/// 
		/// "c:\\Logs\\Application.log"
		/// 
		/// Points to the directory 'c:\Logs\' regardless of values of the events.
		/// </summary>
		public bool IsDirectoryPathStatic {
			get {
				return isDirectoryPathStatic;
			}
		}

		/// <summary>
		/// Gets a boolean indicating whether the directory path portion of this pattern
		/// contains tokens that vary with every event, such as a timestamp.
		/// 
		/// This parameter can be useful in determining whether a directory might need to be 
		/// created for an event.
		/// </summary>
		public bool IsDirectoryPathVolatile {
			get {
				return isDirectoryPathVolatile;
			}
		}

		/// <summary>
		/// Returns a boolean indicating whether the file path, i.e. the directory path and
		/// the file name portion of this pattern is static or point to a fixed location 
		/// regardless of the state of the events formatted by it.
		///
		/// This will be true when the constituent tokens are all pattern text tokens and/or 
		/// separator tokens. For example, the pattern:
		///
		/// "c:\\Logs\\Application.log"
		///
		/// Points to the directory 'c:\Logs\' regardless of values of the events.
		/// </summary>
		public bool IsFilePathStatic {
			get {
				return isFilePathStatic;
			}
		}

		/// <summary>
		/// Returns a boolean indicating whether the file path, i.e. the directory path and, 
		/// the file name portion of this pattern is volatile or varies depending upon the  
		/// events formatted by it.
		/// </summary>
		public bool IsFilePathVolatile {
			get {
				return isFilePathVolatile;
			}
		}



		/// <summary>
		/// Formats an event into a file path string.
		/// </summary>
		public override string Format(Event e) {
			// Consecutive identical separators are written once. For example, "\" "\" yields a
			// single "\", while "\" "/" keeps both. Text or a property value between them resets
			// the run.
			StringBuilder	sb = new StringBuilder(80);
			Token			token;
			bool			mark		 = false;
			string			markString	= null;

			for (int i = 0; i < tokens.Length; i++) {
				token = tokens[i];
				switch (token.Type) {
					case TokenType.Text:
						sb.Append(token.Text);
						//Now, this text token is definitely not a separator
						mark = false;

						break;

					case TokenType.Separator:
						if (!mark) {
							//This is the first separator token
							sb.Append(token.Text);
							markString = token.Text;
							mark = true;
						} else {
							if (token.Text.Equals(markString)) {
								//This is a duplicate separator token, dismiss
							} else {
								//A different separator token
								sb.Append(token.Text);
								markString = token.Text;
							}
						}
						break;

					case TokenType.ContextProperty: case TokenType.EventProperty:
						// Property values have both slashes replaced as well, so an event value
						// cannot add or change directory levels.
						sb.Append(EscapeToken(token.Format(e)));

						mark = false;
						break;
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Formats an event into a file path string.
		/// </summary>
		public override void Format(Event e, StringBuilder sb) {
			// Appends to the caller's builder with the same separator-collapsing rules as the
			// string overload.
			Token	token;
			bool	mark		 = false;
			string	markString	= null;

			for (int i = 0; i < tokens.Length; i++) {
				token = tokens[i];
				switch (token.Type) {
					case TokenType.Text:
						sb.Append(token.Text);
						//Now, this text token is definitely not a separator
						mark = false;

						break;

					case TokenType.Separator:
						if (!mark) {
							//This is the first separator token
							sb.Append(token.Text);
							markString = token.Text;
							mark = true;
						} else {
							if (token.Text.Equals(markString)) {
								//This is a duplicate separator token, dismiss
							} else {
								//A different separator token
								sb.Append(token.Text);
								markString = token.Text;
							}
						}
						break;

					case TokenType.ContextProperty: case TokenType.EventProperty:
						sb.Append(EscapeToken(token.Format(e)));

						mark = false;
						break;
				}
			}
		}



		#region Utility Methods
		/// <summary>
		/// Escapes certain characters from text tokens of a file path
		/// pattern. Converts ':', '*', '?', '"', '<', '>' and '|' into '_'.
		/// </summary>
		static string Escape(string s) {
			// The IndexOf test skips Replace when a character is absent, so no new string is
			// allocated for it.
			for (int i = 0; i < INVALID_FILE_PATH_CHARS.Length; i++) {
				if (s.IndexOf(INVALID_FILE_PATH_CHARS[i]) >= 0)
					s = s.Replace(INVALID_FILE_PATH_CHARS[i], UNDERSCORE_CHAR);
			}

			return s;
		}

		/// <summary>
		/// Escapes certain characters from tokens in a file path
		/// pattern. Converts ':', '*', '?', '"', '<', '>', '|', '/' and '\'
		/// into '_'.
		/// </summary>
		static string EscapeToken(string s) {
			// Each check avoids allocating when the character is absent. The result holds no '\'
			// or '/'.
			if (s.IndexOf(COLON_CHAR) >= 0)
				s = s.Replace(COLON_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(ASTERISK_CHAR) >= 0)
				s = s.Replace(ASTERISK_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(QUESTION_MARK_CHAR) >= 0)
				s = s.Replace(QUESTION_MARK_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(QUOTE_CHAR) >= 0)
				s = s.Replace(QUOTE_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(LESS_THAN_CHAR) >= 0)
				s = s.Replace(LESS_THAN_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(GREATER_THAN_CHAR) >= 0)
				s = s.Replace(GREATER_THAN_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(PIPE_CHAR) >= 0)
				s = s.Replace(PIPE_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(BACKSLASH_CHAR) >= 0)
				s = s.Replace(BACKSLASH_CHAR, UNDERSCORE_CHAR);
			if (s.IndexOf(FORWARD_SLASH_CHAR) >= 0)
				s = s.Replace(FORWARD_SLASH_CHAR, UNDERSCORE_CHAR);

			return s;
		}
		#endregion
	}
}
