using System;
using System.Collections;

namespace Certes.Diagnostics.Filters
{
	/*
	 * An Certes Diagnostic Filter designed to handle containment relationships between filters.
	 * */
	/// <summary>
	/// Implements combining of other filters.
	/// </summary>
	public sealed class CompositeFilter : Filter
	{
		/*
		 * This class is thread safe.
		 * */
		readonly object monitor = new object();
		/*
		 * Creates an empty filter with no children that returns true from the 
		 * <see cref="Filter.Matches" />method for all events. Child filters should 
		 * be added using <see cref="AddChild" />.
		 * */
		/// <summary>
		/// Creates a filter that accepts with no children.
		/// </summary>
		public CompositeFilter()
		{
			// With no children and isInclusive true, Accepts returns true for every event.
			filterList = new ArrayList(20);
			filterArray = new Filter[0];
			isInclusive = true;
		}


		/*
		 * Creates a filter with one child, the given one. 
		 * If the given filter is null, then 
		 * a composite filter with no children is created.
		 * */
		/// <summary>
		/// Creates a filter with the given filter as the only child.
		/// </summary>
		/// <param name="filter1">the only filter</param>
		public CompositeFilter(Filter filter1) : this(new Filter[] {filter1})
		{}


		/*
		 * Creates a filter with two children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the two given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		public CompositeFilter(Filter filter1, Filter filter2) : this(new Filter[] {filter1, filter2})
		{}


		/*
		 * Creates a filter with three children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the three given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3) : this(new Filter[] {filter1, filter2, filter3})
		{}


		/*
		 * Creates a filter with four children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the four given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4) : this(new Filter[] {filter1, filter2, filter3, filter4})
		{}


		/*
		 * Creates a filter with five children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the five given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		/// <param name="filter5">the fifth filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4, Filter filter5) : this(new Filter[] {filter1, filter2, filter3, filter4, filter5})
		{}


		/*
		 * Creates a filter with six children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the six given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		/// <param name="filter5">the fifth filter</param>
		/// <param name="filter6">the sixth filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4, Filter filter5, Filter filter6) : this(new Filter[] {filter1, filter2, filter3, filter4, filter5, filter6})
		{}


		/*
		 * Creates a filter with seven children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the seven given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		/// <param name="filter5">the fifth filter</param>
		/// <param name="filter6">the sixth filter</param>
		/// <param name="filter7">the seventh filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4, Filter filter5, Filter filter6, Filter filter7) : this(new Filter[] {filter1, filter2, filter3, filter4, filter5, filter6, filter7})
		{}


		/*
		 * Creates a filter with eight children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the eight given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		/// <param name="filter5">the fifth filter</param>
		/// <param name="filter6">the sixth filter</param>
		/// <param name="filter7">the seventh filter</param>
		/// <param name="filter8">the eighth filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4, Filter filter5, Filter filter6, Filter filter7, Filter filter8) : this(new Filter[] {filter1, filter2, filter3, filter4, filter5, filter6, filter7, filter8})
		{}


		/*
		 * Creates a filter with nine children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the nine given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		/// <param name="filter5">the fifth filter</param>
		/// <param name="filter6">the sixth filter</param>
		/// <param name="filter7">the seventh filter</param>
		/// <param name="filter8">the eighth filter</param>
		/// <param name="filter9">the ninth filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4, Filter filter5, Filter filter6, Filter filter7, Filter filter8, Filter filter9) : this(new Filter[] {filter1, filter2, filter3, filter4, filter5, filter6, filter7, filter8, filter9})
		{}


		/*
		 * Creates a filter with ten children, given. Duplicate and null filters are discarded. 
		 * */
		/// <summary>
		/// Creates a filter using the ten given filters.
		/// </summary>
		/// <param name="filter1">the first filter</param>
		/// <param name="filter2">the second filter</param>
		/// <param name="filter3">the third filter</param>
		/// <param name="filter4">the fourth filter</param>
		/// <param name="filter5">the fifth filter</param>
		/// <param name="filter6">the sixth filter</param>
		/// <param name="filter7">the seventh filter</param>
		/// <param name="filter8">the eighth filter</param>
		/// <param name="filter9">the ninth filter</param>
		/// <param name="filter10">the tenth filter</param>
		public CompositeFilter(Filter filter1, Filter filter2, Filter filter3, Filter filter4, Filter filter5, Filter filter6, Filter filter7, Filter filter8, Filter filter9, Filter filter10) : this(new Filter[] {filter1, filter2, filter3, filter4, filter5, filter6, filter7, filter8, filter9, filter10})
		{}


