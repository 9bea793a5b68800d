using System;
using System.Collections;

namespace Certes.Diagnostics.Filters
{
	/*
	 * An Certes Diagnostic Filter that matches a subset of levels.
	 * */
	/// <summary>
	/// Accepts events with certain priority levels.
	/// </summary>
	public sealed class LevelFilter : Filter
	{
		/// <summary>
		/// levelsArray is replaced, never changed in place, so Matches and Levels can read it
		/// without the lock.
		/// </summary>
		Level[] levelsArray = null;
		// Provides efficient mechanism for duplicate level check
		IDictionary levelsMap = new Hashtable();
		// Provides efficient mechanism for insertion and deletion operations
		IList levelsList = new ArrayList();
		// Provides efficient mechanism for membership check of predefined levels
		int levelFlags = 0;
		/*
		 * This class is thread safe.
		 * */
		readonly object monitor = new object();


		/*
		 * Creates an empty filter.
		 * */
		LevelFilter()
		{}


		/*
		 * Create a level filter to filter the given event context <code>Level</code>.
		 * */
		/// <summary>
		/// Creates a filter that accepts the given event context level.
		/// </summary>
		/// <param name="level">the event context <c>Level</c> of the event.</param>
		public LevelFilter(Level level)
		{
			// A null single level throws, while the multi-level constructors just skip nulls.
			if (level == null)
				throw new ArgumentNullException();
			// AddLevel takes the monitor and handles duplicates, so the constructors share its
			// bookkeeping.
			AddLevel(level);
		}


		/*
		 * Create a level filter to filter the given event context <code>Level</code>, 
		 * depending on the value of <code>inclusive</code>.
		 * */
		/// <summary>
		/// Creates a filter with the given event context level.
		/// </summary>
		/// <param name="level"> the event context <c>Level</c> of the event</param>
		/// <param name="inclusive">true to accept the level, false to reject</param>
		public LevelFilter(Level level, bool inclusive)
		{
			if (level == null)
				throw new ArgumentNullException();
			AddLevel(level);
			// isInclusive is set after the level is added; the base class applies it to the result
			// of Matches.
			isInclusive = inclusive;
		}

		/*
		 * Create a level filter to filter the given two event context 
		 * <see cref="Level">Level</see>'s.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter that accepts two given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		public LevelFilter(Level level1, Level level2) : this(new Level[] {level1, level2})
		{}


		/*
		 * Create a level filter to filter the given two event context 
		 * <see cref="Level">Level</see>'s, depending on the value of <code>inclusive</code>.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter with two given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="inclusive">true to accept the level(s), false to reject</param>
		public LevelFilter(Level level1, Level level2, bool inclusive) : this(new Level[] {level1, level2}, inclusive)
		{}


		/*
		 * Create a level filter to filter the given three event context 
		 * <see cref="Level">Level</see>'s.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter that accepts three given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		public LevelFilter(Level level1, Level level2, Level level3) : this(new Level[] {level1, level2, level3})
		{}


		/*
		 * Create a level filter to filter the given three event context 
		 * <see cref="Level">Level</see>'s, depending on the value of <code>inclusive</code>.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter with three given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="inclusive">true to accept the level(s), false to reject</param>
		public LevelFilter(Level level1, Level level2, Level level3, bool inclusive) : this(new Level[] {level1, level2, level3}, inclusive)
		{}


		/*
		 * Create a level filter to filter the given four event context 
		 * <see cref="Level">Level</see>'s.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter that accepts four given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="level4">the fourth level</param>
		public LevelFilter(Level level1, Level level2, Level level3, Level level4) : this(new Level[] {level1, level2, level3, level4})
		{}


		/*
		 * Create a level filter to filter the given four event context 
		 * <see cref="Level">Level</see>'s, depending on the value of <code>inclusive</code>.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter with four given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="level4">the fourth level</param>
		/// <param name="inclusive">true to accept the level(s), false to reject</param>
		public LevelFilter(Level level1, Level level2, Level level3, Level level4, bool inclusive) : this(new Level[] {level1, level2, level3, level4}, inclusive)
		{}


		/*
		 * Create a level filter to filter the given five event context 
		 * <see cref="Level">Level</see>'s.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter that accepts five given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="level4">the fourth level</param>
		/// <param name="level5">the fifth level</param>
		public LevelFilter(Level level1, Level level2, Level level3, Level level4, Level level5) : this(new Level[] {level1, level2, level3, level4, level5})
		{}


		/*
		 * Create a level filter to filter the given five event context 
		 * <see cref="Level">Level</see>'s, depending on the value of <code>inclusive</code>.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter with five given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="level4">the fourth level</param>
		/// <param name="level5">the fifth level</param>
		/// <param name="inclusive">true to accept the level(s), false to reject</param>
		public LevelFilter(Level level1, Level level2, Level level3, Level level4, Level level5, bool inclusive) : this(new Level[] {level1, level2, level3, level4, level5}, inclusive)
		{}


		/*
		 * Create a level to filter the given six event context 
		 * <see cref="Level">Level</see>'s.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter that accepts six given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="level4">the fourth level</param>
		/// <param name="level5">the fifth level</param>
		/// <param name="level6">the sixth</param>
		public LevelFilter(Level level1, Level level2, Level level3, Level level4, Level level5, Level level6) : this(new Level[] {level1, level2, level3, level4, level5, level6})
		{}


		/*
		 * Create a level filter to filter the given six event context 
		 * <see cref="Level">Level</see>'s, depending on the value of <code>inclusive</code>.
		 * A null <see cref="Level">Level</see> is the same as not passing it in.
		 * */
		/// <summary>
		/// Creates a filter with six given event context levels.
		/// </summary>
		/// <param name="level1">the first level</param>
		/// <param name="level2">the second level</param>
		/// <param name="level3">the third level</param>
		/// <param name="level4">the fourth level</param>
		/// <param name="level5">the fifth level</param>
		/// <param name="level6">the sixth</param>
		/// <param name="inclusive">true to accept the level(s), false to reject</param>
		public LevelFilter(Level level1, Level level2, Level level3, Level level4, Level level5, Level level6, bool inclusive) : this(new Level[] {level1, level2, level3, level4, level5, level6}, inclusive)
		{}


