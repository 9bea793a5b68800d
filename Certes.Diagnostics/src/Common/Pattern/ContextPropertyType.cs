namespace Certes.Diagnostics.Common.Pattern 
{

	/// <summary>
	/// Context Property Types
	/// </summary>
	internal enum ContextPropertyType 
	{

		#region Enumeration elements

        /// <summary>
		/// Application name
		/// </summary>
		ApplicationName = 0, 

		/// <summary>
		/// System name
		/// </summary>
		SystemName = 1,

		/// <summary>
		/// User name
		/// </summary>
		UserName = 2, 

		/// <summary>
		/// Thread name
		/// </summary>
		ThreadName = 3,

		/// <summary>
		/// Thread priority
		/// </summary>
		ThreadPriority = 4, 

		/// <summary>
		/// A Property name/value pair
		/// </summary>
		Property = 5
	
		#endregion

	}
}
