namespace Certes.Diagnostics.Filters
{
	using System;
	using System.Collections;

	///<summary>This class implements a message filter for logging that filters
	///based on the application name in the ApplicationContext sent with the event.</summary>
	///<remarks>
	///<para>This filter supports matching events with no name.</para>
	///<para>This filter can be inclusive or exclusive.</para>
	///</remarks>
	public sealed class ApplicationNameFilter : Filter
	{
		///<summary>Constructs an instance of the ApplicationNameFilter</summary>
		///<remarks>The default state is inclusive, so only events with this name are passed</remarks>
		private ApplicationNameFilter()
		{
		} // ApplicationNameFilter constructor

		///<summary>Constructs an instance of the ApplicationNameFilter that only matches the specified
		///application name</summary>
		///<param name="name">Application name to filter for</param>
		public ApplicationNameFilter(string name)
		{
			// "Add" the name
			namesArray = new string[1];
			// A single name is stored both in the fast-path fields and in the map, so Add and
			// Remove work from the same state.
			namesArray[0] = name;
			isSingleName = true;
			singleName = name;
			// A null name is stored in the map under the NULL sentinel, because Hashtable cannot
			// hold null keys.
			if (name == null)
				namesMap.Add(NULL, NULL);
			else
				namesMap.Add(name, name);
			nameCount=1;
		} // ApplicationNameFilter constructor

		///<summary>Constructs an instance of the ApplicationNameFilter that only matches the specified
		///application name</summary>
		///<param name="name">Application name to filter for</param>
		///<param name="inclusive">Whether this filter is inclusive (true) or exclusive (false)</param>
		public ApplicationNameFilter(string name, bool inclusive)
		{
			// "Add" the name
			namesArray = new string[1];
			namesArray[0] = name;
			isSingleName = true;
			singleName = name;
			if (name == null)
				namesMap.Add(NULL, NULL);
			else
				namesMap.Add(name, name);
			nameCount=1;
			isInclusive = inclusive;
		} // ApplicationNameFilter constructor

		///<summary>Constructs an instance of the ApplicationNameFilter that matches
		///any of the names specified</summary>
		///<param name="names">Application names to filter for</param>
		public ApplicationNameFilter(string[] names)
		{
			// "Add" the name
			if (names == null)
			{
				throw new ArgumentNullException();
			}

			if (names.Length < 1)
			{
				throw new ArgumentException("Must add at least one Name");
			}
			
			object dictionaryValue;
			// Process the array into our hashtable
			// I am hiding the fact that null is a valid name to the user
			// but internally I must have a value to store in the hashtable.
			for (int i = 0; i < names.Length; i++)
			{
				dictionaryValue = names[i];

				// Null entries become the sentinel, and duplicates are skipped, e.g.
				// {"a","a",null} yields two keys.
				if (dictionaryValue == null)
					dictionaryValue = NULL;

				if (!namesMap.ContainsKey(dictionaryValue)) 
				{
					namesMap.Add(dictionaryValue,dictionaryValue);
				}
			}

			nameCount = namesMap.Keys.Count;

			// Duplicates can reduce several entries to one key, e.g. {"a","a"} becomes the
			// single-name fast path with "a".
			if (nameCount == 1)
			{
				singleName = names[0];
				namesArray = new string[1];
				namesArray[0] = singleName;
				isSingleName = true;
			}
			else
			{
				isSingleName = false;
				singleName = null;
				namesArray = new string[nameCount];
				IEnumerator enumerator = namesMap.Keys.GetEnumerator();
				// The enumeration order is the Hashtable's own order, not the input order.
				for (int i = 0; i < nameCount; i++)
				{
					// don't have to worry about finishing early since we already removed if only one category
					enumerator.MoveNext();
					dictionaryValue = enumerator.Current;
					if (dictionaryValue == NULL)
						namesArray[i]=null;
					else
						namesArray[i]=(string)dictionaryValue; // cast to String
				}
			}
		} // ApplicationNameFilter constructor

		///<summary>Constructs an instance of the ApplicationNameFilter that matches any of the specified
		///application name</summary>
		///<param name="names">Application names to filter for</param>
		///<param name="inclusive">Whether this filter is inclusive (true) or exclusive (false)</param>
		public ApplicationNameFilter(string[] names, bool inclusive)
		{
			// "Add" the name
			if (names == null)
			{
				throw new ArgumentNullException();
			}

			if (names.Length < 1)
			{
				throw new ArgumentException("Must add at least one Name");
			}
			
			object dictionaryValue;
			// Process the array into our hashtable
			// I am hiding the fact that null is a valid name to the user
			// but internally I must have a value to store in my hashtable.
			for (int i = 0; i < names.Length; i++)
			{
				dictionaryValue = names[i];

				if (dictionaryValue == null)
					dictionaryValue = NULL;

				if (!namesMap.ContainsKey(dictionaryValue)) 
				{
					namesMap.Add(dictionaryValue,dictionaryValue);
				}
			}

			nameCount = namesMap.Keys.Count;
			if (nameCount == 1)
			{
				singleName = names[0];
				namesArray = new string[1];
				namesArray[0] = singleName;
				isSingleName=true;
			}
			else
			{
				isSingleName = false;
				singleName = null;
				namesArray = new string[nameCount];
				IEnumerator enumerator = namesMap.Keys.GetEnumerator();
				for (int i = 0; i < nameCount; i++)
				{
					// don't have to worry about finishing early since we already removed if only one category
					enumerator.MoveNext();
					dictionaryValue = enumerator.Current;
					if (dictionaryValue == NULL)
						namesArray[i]=null;
					else
						namesArray[i]=(string)dictionaryValue; // cast to String
				}
			}
			isInclusive = inclusive;
		} // ApplicationNameFilter constructor

