namespace Certes.Diagnostics.Exceptions
{
	using System;
	using System.Text;
	using Certes.Diagnostics.Common;

	///<summary>
	/// Base class of the formatters that turn a <see cref="LoggerException"/> into text: a header,
	/// the event that could not be logged (through the event formatter) and a footer.
	///</summary>
	public abstract class ExceptionFormatter
	{
		/// <summary>A carriage return followed by a line feed.</summary>
		protected static readonly string NEW_LINE = new string(new char[]{'\r', '\n'});
		/// <summary>Zero-padded texts for years, date parts (0-60) and milliseconds (000-999).</summary>
		protected static readonly string[] yearStrings = Constants.YearStrings;
		protected static readonly string[] dateStrings = Constants.DateStrings;
		protected static readonly string[] millisecondStrings = Constants.MillisecondStrings;
		/// <summary>The local offset ("+01:00"), taken once when the class is loaded.</summary>
		protected static readonly string TIME_ZONE = DateTime.Now.ToString("zzz");

		/// <summary>Formats the event carried by the exception.</summary>
		protected EventFormatter eventFormatter;
		private Encoding encoding = Encoding.UTF8;
		private readonly object formatMonitor = new object();

		///<exception cref="ArgumentNullException">If the event formatter is null.</exception>
		protected ExceptionFormatter(EventFormatter _eventFormatter)
		{
			if (_eventFormatter == null)
			{
				throw new ArgumentNullException();
			}
			eventFormatter = _eventFormatter;
		}

		///<summary>Gets/sets the encoding of the text (UTF-8 by default).</summary>
		public Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				encoding = value;
				eventFormatter.Encoding = value;
			}
		}

		///<summary>Formats one logging failure.</summary>
		public string Format(LoggerException e)
		{
			StringBuilder sb = new StringBuilder(1024);
			lock (formatMonitor)
			{
				FormatExceptionHeader(e, sb);
				if (e.Event != null)
				{
					sb.Append(eventFormatter.Format(e.Event));
				}
				FormatExceptionFooter(e, sb);
			}
			return sb.ToString();
		}

		///<summary>Appends the part in front of the event.</summary>
		protected abstract void FormatExceptionHeader(LoggerException e, StringBuilder sb);

		///<summary>Appends the part after the event.</summary>
		protected abstract void FormatExceptionFooter(LoggerException e, StringBuilder sb);

		///<summary>Text written before a list of failures, or null.</summary>
		public abstract string GetExceptionListHeader();

		///<summary>Text written after a list of failures, or null.</summary>
		public abstract string GetExceptionListFooter();

		///<summary>Prepares the formatter once its settings are complete.</summary>
		public virtual void Initialize()
		{
		}
	}
}