		/*
		 * Creates a filter with an array of children, in the given order. Duplicate and 
		 * null filters are discarded.
		 * */
		/// <summary>
		/// Creates a composite filter using an array of filters.
		/// </summary>
		/// <param name="filters">array that holds the filters we will use</param>
		public CompositeFilter(Filter[] filters)
		{
			// A null array gives a composite with no children rather than an exception.
			if (filters == null)
			{
				filters = new Filter[] {};
			}
			filterList = new ArrayList(filters.Length + 5);
			Filter filter;
			for(int i=0; i<filters.Length; i++)
			{
				filter = filters[i];
				// Null entries are skipped and a filter already present is not added twice;
				// Contains uses Equals, so filters that override Equals may be treated as
				// duplicates.
				if (filter != null && !filterList.Contains(filter))
					filterList.Add(filter);
			}
			// filterArray is the snapshot read without locking by Accepts and Children; filterList
			// is only the working copy used under the lock.
			filterArray = new Filter[filterList.Count];
			filterList.CopyTo(filterArray);
			isInclusive = true;
		}


		/*
		 * Adds the given filter to the end of this filters filter list.
		 * That is, children filters are executed in the order they are 
		 * added, assuming some CertesFilter extensions don't change this behavior, but 
		 * they shouldn't.
		 * Also, if the filter has already been added, it
		 * will not add it a second time. If the given <code>filter</code> is null, 
		 * then an ArgumentNullException will be thrown.
		 * */
		/// <summary>
		/// Adds the given filter to the end of this filters filter list.
		/// </summary>
		/// <param name="filter">the filter to add.</param>
		public void AddChild(Filter filter)
		{
			// Unlike the constructors, which drop nulls, AddChild throws on null.
			if (filter == null)
				throw new ArgumentNullException();
			Filter[] newFilterArray;
			lock(monitor)
			{
				if (!filterList.Contains(filter))
				{
					filterList.Add(filter);
					// A new array is built and then swapped in whole, so a concurrent Accepts
					// keeps its own snapshot and never sees a half-updated array.
					newFilterArray = new Filter[filterList.Count];
					filterList.CopyTo(newFilterArray);
					filterArray = newFilterArray;
				}
			}
		}


		/*
		 * Removes the given filter from this CertesFilter's filter list. If the
		 * given filter is not contained by this CertesFilter, nothing happens. If the given filter
		 * is null, an ArgumentNullException will be thrown.
		 *
		 * All remaining filters are shifted one space down, if necessary.
		 * */
		/// <summary>
		/// Removes the given filter from this compsite filter's filter list.
		/// </summary>
		/// <param name="filter">the fiter to remove.</param>
		public void RemoveChild(Filter filter)
		{
			// As in AddChild, a null child is an error here, not something ignored.
			if (filter == null)
				throw new ArgumentNullException();
			Filter[] newFilterArray;
			lock(monitor)
			{
				if (filterList.Contains(filter))
				{
					// ArrayList.Remove removes only the first equal entry, which is enough because
					// duplicates are never stored.
					filterList.Remove(filter);
					newFilterArray = new Filter[filterList.Count];
					filterList.CopyTo(newFilterArray);
					filterArray = newFilterArray;
				}
			}
		}


		/*
		 * Removes all children from this composite filter.
		 * If you attempt to use <code>Accept()</code> of this instance
		 * after calling this method, <code>Accept()</code>  will return 
		 * true for all events.
		 * */
		/// <summary>
		/// Removes all child filters from this composite filter.
		/// </summary>
		public void ClearChildren()
		{
			lock(monitor)
			{
				filterList.Clear();
				// A fresh empty array is assigned, not cleared in place, so an Accepts already
				// running keeps its old snapshot.
				filterArray = new Filter[0];
			}
		}


		/*
		 * Returns a copy of the list of filters contained by this filter.
		 * */
		/// <summary>
		/// Gets a array of the child filters in this composite filter.
		/// </summary>
		public Filter[] Children
		{
			get
			{
				// The field is read once so the length and the copy come from the same array even
				// if a writer swaps it meanwhile.
				Filter[] filterArrayCopy = filterArray;
				Filter[] ret = new Filter[filterArrayCopy.Length];
				Array.Copy(filterArrayCopy, 0, ret, 0, filterArrayCopy.Length);
				return ret;
			}
		}


		/// <summary>
		/// Evaluates the given event to see if it should be accepted by this filter.
		/// </summary>
		/// <param name="_event">the event to filter</param>
		/// <returns>true if this event is accepted by this filter, else false.</returns>
		public override bool Accepts(Event _event)
		{
			// The snapshot is taken once so a concurrent add or remove does not change the child
			// set part-way through one evaluation.
			Filter[] filterArrayCopy = filterArray;
			// Inclusive means every child must accept; the first rejection stops evaluation, so
			// later children are not called for that event.
			if (isInclusive)
			{
				for(int i=0; i<filterArrayCopy.Length; i++)
				{
					if (!filterArrayCopy[i].Accepts(_event))
						return false;
				}
				// An empty child list accepts when inclusive.
				return true;
			}
			else
			{
				// Otherwise any one accepting child is enough; with no children the event is
				// rejected.
				for(int i=0; i<filterArrayCopy.Length; i++)
				{
					if (filterArrayCopy[i].Accepts(_event))
						return true;
				}
				return false;
			}
		}


		ArrayList filterList;
		Filter[] filterArray;
	} // class CompositeFilter
} // namespace
