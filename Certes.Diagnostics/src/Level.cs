using System;
using System.Collections ;

namespace Certes.Diagnostics 
{
	/// <summary>
	/// <p>Defines the levels used by the Diagnostics system. <c>Level</c> implements <c>System.Object</c> and 
	/// <c>System.IComparable</c>. You can create custom levels in addition to the predefined levels; to do this, 
	/// define the priority and name of the level. You also can define a numeric ID for each level, which is used by 
	/// loggers for storage-specific purposes (for example, database row IDs). If you do not define a value for the 
	/// ID property, an ID will be automatically generated.</p>
	/// 
	/// <p>Defining a custom level "colors", for example, means that only events with a "colors" level or 
	/// higher in severity are logged:</p>
	/// 
	/// <p>
	/// <c>Level colors;</c><br/>
	/// ....<br/>
	/// <c>colors = Level.CreateLevel(7500, "Colors");</c><br/>
	/// </p>
	/// 
	/// The colors "Level" is created in the above example with a priority of 7500. The priority value can be used by 
	/// clients to write log statements that place appropriate priority on the log statements, thus helping to 
	/// selectively display log statements.
	/// 
	/// Level defines the following predefined levels (listed in descending importance): "Exception", "Warning", 
	/// "Info", "Config", "Verbose", and "Debug" (there is also a level "All", used to log all levels, and a level, 
	/// "None", to specify that no events are logged). For flexibility, users can define their own level, which can 
	/// be referenced in the configuration file. The priority values of the predefined levels are:

	/// <list type="table">
	///		<listheader>
	///			<term>Level Name</term>
	///			<term>Priority</term>
	///			<term>ID</term>
	///			<description>Description</description>
	///		</listheader>
	///		<item>
	///			<term>Level.Debug</term>
	///			<description>1</description>
	///			<description>1</description>
	///			<description>Severity is not specified. Used only for debugging applications.</description>
	///		</item>
	///		<item>
	///			<term>Level.Verbose</term>
	///			<description>8</description>
	///			<description>2</description>
	///			<description>Provides expanded information (for example, stack trace) about an error.</description>
	///		</item>
	///		<item>
	///			<term>Level.Config</term>
	///			<description>64</description>
	///			<description>3</description>
	///			<description>Provides more detailed than usual information to determine the state of the system.</description>
	///		</item>
	///		<item>
	///			<term>Level.Info</term>
	///			<description>512</description>
	///			<description>4</description>
	///			<description>Provides useful state information about the running system.</description>
	///		</item>
	///		<item>
	///			<term>Level.Warning</term>
	///			<description>4096</description>
	///			<description>5</description>
	///			<description>Provides information for warnings and non-fatal errors.</description>
	///		</item>
	///		<item>
	///			<term>Level.Exception</term>
	///			<description>32768</description>
	///			<description>6</description>
	///			<description>Provides information for recoverable errors.</description>
	///		</item>
	///		<item>
	///			<term>Level.All</term>
	///			<description>Int32.MinValue</description>
	///			<description>7</description>
	///			<description>Log all levels</description>
	///		</item>
	///		<item>
	///			<term>Level.None</term>
	///			<description>Int32.MaxValue</description>
	///			<description>8</description>
	///			<description>Logs will not be sent for any levels</description>
	///		</item>
	/// </list>
	/// </summary>
	public sealed class Level : IComparable {

		#region Private fields

        // It should contain only alphanumeric characters, and underscores and dashes.
		private const string ACCEPTABLE_NAME_CHARACTERS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_-" ;
	
		// Blank string
		private const string BLANK_STRING = "" ;

		#endregion

		#region Internal static fields

		/// <summary>
		/// Internal hash table of all levels and their priority values
		/// </summary>
		private static Hashtable levelPrioritiesMap = new Hashtable(50) ;

		/// <summary>
		/// Internal hash table of all levels and their names
		/// </summary>
		private static Hashtable levelNamesMap = new Hashtable(50);

