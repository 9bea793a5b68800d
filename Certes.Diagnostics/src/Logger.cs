using System;
using System.Text;
using System.Collections;

using Certes.Diagnostics.Exceptions;
using Certes.Diagnostics.Loggers;

namespace Certes.Diagnostics
{
	/// <summary>This class is the base class of all loggers.
	/// 
	/// <P>For short-lived applications, there is usually no need to call
	/// one of the close methods as the finalizer should take care of
	/// closing any open logger.
	/// </summary>
	/// <x-version>1.0.00</x-version>
	public abstract class Logger :IExceptionHandler
	{
		/// <summary>The default buffer size for buffering loggers</summary>
		private const int DEFAULT_BUFFER_SIZE = 10000;
		
		/// <summary>The minimum buffer size for buffering loggers.</summary>
		private const int MINIMUM_BUFFER_SIZE = 5;
		
		/// <summary>The default auto-flushing interval.
		/// 
		/// <p>Notes: 1) The value is in milliseconds, and 2) this value
		/// applies only to buffering loggers.
		/// </summary>
		private const int DEFAULT_AUTO_FLUSH_INTERVAL = 30000;
		
		/// <summary>The minimum auto-flushing interval (in milliseconds).</summary>
		private const int MINIMUM_AUTO_FLUSH_INTERVAL = 1000;
		
		// The exception handler of this logger
		private IExceptionHandler exceptionHandler = defaultExceptionHandler;
		
		// The event formatter of this logger
		protected EventFormatter eventFormatter;
		
		/// <summary>Adds a logger to the default registry under the specified name.
		/// If there is another logger registered under that name, it will be
		/// discarded.
		/// 
		/// <p><b>Notes:</b> 1) Registering a logger will affect <code>GetLogger</code>
		/// methods
		/// <br>2) Loggers registered via this method and the logger itself are not
		/// automatically removed when the current context ends-- you must call
		/// either <code>deregister</code> of the logger itself, <code>deregister</code>
		/// on the default registry, or <code>dispose</code> of the default registry
		/// </summary>
		/// <param name="name">The name under which to register the specified logger 
		/// </param>
		/// <param name="logger">The logger to be registered 
		/// </param>
		public static void  AddLogger(System.String name, Logger logger)
		{
			registry.AddLogger(name, logger);
		}
		
		/// <summary>Removes the specified logger from the default registry.</summary>
		/// <param name="name">The name of the logger to remove
		/// </param>
		public static void  RemoveLogger(System.String name)
		{
			registry.RemoveLogger(name);
		}
		
		/// <summary>Removes all registrations of the specified logger from the default
		/// registry.
		/// 
		/// <p><b>Notes:</b> This method is useful when one and the same logger instance
		/// is registered under different names.
		/// </summary>
		/// <param name="logger">The logger to remove
		/// </param>
		public static void  RemoveLogger(Logger logger)
		{
			registry.RemoveLogger(logger);
		}
		
		/// <summary>Gets the logger registered under the specified name in the
		/// default registry.
		/// </summary>
		/// <param name="name">The name of the logger
		/// 
		/// </param>
		/// <returns> The logger with the given name
		/// </returns>
		public static Logger GetLogger(System.String name)
		{
			return registry.GetLogger(name);
		}
		
		/// <summary>Gets all loggers registered in the default registry.</summary>
		/// <returns> An array of registered loggers (may be zero-length)
		/// </returns>
		public static Logger[] Loggers
		{
			get
			{
				return registry.Loggers;
			}
		}
		
		/// <summary>Gets the names of all loggers registered in the default registry.</summary>
		/// <returns> An array of logger names (may be zero-length)
		/// </returns>
		public static string[] LoggerNames
		{
			get
			{
				return registry.LoggerNames;
			}
		}
		
		/// <summary>Determines whether logger names are case-sensitive in the
		/// default registry. This is a global property.
		/// 
		/// <p><b>Notes:</b> By default, registrations are case-senstive.
		/// </summary>
		/// <returns> <code>true</code> if the default registry is case
		/// sensitive
		/// </returns>
		/// <param name="sensitive"><code>true</code> to set the default registry
		/// to case-sensitive
		/// </param>
		public static bool IsRegistryCaseSensitive
		{
			get
			{
				return registry.IsCaseSensitive;
			}
			
			set
			{
				registry.IsCaseSensitive = value;
			}
		}
		
		/// <summary>Creates a composite logger from the two child loggers.</summary>
		public static CompositeLogger CreateCompositeLogger(Logger childLogger1, Logger childLogger2)
		{
			return new CompositeLogger(childLogger1, childLogger2);
		}
		
		/// <summary>Creates a composite logger from the three child loggers.</summary>
		public static CompositeLogger CreateCompositeLogger(Logger childLogger1, Logger childLogger2, Logger childLogger3)
		{
			return new CompositeLogger(childLogger1, childLogger2, childLogger3);
		}
		
		/// <summary>Creates a composite logger from the four child loggers.</summary>
		public static CompositeLogger CreateCompositeLogger(Logger childLogger1, Logger childLogger2, Logger childLogger3, Logger childLogger4)
		{
			return new CompositeLogger(childLogger1, childLogger2, childLogger3, childLogger4);
		}
		
		/// <summary>Creates a composite logger from the five child loggers.</summary>
		public static CompositeLogger CreateCompositeLogger(Logger childLogger1, Logger childLogger2, Logger childLogger3, Logger childLogger4, Logger childLogger5)
		{
			return new CompositeLogger(childLogger1, childLogger2, childLogger3, childLogger4, childLogger5);
		}
		
		/// <summary>Creates a console logger with <code>%m\n</code> as its output pattern.</summary>
		public static ConsoleLogger CreateConsoleLogger()
		{
			return new ConsoleLogger();
		}
		
		/// <summary>Creates a console logger.</summary>
		/// <param name="_pattern">the output pattern of the console logger
		/// </param>
		public static ConsoleLogger CreateConsoleLogger(string _pattern)
		{
			return new ConsoleLogger(_pattern);
		}
		
		/// <summary>Creates a debug logger.</summary>
		public static DebugLogger CreateDebugLogger()
		{
			return new DebugLogger();
		}
		
		/// <summary>Creates an email logger that uses localhost as its mail server.</summary>
		public static EmailLogger CreateEmailLogger(string _from, string _to, string _cc, string _bcc, string _subject, string _body)
		{
			return new EmailLogger(_from, _to, _cc, _bcc, _subject, _body);
		}
		
		/// <summary>Creates an email logger.</summary>
		/// <param name="_serverAddress">the SMTP server used for sending emails
		/// </param>
		public static EmailLogger CreateEmailLogger(string _serverAddress, string _from, string _to, string _cc, string _bcc, string _subject, string _body)
		{
			return new EmailLogger(_serverAddress, _from, _to, _cc, _bcc, _subject, _body);
		}
		
		public EmailLogger CreateEmailLogger(string _from, string _to)
		{
			return new EmailLogger(_from, _to);
		}
		
		/// <summary>Creates an email logger.</summary>
		public EmailLogger CreateEmailLogger(string _serverAddress, string _from, string _to)
		{
			return new EmailLogger(_serverAddress, _from, _to);
		}
		
		/// <summary>Creates a file logger.</summary>
		/// <param name="_filePath">file path
		/// </param>
		public static FileLogger CreateFileLogger(string _filePath)
		{
			return new FileLogger(_filePath);
		}
		
		/// <summary>Creates a file logger.</summary>
		/// <param name="_filePath">file path
		/// </param>
		/// <param name="_outputPattern">output pattern
		/// </param>
		public static FileLogger CreateFileLogger(string _filePath, string _outputPattern)
		{
			return new FileLogger(_filePath, _outputPattern);
		}
		
		/// <summary>Creates a trace logger with <code>%m\n</code> as its output pattern.
		/// 
		/// <P><b>Note:</b> For trace messages to be displayed,
		/// you must add a trace listener to <code>System.diagnostic.Trace.Listeners</code>.
		/// </summary>
		public static TraceLogger CreateTraceLogger()
		{
			return new TraceLogger();
		}
		
		/// <summary>Registration of the logger.</summary>
		private sealed class Registration
		{
			public readonly string Name;
			public LoggerRegistry Registry;
			
			private Registration()
			{
			}
			
			public Registration(string name, LoggerRegistry registry)
			{
				Name = name;
				Registry = registry;
			}
		}
		
		/// <summary>All the loggers this logger has been registered under.</summary>
		private readonly System.Collections.Hashtable registrations = new System.Collections.Hashtable(100);
		
		
		/// <summary>Registers the logger under the specified name in the default
		/// registry.
		/// </summary>
		/// <seealso> #deregister
		/// </seealso>
		public void  RegisterAs(System.String name)
		{
			if (name == null)
			{
				throw new System.ArgumentNullException();
			}
			
			lock (monitor)
			{
				// A closed logger is opened before it is registered, so a logger obtained from a
				// registry is open.
				if (isClosed)
				{
					this.Open();
				}
				
				registry.AddLogger(name, this);
				// The key joins the name with the registry's hash code, so one name may be
				// registered in several registries. Registering the same name twice in one
				// registry makes Hashtable.Add throw after the registry has already been updated.
				registrations.Add(name + "_" + registry.GetHashCode(), new Registration(name, registry));
			}
		}
		
