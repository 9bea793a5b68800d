namespace Certes.Diagnostics
{
	using Certes.Diagnostics.Filters;

	///<summary>This class is an abstract class for all filters that process Events.</summary> 
	///<remarks>
	///<para>This object specifies the default behavior of all Filters.</para>
	///</remarks>
	public abstract class Filter
	{
		// Flag to indicate if the filter is inclusive or exclusive
		// true means it is inclusive
		// false means it is exclusive
		protected bool isInclusive = true;

		///<summary>Returns whether filter is inclusive or exclusive.</summary>
		public virtual bool IsInclusive 
		{
			get
			{
				return(isInclusive);
			}
			set
			{
				this.isInclusive = value;
			}
		} // IsInclusive property

		///<summary>Returns whether the specified Event is acceptable to the Filter</summary>
		///<param name="_event">The Event to Test</param>
		///<returns>true if the Event is acceptable, false if it is not.</returns>
		public virtual bool Accepts(Event _event) 
		{
			// An exclusive filter accepts exactly the events that do not match, so the two
			// settings are mirror images.
			if (isInclusive)
				return Matches(_event);
			else
				return !Matches(_event);
		} // Accepts method

		///<summary>Indicates whether the specified Event matches the filter
		///<para>The default implementation of this method always matches.</para>
		///<para>This method is a "hook" for derived Filter classes that need to determine 
		///whether an event matches the filter criteria.  Typically, the derived
		///class will override this method and look for key matches in the event.</para>
		///<para>The default always matches, so a filter that uses this method should
		///always have IsInclusive set to false.</para>
		///</summary>
		///<param name="_event">The Event to Test</param>
		///<returns>true if the Event matches, false if it does not.</returns>
		protected virtual bool Matches(Event _event) 
		{
			// Default to returning true - all events match
			return true;
		} // Match method

		///<summary>Constructs an instance of the Filter</summary>
		protected Filter()
		{

		} // Filter constructor
	} // Filter class
} // Diagnostics namespace
