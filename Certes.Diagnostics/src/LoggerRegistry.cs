using System;
using System.Collections ;
using Certes.Diagnostics ;

namespace Certes.Diagnostics 
{

	/// <summary>
	/// Registry of all loggers for a particular system. 
	/// 
	/// Use the appropriate method ( <see cref="LoggerRegistry.AddLogger" />,
	///  <see cref="LoggerRegistry.RemoveLogger(string)" />, 
	/// <see cref="LoggerRegistry.RemoveLogger(Logger)" />, <see cref="LoggerRegistry.GetLogger(string)" />, <see cref="LoggerRegistry.Loggers" />, 
	/// <see cref="LoggerRegistry.LoggerNames" />) to add, remove, or access loggers in the registry. 
	/// 
	/// You may also obtain a copy of the logger registry by calling the <see cref="Logging.GetLoggerRegistry" /> method.
	/// 
	/// There is only one instance of LoggerRegistry in the Logging system, the default instance. 
	/// </summary>
	public class LoggerRegistry 
	{
        #region Fields

        /// <summary>
		/// Whether or not loggers are accessed/added in a case sensitive manner
		/// </summary>
		private bool isCaseSensitive ;
	
		/// <summary>
		/// Hashtable of all loggers.
		/// </summary>
		private Hashtable loggers ;
	
		/// <summary>
		/// Array of loggers. This is obtained from the loggers hashtable when
		/// the clients access loggers, by calling the getLoggers method.
		/// </summary>
		private Logger[] loggersArray ;
	
		/// <summary>
		/// Array of logger names. This is obtained from the loggers hashtable when
		/// the clients access logger names, by calling the getLoggerNames method.
		/// </summary>
		private string[] loggerNamesArray ;
	
		/// <summary>
		/// Monitor object, to lock on when modifying the 
		/// loggers hastable
		/// </summary>
		private object monitor ;

		#endregion

		#region Properties (Other methods and properties)

        /// <summary>
		/// Creates a new LoggerRegistry instance
		/// </summary>
		public LoggerRegistry() 
		{
			isCaseSensitive = false ;
			loggers = new Hashtable (1000 /* arbitrary initial capacity */);
			loggersArray = new Logger [0] ;
			loggerNamesArray = new String[0] ;
			monitor = new object () ;
		}
	
		/// <summary>
		/// Specifies whether logger names are to be considered in a case-sensitive manner.
		/// </summary>
		public bool IsCaseSensitive {
			set {
				isCaseSensitive = value ;
			}
			get {
				return isCaseSensitive ;
			}
		}
	
		/// <summary>
		/// Registers the specified logger under the specified name. An exception is thrown if a logger of the specified name 
		/// already exists in the registry.
		/// </summary>
		/// <param name="name">name of the logger to be registered</param>
		/// <param name="logger">logger to be registered</param>
		/// <exception cref="ArgumentNullException">name and/or logger are <code>null</code></exception>
		public void AddLogger(string name, Logger logger) 
		{
			if (name == null || logger == null) 
			{
				throw new ArgumentNullException () ;
			}
			// Names are trimmed and, unless case-sensitive, lower-cased, so " Main " and "main"
			// refer to the same entry.
			name = name.Trim () ;
			// Changing IsCaseSensitive after registering loggers can make names stored under the
			// other rule unreachable by lookup.
			if (!isCaseSensitive) 
			{
				name = name.ToLower () ;
			}
		
			lock (monitor) 
			{
				if (loggers.ContainsKey (name)) 
				{
					throw new ApplicationException ("A logger is already registered with the name '" + name + '\'') ;
				}
				loggers.Add (name, logger) ;
				// Dropping the cached arrays makes the next Loggers or LoggerNames read rebuild
				// them.
				loggersArray = null ;
				loggerNamesArray = null ;
			}
		}
	
		/// <summary>
		/// Deregisters the logger registered with the specified name.
		/// </summary>
		/// <param name="name">name of the logger to be removed from the registry</param>
		/// <exception cref="ArgumentNullException">name is <code>null</code></exception>
		public void RemoveLogger(string name) {
			if (name == null) 
			{
				throw new ArgumentNullException () ;
			}
			name = name.Trim () ;
			if (!isCaseSensitive) 
			{
				name = name.ToLower () ;
			}
		
			lock (monitor) 
			{
				// Removing an unknown name does nothing.
				loggers.Remove (name) ;
				loggersArray = null ;
				loggerNamesArray = null ;
			}
		}

