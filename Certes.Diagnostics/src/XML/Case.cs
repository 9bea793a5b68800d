namespace Certes.Diagnostics.XML 
{
	/// <summary>
	/// Case codes
	/// </summary>
    public enum Case 
	{
		/// <summary>
		/// Use lower case
		/// </summary>
		Lower = 0, 
	
		/// <summary>
		/// Use upper case
		/// </summary>
		Upper = 1, 
	
		/// <summary>
		/// Use heads down camle
		/// </summary>
		HeadsDownCamel = 2, 
	
		/// <summary>
		/// Use heads up camel
		/// </summary>
		HeadsUpCamel = 3
	} ;
}
