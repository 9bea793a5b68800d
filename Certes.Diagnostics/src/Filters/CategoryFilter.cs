namespace Certes.Diagnostics.Filters
{
	using System;
	using System.Collections;

	///<summary>This class implements a message filter for logging that filters
	///based on the category of the event.</summary>
	///<remarks>
	///<para>This filter supports matching events with no category.</para>
	///<para>This filter can be inclusive or exclusive.</para>
	///</remarks>
	public sealed class CategoryFilter : Filter
	{
		///<summary>Constructs an instance of the CategoryFilter</summary>
		///<remarks>The default state is inclusive, so only events with this Category are passed</remarks>
		private CategoryFilter()
		{
		} // CategoryFilter constructor

		///<summary>Constructs an instance of the CategoryFilter that only matches the specified
		///category</summary>
		///<param name="category">EventCategory to filter for</param>
		public CategoryFilter(string category)
		{
			// "Add" the category
			categoriesArray = new string[1];
			// The category is stored in both the fast-path fields and the map, so that adding and
			// removing work from the same state.
			categoriesArray[0] = category;
			isSingleCategory = true;
			singleCategory = category;
			// Hashtable cannot hold null keys, so a null category is stored as the NULL sentinel.
			if (category == null)
				categoriesMap.Add(NULL, NULL);
			else
				categoriesMap.Add(category, category);
			categoryCount=1;
		} // CategoryFilter constructor

		///<summary>Constructs an instance of the CategoryFilter that only matches the specified
		///category</summary>
		///<param name="category">EventCategory to filter for</param>
		///<param name="inclusive">Whether this filter is inclusive (true) or exclusive (false)</param>
		public CategoryFilter(string category, bool inclusive)
		{
			// "Add" the category

			categoriesArray = new string[1];
			categoriesArray[0] = category;
			isSingleCategory = true;
			singleCategory = category;
			if (category == null)
				categoriesMap.Add(NULL, NULL);
			else
				categoriesMap.Add(category, category);
			categoryCount=1;
			isInclusive = inclusive;
		} // CategoryFilter constructor

		///<summary>Constructs an instance of the CategoryFilter that matches
		///any of the Categories specified</summary>
		///<param name="categories">EventCategories to filter for</param>
		public CategoryFilter(string[] categories)
		{
			// "Add" the category
			if (categories == null)
			{
				throw new ArgumentNullException();
			}

			if (categories.Length < 1)
			{
				throw new ArgumentException("Must add at least one EventCategory");
			}
			
			object dictionaryValue;
			// Process the array into our hashtable
			// I am hiding the fact that null is a valid category here
			// but internally I must have a value to store in the hashtable
			for (int i = 0; i < categories.Length; i++)
			{
				dictionaryValue = categories[i];
				// Null categories become the sentinel, and duplicates are skipped, so
				// categoryCount counts distinct categories.
				if (dictionaryValue == null)
					dictionaryValue = NULL;

				if (!categoriesMap.ContainsKey(dictionaryValue)) 
				{
					categoriesMap.Add(dictionaryValue,dictionaryValue);
				}
			}

			categoryCount = categoriesMap.Keys.Count;

			// Duplicate entries may collapse to one key, e.g. {"x","x"}, which then takes the
			// single-category fast path.
			if (categoryCount == 1)
			{
				singleCategory = categories[0];
				categoriesArray = new string[1];
				categoriesArray[0] = singleCategory;
				isSingleCategory = true;
			}
			else
			{
				isSingleCategory = false;
				singleCategory = null;
				categoriesArray = new string[categoryCount];
				IEnumerator enumerator = categoriesMap.Keys.GetEnumerator();
				// The categories come out in the Hashtable's order, and the order they were given
				// in is lost.
				for (int i = 0; i < categoryCount; i++)
				{
					// don't have to worry about finishing early since we already removed if only one category
					enumerator.MoveNext();
					dictionaryValue = enumerator.Current;
					if (dictionaryValue == NULL)
						categoriesArray[i]=null;
					else
						categoriesArray[i]=(string)dictionaryValue; // cast to String
				}
			}
		} // CategoryFilter constructor

		///<summary>Constructs an instance of the CategoryFilter that matches any of the specified
		///Categories</summary>
		///<param name="categories">EventCategories to filter for</param>
		///<param name="inclusive">Whether this filter is inclusive (true) or exclusive (false)</param>
		public CategoryFilter(string[] categories, bool inclusive)
		{
			// "Add" the category
			if (categories == null)
			{
				throw new ArgumentNullException();
			}

			if (categories.Length < 1)
			{
				throw new ArgumentException("Must add at least one EventCategory");
			}
			
			object dictionaryValue;
			// Process the array into our hashtable
			// I am hiding the fact that null is a valid category here
			// but internally I must have a value to store in the hashtable.
			for (int i = 0; i < categories.Length; i++)
			{
				dictionaryValue = categories[i];
				if (dictionaryValue == null)
					dictionaryValue = NULL;

				if (!categoriesMap.ContainsKey(dictionaryValue)) 
				{
					categoriesMap.Add(dictionaryValue,dictionaryValue);
				}
			}
			categoryCount = categoriesMap.Keys.Count;
			if (categoryCount == 1)
			{
				singleCategory = categories[0];
				categoriesArray = new string[1];
				categoriesArray[0] = singleCategory;
				isSingleCategory=true;
			}
			else
			{
				isSingleCategory = false;
				singleCategory = null;
				categoriesArray = new string[categoryCount];
				IEnumerator enumerator = categoriesMap.Keys.GetEnumerator();
				for (int i = 0; i < categoryCount; i++)
				{
					// don't have to worry about finishing early since we already removed if only one category
					enumerator.MoveNext();
					dictionaryValue = enumerator.Current;
					if (dictionaryValue == NULL)
						categoriesArray[i]=null;
					else
						categoriesArray[i]=(string)dictionaryValue; // cast to String
				}
			}
			isInclusive = inclusive;
		} // CategoryFilter constructor

		///<summary>Adds an Category to the list of acceptable Categories</summary>
		///<param name="category">EventCategory to accept events from</param>
		public void AddCategory(string category)
		{
			if (category == null)
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					if (!categoriesMap.ContainsKey(NULL)) 
					{
						categoriesMap.Add(NULL,NULL);
						// Clearing the cache makes the Categories getter rebuild it from the map
						// the next time it is read.
						categoriesArray = null;
						categoryCount++;
						// Once a second category exists, Matches stops comparing against a single
						// value and looks in the map instead.
						isSingleCategory = false;
						singleCategory = null;

					}
				}
			}
			else
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					if (!categoriesMap.ContainsKey(category)) 
					{
						categoriesMap.Add(category,category);
						categoriesArray = null;
						categoryCount++;
						isSingleCategory = false;
						singleCategory = null;

					}
				}
			}
		} // AddCategory method

		///<summary>Removes an Category from the list of acceptable Categories</summary>
		///<param name="category">EventCategory to no longer accept events from</param>
		public void RemoveCategory(string category)
		{
			if (category == null)
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// The last category cannot be removed, so the filter always keeps at least
					// one; the check happens before looking the category up.
					if (categoryCount == 1)
					{
						throw new ApplicationException("Can't remove the last EventCategory from the filter");
					}

					if (categoriesMap.ContainsKey(NULL)) 
					{
						categoriesMap.Remove(NULL);
						categoriesArray = null;
						// Removing a category never brings back the single-category path; the map
						// lookup still gives the right answer.
						categoryCount--;
					}
				}
			}
			else
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					if (categoryCount == 1)
					{
						throw new ApplicationException("Can't remove the last EventCategory from the filter");
					}

					if (categoriesMap.ContainsKey(category)) 
					{
						categoriesMap.Remove(category);
						categoriesArray = null;
						categoryCount--;
					}
				}
			}
		} // RemoveCategory method

		///<summary>Returns a copy of the array of EventCategories</summary>
		public string[] Categories
		{
			get
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// Are the categories array valid yet
					// Have we added or removed categories since the last time we invalidated the array
					if (categoriesArray == null)
					{
						// Build a new array
						categoriesArray = new string[categoryCount];
						IEnumerator enumerator = categoriesMap.Keys.GetEnumerator();
						for (int i = 0; i < categoryCount; i++)
						{
							// don't have to worry about finishing early since we already removed if only one category
							enumerator.MoveNext();
							if (enumerator.Current == NULL)
								categoriesArray[i]=null;
							else
								categoriesArray[i]=(string)enumerator.Current; // cast to String
						}
					}
					// Now make a copy
					string[] outArray = new string[categoryCount];
					// The caller receives a copy, so the cached array cannot be changed from
					// outside.
					Array.Copy(categoriesArray,0,outArray,0,categoryCount);
					return(outArray);
				}
			}
		} // Categories property

		// Filter method override
		///<summary>Indicates whether the specified Event matches by Category.</summary>
		///<param name="_event">The Event to Test</param>
		///<returns>true if the Event matches, false if it does not.</returns>
		protected override bool Matches(Event _event) 
		{
			// Read under the monitor, so a match running during AddCategory or RemoveCategory
			// sees either the old or the new set.
			lock (monitor)
			{
				// Are we only a single category
				if ( isSingleCategory )
				{
					// Ordinal string equality is used; a null single category matches only events
					// whose category is null.
					return (singleCategory == _event.Category); // short-circuit test for perf
				}

				// Handle null sent back
				if (_event.Category == null)
				{
					// Search for a null entry
					return(categoriesMap.ContainsKey(NULL));
				}

				// Only accept a particular categroy
				return(categoriesMap.ContainsKey(_event.Category)); // yes, we do contain it
			}
		} // Matches method

		// An array of one or more Categories to accept.  Used when we have more than one category
		// to minimize performance impact of hash-based filtering
		private string[] categoriesArray;
		// A hashtable of all Categories to accept
		// Key=EventCategoryName, Value=EventCategoryName
		private Hashtable categoriesMap = new Hashtable(100); // 100 is an "average case" rather than a limit
		// A cached count of how many categories are in the hashtables.  Used to minimize the impact
		// of enumerating the categories collection to get a count.
		private int categoryCount;
		// Flag indicating if we are a single category filter
		private bool isSingleCategory;
		// If we are a single category filter, hold the category here
		private string singleCategory;
		// Unfortunately, the hashtable won't hold null keys.  Therefore, since null is a legal
		// category we insert this dummy to stand for actual nulls.  This is all hidden 
		// inside the code of this class and you never see it.
		private static object NULL = new object();
		// Lock object for single instance level locking.
		private readonly object monitor = new object();

	} // CategoryFilter class
} // Diagnostics.Filters namespace