		/// <summary>Registers the logger under the specified name.</summary>
		/// <seealso> #deregister
		/// </seealso>
		public void  RegisterAs(System.String name, LoggerRegistry _registry)
		{
			if (name == null)
			{
				throw new System.ArgumentNullException();
			}
			
			lock (monitor)
			{
				if (isClosed)
				{
					this.Open();
				}
				
				_registry.AddLogger(name, this);
				registrations.Add(name + "_" + _registry.GetHashCode(), new Registration(name, _registry));
			}
		}
		
		/// <summary>Deregisters the logger from all registry instances it has been ever
		/// registered in (by calling either <code>registerAs</code> method).
		/// <ul>
		/// <li>If the logger has never been registered in a registry instance, it will
		/// <b>not</b> be deregistered there.
		/// <li>If the logger has already been deregistered from a registry instance,
		/// deregistering <b>no</b> error will be thrown.
		/// </ul>
		/// </summary>
		public void  Deregister()
		{
			lock (monitor)
			{
				Registration reg;
				// The keys are copied into a list first so that the registry calls cannot change
				// the collection being enumerated.
				System.Collections.IEnumerator it = new System.Collections.ArrayList(registrations.Keys).GetEnumerator();
				
				while (it.MoveNext())
				{
					reg = (Registration) registrations[it.Current];
					reg.Registry.RemoveLogger(this);
				}
				// All registrations are dropped even if some registry no longer held this logger.
				registrations.Clear();
			}
		}
		
		// The default exception handler
		private static IExceptionHandler defaultExceptionHandler = new SilentExceptionHandler();

		// The global logger registry
		private static readonly LoggerRegistry registry = LoggerRegistry.DefaultInstance;

		// Defaults for new loggers
		private static bool isContextEnabledByDefault = false;
		private static bool isExceptionAutoFlushEnabledByDefault = false;

		protected bool isClosed = true;

		private Level defaultEventLevel = Level.Info;
		private Level level = Level.Debug;		// The logger level

		private Logger[] children = new Logger[5];
		private int childCount = 0;

		/// <summary>
		/// New loggers copy the static defaults when they are created; changing a default later
		/// does not affect existing loggers.
		/// </summary>
		private bool isContextEnabled = isContextEnabledByDefault;

		private bool isExceptionAutoFlushEnabled = isExceptionAutoFlushEnabledByDefault;

		// Buffering-related
		// isBufferingEnabled can only be changed while the logger is closed
		private bool isBufferingEnabled = false;

		private int bufferSize = DEFAULT_BUFFER_SIZE;
		private int maximumBufferSize = System.Int32.MaxValue;
		/// <summary>
		/// Both arrays start at twice the buffer size, 20000 slots for the default of 10000, so the
		/// buffer can fill past bufferSize before it has to grow.
		/// </summary>
		private Event[] buffer = new Event[2 * DEFAULT_BUFFER_SIZE];
		private int bufferCount = 0;
		private Event[] writeBuffer = new Event[2 * DEFAULT_BUFFER_SIZE];
		private int writeBufferCount = 0;

		private int autoFlushInterval = DEFAULT_AUTO_FLUSH_INTERVAL;

		// Takes care of periodic flushing
		private FlushingThread flushingThread = null;

		private Filter filter = null;

		private bool isIDGenerationEnabled = false;

		// Used to generate IDs of events that Log writes at once
		private System.Random idRandom = new System.Random((int)(System.DateTime.Now.Ticks));
		/// <summary>
		/// Holds 16 random bytes; each byte becomes two characters in idChars, which is why that
		/// array is exactly twice as long.
		/// </summary>
		private byte[] idBytes = new byte[16];
		private char[] idChars = new char[32];

		// Used to generate IDs of events written by a flush
		private System.Random flushIdRandom = new System.Random((int)(System.DateTime.Now.Ticks - 371));
		private byte[] flushIdBytes = new byte[16];
		private char[] flushIdChars = new char[32];

        protected System.Text.Encoding encoding = System.Text.Encoding.UTF8;
        /// <summary>
        /// Guards the logger state and buffer; children are guarded by childMonitor and the write
        /// cycle by writeBufferMonitor.
        /// </summary>
        protected readonly object monitor = new object();
  
		// Used in character conversions
		private static char[] HEX_CHARS = {'0', '1', '2', '3', '4', '5', '6', '7', '8',
											  '9', 'A', 'B', 'C', 'D', 'E', 'F'};

		// Used to store temporarily the buffer content before writing.
		// This way the buffer is in a consistent state and can accept
		// new logging requests.
		private Event[] tempBuffer;

		private readonly object childMonitor = new object();
		private readonly object writeBufferMonitor = new object();

		/// <summary>Default constructor. isBufferingEnabled is defined by the subclasses.
		/// </summary>
		protected Logger()
		{
		}
		
		/// <summary>Adds a child logger. Adding a child that is already present has no effect.
		/// If this logger is open, the child is opened as well.</summary>
		public void  AddChild(Logger child)
		{
			if (child == null)
			{
				throw new System.ArgumentNullException();
			}
			
			lock (childMonitor)
			{
				// Children are compared by reference, so a second call with the same instance does
				// nothing.
				for (int j = 0; j < childCount; j++)
				{
					if (children[j] == child)
					{
						return ;
					}
				}
				
				// A child added to an open logger is opened at once, so it can receive events
				// straight away; a child added to a closed logger is opened later by Open.
				if (!isClosed && !child.IsOpen)
				{
					child.Open();
				}
				
				// The array doubles when full: 5 slots become 10, then 20.
				if (childCount == children.Length)
				{
					Logger[] largerChildren = new Logger[childCount * 2];
					Array.Copy(children, 0, largerChildren, 0, childCount);
					children = largerChildren;
				}
				
				children[childCount++] = child;
			}
		}
		
		/// <summary>Removes a child logger, if present.</summary>
		public void  RemoveChild(Logger child)
		{
			if (child == null)
			{
				throw new System.ArgumentNullException();
			}
			
			lock (childMonitor)
			{
				for (int j = 0; j < childCount; j++)
				{
					if (children[j] == child)
					{
						if (j < childCount - 1)
						{
							// Later children move down one slot to keep the list without gaps and
							// in the order they were added.
							Array.Copy(children, j + 1, children, j, childCount - j - 1);
						}
						// The freed last slot is set to null so the removed logger is no longer
						// referenced.
						children[--childCount] = null;
						return ;
					}
				}
			}
		}
		
		/// <summary>Removes all child loggers.</summary>
		public void  ClearChildren()
		{
			lock (childMonitor)
			{
				for (int j = 0; j < childCount; j++)
				{
					children[j] = null;
				}
				childCount = 0;
			}
		}
		
		/// <summary>Determines whether the specified logger is a child of this logger.</summary>
		public bool HasChild(Logger child)
		{
			if (child == null)
			{
				throw new System.ArgumentNullException();
			}
			
			lock (childMonitor)
			{
				for (int j = 0; j < childCount; j++)
				{
					if (children[j] == child)
					{
						return true;
					}
				}
				return false;
			}
		}
		
		/// <summary> The number of logger children.</summary>
		public int ChildCount
		{
			get
			{
				int returnValue;
				
				lock (childMonitor)
				{
					returnValue = childCount;
				}
				return returnValue;
			}
		}

		/// <summary> Gets all logger's child loggers.</summary>
		public Logger[] Children
		{
			get
			{
				Logger[] returnValue;
				
				lock (childMonitor)
				{
					// A copy is returned so that callers cannot change the child list; with no
					// children it has length zero.
					returnValue = new Logger[childCount];
					
					if (childCount > 0)
					{
						Array.Copy(children, 0, returnValue, 0, childCount);
					}
				}
				return returnValue;
			}
		}
		
		/// <summary>Gets the child logger at the specified index.</summary>
		public Logger GetChildAt(int index)
		{
			// Negative indexes are rejected before taking the lock; the upper bound has to be
			// checked inside the lock because childCount can change.
			if (index < 0)
			{
				throw new System.IndexOutOfRangeException();
			}
			
			Logger returnValue;
			
			lock (childMonitor)
			{
				if (index >= childCount)
				{
					throw new System.IndexOutOfRangeException();
				}
				returnValue = children[index];
			}
			return returnValue;
		}
		
		/// <summary>Gets or sets the encoding of the output. Note that the hosting logger is
		/// thread-safe.
		/// 
		/// </summary>
		/// <exception cref=""> ApplicationException Thrown when the specified encoding is not valid for this logger
		/// </exception>
		/// <exception cref=""> ArgumentNullException If <code>encoding</code> is <code>null</code>
		/// </exception>
		public System.Text.Encoding Encoding
		{
			get
			{
				return encoding;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				
				lock (monitor)
				{
					// The subclass decides whether the encoding is accepted; when it refuses, the
					// current encoding is kept.
					if (UpdateEncoding(value))
					{
						encoding = value;
					}
					else
					{
						throw new System.ApplicationException("Invalid encoding");
					}
				}
			}
		}
		
		/// <summary>Updates the encoding. By default it always returns <code>true</code>.
		/// Must override this method if the encoding is to change the behaviour of the
		/// logger.
		/// <p>This method is called from a thread-safe zone.
		/// 
		/// </summary>
		/// <param name="_encoding">The encoding
		/// @return Returns true if the operation succeeded or false if the specified encoding
		/// is invalid for the logger.
		/// </param>
		protected virtual bool UpdateEncoding(System.Text.Encoding _encoding)
		{
			return true;
		}
		
