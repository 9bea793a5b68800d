namespace Certes.Diagnostics.Exceptions
{
	using System;
	using System.Text;
	using Certes.Diagnostics.XML;
	using Certes.Diagnostics.Filters;
	using Certes.Diagnostics.EventFormatters;

	///<summary>
	/// Exception formatter that serializes the Exception to XML format
	///</summary>
	public sealed class XMLExceptionFormatter : ExceptionFormatter
	{
		// Constant describing valid XML characters that can be used in attributes and elements
		private const string VALID_XML_NAME_CHARACTERS = " abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
		// XML escape character for an ampersand character	
		private const string AMPERSAND_ESCAPE = "&amp;";
		// XML escape character for an apostrophe character
		private const string APOSTROPHE_ESCAPE = "&apos;";
		// XML escape character for an less than character
		private const string LESS_THAN_ESCAPE = "&lt;";
		// XML escape character for an greater than character
		private const string GREATER_THAN_ESCAPE = "&gt;";
		// XML escape character for an quote character
		private const string QUOTE_ESCAPE = "&quot;";
		//This constant contains the dateformat string used by default in EventDetails
		private const string DEFAULT_DATE_FORMAT = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";

		// Part of entry start tag
		// Constant describing the characters that precede the closing quote of the Exception start tag unless there are attributes
		private const string Exception_START_TAG_END = "\">"; 
		// Part of entry start tag
		// Constant describing the characters that precede the closing quote of the Logger start tag
		private const string LOGGER_START_TAG_END = "\"/>"; 

		// Part of entry string
		// Constant string used for element indentation
		private const string INDENTATION = "   ";
		// Part of entry string
		// Constant character used as "T" seperator for dates and times
		private const char T_CHAR = 'T';

		// New line created for every element
		private static readonly string NEW_LINE_INDENTATION = ExceptionFormatter.NEW_LINE + INDENTATION;
	
		///<summary>Constructs an instance of the XMLExceptionFormatter using the
		///default settings for the XMLFormatOptions for XMLEventFormatter</summary>
		public XMLExceptionFormatter() : base(new XMLEventFormatter())
		{
			// Copy reference of format options from XMLEventFormatter
			xmlFormatOptions = ((XMLEventFormatter)eventFormatter).XMLFormatOptions;
			// The header strings are built here from the options taken from the event formatter,
			// so the two formatters share one set of options.
			Initialize();
		} // XMLExceptionFormatter constructor

		///<summary>Constructs an instance of the XMLExceptionFormatter using the
		///specified _xmlFormatOptions for XMLEventFormatter</summary>
		public XMLExceptionFormatter(XMLFormatOptions _xmlFormatOptions) : base(new XMLEventFormatter(_xmlFormatOptions))
		{
			// This check runs after the base constructor has already received the options, so a
			// null value reaches XMLEventFormatter before being rejected here.
			if (_xmlFormatOptions == null)
			{
				throw new ArgumentNullException();
			}
			xmlFormatOptions = _xmlFormatOptions;
			Initialize();
		} // XMLExceptionFormatter constructor

		///<summary>Gets/sets XMLFormatOptions</summary>
		public XMLFormatOptions XMLFormatOptions
		{
			get
			{
				return(xmlFormatOptions);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				// Swapping the options and rebuilding the tags happen under one lock, so
				// formatting never mixes old and new tag names.
				lock (monitor)
				{
					xmlFormatOptions = value;
					// Copy this reference to XMLEventFormatter
					((XMLEventFormatter)eventFormatter).XMLFormatOptions = xmlFormatOptions;
					// All tag and attribute strings are cached, so they must be rebuilt whenever
					// the options change.
					Initialize();
				}
			}
		} // XMLFormatOptions property

		// ExceptionFormatter method implementation
		///<summary>
		///This method formats the LoggerException Header section in
		///the specified Exception Format.  
		///<para>The Exception Format used is the Format property of this instance.</para>
		///<para>LoggerException Header section begins with LoggerException time,type and source.</para>
		///<para>It is assumed that this method is in the lock of this entry.</para>
		///</summary>  
		protected override void FormatExceptionHeader(LoggerException e, StringBuilder sb)
		{
			// Start tag of exception
			sb.Append(exceptionStartTag);
			// Start time of exception
			sb.Append(timestampAttribute);

			// The fast path only holds for the default format; any other format falls back to
			// DateTime.ToString.
			if (isDefaultDateFormat)
			{
				// Direct formatting is much faster.

				DateTime thisMoment = DateTime.Now;

				// Lookup tables give padded text for each value, e.g. month 3 gives "03", which is
				// faster than formatting each field.
				sb.Append(yearStrings[thisMoment.Year]).Append('-');
				sb.Append(dateStrings[thisMoment.Month]).Append('-');
				sb.Append(dateStrings[thisMoment.Day]).Append(T_CHAR);
				sb.Append(dateStrings[thisMoment.Hour]).Append(':');
				sb.Append(dateStrings[thisMoment.Minute]).Append(':');
				sb.Append(dateStrings[thisMoment.Second]).Append('.');
				// Milliseconds come from their own table so they get three digits, e.g. 7 becomes
				// "007".
				sb.Append(millisecondStrings[thisMoment.Millisecond]);
				// TIME_ZONE is a fixed offset string, so this path does not notice a change of
				// offset later in the process.
				sb.Append(TIME_ZONE);
			}
			else
			{
				// With a custom format, the result is written into the attribute as it is and not
				// escaped.
				sb.Append(DateTime.Now.ToString(dateFormat));
			}

			// Source of the exception
			string source = e.Exception.Source;
			// Source may be null, and then the source attribute is left out entirely.
			if (source != null)
			{
				// Each attribute prefix starts with a closing quote, which ends the previous
				// attribute's value before opening a new one.
				sb.Append(sourceAttribute).Append(source);
			}

			// Type of the exception
			sb.Append(typeAttribute ).Append(e.Exception.GetType().FullName);

			// close of start tag
			sb.Append(Exception_START_TAG_END);

			// Indentation puts the child elements of the exception on their own indented lines.
			if (xmlFormatOptions.IsIndentationEnabled)
			{
				sb.Append(NEW_LINE_INDENTATION);
			}
		} // FormatExceptionHeader method


		// ExceptionFormatter method implementation
		// This method formats the LoggerException Footer section in
		// the specified Exception Format.  
		// <para>The Exception Format used is the Format property of this instance.</para>
		// <para>LoggerException Footer section consists of logger type,message and stacktrace.</para>
		// <para>It is assumed that this method is in the lock of this entry.</para>
		protected override void FormatExceptionFooter(LoggerException e, StringBuilder sb)
		{
			// The message and the stack trace go through the same escaping in both branches; the
			// two branches differ only in the whitespace between elements.
			string lineBuffer=null;
			

			if (xmlFormatOptions.IsIndentationEnabled)
			{
				//Logger tag with indent
				sb.Append(NEW_LINE_INDENTATION);
				sb.Append(loggerStartTag);
				// Type of Logger, skipping the quote that closes a previous attribute
				sb.Append(typeAttribute, 1, typeAttribute.Length - 1).Append(e.Logger.GetType().FullName);
				// close of Logger tag
				sb.Append(LOGGER_START_TAG_END);

				// When the message is null, a message element is written only if empty tags are
				// enabled; otherwise it is left out.
				if (e.Exception.Message != null)
				{
					// The ampersand must be replaced first; otherwise the "&" inside the escapes
					// added later would be escaped again, e.g. "<" would become "&amp;lt;".
					lineBuffer = e.Exception.Message;

					// manually encode the message for XML
					if ( lineBuffer.IndexOf("&") >= 0)
						lineBuffer = lineBuffer.Replace("&", AMPERSAND_ESCAPE);
					if ( lineBuffer.IndexOf("'") >= 0)
						lineBuffer = lineBuffer.Replace("'", APOSTROPHE_ESCAPE);
					if ( lineBuffer.IndexOf("<") >= 0)
						lineBuffer = lineBuffer.Replace("<", LESS_THAN_ESCAPE);
					if ( lineBuffer.IndexOf(">") >= 0)
						lineBuffer = lineBuffer.Replace(">", GREATER_THAN_ESCAPE);
					if ( lineBuffer.IndexOf("\"") >= 0)
						lineBuffer = lineBuffer.Replace("\"", QUOTE_ESCAPE);

					// The escaped message is put inside the text element; the escaping above means
					// it cannot close that element early.
					sb.Append(NEW_LINE_INDENTATION).Append(messageStartTag).Append(lineBuffer).Append(messageEndTag);
				}
				else if (isEmptyTagInclusionEnabled)
				{
					// An empty self-closing tag keeps the element present for readers that expect
					// it.
					sb.Append(NEW_LINE_INDENTATION).Append(messageEmptyTag);
				}
				// StackTrace and close tag
			
				lineBuffer = e.Exception.StackTrace == null ? "" : e.Exception.StackTrace;

				// manually encode the message for XML
				if ( lineBuffer.IndexOf("&") >= 0)
					lineBuffer = lineBuffer.Replace("&", AMPERSAND_ESCAPE);
				if ( lineBuffer.IndexOf("'") >= 0)
					lineBuffer = lineBuffer.Replace("'", APOSTROPHE_ESCAPE);
				if ( lineBuffer.IndexOf("<") >= 0)
					lineBuffer = lineBuffer.Replace("<", LESS_THAN_ESCAPE);
				if ( lineBuffer.IndexOf(">") >= 0)
					lineBuffer = lineBuffer.Replace(">", GREATER_THAN_ESCAPE);
				if ( lineBuffer.IndexOf("\"") >= 0)
					lineBuffer = lineBuffer.Replace("\"", QUOTE_ESCAPE);

				// An exception that was never thrown has no stack trace and gets an empty element.
				sb.Append(NEW_LINE_INDENTATION).Append(stackTraceStartTag).Append(lineBuffer);		

				sb.Append(stackTraceEndTag);

				// The newline before the closing tag makes the exception end tag start its own
				// line.
				sb.Append(NEW_LINE);
			}
			else
			{
				//Logger tag without indent
				sb.Append(loggerStartTag);
				// Type of Logger, skipping the quote that closes a previous attribute
				sb.Append(typeAttribute, 1, typeAttribute.Length - 1).Append(e.Logger.GetType().FullName);

				// close of Logger tag
				sb.Append(LOGGER_START_TAG_END);


				if (e.Exception.Message != null)
				{
					lineBuffer = e.Exception.Message;
					// manually encode the message for XML
					if ( lineBuffer.IndexOf("&") >= 0)
						lineBuffer = lineBuffer.Replace("&", AMPERSAND_ESCAPE);
					if ( lineBuffer.IndexOf("'") >= 0)
						lineBuffer = lineBuffer.Replace("'", APOSTROPHE_ESCAPE);
					if ( lineBuffer.IndexOf("<") >= 0)
						lineBuffer = lineBuffer.Replace("<", LESS_THAN_ESCAPE);
					if ( lineBuffer.IndexOf(">") >= 0)
						lineBuffer = lineBuffer.Replace(">", GREATER_THAN_ESCAPE);
					if ( lineBuffer.IndexOf("\"") >= 0)
						lineBuffer = lineBuffer.Replace("\"", QUOTE_ESCAPE);

					sb.Append(messageStartTag).Append(lineBuffer).Append(messageEndTag);
				}
				else if (isEmptyTagInclusionEnabled)
				{
					sb.Append(messageEmptyTag);
				}
				// StackTrace and close tag
				lineBuffer = e.Exception.StackTrace == null ? "" : e.Exception.StackTrace;
				// manually encode the message for XML
				if ( lineBuffer.IndexOf("&") >= 0)
					lineBuffer = lineBuffer.Replace("&", AMPERSAND_ESCAPE);
				if ( lineBuffer.IndexOf("'") >= 0)
					lineBuffer = lineBuffer.Replace("'", APOSTROPHE_ESCAPE);
				if ( lineBuffer.IndexOf("<") >= 0)
					lineBuffer = lineBuffer.Replace("<", LESS_THAN_ESCAPE);
				if ( lineBuffer.IndexOf(">") >= 0)
					lineBuffer = lineBuffer.Replace(">", GREATER_THAN_ESCAPE);
				if ( lineBuffer.IndexOf("\"") >= 0)
					lineBuffer = lineBuffer.Replace("\"", QUOTE_ESCAPE);

				// Without indentation, the elements are joined with no whitespace between them.
				sb.Append(stackTraceStartTag).Append(lineBuffer).Append(stackTraceEndTag);
			}
			//Write end tag in any case
			sb.Append(exceptionEndTag);
		} // FormatExceptionFooter method

		// Formatter method implementation
		// Returns headers of the Exception list in Exception Format
		public override string GetExceptionListHeader()
		{
			// The header is the bare list start tag, with no XML declaration.
			return(exceptionListStartTag);
		} // GetExceptionListHeader method

		// Formatter method implementation
		// Returns footer of the Exception list in Exception Format
		public override string GetExceptionListFooter()
		{
			return(exceptionListEndTag);
		} // GetExceptionListFooter method

		// Formatter method implementation
		// Initializes the Exception formatter.
		public override void Initialize()
		{
			// The options are copied first and read without holding the lock on the shared object,
			// so this formatter never holds two locks at once.
			lock (monitor)
			{
				// make a copy to prevent deadlock
				XMLFormatOptions copiedXmlFormatOptions = xmlFormatOptions.Copy();

                string tagName;

                // The following is used to build the exception list element
                tagName = copiedXmlFormatOptions.GetFormattedElementName(exceptionListElementName);                
                // The list element wraps all exceptions written between one Open and Close of the
                // handler.
                exceptionListStartTag = "<" + tagName + ">";
                exceptionListEndTag = "</" + tagName + ">";

                // The following is used to build the exception element
                tagName = copiedXmlFormatOptions.GetFormattedElementName(exceptionElementName);
				// The exception start tag is left open so that the attributes can be appended
				// after it.
				exceptionStartTag = "<" + tagName;
				exceptionEndTag = "</" + tagName + ">";

                // The following is used to build the logger element
                tagName = copiedXmlFormatOptions.GetFormattedElementName(loggerElementName);
				// The logger tag is closed by LOGGER_START_TAG_END as a self-closing element.
				loggerStartTag = "<" + tagName;

                // The following is used to build the text element
                tagName = copiedXmlFormatOptions.GetFormattedElementName(messageElementName);
				messageStartTag = "<" + tagName + ">";
				messageEndTag = "</" + tagName + ">";
				messageEmptyTag = "<" + tagName + "/>";

                // The following is used to build the trace element
                tagName = copiedXmlFormatOptions.GetFormattedElementName(stackTraceElementName);
				stackTraceStartTag = "<" + tagName + ">";
				stackTraceEndTag = "</" + tagName + ">";

                // The following is used to build the attributes of different elements
				timestampAttribute = " " + copiedXmlFormatOptions.GetFormattedAttributeName(timestampAttributeName) + "=\"";
				sourceAttribute = "\" " + copiedXmlFormatOptions.GetFormattedAttributeName(sourceAttributeName) + "=\"";
				typeAttribute = "\" " + copiedXmlFormatOptions.GetFormattedAttributeName(typeAttributeName) + "=\"";
			}
		} // Initialize method

		// XML format options used by this formatter
		private XMLFormatOptions xmlFormatOptions;
		// Date format;
		private string dateFormat = DEFAULT_DATE_FORMAT;
		//This flag is true only if default exception time format is used
		private bool isDefaultDateFormat = true;
		//This flag is true when empty tag are to be included
		private bool isEmptyTagInclusionEnabled = false;

		// The default exception list element name
		private string exceptionListElementName = "exceptions";
		// The default exception element name
        private string exceptionElementName = "exception";
		// The default timestamp attribute name
		private string timestampAttributeName = "time";
		// The default source attribute name
		private string sourceAttributeName = "source";
		// The default type attribute name
		private string typeAttributeName = "type";
		// The default logger element name
		private string loggerElementName = "logger";
		// The default message or text element name
		private string messageElementName = "text";
		// The default trace or stacktrace element name
		private string stackTraceElementName = "trace";

		//The string that makes up the start of each eventlist
		private string exceptionListStartTag;
		//The string that makes up the end of each eventlist
		private string exceptionListEndTag;
		//The starting String that makes up the Exception element 
		private string exceptionStartTag;
		//The ending String that makes up the Exception element 
		private string exceptionEndTag;
		//The starting String that makes up the logger element 
		private string loggerStartTag;
		//The starting String that makes up the message element 
		private string messageStartTag; 
		//The ending String that makes up the message element 
		private string messageEndTag;
		//The empty tag that makes up the message element 
		private string messageEmptyTag;

		//The starting String that makes up the stackTrace element 
		private string stackTraceStartTag; 
		//The ending String that makes up the stackTrace element 
		private string stackTraceEndTag;

		//Portion of entrytag containing timestamp attribute
		private string timestampAttribute;
		//Portion of entrytag containing source attribute
		private string sourceAttribute;
		//Portion of entrytag containing type attribute
		private string typeAttribute ;

		private readonly object monitor = new object();
	}// XMLExceptionFormatter class
} // Diagnostics.Exceptions namespace
