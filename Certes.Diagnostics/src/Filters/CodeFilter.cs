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
	public sealed class CodeFilter : Filter
	{
		/*
		 * Creates an empty filter.
		 * */
		CodeFilter()
		{}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given, non-empty event context event context property values
		 * */
		/// <summary>
		/// Creates a filter with the given event context code.
		/// </summary>
		/// <param name="code">The event context code to accept</param>
		public CodeFilter(string code)
		{
			// The single-code constructors keep the array, the single-code shortcut and the map in
			// step from the start, so Matches can use the shortcut without looking at the map.
			codesArray = new string[1];
			codesArray[0] = code;
			isSingleCode = true;
			singleCode = code;
			// A Hashtable rejects a null key, so a null code is stored under the shared NULL
			// sentinel object instead.
			if (code == null)
				codesMap.Add(NULL, NULL);
			else
				codesMap.Add(code, code);
			codeCount = 1;
		}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given event context event context property code values
		 * */
		/// <summary>
		/// Creates a filter with the given event context code.
		/// </summary>
		/// <param name="code">The event context code to accept/deny</param>
		/// <param name="inclusive">Accept or deny the given <see cref="Code">Code</see>, currently exclusive Not applicable.</param>
		public CodeFilter(string code, bool inclusive)
		{
			codesArray = new string[1];
			codesArray[0] = code;
			isSingleCode = true;
			singleCode = code;
			if (code == null)
				codesMap.Add(NULL, NULL);
			else
				codesMap.Add(code, code);
			codeCount = 1;
			// The base class decides what isInclusive does with the result of Matches; this class
			// only reports whether the code matched.
			isInclusive = inclusive;
		}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given event context event context property code values
		 * */
		/// <summary>
		/// Creates a filter with the given event context codes.
		/// </summary>
		/// <param name="codes">The array of event context codes to accept</param>
		public CodeFilter(string[] codes)
		{
			// A null or empty array is rejected, so a filter built from an array always holds at
			// least one entry, even if that entry is the null code.
			if (codes == null)
				throw new ArgumentNullException();
			if (codes.Length == 0)
				throw new ArgumentException("Must add at least one EventCode");
 			
			object s;
 			for(int i=0; i<codes.Length; i++)
 			{
 				// Duplicates collapse here, so {"A", "A", null} leaves two distinct keys and
 				// codeCount becomes 2.
 				s = codes[i];
 				if (s == null)
					s = NULL;
 				if (!codesMap.ContainsKey(s))
 					codesMap.Add(s, s);
 			}
			codeCount = codesMap.Keys.Count;
			// When every input is the same value, the filter is treated exactly like the
			// single-code constructor so Matches can take the cheap comparison path.
			if (codeCount == 1)
			{
				IEnumerator first = codesMap.Keys.GetEnumerator();
				first.MoveNext();
				// The sentinel is turned back into null so singleCode compares equal to an event
				// whose Code is null.
				singleCode = first.Current == NULL ? null : (string)first.Current;
				codesArray = new string[1];
				codesArray[0] = singleCode;
				isSingleCode = true;
			}
			else
			{
				isSingleCode = false;
				singleCode = null;
				codesArray = new string[codeCount];
				// The array follows Hashtable key order, not input order, so Codes may list codes
				// in a different order than they were given.
				IEnumerator ie = codesMap.Keys.GetEnumerator();
				for(int i=0; i<codeCount; i++)
				{
					ie.MoveNext();
					s = ie.Current;
					if (s == NULL)
						codesArray[i] = null;
					else
						codesArray[i] = (string)s;
				} 
			}
		}


		/*
		 * Creates a filter that accepts events that contain any
		 * one of the given event context event context property code values
		 * */
		/// <summary>
		/// Creates a filter with the given event context codes
		/// </summary>
		/// <param name="codes">The array of event context codes to accept/deny.</param>
		/// <param name="inclusive">Accept or deny the given <see cref="Code">Codes</see>,  currently exclusive Not applicable.</param>
		public CodeFilter(string[] codes, bool inclusive)
		{
			// This mirrors the array constructor above and then sets inclusiveness; changes to one
			// should be made to both.
			if (codes == null)
				throw new ArgumentNullException();
			if (codes.Length == 0)
				throw new ArgumentException("Must add at least one EventCode");
 			
			object s;
 			for(int i=0; i<codes.Length; i++)
 			{
 				s = codes[i];
				if (s == null)
					s = NULL;
 				if (!codesMap.ContainsKey(s))
 					codesMap.Add(s, s);
 			}
			codeCount = codesMap.Keys.Count;
			if (codeCount == 1)
			{
				IEnumerator first = codesMap.Keys.GetEnumerator();
				first.MoveNext();
				singleCode = first.Current == NULL ? null : (string)first.Current;
				codesArray = new string[1];
				codesArray[0] = singleCode;
				isSingleCode = true;
			}
			else
			{
				isSingleCode = false;
				singleCode = null;
				codesArray = new string[codeCount];
				IEnumerator ie = codesMap.Keys.GetEnumerator();
				for(int i=0; i<codeCount; i++)
				{
					ie.MoveNext();
					s = ie.Current;
					if (s == NULL)
						codesArray[i] = null;
					else
						codesArray[i] = (string)s;
				} 
			}
			isInclusive = inclusive;
		}


		/*
		 * Adds the specified event code used in the, Certes Diagnostic
		 * Context to the current list of code's accepted by the
		 * filter. If the given code is already in the list of accepted
		 * codes, nothing happens.
		 * */
		/// <summary>
		/// Adds the specified event context code to the current list of event contind codes accepted by the filter.
		/// </summary>
		/// <param name="code">The event context code to add</param>
		public void AddCode(string code)
		{
			// Adding always leaves the single-code shortcut, even if the filter had one code,
			// because Matches must then consult the map.
			if (code == null)
			{
				lock(monitor)
				{
					if (!codesMap.ContainsKey(NULL))
					{
						codesMap.Add(NULL, NULL);
						// The cached array is dropped here and rebuilt lazily by the Codes getter
						// under the same lock.
						codesArray = null;
						codeCount++;
						isSingleCode = false;
						singleCode = null;
					}
				}
			}
			else
			{
				lock(monitor)
				{
					if (!codesMap.ContainsKey(code))
					{
						codesMap.Add(code, code);
						codesArray = null;
						codeCount++;
						isSingleCode = false;
						singleCode = null;
					}
				}
			}
		}


		/*
		 * Removes the specified event context code property from the current list of code's accepted by
		 * the filter. If the given code is not in the list of accepted
		 * code's, nothing happens. If it is the last code in the list
		 * an ApplicationException will be thrown.
		 * */
		/// <summary>
		/// Removes the specified event code from the current list of event context codes accepted by the filter.
		/// </summary>
		/// <param name="code">The event context code to remove.</param>
		public void RemoveCode(string code)
		{
			// The count check comes before the membership check, so with one code left even
			// removing a code that is not present throws.
			if (code == null)
			{
				lock(monitor)
				{
					if (codeCount == 1)
						throw new ApplicationException("Can't remove the last EventCode from the filter");
					if (codesMap.ContainsKey(NULL))
					{
						codesMap.Remove(NULL);
						// Removal never restores the single-code shortcut; with one code left,
						// Matches keeps using the map, which gives the same answer.
						codesArray = null;
						codeCount--;
					}
				}
			}
			else
			{
				lock(monitor)
				{
					if (codeCount == 1)
						throw new ApplicationException("Can't remove the last EventCode from the filter");
					if (codesMap.ContainsKey(code))
					{
						codesMap.Remove(code);
						codesArray = null;
						codeCount--;
					}
				}
			}
		}


		/*
		 * Gets the list of event code used in the, Certes Diagnostic
		 * Context, accepted by this filter. This method is thread safe: 
		 * i.e. adjusting the return is side-effect free.
		 * */
		/// <summary>
		/// Gets an array containing the list of event context codes accepted by this filter.
		/// </summary>
		public string[] Codes
		{
			get
			{
				string[] codesCopy;
				lock(monitor)
				{
					// A null array means an add or remove invalidated the cache since the last
					// read.
					if (codesArray == null)
					{
						codesArray = new string[codeCount];
						IEnumerator ie = codesMap.Keys.GetEnumerator();
						for(int i=0; i<codeCount; i++)
						{
							ie.MoveNext();
							if (ie.Current == NULL)
								codesArray[i] = null;
							else
								codesArray[i] = (string)ie.Current;
						} 
					}
					// Callers get a fresh copy so changing the returned array never changes the
					// filter.
					codesCopy = new string[codeCount];
					Array.Copy(codesArray, 0, codesCopy, 0, codeCount);
				}
				return codesCopy;
			}
		}

		protected override bool Matches(Event _event)
		{
			// isSingleCode, singleCode and the map are read under the monitor, so a match running
			// during AddCode or RemoveCode sees either the old or the new set.
			lock(monitor)
			{
				if (isSingleCode)
					return singleCode == _event.Code;
				else
				{
					// A null event code is looked up through the sentinel, matching how null codes
					// were stored.
					if (_event.Code == null)
						return codesMap.ContainsKey(NULL);
					else
						return codesMap.ContainsKey(_event.Code);
				}
			}
		}


		/*
		 * This class provides a convention for null argument handling
		 * by swapping it for this Object, semantess are preserved.
		 * */
		static object NULL = new object();


		// Provides efficient mechanism for null code check
		string[] codesArray;
		int codeCount = 0;
		bool isSingleCode = false;
		string singleCode;
		// Provides efficient mechanism for duplitcate check
		Hashtable codesMap = new Hashtable(100);
		/*
		 * This class is thread safe.
		 * */
		readonly object monitor = new object();
	}  // class CodeFilter
} // namespace