		/*
		 * Create a level filter to filter the given array of <see cref="Level">Level</see>'s.
		 * */
		/// <summary>
		/// Creates a filter that accepts the given array of event context levels.
		/// </summary>
		/// <param name="levels"><c>Level</c>'s to accepts.</param>
		public LevelFilter(Level[] levels) : this(levels, true)
		{}


		/*
		 * Create a level filter to filter the given array of <see cref="Level">Level</see>'s,
		 * depending on the value of <code>inclusive</code>.
		 * */
		/// <summary>
		/// Creates a filter with the given array of event context levels.
		/// </summary>
		/// <param name="levels"><c>Level</c>'s to accept/deny.</param>
		/// <param name="inclusive">true to accept the level(s), false to reject</param>
		public LevelFilter(Level[] levels, bool inclusive)
		{
			// Both an empty array and an array of only nulls throw, so a constructed filter always
			// accepts or rejects at least one level.
			if (levels == null)
				throw new ArgumentNullException();
			if (levels.Length == 0)
				throw new ApplicationException("Can't create a level filter with no levels");
 			
			Level l;
			for(int i=0; i<levels.Length; i++)
			{
				l = levels[i];
				if (l != null)
					AddLevel(l);
			}
			// This second check catches inputs like {null, null} that pass the length check but
			// add nothing.
			if (levelsList.Count == 0)
				throw new ApplicationException("Can't create a level filter with no levels");
			isInclusive = inclusive;
		}


		/*
		 * Add a given <code>Level</code> to the Set of levels accepted by
		 * this filter, as used in the Diagnostic Context.
		 * */
		/// <summary>
		/// Adds the given event context level to the current list of event context levels accepted by this filter.
		/// </summary>
		/// <param name="level">the event context <c>Level</c> to add.</param>
		public void AddLevel(Level level)
		{
			if (level == null)
				throw new ArgumentNullException();
			lock(monitor)
			{
				// The early return keeps levelFlags from counting the same predefined level twice.
				if (levelsMap.Contains(level))
					return;
				levelsMap[level] = level;
				levelsList.Add(level);
				// Only predefined levels change the flag sum; other levels are matched by
				// reference in levelsArray.
				if (level.IsPredefined)
					/* Don't do bit ops on non-flaggable levels */
					levelFlags += level.Priority;
				levelsArray = new Level[levelsList.Count];
				levelsList.CopyTo(levelsArray, 0);
				// The array is sorted so Levels returns levels in their natural order rather than
				// insertion order.
				Array.Sort(levelsArray);
			}
		}


		/*
		 * Remove the given <code>Level</code> from the current list of levels
		 * accepted by this filter, as defined by the Diagnostic Context.
		 * */
		/// <summary>
		/// Removes the specified event context level from the current list of event context levels accepted by this filter.
		/// </summary>
		/// <param name="level">The event context level to remove.</param>
		public void RemoveLevel(Level level)
		{
			if (level == null)
				throw new ArgumentNullException();
			lock(monitor)
			{
				// Removing an absent level returns early, which keeps the flag sum from going
				// below what was added.
				if (!levelsMap.Contains(level))
					return;
				levelsMap.Remove(level);
				levelsList.Remove(level);
				// This subtraction undoes exactly the addition AddLevel made for the same level.
				if (level.IsPredefined)
					/* Don't do bit ops on non-flaggable levels */
					levelFlags -= level.Priority;
				levelsArray = new Level[levelsList.Count];
				levelsList.CopyTo(levelsArray, 0);
				Array.Sort(levelsArray);
			}
		}


		/*
		 * Returns a copy of the list of <see cref="Level">Level</see>'s accepted
		 * by this filter, as defined by the Diagnostic Context. Modifications
		 * to the elements of the returned array do not affect the state of
		 * this object.
		 * */
		/// <summary>
		/// Gets a array of event context levels accepted by this filter.
		/// </summary>
		public Level[] Levels
		{
			get
			{
				// A fresh copy is returned so callers cannot reorder or replace the filter's
				// levels.
				// The field is read once, so an AddLevel in between cannot change the length.
				Level[] levelsArrayCopy = levelsArray;
				Level[] ret = new Level[levelsArrayCopy.Length];
				Array.Copy(levelsArrayCopy, 0, ret, 0, levelsArrayCopy.Length);
				return ret;
			}
		}

		/*
		 * Predefined levels are checked against a set of bit flags; any other
		 * level is looked up by reference in the array of accepted levels.
		 * */
		protected override bool Matches(Event _event)
		{
			Level level = _event.Level;
			// _event.Level is used without a null check, so an event must carry a level.
			if (level.IsPredefined)
				return 0 < (levelFlags & level.Priority);
			else
			{
				Level[] levelsArrayCopy = levelsArray;
				for(int i=0; i<levelsArrayCopy.Length; i++)
				{
					// Levels are compared by reference, so an equal but distinct non-predefined
					// level does not match.
					if (levelsArrayCopy[i] == level)
						return true;
				}
			}
			return false;
		}
	}  // class LevelFilter
} // namespace