		/// <summary>
		/// Internal hash table of all levels and their IDs
		/// </summary>
		private static Hashtable levelIDsMap = new Hashtable(50);

		/// <summary>
		/// Internal list containing all instanciated levels
		/// </summary>
		private static ArrayList levelsList = new ArrayList(50);

		#endregion

		#region Public fields

		/// <summary>
		/// Static monitor object to lock while modifying static fields of 
		/// class <c>Level</c>
		/// </summary>
		private static readonly object staticMonitor = new Object();

		/// <summary>
		/// Pre-defined level of Debug (a level used for debugging purposes)
		/// </summary>
		public static readonly Level Debug = new Level(1, 1, "Debug", "debug", "DEBUG", true) ;

		/// <summary>
		/// Pre-defined level of Verbose (a level used to provide expanded information such as stack trace)
		/// </summary>
		public static readonly Level Verbose = new Level(2, 1 << 3, "Verbose", "verbose", "VERBOSE", true) ;

		/// <summary>
		/// Pre-defined level of Config (a level used to provide config specific information)
		/// </summary>
		public static readonly Level Config = new Level(3, 1 << 6, "Config", "config", "CONFIG", true) ;
	
		/// <summary>
		/// Pre-defined level of Info (a level used to provide general information about the running system)
		/// </summary>
		public static readonly Level Info = new Level(4, 1 << 9, "Info", "info", "INFO", true) ;
	
		/// <summary>
		/// Pre-defined level of Warning (a level used to provide information only for warnings and non-fatal errors)
		/// </summary>
		public static readonly Level Warning = new Level(5, 1 << 12, "Warning", "warning", "WARNING", true) ;
	
		/// <summary>
		/// Pre-defined level of Exception (a level used to provide information only for recoverable errors)
		/// </summary>
		public static readonly Level Exception = new Level(6, 1 << 15, "Exception", "exception", "EXCEPTION", true) ;
	
		/// <summary>
		/// Pre-defined level of All (a level to log all levels) 
		/// with Int32.MinValue priority
		/// </summary>
		public static readonly Level All = new Level(7, Int32.MinValue, "All", "all", "ALL", false) ;
	
		/// <summary>
		/// Pre-defined level of None (a level to dismiss all levels) 
		/// with Int32.MaxValue priority
		/// </summary>
		public static readonly Level None = new Level(8, Int32.MaxValue, "None", "none", "NONE", false) ;
	
		#endregion

		#region Public static methods

		/// <summary>
		/// Gets the <c>Level</c> that has the specified name.
		/// </summary>
		/// <param name="name">level name</param>
		/// <returns>Level with the specified name, or <c>null</c> if none is specified</returns>
		public static Level GetLevel(string name) 
		{
			// Names are stored in invariant lower case, so the lookup ignores case under any
			// culture; a null name throws when ToLower is called.
			return (Level) levelNamesMap [name.ToLower (System.Globalization.CultureInfo.InvariantCulture)] ;
		}
	
		/// <summary>
		/// Gets the <c>Level</c> that has the specified priority.
		/// </summary>
		/// <param name="priority">priority of the level</param>
		/// <returns>the Level object, or <c>null</c> if none specified</returns>
		public static Level GetLevel (int priority) 
		{
			// Priorities are unique across all levels, so at most one level matches.
			return (Level) levelPrioritiesMap [priority] ;
		}

		#endregion

		#region Readonly fields of the class instance
	
		/// <summary>
		/// Predefined levels use IDs 1 to 8, so generated IDs start at 9.
		/// </summary>
		private static int nextID = 9 ;

		/// <summary>
		/// Priority value of the level
		/// </summary>
		public readonly int Priority ;	

		/// <summary>
		/// String representation of the priority value
		/// </summary>
		public readonly string PriorityString ;	

		/// <summary>
		/// Name of the level
		/// </summary>
		public readonly string Name ;			

		/// <summary>
		/// Name of the level in lower case
		/// </summary>
		public readonly string NameLowerCase ;	

