using System;
using System.Collections;

namespace Certes.Diagnostics.Filters
{
	/*
	 * An Certes Diagnostic Filter that matches event contexts that have one or more
	 * certain event context property values.
	 * */
	/// <summary>
	/// Accepts events that have certain event context property values.
	/// </summary>
	public sealed class SystemNameFilter : Filter
	{
		/*
		 * Creates an empty filter.
		 * */
		SystemNameFilter()
		{}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given, non-empty event context event context property values
		 * */
		/// <summary>
		/// Creates a filter with the given event context name.
		/// </summary>
		/// <param name="name">The event context name to accept</param>
		public SystemNameFilter(string name)
		{
			// As in CodeFilter, the array, the single-name shortcut and the map are set together
			// so Matches can use the shortcut at once.
			namesArray = new string[1];
			namesArray[0] = name;
			isSingleName = true;
			singleName = name;
			// A Hashtable cannot hold a null key, so a null name is stored under the NULL
			// sentinel.
			if (name == null)
				namesMap.Add(NULL, NULL);
			else
				namesMap.Add(name, name);
			nameCount = 1;
		}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given event context event context property names
		 * */
		/// <summary>
		/// Creates a filter with the given event context name.
		/// </summary>
		/// <param name="name">The event context name to accept/deny</param>
		/// <param name="inclusive">Accept or deny the given <see cref="SystemName">SystemName</see>, currently exclusive Not applicable.</param>
		public SystemNameFilter(string name, bool inclusive)
		{
			namesArray = new string[1];
			namesArray[0] = name;
			isSingleName = true;
			singleName = name;
			if (name == null)
				namesMap.Add(NULL, NULL);
			else
				namesMap.Add(name, name);
			nameCount = 1;
			isInclusive = inclusive;
		}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given event context event context property name values
		 * */
		/// <summary>
		/// Creates a filter with the given event context names.
		/// </summary>
		/// <param name="names">The array of event context names to accept</param>
		public SystemNameFilter(string[] names)
		{
			// A null or empty array is rejected; an array holding only null still makes a filter
			// for the null name.
			if (names == null)
				throw new ArgumentNullException();
			if (names.Length == 0)
				throw new ArgumentException("Must add at least one name");
 			
			object s;
 			for(int i=0; i<names.Length; i++)
 			{
 				s = names[i];
 				if (s == null)
					s = NULL;
 				if (!namesMap.ContainsKey(s))
 					namesMap.Add(s, s);
 			}
			// Duplicates are already collapsed, so {"X", "X"} counts as one name and takes the
			// single-name path.
			nameCount = namesMap.Keys.Count;
			if (nameCount == 1)
			{
				IEnumerator first = namesMap.Keys.GetEnumerator();
				first.MoveNext();
				// The sentinel maps back to null so string.Equals matches events whose SystemName
				// is null.
				singleName = first.Current == NULL ? null : (string)first.Current;
				namesArray = new string[1];
				namesArray[0] = singleName;
				isSingleName = true;
			}
			else
			{
				isSingleName = false;
				singleName = null;
				namesArray = new string[nameCount];
				// Names come out in Hashtable key order, not the order given.
				IEnumerator ie = namesMap.Keys.GetEnumerator();
				for(int i=0; i<nameCount; i++)
				{
					ie.MoveNext();
					s = ie.Current;
					if (s == NULL)
						namesArray[i] = null;
					else
						namesArray[i] = (string)s;
				} 
			}
		}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given event context event context property name values
		 * */
		/// <summary>
		/// Creates a filter with the given event context names
		/// </summary>
		/// <param name="names">The array of event context names to accept/deny.</param>
		/// <param name="inclusive">Accept or deny the given <see cref="SystemNameS">SyetemNames</see>,  currently exclusive Not applicable.</param>
		public SystemNameFilter(string[] names, bool inclusive)
		{
			// This repeats the array constructor and then sets inclusiveness; keep the two in
			// step.
			if (names == null)
				throw new ArgumentNullException();
			if (names.Length == 0)
				throw new ArgumentException("Must add at least one name");
 			
			object s;
 			for(int i=0; i<names.Length; i++)
 			{
 				s = names[i];
				if (s == null)
					s = NULL;
 				if (!namesMap.ContainsKey(s))
 					namesMap.Add(s, s);
 			}
			nameCount = namesMap.Keys.Count;
			if (nameCount == 1)
			{
				IEnumerator first = namesMap.Keys.GetEnumerator();
				first.MoveNext();
				singleName = first.Current == NULL ? null : (string)first.Current;
				namesArray = new string[1];
				namesArray[0] = singleName;
				isSingleName = true;
			}
			else
			{
				isSingleName = false;
				singleName = null;
				namesArray = new string[nameCount];
				IEnumerator ie = namesMap.Keys.GetEnumerator();
				for(int i=0; i<nameCount; i++)
				{
					ie.MoveNext();
					s = ie.Current;
					if (s == NULL)
						namesArray[i] = null;
					else
						namesArray[i] = (string)s;
				} 
			}
			isInclusive = inclusive;
		}


