namespace Certes.Diagnostics.Common.Pattern 
{

	/// <summary>
	/// Alignment codes
	/// </summary>
	internal enum Alignment 
	{

		#region Enumeration elements

        /// <summary>
		/// Aligns the message text
		/// </summary>
		Center = 0, 

		/// <summary>
		/// Aligns the message text to the left
		/// </summary>
		Left = 1, 
	
		/// <summary>
		/// Aligns the message text to the right
		/// </summary>
		Right = 2, 
	
		/// <summary>
		/// Indicates that no alignment was requested
		/// </summary>
		Default = 3
		
		#endregion

	} ;
}