		/// <summary>
		/// Removes all registered loggers in the registry that are referenced by the speciifed logger.
		/// </summary>
		/// <param name="logger">logger to be removed from the registry</param>
		public void RemoveLogger(Logger logger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException ();
			}
			// Keys are collected first and removed afterwards because the hashtable cannot be
			// modified while its keys are enumerated.
			ArrayList keysToRemove = new ArrayList (20);
			lock (monitor)
			{
				// Find out all keys that map to this logger
				IEnumerator keys = loggers.Keys.GetEnumerator ();
				while (keys.MoveNext ())
				{
					string name = (String) keys.Current;
					// Reference comparison, so only entries holding this exact instance are
					// removed; one logger may be registered under several names.
					if (loggers [name] == logger)
					{
						keysToRemove.Add (name);
					}
				}
				// Remove the entries corresponding to those keys
				for (int i = keysToRemove.Count - 1; i >= 0; i--)
				{
					loggers.Remove (keysToRemove [i]);
				}
				loggersArray = null;
				loggerNamesArray = null;
			}
		}
	
		/// <summary>
		/// Gets the logger with the specified name.
		/// </summary>
		/// <param name="name">name of the logger to be retrieved (<see cref="System.String" />)</param>
		/// <returns>Logger (<see cref="Certes.Diagnostics.Logger" />)</returns>
		/// <exception cref="ArgumentNullException">name is <code>null</code></exception>
		/// <exception cref="ApplicationException">No logger of the specified name exists in the registry</exception>
		public Logger GetLogger(string name) 
		{	
			if (name == null) 
			{
				throw new ArgumentNullException () ;
			}
			name = name.Trim () ;
			if (!isCaseSensitive) 
			{
				name = name.ToLower () ;
			}

			Logger logger ;
		
			lock (monitor) 
			{
				logger = (Logger) loggers [name] ;
			}
			// A missing name throws rather than returning null.
			if (logger == null) 
			{
				throw new ApplicationException ("No logger is registered with the name '" + name + '\'') ;
			}
		
			return logger ;
		}

		/// <summary>
		/// Gets all the <c>Logger</c>s in this registry. The logger array returned from this method is always a clone
		/// of the actual internal logger array.
		/// </summary>
		public Logger[] Loggers {
			get {
				lock (monitor) 
				{
					// The cache is built lazily after any change and reused until the next one.
					if (loggersArray == null) 
					{
						int numLoggers = loggers.Values.Count ;
						loggersArray = new Logger [numLoggers] ;
						loggers.Values.CopyTo (loggersArray, 0) ;
					}
					// Callers get a copy so they cannot change the cached array.
					Logger[] result = new Logger [loggersArray.Length] ;
					Array.Copy (loggersArray, 0, result, 0, loggersArray.Length) ;
					return result ;
				}
			}
		}
	
		/// <summary>
		/// Gets the names of all the loggers in this registry, sorted alphabetically.
		/// The array returned from this method is always a clone of the actual internal
		/// logger names array.
		/// </summary>
		public string[] LoggerNames {
			get {
				lock (monitor) 
				{
					if (loggerNamesArray == null) 
					{
						int numLoggerNames = loggers.Keys.Count ;
						loggerNamesArray = new string [numLoggerNames] ;
						loggers.Keys.CopyTo (loggerNamesArray, 0) ;
						// Names are sorted once when the cache is built.
						Array.Sort (loggerNamesArray) ;
					}
					string[] result = new string [loggerNamesArray.Length] ;
					Array.Copy (loggerNamesArray, 0, result, 0, loggerNamesArray.Length) ;
					return result ;
				}
			}
		}
	
		/// <summary>
		/// Clears the logger registry.
		/// </summary>
		public void Clear() 
		{
			lock (monitor) 
			{
				loggers.Clear();
				loggersArray = null;
				loggerNamesArray = null;
			}
		}
	
		/// <summary>
		/// Closes all the loggers in this registry and cleans up the registry as well.
		/// </summary>
		public void Close() 
		{
			lock (monitor) 
			{
				// A copy is walked, because each closing logger deregisters itself from this table.
				IEnumerator allLoggers = new ArrayList (loggers.Values).GetEnumerator() ;
				while (allLoggers.MoveNext()) 
				{
					Logger logger = (Logger) allLoggers.Current ;
					try 
					{
						logger.Close() ;
					} 
					catch (Exception) 
					{
						// ignore.
					}
				}
				loggers.Clear();
				loggersArray = null;
				loggerNamesArray = null;
			}
		}
		
		/// <summary>
		/// Gets the default logger registry that is in use by the current <c>Logging</c> system.
		/// </summary>
		public static LoggerRegistry DefaultInstance {
			get {
			
				return defaultInstance ;
			}
		}
	
		#endregion

		/// <summary>
		/// Created once when the class is first used; this is the shared registry returned by
		/// DefaultInstance.
		/// </summary>
		private static LoggerRegistry defaultInstance = new LoggerRegistry () ;
	}

}