		/// <summary>
		/// Name of the level in upper case
		/// </summary>
		public readonly string NameUpperCase ;	

		/// <summary>
		/// Whether this level is predefined or not
		/// </summary>
		public readonly bool IsPredefined ;		

		#endregion

		#region ID property

        /// <summary>
		/// Unique numeric ID of the level. The predefined levels have
		/// the IDs 1 through 8.
		/// </summary>
		public int ID {
			get {
				return id ;
			}
			set {
				// Check whether the new ID is valid or not
				if (IsPredefined) {
					// Predefined IDs are fixed so their documented values 1 to 8 stay stable.
					throw new ApplicationException ("Cannot set the ID of a predefined level") ;
				}

				lock (staticMonitor) {
					// Setting a level to its own current ID also throws, since that ID is in the
					// map.
					if (levelIDsMap.ContainsKey (value)) {
						throw new ApplicationException ("ID " + value + " is already in use") ;
					}

					// Remove the level from the hash table
					levelIDsMap.Remove (id) ;
				
					// Set the new ID and update the fields
					id = value ;
					idString = id.ToString ();
				
					// Insert the level into the hash table
					levelIDsMap [id] = this;
				
					// Set the next ID such that it is greater than this ID
					if (value >= nextID) {
						nextID = value + 1 ;
					}
				}
			}
		}
	
		private int id ;
		private string idString ;

		/// <summary>
		/// Unique numeric ID of the level (as string).
		/// </summary>
		public string IDString {
			get {
				return idString;
			}
		}

		#endregion

		#region Constructors

        /// <summary>
		/// Private constructor to prevent instantiation of this class by
		/// outside classes
		/// </summary>
		private Level() { }
	
		/// <summary>
		/// Creates a new instance of the Level class. Only accessible through the
		/// static methods within the level class.
		/// </summary>
		/// <param name="_priority">priority of the new level</param>
		/// <param name="_name">name of the level</param>
		public static Level CreateLevel (int _priority, string _name) 
		{
			if (_name == null) 
			{
				throw new ArgumentNullException () ;
			}

			Level level ;
			// The lock covers ID generation and registration together, so two threads cannot both
			// take the same nextID.
			lock (staticMonitor)
			{
				// New ID will be generated
				level = new Level (_priority, _name) ;
			
				// Adding the level
				AddLevel (level) ;
			}
			// If AddLevel rejects the level, the generated ID has still been consumed.
			return level ;
		}
	
		/// <summary>
		/// Creates a new instance of the Level class. Only accessible through the
		/// static methods within the level class.
		/// </summary>
		/// <param name="_priority">priority of the new level</param>
		/// <param name="_name">name of the level</param>
		/// <param name="_id">numeric ID of the level</param>
		public static Level CreateLevel (int _priority, string _name, int _id) 
		{
			if (_name == null) 
			{
				throw new ArgumentNullException () ;
			}

			Level level ;
			lock (staticMonitor) 
			{
				// The given ID will be used
				level = new Level (_priority, _name, _id);
			
				// Adding the levels
				AddLevel (level);
			}
			return level;
		}

		#endregion

		#region Static internal methods

		/// <summary>
		/// Copies the contents of a hashtable in a thread safe manner
		/// </summary>
		/// <param name="h">the HashTable to be copied</param>
		/// <returns>the copied HashTable</returns>
		private static Hashtable CopyHashtable(Hashtable h) 
		{
			// The copy is sized to twice the current count to leave room for the entry about to be
			// added.
			Hashtable copiedMap = new Hashtable(h.Count * 2) ;
			IEnumerator keys = h.Keys.GetEnumerator() ;
			while (keys.MoveNext()) 
			{
				object key = keys.Current ;
				copiedMap [key] = h [key] ;
			}
			return copiedMap;
		}