		/*
		 * Adds the specified event context name to the current list of name's accepted by the
		 * filter. If the given name property value is already in the list of accepted
		 * name's, nothing happens.
		 * */
		/// <summary>
		/// Adds the specified event context property name to the current list of event context property names accepted by the filter.
		/// </summary>
		/// <param name="name">The event context property name to add</param>
		public void AddSystemName(string name)
		{
			// Any add leaves the single-name shortcut, because Matches must then consult the map.
			if (name == null)
			{
				lock(monitor)
				{
					if (!namesMap.ContainsKey(NULL))
					{
						namesMap.Add(NULL, NULL);
						// The cached array is cleared and rebuilt lazily in SystemNames under the
						// monitor.
						namesArray = null;
						nameCount++;
						isSingleName = false;
						singleName = null;
					}
				}
			}
			else
			{
				lock(monitor)
				{
					if (!namesMap.ContainsKey(name))
					{
						namesMap.Add(name, name);
						namesArray = null;
						nameCount++;
						isSingleName = false;
						singleName = null;
					}
				}
			}
		}


		/*
		 * Removes the specified event context name property value from the current list of name's accepted by
		 * the filter. If the given name is not in the list of accepted
		 * name's, nothing happens. If it is the last name in the list
		 * an ApplicationException will be thrown.
		 * */
		/// <summary>
		/// Removes the specified event context name value from the current list of event context names accepted by the filter.
		/// </summary>
		/// <param name="name">The event context name property value to remove.</param>
		public void RemoveSystemName(string name)
		{
			if (name == null)
			{
				lock(monitor)
				{
					// With one name left this throws before checking membership, even for a name
					// not in the filter.
					if (nameCount == 1)
						throw new ApplicationException("Can't remove the last name from the filter");
					if (namesMap.ContainsKey(NULL))
					{
						namesMap.Remove(NULL);
						// Removal never restores the single-name shortcut; the map lookup gives
						// the same result.
						namesArray = null;
						nameCount--;
					}
				}
			}
			else
			{
				lock(monitor)
				{
					if (nameCount == 1)
						throw new ApplicationException("Can't remove the last name from the filter");
					if (namesMap.ContainsKey(name))
					{
						namesMap.Remove(name);
						namesArray = null;
						nameCount--;
					}
				}
			}
		}


		/*
		 * Gets the list of event context name's accused by this filter. This method is thread safe: 
		 * i.e. adjusting the return is side-effect free.
		 * */
		/// <summary>
		/// Gets an array containing the list of event context names accepted by this filter.
		/// </summary>
		public string[] SystemNames
		{
			get
			{
				string[] namesCopy;
				lock (monitor)
				{
					// A null array means the set changed since the cache was last built.
					if (namesArray == null)
					{
						namesArray = new string[nameCount];
						IEnumerator ie = namesMap.Keys.GetEnumerator();
						for(int i=0; i<nameCount; i++)
						{
							ie.MoveNext();
							if (ie.Current == NULL)
								namesArray[i] = null;
							else
								namesArray[i] = (string)ie.Current;
						} 
					}
					// The copy keeps callers from changing the filter through the returned array.
					namesCopy = new string[nameCount];
					Array.Copy(namesArray, 0, namesCopy, 0, nameCount);
				}
				return namesCopy;
			}
		}

		protected override bool Matches(Event _event)
		{
			Context eventContext = _event.Context;
			// An event without a context never matches, even when the filter accepts the null
			// name.
			if (eventContext == null)
				return false;
			else
			{
				// The shortcut flag and the map are read without the monitor, so a match during an
				// add or remove may see either set.
				if (isSingleName)
					return string.Equals(singleName, eventContext.SystemName);
				else
				{
					// A null system name is looked up under the sentinel it was stored with.
					if (eventContext.SystemName == null)
						return namesMap.ContainsKey(NULL);
					else
					{
						return namesMap.ContainsKey(eventContext.SystemName);
					}
				}
			}
		}


		/*
		 * This class provides a convention for null argument handling
		 * by swapping it for this Object, semantess are preserved.
		 * */
		static object NULL = new object();


		// Provides efficient mechanism for empty event contxt system name value check
		string[] namesArray;
		int nameCount = 0;
		bool isSingleName = false;
		string singleName;
		// Provides efficient mechanism for duplitcate check
		Hashtable namesMap = new Hashtable(100);
		/*
		 * This class is thread safe.
		 * */
		readonly object monitor = new object();
	}  // class SystemNameFilter
} // namespace