		/// <summary> Gets or sets the logger's filter.</summary>
		public Filter Filter
		{
			get
			{
				return filter;
			}
			
			set
			{
				// Filters can be changed while the logger is running!
				filter = value;
			}
		}
		
		/// <summary>Gets or sets the formatter of a logger. Note that the hosting logger is
		/// thread-safe.
		/// 
		/// </summary>
		/// <exception cref=""> ApplicationException Thrown when the specified event formatter is not valid for this logger
		/// </exception>
		/// <exception cref=""> ArgumentNullException If <code>_eventFormatter</code> is <code>null</code>
		/// </exception>
		public EventFormatter EventFormatter
		{
			get
			{
				EventFormatter returnValue;
				
				lock (monitor)
				{
					// No backup copy here
					returnValue = eventFormatter;
				}
				return returnValue;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				
				lock (monitor)
				{
					// The formatter is bound to this logger only after the subclass has accepted
					// it, so a refused formatter is left untouched.
					if (UpdateEventFormatter(value))
					{
						value.Logger = this;
						eventFormatter = value;
					}
					else
					{
						throw new System.ApplicationException("Invalid event formatter");
					}
				}
			}
		}
		
		/// <summary>Updates the event formatter. By default it always returns true.
		/// 
		/// <p>This method is called from a thread-safe zone.
		/// 
		/// </summary>
		/// <param name="_eventFormatter">The event formatter
		/// @return True if the operation succeeded or false if the specified event formatter
		/// is invalid for the logger.
		/// </param>
		protected virtual bool UpdateEventFormatter(EventFormatter _eventFormatter)
		{
			return true;
		}
		
		/// <summary>Gets or sets the exception handler new loggers start with. Setting
		/// <code>null</code> restores the silent exception handler.
		/// </summary>
		public static IExceptionHandler DefaultExceptionHandler
		{
			get
			{
				return defaultExceptionHandler;
			}
			
			set
			{
				if (value == null)
				{
					// Null restores a silent handler, so new loggers always start with a handler.
					defaultExceptionHandler = new SilentExceptionHandler();
				}
				else
				{
					defaultExceptionHandler = value;
				}
			}
		}
		
		/// <summary>Gets or sets the exception handler to use in case a logging operation fails. By
		/// default, the default exception handler is used.
		/// </summary>
		/// <exception cref=""> ArgumentException If the handler is the logger itself
		/// </exception>
		public IExceptionHandler ExceptionHandler
		{
			get
			{
				return exceptionHandler;
			}
			
			set
			{
				if (value == null)
				{
					// Null is replaced by a silent handler, so exceptionHandler is never null.
					exceptionHandler = new SilentExceptionHandler();
					return ;
				}
				// A logger may not be its own handler, because a failing write would then be
				// handled by logging to the same failing logger.
				if (value == this)
				{
					throw new System.ArgumentException("A logger cannot handle its own exceptions");
				}
				
				lock (monitor)
				{
					// A new handler is opened only when this logger is already open; otherwise
					// Open opens it later.
					if (!isClosed)
					{
						// Convert an exception from the new handler into an ApplicationException
						try
						{
							value.Open();
						}
						catch (System.Exception e)
						{
							// The original exception type and message are kept in the text of the
							// wrapping exception.
							throw new System.ApplicationException("Could not open the exception handler: " + e.GetType().FullName + ": " + e.Message);
						}
					}
					
					exceptionHandler = value;
				}
			}
		}
		
		/// <summary> Gets or sets the logger (not default event) level.</summary>
		public Level Level
		{
			get
			{
				return level;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				
				lock (monitor)
				{
					level = value;
				}
			}
		}

		/// <summary> Determines if the logging is enabled based on the logger level.</summary>
		public bool IsLoggingEnabled
		{
			get 
			{ 
				// Logging counts as enabled only while the logger is open and its level is not
				// None.
				return !isClosed && (level != Level.None); 
			}
		}
		
		/// <summary>Gets or sets the default event level.</summary>
		public Level DefaultEventLevel
		{
			get
			{
				return defaultEventLevel;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				defaultEventLevel = value;
			}
		}
		
		/// <summary>By default, events do not have any context. Setting this property to
		/// true will automatically attach context to each event being logged.
		/// 
		/// </summary>
		/// <summary>Determines if context is being attached to events. Useful for
		/// debugging.
		/// </summary>
		public static bool IsContextEnabledByDefault
		{
			get
			{
				return isContextEnabledByDefault;
			}
			
			set
			{
				isContextEnabledByDefault = value;
			}
		}
		
		/// <summary> Determines if context is being attached to events. Useful for
		/// debugging.
		/// </summary>
		public bool IsContextEnabled
		{
			get
			{
				return isContextEnabled;
			}
			
			set
			{
				isContextEnabled = value;
			}
		}
		
		/// <summary>Determines if an automatic ID generation is enabled for events. Not being enabled
		/// by default, this property can be set for individual loggers.
		/// </summary>
		public bool IsIDGenerationEnabled
		{
			get
			{
				return isIDGenerationEnabled;
			}
			set
			{
				isIDGenerationEnabled = value;
			}
		}
		
		/// <summary>Logs an event at the default event level, and, where applicable, with the default category.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// </summary>
		/// <param name="expression">The boolean expression to evaluate
		/// @param failureMessage The message to be logged in case the expression evaluates to false
		/// </param>
		public void  Assert(bool expression, System.String failureMessage)
		{
			// No point writing a poorly worded assertion
			if (failureMessage == null)
			{
				return ;
			}
			if (!expression)
			{
				Log(new Event(defaultEventLevel, failureMessage, null, null, null));
			}
		}
		
		/// <summary>Logs an event at the specified event level, and, where applicable, with the default category.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// </summary>
		/// <param name="level">The level at which the event is logged
		/// @param expression The boolean expression to evaluate
		/// @param failureMessage The message to be logged in case the expression evaluates to false
		/// </param>
		public void  Assert(Level _level, bool expression, System.String failureMessage)
		{
			// No point writing a poorly worded assertion
			if (failureMessage == null)
			{
				return ;
			}
			if (!expression)
			{
				Log(new Event(_level == null ? defaultEventLevel : _level, failureMessage, null, null, null));
			}
		}
		
		/// <summary>Logs an event at the specified event level, and, where applicable, with the default category.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// </summary>
		/// <param name="level">The level at which the event is logged
		/// @param expression The boolean expression to evaluate
		/// @param failureMessage The message to be logged in case the expression evaluates to false
		/// @param successMessage The message to be logged in case the expression evaluates to true
		/// </param>
		public void  Assert(Level _level, bool expression, System.String failureMessage, System.String successMessage)
		{
			if (expression)
			{
				// A null success message means nothing is logged when the expression holds.
				if (successMessage == null)
				{
					return ;
				}
				Log(new Event(_level == null ? defaultEventLevel : _level, successMessage, null, null, null));
			}
			else
			{
				if (failureMessage == null)
				{
					return ;
				}
				Log(new Event(_level == null ? defaultEventLevel : _level, failureMessage, null, null, null));
			}
		}
		
		/// <summary>Logs an event at the default event level, and, where applicable, with the default category.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// </summary>
		/// <param name="expression">The boolean expression to evaluate
		/// @param failureMessage The message to be logged in case the expression evaluates to false
		/// @param successMessage The message to be logged in case the expression evaluates to true
		/// </param>
		public void  Assert(bool expression, System.String failureMessage, System.String successMessage)
		{
			if (expression)
			{
				if (successMessage == null)
				{
					return ;
				}
				Log(new Event(defaultEventLevel, successMessage, null, null, null));
			}
			else
			{
				if (failureMessage == null)
				{
					return ;
				}
				Log(new Event(defaultEventLevel, failureMessage, null, null, null));
			}
		}
		
		/// <summary>Logs an event with the specified message and the current default event level,
		/// without data, without any category and without any code.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// If <code>message</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="message">The message to be logged
		/// </param>
		public void  Log(System.String message)
		{
			if (message == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, null, null, null));
		}
		