		/// <summary>
		/// Copies the contents of an ArrayList in a thread safe manner
		/// </summary>
		/// <param name="al">the ArrayList to be copied</param>
		/// <returns>the copied ArrayList</returns>
		private static ArrayList CopyArrayList (ArrayList al) 
		{
			// One extra slot holds the level about to be added.
			ArrayList copiedList = new ArrayList(al.Count + 1) ;
			IEnumerator iterator = al.GetEnumerator() ;
			while (iterator.MoveNext()) 
			{
				copiedList.Add (iterator.Current) ;
			}
			return copiedList ;
		}

		/// <summary>
		/// Validates a new level.
		/// </summary>
		/// <param name="level">the Level to be checked</param>
		private static void ValidateLevel(Level level) 
		{
			// Check for duplicate priority
			if (levelPrioritiesMap.ContainsKey (level.Priority)) 
			{
				throw new ApplicationException ("A level already exists with the specified priority (" + level.Priority + ")") ;
			}
		
			// Check for duplicate names
			if (levelNamesMap.ContainsKey (level.NameLowerCase)) 
			{
				throw new ApplicationException ("A level already exists with the specified name (" + level.NameLowerCase + ")") ;
			}

			// Check for duplicate IDs
			if (levelIDsMap.ContainsKey (level.ID)) 
			{
				throw new ApplicationException ("A level already exists with the specified ID (" + level.ID + ")") ;
			}
		}
	
		/// <summary>
		/// Adds a new level to the internal hash tables after validating.
		/// </summary>
		/// <param name="level"></param>
		private static void AddLevel (Level level) 
		{
			lock (staticMonitor) 
			{
				// Check if the new level follows the rules
				ValidateLevel (level) ;
			
				// Create copies of all the hash tables
				Hashtable copiedPrioritiesMap = CopyHashtable (levelPrioritiesMap) ;
				Hashtable copiedNamesMap = CopyHashtable (levelNamesMap) ;
				Hashtable copiedIDsMap = CopyHashtable (levelIDsMap) ;
				ArrayList copiedList = CopyArrayList (levelsList) ;
			
				// Insert the new level
				copiedPrioritiesMap.Add (level.Priority, level);
				copiedNamesMap.Add (level.NameLowerCase, level);
				copiedIDsMap.Add (level.ID, level);
				copiedList.Add (level);
				// The list stays ordered by priority through CompareTo.
				copiedList.Sort ();
			
				// Replace the old hash tables with the copies
				levelPrioritiesMap = copiedPrioritiesMap;
				levelNamesMap = copiedNamesMap;
				levelIDsMap = copiedIDsMap;
				levelsList = copiedList;
			}
		}

		#endregion
	
		#region Instance methods

		/// <summary>
		/// Instantiates a new Level instance.
		/// </summary>
		/// <param name="_priority">priority of the new level</param>
		/// <param name="_name">name of the new level</param>
		private Level (int _priority, string _name) 
		{
			// Make checks on the name
			_name = _name.Trim () ;
		
			// Build a string containing valid name characters only
			System.Text.StringBuilder sb = new System.Text.StringBuilder (_name.Length) ;
			for (int i = 0; i < _name.Length; i++) 
			{
				char c = _name [i] ;
				if (ACCEPTABLE_NAME_CHARACTERS.IndexOf (c) >= 0) 
				{
					sb.Append (c) ;
				}
			}
		
			_name = sb.ToString () ;
		
			// Check whether the name has only white spaces
			if(_name.Equals (BLANK_STRING))
			{
				throw new ApplicationException ("Invalid name");
			}
		
			Priority = _priority;
			PriorityString = _priority.ToString ();
			Name = _name;
			NameLowerCase = Name.ToLower (System.Globalization.CultureInfo.InvariantCulture) ;
			NameUpperCase = Name.ToUpper () ;
			IsPredefined = false ;
		
			// Make sure we use a value for the ID that has not yet been taken
			while (levelIDsMap.ContainsKey (nextID)) 
			{
				nextID++;
			}
		
			// Set the ID, increment the next ID to be used
			id = nextID ++ ;
			idString = id.ToString () ;
		}
	
