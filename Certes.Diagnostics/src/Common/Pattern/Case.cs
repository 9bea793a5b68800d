namespace Certes.Diagnostics.Common.Pattern 
{

	/// <summary>
	/// Case codes
	/// </summary>
	internal enum Case 
	{

		#region Enumeration elements

        /// <summary>
		/// The token should be lower case
		/// </summary>
		Lower = 0, 

		/// <summary>
		/// The token should be upper case
		/// </summary>
		Upper = 1, 
		
		/// <summary>
		/// Indicates no case was requested
		/// </summary>
		Default = 2
	
		#endregion

	}

}