		/// <summary>Logs an event with the specified message, the current default event level,
		/// without data, the specified category, and without a code.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// If <code>message</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="message">The message to be logged
		/// @param category The category to assign to this event
		/// </param>
		public void  Log(System.String message, System.String category)
		{
			if (message == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, null, category, null));
		}
		
		/// <summary>Logs an event with the specified level and message,
		/// without data, without any category and without a code.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// If <code>message</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level to use for this event
		/// @param message The message to be logged
		/// </param>
		public void  Log(Level level, System.String message)
		{
			if (message == null)
			{
				return ;
			}
			// A null level falls back to the default event level instead of throwing.
			Log(new Event(level == null ? defaultEventLevel : level, message, null, null, null));
		}
		
		/// <summary>Logs an event with the specified level, message and category,
		/// without data and without a code.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// If <code>message</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level to use for this event
		/// @param message The message to be logged
		/// @param category The category to assign to this event
		/// </param>
		public void  Log(Level level, System.String message, System.String category)
		{
			if (message == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, null, category, null));
		}
		
		/// <summary>Logs an event with the specified message, the current default event level,
		/// without data, the specified category, and the specified code.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// If <code>message</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="message">The message to be logged
		/// @param category The category to assign to this event
		/// @param code the code to interpret together with this event.
		/// </param>
		public void  Log(System.String message, System.String category, System.String code)
		{
			if (message == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, null, category, code));
		}
        /// <param name="id">the unique identifier to be used for this event.
        /// </param>
        public void Log(System.String message, System.String category, System.String code, System.String id)
        {
            if (message == null)
            {
                return;
            }
            Log(new Event(defaultEventLevel, message, null, category, code, id));
        }
		
		/// <summary>Logs an event with the specified level and message,
		/// without data but with the specified category and the code.
		/// In addition, if the logger has an id generator, an ID is concatenated to the end of the message.
		/// 
		/// If <code>message</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level to use for this event
		/// @param message The message to be logged
		/// @param category The category to assign to this event
		/// @param code the code to interpret together with this event.
		/// </param>
		public void  Log(Level level, System.String message, System.String category, System.String code)
		{
			if (message == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, null, category, code));
		}
		/// <param name="id">the unique identifier to be used for this event.
		/// </param>
		public void  Log(Level level, System.String message, System.String category, System.String code, System.String id)
		{
			if (message == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, null, category, code, id));
		}
		
		/// <summary>Logs an event with the specified data and the specified message,
		/// with the current default event level, in no particular category, and
		/// without a code.
		/// 
		/// If both <code>message</code> and <code>data</code> are <code>null</code>,
		/// the call will be void.
		/// 
		/// </summary>
		/// <param name="message">The message to be logged
		/// @param data The data to be logged with this event, usually optional.
		/// </param>
		public void  Log(System.String message, System.Object data)
		{
			// A null message is allowed when there is data, and the other way round; only both
			// null are ignored.
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, data, null, null));
		}
		
		/// <summary>Logs an event with the specified data and the specified message,
		/// with the current default event level, in the specified category, and
		/// without a code.
		/// 
		/// If both <code>message</code> and <code>data</code> are <code>null</code>,
		/// the call will be void.
		/// 
		/// </summary>
		/// <param name="message">The message to be logged
		/// @param data The data to be logged with this event, usually optional.
		/// @param category The category to assign to this event
		/// </param>
		public void  Log(System.String message, System.Object data, System.String category)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, data, category, null));
		}
		
		/// <summary>Logs an event with the specified level, data and message,
		/// without a category and without a code.
		/// 
		/// If both <code>message</code> and <code>data</code> are <code>null</code>,
		/// the call will be void.
		/// 
		/// </summary>
		/// <param name="level">the level at which the event is logged
		/// @param message The message to be logged
		/// @param data The data to be logged with this event, usually optional.
		/// </param>
		public void  Log(Level level, System.String message, System.Object data)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, data, null, null));
		}
		
		/// <summary>Logs an event with the specified level, data, message and category,
		/// without a code.
		/// 
		/// If both <code>message</code> and <code>data</code> are <code>null</code>,
		/// the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level at which the event is logged
		/// @param message The message to be logged
		/// @param data The data to be logged with this event, usually optional.
		/// @param category The category to assign to this event
		/// </param>
		public void  Log(Level level, System.String message, System.Object data, System.String category)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, data, category, null));
		}
		
		/// <summary>Logs an event with the specified data and the specified message,
		/// with the current default event level, in the specified category, and
		/// with the specified code.
		/// 
		/// If both <code>message</code> and <code>data</code> are <code>null</code>,
		/// the call will be void.
		/// 
		/// </summary>
		/// <param name="message">The message to be logged
		/// @param data The data to be logged with this event, usually optional.
		/// @param category The category to assign to this event
		/// @param code the code to interpret together with this event.
		/// </param>
		public void  Log(System.String message, System.Object data, System.String category, System.String code)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, data, category, code));
		}
		/// <param name="id">the unique identifier to be used for this event.
		/// </param>
		public void  Log(System.String message, System.Object data, System.String category, System.String code, System.String id)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, message, data, category, code, id));
		}
		
		/// <summary>Logs an event with the specified level and data and the specified message,
		/// in the specified category, and with the specified code.
		/// 
		/// If both <code>message</code> and <code>data</code> are <code>null</code>,
		/// the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level at which the event is logged
		/// @param message The message to be logged
		/// @param data The data to be logged with this event, usually optional.
		/// @param category The category to assign to this event
		/// </param>
		/// <param name="code">the code to interpret together with this event.
		/// </param>
		public void  Log(Level level, System.String message, System.Object data, System.String category, System.String code)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, data, category, code));
		}
		/// <param name="id">the unique identifier to be used for this event.
		/// </param>
		public void  Log(Level level, System.String message, System.Object data, System.String category, System.String code, System.String id)
		{
			if (message == null && data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, message, data, category, code, id));
		}
		
		/// <summary>Logs an event with the specified data and default message,
		/// with the current default event level, in no particular category, and
		/// without a code.
		/// 
		/// If <code>data</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="data">The data to be logged
		/// </param>
		public void  Log(System.Object data)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, null, data, null, null));
		}
		
		/// <summary>Logs an event with the specified data and default message,
		/// with the current default event level, in the specified category, and
		/// without a code.
		/// 
		/// If <code>data</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="data">The data to be logged
		/// @param category the category to assign to this event
		/// </param>
		public void  Log(System.Object data, System.String category)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, null, data, category, null));
		}
		
		/// <summary>Logs an event with the specified level and data and default message
		/// without a category and without a code.
		/// 
		/// If <code>data</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level to use for this event
		/// @param data The data to be logged
		/// </param>
		public void  Log(Level level, System.Object data)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, null, data, null, null));
		}
		
		/// <summary>Logs an event with the specified level and data and default message
		/// in the specified category and without a code.
		/// 
		/// If <code>data</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level to use for this event
		/// @param data The data to be logged
		/// @param category The category to assign to this event
		/// </param>
		public void  Log(Level level, System.Object data, System.String category)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, null, data, category, null));
		}
		
		/// <summary>Logs an event with the specified data and default message,
		/// with the current default event level, in the specified category, and
		/// with the specified code.
		/// 
		/// If <code>data</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="data">The data to be logged
		/// @param category The category to assign to this event
		/// </param>
		/// <param name="code">the code to interpret together with this event.
		/// </param>
		public void  Log(System.Object data, System.String category, System.String code)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, null, data, category, code));
		}
		/// @param id the unique identifier to be used for this event.
		public void  Log(System.Object data, System.String category, System.String code, System.String id)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(defaultEventLevel, null, data, category, code, id));
		}
		
		/// <summary>Logs an event with the specified level and data and default message
		/// in the specified category and with the specified code.
		/// 
		/// If <code>data</code> is <code>null</code>, the call will be void.
		/// 
		/// </summary>
		/// <param name="level">The level at which the event is logged
		/// @param data The data to be logged
		/// @param category The category to assign to this event
		/// </param>
		/// <param name="code">the code to interpret together with this event.
		/// </param>
		public void  Log(Level level, System.Object data, System.String category, System.String code)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, null, data, category, code));
		}
		/// <param name="id">the unique identifier to be used for this event.
		/// </param>
		public void  Log(Level level, System.Object data, System.String category, System.String code, System.String id)
		{
			if (data == null)
			{
				return ;
			}
			Log(new Event(level == null ? defaultEventLevel : level, null, data, category, code, id));
		}


		/// <summary>Logs an exception at the exception level and with
		/// a null category. This event does not have any code and is logged as an
		/// event directly into this logger.</summary>
		public void Log( System.Exception e )
		{
			if ( e == null )
			{
				return;
			}
			
			// The lock is taken here and again inside Log; monitor locks can be re-entered by the
			// same thread, so this does not block.
			if ( isExceptionAutoFlushEnabled == true )
			{
				// We must write out the exception immediately, no matter what
				lock ( monitor )
				{
					Log( new Event( Level.Exception, e.ToString(), null, null, null ) );
					// The flushing thread is woken only while the buffer is still below
					// bufferSize; beyond that Log wakes the thread itself when the buffer grows.
					if (isBufferingEnabled && bufferCount < bufferSize)
					{
                            try
                            {
                                // flushingThread is null while buffering has never been started;
                                // the empty catch keeps such a call from failing the log
                                // operation.
                                flushingThread.Awaken();
                            }
                            catch (Exception)
                            {
                            }
					}
				}
			}
			else
			{
				Log( new Event( Level.Exception, e.ToString(), null, null, null ) );
			}
		}
		
		/// <summary>Logs an exception at the exception level and with
		/// a null category and the specified ID. This event does not have any code and is logged as an
		/// event directly into this logger.</summary>
		public void  Log(System.Exception e, System.String id)
		{
			if ( e == null )
			{
				return;
			}
			
			if ( isExceptionAutoFlushEnabled == true )
			{
				// We must write out the exception immediately, no matter what
				lock ( monitor )
				{
					Log( new Event( Level.Exception, e.ToString(), null, null, null, id ) );
					if ( isBufferingEnabled && bufferCount < bufferSize )
					{
                            try
                            {
                                flushingThread.Awaken();
                            }
                            catch (Exception)
                            {
                            }
					}
				}
			}
			else
			{
				Log( new Event( Level.Exception, e.ToString(), null, null, null, id ) );
			}
		}

		/// <summary>A method within the logger exception handler framework that is
		/// used by a logger in order to save an exception, without interupting the
		/// running application. This method logs the event of the passed exception,
		/// once for each exception of a batch one.</summary>
		public void  Handle(LoggerException e)
		{
			if (e == null)
			{
				return ;
			}
			
			// Now log the exception event, needs to be thread safe in itself
            if (e.IsBatchException)
            {
                for (int k = 0; k < e.Exceptions.Length; k++)
                {
                    try
                    {
                        this.Log(e.Exceptions[k].Event);
                    }
                    catch (LoggerException ex)
                    {
                        // Failures of the handler are dropped so that handling an exception can
                        // never throw back into the logging code.
                        try
                        {
                            exceptionHandler.Handle(ex);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                return;
            }
            
            try
            {
                this.Log(e.Event);
            }
            catch (LoggerException ex)
            {
                try
                {
                    exceptionHandler.Handle(ex);
                }
                catch (Exception)
                {
                }
            }
		}
		
		/// <summary>Logs an event to the logger. Buffering loggers store the event in the
		/// buffer; other loggers write it out at once and pass it on to their children.
		/// Any failure is swallowed.
		/// </summary>
		public void  Log(Event _event)
		{
			// Every failure inside this method is swallowed, including the closed-logger exception
			// below, so a call to Log never throws to the application.
			try
			{
				// Locally ignored events
				if (_event.Level.Priority < level.Priority)
				{
					return ;
				}
				
				// Attach context to the event where needed
				if (isContextEnabled == true)
				{
					// Context is copied only when the event has none, so an event passed on to
					// children keeps the context captured by the first logger.
					if ( _event.Context == null)
					{
						_event.Context = Context.CurrentContext.Copy();
					}
				}
				
				// Locally filtered events
				if (filter != null)
				{
					try
					{
						if (!filter.Accepts(_event))
						{
							return ;
						}
					}
					catch (System.Exception)
					{
					}
				}
				
				lock (monitor)
				{
					// The closed check sits inside the lock so that it cannot race with Open or
					// Close changing isClosed.
					if (isClosed)
					{
						throw new System.ApplicationException("This logger is closed");
					}
					
					if (isBufferingEnabled)
					{
						// Events below bufferSize are only stored; the flushing thread writes them
						// at its next interval. Past bufferSize the event is still kept, up to
						// maximumBufferSize. After that it is dropped without a call to the
						// exception handler.
						if (bufferCount < bufferSize)
						{
							// If buffer has space, append the event without flushing or growing the buffer
							buffer[bufferCount++] = _event;
						}
						else if (bufferCount < maximumBufferSize)
						{
							// Case 1-- the buffer is full and has to grow
							if (bufferCount == buffer.Length)
							{
									// The buffer doubles in length only when every slot is used;
									// with the default size of 10000 it starts at 20000 slots and
									// grows to 40000, 80000 and so on, while events keep being
									// accepted until bufferCount reaches maximumBufferSize.
									Event[] largerBuffer = new Event[buffer.Length * 2];
									Array.Copy(buffer, 0, largerBuffer, 0, bufferCount);
									buffer = largerBuffer;

									buffer[bufferCount++] = _event;
									
									// increasing buffer occurred due to an overflow so awaken the FlushingThread
									// which will flush this logger as soon as the the monitor is released.
									flushingThread.Awaken();
							}
							// Case 2-- there is still room in the buffer
							else
							{
								buffer[bufferCount++] = _event;
							}
						}
						else
						{
							// Drop this event
							return ;
						}
					}
					else
					{
						// Assuming we are not buffering anything
						
						// Generate a new ID
						if (isIDGenerationEnabled == true)
						{
							if (_event.ID == null)
							{
								    // idRandom and its arrays are used only here, under monitor;
								    // flushIdRandom and its arrays serve the flush path, so the two
								    // paths never share scratch arrays.
								    idRandom.NextBytes(idBytes);
									// Inlining the converter: ~30% gain
									
									// 1 - octet
									idChars[0] = HEX_CHARS[idBytes[0] & 0x0F];
									idChars[1] = HEX_CHARS[(idBytes[0] >> 4) & 0x0F];
									
									// 2 - octet
									idChars[2] = HEX_CHARS[idBytes[1] & 0x0F];
									idChars[3] = HEX_CHARS[(idBytes[1] >> 4) & 0x0F];
									
									// 3 - octet
									idChars[4] = HEX_CHARS[idBytes[2] & 0x0F];
									idChars[5] = HEX_CHARS[(idBytes[2] >> 4) & 0x0F];
									
									// 4 - octet
									idChars[6] = HEX_CHARS[idBytes[3] & 0x0F];
									idChars[7] = HEX_CHARS[(idBytes[3] >> 4) & 0x0F];
									
									// 5 - octet
									idChars[8] = HEX_CHARS[idBytes[4] & 0x0F];
									idChars[9] = HEX_CHARS[(idBytes[4] >> 4) & 0x0F];
									
									// 6 - octet
									idChars[10] = HEX_CHARS[idBytes[5] & 0x0F];
									idChars[11] = HEX_CHARS[(idBytes[5] >> 4) & 0x0F];
									
									// 7 - octet
									idChars[12] = HEX_CHARS[idBytes[6] & 0x0F];
									idChars[13] = HEX_CHARS[(idBytes[6] >> 4) & 0x0F];
									
									// 8 - octet
									idChars[14] = HEX_CHARS[idBytes[7] & 0x0F];
									idChars[15] = HEX_CHARS[(idBytes[7] >> 4) & 0x0F];
									
									// 9 - octet
									idChars[16] = HEX_CHARS[idBytes[8] & 0x0F];
									idChars[17] = HEX_CHARS[(idBytes[8] >> 4) & 0x0F];
									
									// 10 - octet
									idChars[18] = HEX_CHARS[idBytes[9] & 0x0F];
									idChars[19] = HEX_CHARS[(idBytes[9] >> 4) & 0x0F];
									
									// 11 - octet
									idChars[20] = HEX_CHARS[idBytes[10] & 0x0F];
									idChars[21] = HEX_CHARS[(idBytes[10] >> 4) & 0x0F];

									// 12 - octet
									idChars[22] = HEX_CHARS[idBytes[11] & 0x0F];
									idChars[23] = HEX_CHARS[(idBytes[11] >> 4) & 0x0F];
									
									// 13 - octet
									idChars[24] = HEX_CHARS[idBytes[12] & 0x0F];
									idChars[25] = HEX_CHARS[(idBytes[12] >> 4) & 0x0F];
									
									// 14 - octet
									idChars[26] = HEX_CHARS[idBytes[13] & 0x0F];
									idChars[27] = HEX_CHARS[(idBytes[13] >> 4) & 0x0F];
									
									// 15 - octet
									idChars[28] = HEX_CHARS[idBytes[14] & 0x0F];
									idChars[29] = HEX_CHARS[(idBytes[14] >> 4) & 0x0F];

									// 16 - octet
									idChars[30] = HEX_CHARS[idBytes[15] & 0x0F];
									idChars[31] = HEX_CHARS[(idBytes[15] >> 4) & 0x0F];

                                    _event.ID = (new string( idChars ));
							}
						}
						
						// Write one event at a time
						
						// NOTE:
						// Child loggers are logged to while this monitor is held; every thread locks
						// a logger before its children, so the locking order is always the same.
						//
						try
						{
								Write( _event );
						}
						catch( System.Exception e )
						{
							exceptionHandler.Handle( new LoggerException( this, _event, e ) );
						}
								
						// Log a list of children
						if (childCount > 0)
						{
							lock (childMonitor)
							{
								// The monitor stays held: children are always locked after their parent.
									for (int j = 0; j < childCount; j++)
									{
                                        children[j].Log(_event);
									}
							}
						}
					}
                }
            }
            catch (Exception)
            {
            }
		}
		
		/// <summary>Opens (initializes) the logger.</summary>
		public void  Open()
		{
			lock (monitor)
			{
				if (!isClosed)
				{
					return ;
				}
				
				// Open fails before any state changes when no formatter is set, so the logger
				// stays closed and can be opened again after a formatter is assigned.
				if (eventFormatter == null)
				{
					throw new System.ApplicationException("No event formatter set-- cannot start");
				}
				
				eventFormatter.Initialize();
				
				try
				{
					// The exception handler is opened before this logger's resources, so it can
					// already handle failures raised while they are acquired.
					exceptionHandler.Open();
				}
				catch (System.Exception e)
				{
					throw new System.ApplicationException("Could not open exception handler", e);
				}

				// Perform any local resource acquisition
				AcquireResources();
				
				// Start the flushing thread
				if (isBufferingEnabled == true)
				{
					// A new flushing thread is created on every open, which is why
					// IsBufferingEnabled may only be changed while the logger is closed.
					flushingThread = new FlushingThread(this, autoFlushInterval);
				}
				
				// Must come before the children open() statement for some
				// ExceptionHandler to work correctly
				isClosed = false;
				
				// Open children loggers, if any
				lock (childMonitor)
				{
					// Children are opened while both monitor and childMonitor are held; an
					// exception from a child leaves this logger open.
					for (int j = 0; j < childCount; j++)
					{
                        children[j].Open();
                    }
                }
            }
		}
		
		/// <summary>Closes (finalizes) the logger.</summary>
		public void  Close()
		{
			lock (monitor)
			{
				if (isClosed)
				{
					return ;
				}
				
				// If a FlushingThread stop is needed, run it, otherwise a deadlock may occur
				if (isBufferingEnabled)
				{
					// The thread is stopped before the final flush so that it cannot start a flush
					// of its own while Close is flushing.
					flushingThread.Stop();
				}
				
				// Flush any queued events
				Flush();
				
				// Wait until our write cycle is finished, if any
				lock (writeBufferMonitor)
				{
					// Empty block
				}

				// Close any children, if any
				lock (childMonitor)
				{
					// A child that fails to close does not stop the other children from closing.
					for (int j = 0; j < childCount; j++)
					{
						try
						{
                            children[j].Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                try
                {
                    // Perform any clean up needed for the logger
                    ReleaseResources();
                }
                catch (Exception)
                {
                }
                
                // No new events are expected assuming ExceptionHandler
                // does not log to a logger. On the other hand, we must
                // not disallow the Handle method because hasClosed may
                // change to reflect the exception handler state
                
                if (isBufferingEnabled)
                {
                    // We wait until flush thread has flushed; the wait releases the monitor, so a
                    // flush the thread has already begun can take it and end.
                    while (flushingThread.IsRunning())
                    {
                        try
                        {
                            System.Threading.Monitor.Wait(monitor, 10);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                
                // Finilize the exception handler
                try
                {
                    // The handler is closed after the children, so failures while they close can
                    // still be handled.
                    exceptionHandler.Close();
                }
                catch (Exception)
                {
                }
                
                // Finilize the logger deregistration
                try
                {
                    // Closing also removes this logger from every registry it was registered in
                    // with RegisterAs.
                    Deregister();
                }
                catch (Exception)
                {
                }
                
                // Finally, make the logger unavailable
                isClosed = true;
            }
		}
		
		/// <summary>Determines whether the logger is open. Calls to <code>open</code> and
		/// <code>close</code> are thread-safe -- they wait for each other before execution.
		/// 
		/// </summary>
		/// <returns> True if the logger is open, or false if it is closed.
		/// </returns>
		public bool IsOpen
		{
			get
			{
				bool returnValue;
				
				lock (monitor)
				{
					returnValue = !isClosed;
				}
				return returnValue;
			}
		}
		
		/// <summary>Determines whether this logger buffers its output.</summary>
		public bool IsBufferingEnabled
		{
			get
			{
				bool returnValue;
				
				lock (monitor)
				{
					returnValue = isBufferingEnabled;
				}
				return returnValue;
			}
			
			set
			{
				lock (monitor)
				{
					// Changing buffering while the logger is open is refused, because the flushing
					// thread is created or left out only in Open.
					if (!isClosed)
					{
						throw new System.ApplicationException("Cannot set this property while the instance is running");
					}
					
					isBufferingEnabled = value;
				}
			}
		}
		
		/// <summary>Determines wheter this logger will automatically flush when logging exceptions. This
		/// flag overrides IsBufferingEnabled (i.e. when set to <code>true</code>, the buffer will be
		/// automatically flushed when an exception is logged.)
		/// 
		/// </summary>
		/// <summary>Applies to a buffering logger only.</summary>
		public bool IsExceptionAutoFlushEnabled
		{
			get
			{
				return isExceptionAutoFlushEnabled;
			}
			
			set
			{
				isExceptionAutoFlushEnabled = value;
			}
		}
		
		/// <summary>Determines wheter loggers will automatically flush when logging exceptions by default.
		/// 
		/// </summary>
		/// <summary>Applies to a buffering logger only.</summary>
		public static bool IsExceptionAutoFlushEnabledByDefault
		{
			get
			{
				return isExceptionAutoFlushEnabledByDefault;
			}
			
			set
			{
				isExceptionAutoFlushEnabledByDefault = value;
			}
		}
		
		/// <summary>Returns the buffer size of this logger.</summary>
		/// <summary>Sets the buffer size of this logger.</summary>
		/// <param name="buferSize">Specifies the buffer size to be set
		/// </param>
		public int BufferSize
		{
			get
			{
				return bufferSize;
			}
			
			set
			{
				// Set the buffering size to at least minimum
				int _bufferSize = System.Math.Max(value, MINIMUM_BUFFER_SIZE);
				
				lock (monitor)
				{
					// Pending events are written first because the buffer arrays are replaced
					// right after and would lose them.
					Flush();
					
					bufferSize = _bufferSize;
					buffer = new Event[bufferSize * 2];
					writeBuffer = new Event[buffer.Length];
					// maximumBufferSize is never allowed to fall below bufferSize.
					maximumBufferSize = System.Math.Max(maximumBufferSize, bufferSize);
				}
			}
		}
		
		/// <summary>Applies to a buffering logger only. Sets the maximum buffer size (when
		/// the maximum is reached, all further logged events will be dropped until the
		/// buffer is flushed.)
		/// </summary>
		public int MaximumBufferSize
		{
			get
			{
				return maximumBufferSize;
			}
			
			set
			{
				lock (monitor)
				{
					// Flush in case the new size is smaller than the current buffer.count
					Flush();
					// A value below bufferSize is raised to bufferSize, so the maximum can never
					// stop the buffer from filling up to its normal size.
					maximumBufferSize = System.Math.Max(value, bufferSize);
				}
			}
		}


		/// <summary>Applies to a buffering logger only. Gets the current number of events in this
		/// logger's buffer.
		/// </summary>
		public int BufferCount
		{
			get
			{
				int returnValue;
				
				lock (monitor)
				{
					returnValue = bufferCount;
				}
				return returnValue;
			}
		}
		
		/// <summary>Applies to a buffering logger only. Gets the current auto-flushing time for a buffering logger.</summary>
		/// <summary>Applies to a buffering logger only. Sets the current auto-flushing time for a
		/// buffering logger. This setting applies even if the buffering
		/// is disabled (and therefore mostly to the loggers with buffering).
		/// The value is in milliseconds.
		/// </summary>
		/// <param name="interval">If the value is smaller than 1000, it will be overwritten
		/// with 1000.
		/// </param>
		public int AutoFlushInterval
		{
			get
			{
				int returnValue;
				
				lock (monitor)
				{
					returnValue = autoFlushInterval;
				}
				return returnValue;
			}
			
			set
			{
				// Values below 1000 ms become 1000 ms.
				int _autoFlushInterval = System.Math.Max(value, MINIMUM_AUTO_FLUSH_INTERVAL);
				
				lock (monitor)
				{
					autoFlushInterval = _autoFlushInterval;
					
					if (!isClosed && isBufferingEnabled)
					{
						// The new interval only takes effect in the thread's next wait. When the
						// interval is shortened, pending events are flushed now instead of waiting
						// out the old, longer interval.
						int oldInterval = flushingThread.FlushInterval;
						
						// First set the new flush interval
						flushingThread.FlushInterval = _autoFlushInterval;
						
						// Reset the autoflush if it has been reduced
						if (oldInterval > _autoFlushInterval)
						{
							Flush();
						}
					}
				}
			}
		}
		
		/// <summary> Writes buffered events, if any.</summary>
		public void  Flush()
		{
			lock (monitor)
			{
				// Check this operation is valid
				if (isClosed || bufferCount == 0)
				{
					return ;
				}
				
				lock (writeBufferMonitor)
				{
					// Swap temporarily buffers and clear them (writeBuffer must first be checked and resized if needed)
					if (writeBuffer == null || writeBuffer.Length > bufferSize)
					{
						writeBuffer = new Event[bufferSize];
					}
					
					// The two arrays trade places so new events can go into an empty buffer while
					// the old contents are written from writeBuffer. The write cycle itself stays
					// under writeBufferMonitor, so Close can wait for it by taking that lock.
					tempBuffer = writeBuffer;
					writeBuffer = buffer;
					writeBufferCount = bufferCount;
					
					buffer = tempBuffer;
					// The whole array is cleared, not just the used part, because it may still
					// hold references from the cycle before.
					Array.Clear(buffer, 0, buffer.Length);
					bufferCount = 0;
					
					tempBuffer = null;
					
					// Write content, then clear the buffer
					{
						// Generate new event ids
						Event _event;
						int k;
						
						if (isIDGenerationEnabled)
						{
							for (k = 0; k < writeBufferCount; k++)
							{
								_event = writeBuffer[k];
								
								if (_event.ID == null)
								{
									// IDs are only generated for events that arrive without one,
									// so an ID passed by the caller is kept.
									flushIdRandom.NextBytes(flushIdBytes);
									// Inlining the converter: ~30% gain
									// 1 - octet
									flushIdChars[0] = HEX_CHARS[flushIdBytes[0] & 0x0F];
									flushIdChars[1] = HEX_CHARS[(flushIdBytes[0] >> 4) & 0x0F];
									
									// 2 - octet
									flushIdChars[2] = HEX_CHARS[flushIdBytes[1] & 0x0F];
									flushIdChars[3] = HEX_CHARS[(flushIdBytes[1] >> 4) & 0x0F];
									
									// 3 - octet
									flushIdChars[4] = HEX_CHARS[flushIdBytes[2] & 0x0F];
									flushIdChars[5] = HEX_CHARS[(flushIdBytes[2] >> 4) & 0x0F];
									
									// 4 - octet
									flushIdChars[6] = HEX_CHARS[flushIdBytes[3] & 0x0F];
									flushIdChars[7] = HEX_CHARS[(flushIdBytes[3] >> 4) & 0x0F];
									
									// 5 - octet
									flushIdChars[8] = HEX_CHARS[flushIdBytes[4] & 0x0F];
									flushIdChars[9] = HEX_CHARS[(flushIdBytes[4] >> 4) & 0x0F];
									
									// 6 - octet
									flushIdChars[10] = HEX_CHARS[flushIdBytes[5] & 0x0F];
									flushIdChars[11] = HEX_CHARS[(flushIdBytes[5] >> 4) & 0x0F];
									
									// 7 - octet
									flushIdChars[12] = HEX_CHARS[flushIdBytes[6] & 0x0F];
									flushIdChars[13] = HEX_CHARS[(flushIdBytes[6] >> 4) & 0x0F];
									
									// 8 - octet
									flushIdChars[14] = HEX_CHARS[flushIdBytes[7] & 0x0F];
									flushIdChars[15] = HEX_CHARS[(flushIdBytes[7] >> 4) & 0x0F];
									
									// 9 - octet
									flushIdChars[16] = HEX_CHARS[flushIdBytes[8] & 0x0F];
									flushIdChars[17] = HEX_CHARS[(flushIdBytes[8] >> 4) & 0x0F];
									
									// 10 - octet
									flushIdChars[18] = HEX_CHARS[flushIdBytes[9] & 0x0F];
									flushIdChars[19] = HEX_CHARS[(flushIdBytes[9] >> 4) & 0x0F];
									
									// 11 - octet
									flushIdChars[20] = HEX_CHARS[flushIdBytes[10] & 0x0F];
									flushIdChars[21] = HEX_CHARS[(flushIdBytes[10] >> 4) & 0x0F];
									
									// 12 - octet
									flushIdChars[22] = HEX_CHARS[flushIdBytes[11] & 0x0F];
									flushIdChars[23] = HEX_CHARS[(flushIdBytes[11] >> 4) & 0x0F];
									
									// 13 - octet
									flushIdChars[24] = HEX_CHARS[flushIdBytes[12] & 0x0F];
									flushIdChars[25] = HEX_CHARS[(flushIdBytes[12] >> 4) & 0x0F];
									
									// 14 - octet
									flushIdChars[26] = HEX_CHARS[flushIdBytes[13] & 0x0F];
									flushIdChars[27] = HEX_CHARS[(flushIdBytes[13] >> 4) & 0x0F];
									
									// 15 - octet
									flushIdChars[28] = HEX_CHARS[flushIdBytes[14] & 0x0F];
									flushIdChars[29] = HEX_CHARS[(flushIdBytes[14] >> 4) & 0x0F];

									// 16 - octet
									flushIdChars[30] = HEX_CHARS[flushIdBytes[15] & 0x0F];
									flushIdChars[31] = HEX_CHARS[(flushIdBytes[15] >> 4) & 0x0F];

                                    _event.ID = (new string( flushIdChars ));
								}
							}
						}
						
						try
						{
							Write(writeBuffer, writeBufferCount);
						}
						catch (LoggerException e)
						{
							try
							{
								exceptionHandler.Handle(e);
							}
							catch (System.Exception)
							{
							}
						}
						
						// Log a list of children
						if (childCount > 0)
						{
							lock (childMonitor)
							{
								// The monitor stays held: children are always locked after their parent.
								{
									for (int j = 0; j < childCount; j++)
									{
										children[j].Log(writeBuffer, writeBufferCount);
                                    }
                                }
							}
						}
						
						// Clear the buffer
						System.Array.Clear(writeBuffer, 0, writeBufferCount);
						writeBufferCount = 0;
					}
				}
			}
		}
		
		
		/// <summary>Log events to the child loggers. Not thread-safe.</summary>
		private void  Log(Event[] writeBuffer, int writeBufferCount)
		{
			// Remove filtered events
			Event[] accepted = new Event[writeBufferCount];
			Event _event;
			int index = 0;
			// The filter is read once into a local so that a filter swapped in during the loop
			// cannot apply to only part of the events.
			Filter theFilter = filter;
			
			lock (monitor)
			{
				// ID generation code duplicated for lack of polymorphism
				if (isIDGenerationEnabled)
				{
					if (theFilter == null)
					{
						for (int j = 0; j < writeBufferCount; j++)
						{
							_event = writeBuffer[j];
							
							// Events are checked against this logger's own level again, because
							// the parent's level may let through events that this child rejects.
							if (_event.Level.Priority >= level.Priority)
							{
								if (_event.ID == null)
								{
                                        flushIdRandom.NextBytes( flushIdBytes );
									// Inlining the converter: ~30% gain
										// 1 - octet
										flushIdChars[0] = HEX_CHARS[flushIdBytes[0] & 0x0F];
										flushIdChars[1] = HEX_CHARS[(flushIdBytes[0] >> 4) & 0x0F];
										
										// 2 - octet
										flushIdChars[2] = HEX_CHARS[flushIdBytes[1] & 0x0F];
										flushIdChars[3] = HEX_CHARS[(flushIdBytes[1] >> 4) & 0x0F];
										
										// 3 - octet
										flushIdChars[4] = HEX_CHARS[flushIdBytes[2] & 0x0F];
										flushIdChars[5] = HEX_CHARS[(flushIdBytes[2] >> 4) & 0x0F];
										
										// 4 - octet
										flushIdChars[6] = HEX_CHARS[flushIdBytes[3] & 0x0F];
										flushIdChars[7] = HEX_CHARS[(flushIdBytes[3] >> 4) & 0x0F];
										
										// 5 - octet
										flushIdChars[8] = HEX_CHARS[flushIdBytes[4] & 0x0F];
										flushIdChars[9] = HEX_CHARS[(flushIdBytes[4] >> 4) & 0x0F];
										
										// 6 - octet
										flushIdChars[10] = HEX_CHARS[flushIdBytes[5] & 0x0F];
										flushIdChars[11] = HEX_CHARS[(flushIdBytes[5] >> 4) & 0x0F];
										
										// 7 - octet
										flushIdChars[12] = HEX_CHARS[flushIdBytes[6] & 0x0F];
										flushIdChars[13] = HEX_CHARS[(flushIdBytes[6] >> 4) & 0x0F];
										
										// 8 - octet
										flushIdChars[14] = HEX_CHARS[flushIdBytes[7] & 0x0F];
										flushIdChars[15] = HEX_CHARS[(flushIdBytes[7] >> 4) & 0x0F];
										
										// 9 - octet
										flushIdChars[16] = HEX_CHARS[flushIdBytes[8] & 0x0F];
										flushIdChars[17] = HEX_CHARS[(flushIdBytes[8] >> 4) & 0x0F];
										
										// 10 - octet
										flushIdChars[18] = HEX_CHARS[flushIdBytes[9] & 0x0F];
										flushIdChars[19] = HEX_CHARS[(flushIdBytes[9] >> 4) & 0x0F];
										
										// 11 - octet
										flushIdChars[20] = HEX_CHARS[flushIdBytes[10] & 0x0F];
										flushIdChars[21] = HEX_CHARS[(flushIdBytes[10] >> 4) & 0x0F];

										// 12 - octet
										flushIdChars[22] = HEX_CHARS[flushIdBytes[11] & 0x0F];
										flushIdChars[23] = HEX_CHARS[(flushIdBytes[11] >> 4) & 0x0F];
										
										// 13 - octet
										flushIdChars[24] = HEX_CHARS[flushIdBytes[12] & 0x0F];
										flushIdChars[25] = HEX_CHARS[(flushIdBytes[12] >> 4) & 0x0F];
										
										// 14 - octet
										flushIdChars[26] = HEX_CHARS[flushIdBytes[13] & 0x0F];
										flushIdChars[27] = HEX_CHARS[(flushIdBytes[13] >> 4) & 0x0F];
										
										// 15 - octet
										flushIdChars[28] = HEX_CHARS[flushIdBytes[14] & 0x0F];
										flushIdChars[29] = HEX_CHARS[(flushIdBytes[14] >> 4) & 0x0F];

										// 16 - octet
										flushIdChars[30] = HEX_CHARS[flushIdBytes[15] & 0x0F];
										flushIdChars[31] = HEX_CHARS[(flushIdBytes[15] >> 4) & 0x0F];

                                        _event.ID = (new string(flushIdChars));
								}
								
								accepted[index++] = _event;
							}
						}
					}
					else
					{
						for (int j = 0; j < writeBufferCount; j++)
						{
							_event = writeBuffer[j];
							
							if (_event.Level.Priority >= level.Priority)
							{
								if (_event.ID == null)
								{
                                    flushIdRandom.NextBytes(flushIdBytes);
									// Inlining the converter: ~30% gain
									// 1 - octet
									flushIdChars[0] = HEX_CHARS[flushIdBytes[0] & 0x0F];
									flushIdChars[1] = HEX_CHARS[(flushIdBytes[0] >> 4) & 0x0F];
									
									// 2 - octet
									flushIdChars[2] = HEX_CHARS[flushIdBytes[1] & 0x0F];
									flushIdChars[3] = HEX_CHARS[(flushIdBytes[1] >> 4) & 0x0F];
									
									// 3 - octet
									flushIdChars[4] = HEX_CHARS[flushIdBytes[2] & 0x0F];
									flushIdChars[5] = HEX_CHARS[(flushIdBytes[2] >> 4) & 0x0F];
									
									// 4 - octet
									flushIdChars[6] = HEX_CHARS[flushIdBytes[3] & 0x0F];
									flushIdChars[7] = HEX_CHARS[(flushIdBytes[3] >> 4) & 0x0F];
									
									// 5 - octet
									flushIdChars[8] = HEX_CHARS[flushIdBytes[4] & 0x0F];
									flushIdChars[9] = HEX_CHARS[(flushIdBytes[4] >> 4) & 0x0F];
									
									// 6 - octet
									flushIdChars[10] = HEX_CHARS[flushIdBytes[5] & 0x0F];
									flushIdChars[11] = HEX_CHARS[(flushIdBytes[5] >> 4) & 0x0F];
									
									// 7 - octet
									flushIdChars[12] = HEX_CHARS[flushIdBytes[6] & 0x0F];
									flushIdChars[13] = HEX_CHARS[(flushIdBytes[6] >> 4) & 0x0F];
									
									// 8 - octet
									flushIdChars[14] = HEX_CHARS[flushIdBytes[7] & 0x0F];
									flushIdChars[15] = HEX_CHARS[(flushIdBytes[7] >> 4) & 0x0F];
									
									// 9 - octet
									flushIdChars[16] = HEX_CHARS[flushIdBytes[8] & 0x0F];
									flushIdChars[17] = HEX_CHARS[(flushIdBytes[8] >> 4) & 0x0F];
									
									// 10 - octet
									flushIdChars[18] = HEX_CHARS[flushIdBytes[9] & 0x0F];
									flushIdChars[19] = HEX_CHARS[(flushIdBytes[9] >> 4) & 0x0F];
									
									// 11 - octet
									flushIdChars[20] = HEX_CHARS[flushIdBytes[10] & 0x0F];
									flushIdChars[21] = HEX_CHARS[(flushIdBytes[10] >> 4) & 0x0F];

									// 12 - octet
									flushIdChars[22] = HEX_CHARS[flushIdBytes[11] & 0x0F];
									flushIdChars[23] = HEX_CHARS[(flushIdBytes[11] >> 4) & 0x0F];
									
									// 13 - octet
									flushIdChars[24] = HEX_CHARS[flushIdBytes[12] & 0x0F];
									flushIdChars[25] = HEX_CHARS[(flushIdBytes[12] >> 4) & 0x0F];
									
									// 14 - octet
									flushIdChars[26] = HEX_CHARS[flushIdBytes[13] & 0x0F];
									flushIdChars[27] = HEX_CHARS[(flushIdBytes[13] >> 4) & 0x0F];
									
									// 15 - octet
									flushIdChars[28] = HEX_CHARS[flushIdBytes[14] & 0x0F];
									flushIdChars[29] = HEX_CHARS[(flushIdBytes[14] >> 4) & 0x0F];

									// 16 - octet
									flushIdChars[30] = HEX_CHARS[flushIdBytes[15] & 0x0F];
									flushIdChars[31] = HEX_CHARS[(flushIdBytes[15] >> 4) & 0x0F];

                                    _event.ID = (new string(flushIdChars));
								}
								
								try
								{
									if (theFilter.Accepts(_event) == true)
									{
										accepted[index++] = _event;
									}
								}
								catch (System.Exception)
								{
									// A failing filter lets the event pass
									accepted[index++] = _event;
								}
							}
						}
					}
				}
				else
				{
					// Pick  only events of the required level
					if (theFilter == null)
					{
						for (int j = 0; j < writeBufferCount; j++)
						{
							_event = writeBuffer[j];
							
							if (_event.Level.Priority >= level.Priority)
							{
								accepted[index++] = _event;
							}
						}
					}
					else
					{
						for (int j = 0; j < writeBufferCount; j++)
						{
							_event = writeBuffer[j];
							
							if (_event.Level.Priority >= level.Priority)
							{
								try
								{
									if (theFilter.Accepts(_event) == true)
									{
										accepted[index++] = _event;
									}
								}
								catch (System.Exception)
								{
									// A failing filter lets the event pass
									accepted[index++] = _event;
								}
							}
						}
					}
				}
				
				if (index > 0)
				{
					try
					{
						Write(accepted, index);
					}
					catch (LoggerException e)
					{
						exceptionHandler.Handle(e);
					}
					
					// Log a list of children
					lock (childMonitor)
					{
						// The monitor stays held: children are always locked after their parent.
						{
							for (int j = 0; j < childCount; j++)
							{
								children[j].Log(accepted, index);
                            }
                        }
                    }
                }
            }
        }
		
		
		private class FlushingThread
		{
			private System.Threading.Thread thread;
			private Logger logger;
			private int flushInterval;
			/// <summary>
			/// Set only by Stop; once true it is never reset, so a stopped thread cannot be
			/// restarted and a new FlushingThread is needed.
			/// </summary>
			private bool interrupted = false;
            private object monitor = new object();
			private bool running = true;
			
			public FlushingThread(Logger _logger, int _flushInterval)
			{
				this.logger = _logger;
                flushInterval = _flushInterval;
				
				// Start the thread running in the background
				thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
				thread.IsBackground = true;
				// The thread starts at once and runs until Stop is called, even while the buffer
				// is empty.
				thread.Start();
			}
			
			/// <summary> Gets or sets the flushing thread refresh interval. The value is in milliseconds.</summary>
			public int FlushInterval
			{
				get
				{
					return flushInterval;
				}
				
				set
				{
					flushInterval = value;
				}
			}
			
			/// <summary> Stops this thread. If the it is running, awakens it so the termination
			/// can take place asap.
			/// 
			/// </summary>
			public void  Stop()
			{
				lock (monitor)
				{
					// A second Stop returns without pulsing, so calling Stop from both Close and
					// the finalizer is harmless.
					if (interrupted)
					{
						// Don't attempt waking up a lost thread
						return ;
					}
					else
					{
						interrupted = true;
						System.Threading.Monitor.Pulse(monitor);
					}
				}
			}
			
			/// <summary> Determines if the thread is running; a thread ended by the runtime at exit is not.</summary>
			public bool IsRunning()
			{
				return running && thread.IsAlive;
			}
			
			/// <summary> Awakens the flusher thread if the flushing interval is a large
			/// quantity, or when the logging buffer must be kept empty.
			/// 
			/// </summary>
			public void  Awaken()
			{
				lock (monitor)
				{
					try
					{
						System.Threading.Monitor.Pulse(monitor);
					}
					catch (System.Exception)
					{
						// Can ignore
					}
				}
			}
			
			/// <summary>Thread's main body</summary>
			private void  Run()
			{
				// The loop runs until Stop sets interrupted; Awaken and Stop both pulse the
				// monitor to cut the wait short.
				while (!interrupted)
				{
					// No point spinning if nothing is being done
					try
					{
						lock (monitor)
						{
							// The wait ends either after flushInterval ms or when the monitor is
							// pulsed, so each pass flushes at most once per interval unless it is
							// woken.
							System.Threading.Monitor.Wait(monitor, flushInterval);
						}
					}
					catch (System.Exception)
					{
					} // Interrupted, go flush
					
					// Allows to do things in deferred manner in this object
					// with a potentially long period between the interruptions
					if (interrupted != true)
					{
						try
						{
							// Flush the buffer, no matter empty or not.
							logger.Flush();
						}
						catch (System.Exception e)
						{
							// A failing flush is only printed, so the thread keeps running and
							// tries again at the next interval.
							System.Console.Out.WriteLine(e);
						}
					}
				}
				
				// There may be something in the buffers we couldn't write at this point
				// Check out the parent's close() and flush() methods :-)
				
				running = false;
			}
			~FlushingThread()
			{
				// Stopping from the finalizer ends the loop when the FlushingThread object is
				// collected.
				Stop();
			}
		}
		
		/// <summary>Acquires resources needed by a specific logger type. Called from
		/// <code>Open</code>; does nothing by default.
		/// 
		/// <p>Note: The method must leave the logger untouched in case of exception.
		/// 
		/// </summary>
		/// <exception cref=""> ApplicationException if anything goes wrong. Just clean up within the open() allocations, the
		/// rethrow the same exception or wrap this one in a new one
		/// </exception>
		protected virtual void  AcquireResources()
		{
		}
		
		/// <summary>Release any resources that are to be released when the Logger is closed.
		/// Does nothing by default. Exceptions thrown from here are ignored by <code>Close</code>.
		/// </summary>
		protected virtual void  ReleaseResources()
		{
		}
		
		/// <summary>Logs the first <code>length</code> of the specified events, one at a time.
		/// <p>This method is not required to clear the buffer after logging.
		/// An event that fails to be written is passed to the exception handler.
		/// 
		/// </summary>
		/// <param name="events">The events to log
		/// </param>
		/// <param name="length">The number of events to log
		/// </param>
		protected virtual void  Write(Event[] events, int length)
		{
			// Each event is written separately so that one failing event is reported and the rest
			// are still written.
			for (int j = 0; j < length; j++)
			{
				try
				{
					Write(events[j]);
				}
				catch (System.Exception e)
				{
					exceptionHandler.Handle(new LoggerException(this, events[j], e));
				}
			}
		}

		abstract protected void Write( Event _event );

		/// <summary>
		/// Closing in the finalizer flushes buffered events and releases resources when the
		/// application never calls Close; all exceptions are swallowed because a finalizer must not
		/// throw.
		/// </summary>
		~Logger()
		{
			try
			{
				Close();
			}
			catch
			{
			}
		}

	}
}