		///<summary>Adds an application name to the list of acceptable names</summary>
		///<param name="name">Name to accept events from</param>
		public void AddApplicationName(string name)
		{
			if (name == null)
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					if (!namesMap.ContainsKey(NULL)) 
					{
						namesMap.Add(NULL,NULL);
						// Clearing the cache makes the ApplicationNames getter rebuild it from the
						// map the next time it is read.
						namesArray = null;
						nameCount++;
						// Once two or more names exist, Matches must use the map instead of the
						// single-name comparison.
						isSingleName = false;
						singleName = null;
					}
				}
			}
			else
			{

				// Make sure single instance lock is not being held
				lock (monitor)
				{
					if (!namesMap.ContainsKey(name)) 
					{
						namesMap.Add(name,name);
						namesArray = null;
						nameCount++;
						isSingleName = false;
						singleName = null;
					}
				}
			}
		} // AddApplicationName method

		///<summary>Removes an application name from the list of acceptable names</summary>
		///<param name="name">Name to no longer accept events from</param>
		public void RemoveApplicationName(string name)
		{
			if (name == null)
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// The last name cannot be removed, so the filter always has at least one name;
					// this check runs even if the name is not present.
					if (nameCount == 1)
					{
						throw new ApplicationException("Can't remove the last Name from the filter");
					}

					if (namesMap.ContainsKey(NULL)) 
					{
						namesMap.Remove(NULL);
						namesArray = null;
						// Removing never returns to the single-name path, so after dropping back
						// to one name the map lookup is used.
						nameCount--;
					}
				}
			}
			else
			{

				// Make sure single instance lock is not being held
				lock (monitor)
				{
					if (nameCount == 1)
					{
						throw new ApplicationException("Can't remove the last Name from the filter");
					}

					if (namesMap.ContainsKey(name)) 
					{
						namesMap.Remove(name);
						namesArray = null;
						nameCount--;
					}
				}
			}
		} // RemoveApplicationName method

		///<summary>Returns a copy of the array of ApplicationNames</summary>
		public string[] ApplicationNames
		{
			get
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// Are the names array valid yet
					// Have we added or removed names since the last time we invalidated the array
					if (namesArray == null)
					{
						// Build a new array
						namesArray = new string[nameCount];
						IEnumerator enumerator = namesMap.Keys.GetEnumerator();
						for (int i = 0; i < nameCount; i++)
						{
							// don't have to worry about finishing early since we already removed if only one category
							enumerator.MoveNext();
							if (enumerator.Current == NULL)
								namesArray[i]=null;
							else
								namesArray[i]=(string)enumerator.Current; // cast to String
						}
					}
					// Now make a copy
					string[] outArray = new string[nameCount];
					// A copy is returned, so callers cannot change the cached array.
					Array.Copy(namesArray,0,outArray,0,nameCount);
					return(outArray);
				}
			}
		} // ApplicationNames property

		// Filter method implementation
		///<summary>Indicates whether the name attached to the Event matches</summary>
		///<param name="_event">The Event to Test</param>
		///<returns>true if the Event is accepted based upon its name, false if it is not.</returns>
		protected override bool Matches(Event _event) 
		{
			// A null context never matches.
			if ( _event.Context == null )
				return false;

			// Are we only a single name?
			if ( isSingleName ) // don't need to lock being that it's Boolean
			{
				// Comparison is ordinal string equality, and a null single name matches only a
				// null application name.
				return ((singleName == _event.Context.ApplicationName)); // short-circuit test for perf
			}

			// Handle null sent back
			if ( _event.Context.ApplicationName == null )
			{
				// Search for a null entry
				return (namesMap.ContainsKey(NULL));
			}

			// Check to see if this name has been set or not
			return(namesMap.ContainsKey(_event.Context.ApplicationName)); // yes, we do contain it
		} // Matches method

		// An array of one or more Names to accept.  Used when we have more than one name
		// to minimize performance impact of hash-based filtering
		private string[] namesArray;
		// A cached count of how many names are in the hashtables.  Used to minimize the impact
		// of enumerating the names collection to get a count.
		private int nameCount;
		// A hashtable of all Names to accept
		// Key=EventCategoryName, Value=EventCategoryName
		private Hashtable namesMap = new Hashtable(100); // 100 is an "average case" rather than a limit
		// Flag indicating if we are a single name filter
		bool isSingleName = false;
		// If we are a single name filter, hold the name here
		string singleName;
		// Unfortunately, the hashtable won't hold null keys.  Therefore, since null is a legal
		// name for an App we insert this dummy to stand for actual nulls.  This is all hidden 
		// inside the code of this class and you never see it.
		private static object NULL = new object();
		// Lock object for single instance level locking.
		private readonly object monitor = new object();

	} // ApplicationNameFilter class
} // Diagnostics.Filters namespace
