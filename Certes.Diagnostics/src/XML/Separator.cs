namespace Certes.Diagnostics.XML 
{
	
	/// <summary>
	/// Types of identifier word separators
	/// </summary>
    public enum Separator 
	{
		/// <summary>
		/// Hyphen (i.e. test-separator)
		/// </summary>
		Hyphen = 0, 
	
		/// <summary>
		/// None (i.e. testseparator)
		/// </summary>
		None = 1, 
	
		/// <summary>
		/// Underscore (i.e. test_separator)
		/// </summary>
		Underscore = 2
	} ;
}
