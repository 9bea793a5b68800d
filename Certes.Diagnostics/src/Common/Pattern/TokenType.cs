namespace Certes.Diagnostics.Common.Pattern 
{

	/// <summary>
	/// Routines for tokenizing a pattern
	/// </summary>
	internal enum TokenType 
	{

		#region Enumeration elements

        /// <summary>
		/// Token is text
		/// </summary>
		Text = 0, 

		/// <summary>
		/// Token is a separator
		/// </summary>
		Separator = 1,

		/// <summary>
		/// Token is a context property
		/// </summary>
		ContextProperty = 2, 

		/// <summary>
		/// Token is an event property
		/// </summary>
		EventProperty= 3, 

		/// <summary>
		/// Token is an event
		/// </summary>
		Event = 4, 
		
		/// <summary>
		/// Token is a message
		/// </summary>
		Message = 5, 

		/// <summary>
		/// Token is any data
		/// </summary>
		Data = 6

		#endregion
	}
}