		/// <summary>
		/// Instantiates a new Level instance.
		/// </summary>
		/// <param name="_priority">priority of the new level</param>
		/// <param name="_name">name of the new level</param>
		/// <param name="_id">numeric ID of the new level</param>
		private Level (int _priority, string _name, int _id) 
		{
			// Make checks on the name
			_name = _name.Trim () ;
		
			// Build a string containing valid name characters only
			System.Text.StringBuilder sb = new System.Text.StringBuilder (_name.Length) ;
			for (int i = 0; i < _name.Length; i++) 
			{
				char c = _name [i] ;
				if (ACCEPTABLE_NAME_CHARACTERS.IndexOf (c) >= 0) 
				{
					sb.Append (c) ;
				}
			}
		
			_name = sb.ToString () ;
		
			// Check whether the name has only white spaces
			if(_name.Equals (BLANK_STRING))
			{
				throw new ApplicationException ("Invalid name") ;
			}
		
			Priority = _priority;
			PriorityString = _priority.ToString ();
			Name = _name;
			NameLowerCase = Name.ToLower (System.Globalization.CultureInfo.InvariantCulture);
			NameUpperCase = Name.ToUpper ();
			IsPredefined = false ;
		
			// The given ID is not checked here; ValidateLevel rejects it in AddLevel if it is
			// taken.
			id = _id;
			idString = id.ToString () ;
		}

		/// <summary>
		/// Instantiates a new Level instance.
		/// </summary>
		private Level(int _id, int _priority, string _name, string _nameLowerCase, string _nameUpperCase, bool _isPredefined) 
		{
			if (_name == null) 
			{
				throw new ArgumentNullException () ;
			}
		
			// Predefined names are only trimmed, not filtered, and their lower and upper case
			// forms are passed in.
			_name = _name.Trim () ;
			if (_name.Equals (BLANK_STRING))
			{
				throw new ApplicationException ("Invalid name") ;
			}

			id = _id;
			idString = ID.ToString ();
			Priority = _priority;
			PriorityString = _priority.ToString ();
			Name = _name;
			NameLowerCase = _nameLowerCase ;
			NameUpperCase = _nameUpperCase ;
			IsPredefined = _isPredefined ;
		
			// Add the new level to the level maps
			AddLevel (this) ;
		}
	
		#endregion

		#region Instance methods from base classes

        /// <summary>
		/// Gets a string representation of this Level
		/// </summary>
		/// <returns>String representation of this Level</returns>
		public override string ToString () 
		{
			return Name ;
		}
	
		/// <summary>
		/// Compares this object with the specified object.
		/// </summary>
		/// <returns><c>int</c> Value of this method call (-ve, 0 or +ve)</returns>
		/// <param name="o">the <c>Object</c> to compare with</param>
		public int CompareTo(object o) 
		{
			// Throws for an object that is not a Level; ordering is by priority only.
			return Priority.CompareTo (((Level) o).Priority) ;
		}
	
		#endregion

		#region Comparison operators

		/// <summary>
		/// Tells whether the first level has a lower priority than the second one.
		/// </summary>
		public static bool operator < (Level _level1, Level _level2) 
		{
			// Comparison uses priority only; a null level throws.
			return _level1.Priority < _level2.Priority ;
		}

		/// <summary>
		/// Tells whether the first level has a lower or equal priority than the second one.
		/// </summary>
		public static bool operator <= (Level _level1, Level _level2) 
		{
			return _level1.Priority <= _level2.Priority ;
		}

		/// <summary>
		/// Tells whether the first level has a higher priority than the second one.
		/// </summary>
		public static bool operator > (Level _level1, Level _level2) 
		{
			return _level1.Priority > _level2.Priority ;
		}

		/// <summary>
		/// Tells whether the first level has a higher or equal priority than the second one.
		/// </summary>
		public static bool operator >= (Level _level1, Level _level2) 
		{
			return _level1.Priority >= _level2.Priority ;
		}

		#endregion
	}
}
