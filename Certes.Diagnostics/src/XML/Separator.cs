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
		/// Hyphen, the name XMLFormatOptions reads
		/// </summary>
		HyphenSeparator = Hyphen, 
	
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
