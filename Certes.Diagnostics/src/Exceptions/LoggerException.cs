namespace Certes.Diagnostics.Exceptions
{
	using System;

	///<summary>
	/// A failure of a logger to log an event: the logger, the event and the exception it met.
	/// It is handed to the logger's <see cref="IExceptionHandler"/> rather than thrown.
	///</summary>
	public class LoggerException : ApplicationException
	{
		private Logger logger;
		private Event _event;
		private Exception exception;

		///<summary>Creates the failure of one logger with one event.</summary>
		public LoggerException(Logger _logger, Event __event, Exception _exception)
			: base(_exception == null ? null : _exception.Message, _exception)
		{
			logger = _logger;
			_event = __event;
			exception = _exception;
		}

		///<summary>The logger that failed.</summary>
		public Logger Logger
		{
			get { return logger; }
		}

		///<summary>The event that could not be logged.</summary>
		public Event Event
		{
			get { return _event; }
		}

		///<summary>The exception the logger met.</summary>
		public Exception Exception
		{
			get { return exception; }
		}

		///<summary>Whether this stands for several failures; a single failure is not a batch.</summary>
		public bool IsBatchException
		{
			get { return false; }
		}

		///<summary>The failures this stands for: this one alone.</summary>
		public LoggerException[] Exceptions
		{
			get { return new LoggerException[] { this }; }
		}
	}
}
