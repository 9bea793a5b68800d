namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// Describes the order of individual values in the SearchCommand array.
	/// The numeric value itself is not really important, but it is vital that
	/// this enumeration is placed in the correct order as stated in the links 
	/// below.
	/// http://pages.ebay.com/help/search/advanced_search.html
	/// </summary>
	public enum SearchProperty {
		NA = 0,
		/// <summary>
		/// Members follow the order of values in the SearchCommand array, so inserting or
		/// reordering members shifts every later index.
		/// </summary>
		Title = 1,
		Category = 2,
		Seller = 3,
		Completed = 4,
		MinPrice = 5,
		MaxPrice = 6,		
		MaxResults = 7,
		RetrieveBids = 8,
		EbaySite = 9,
		SearchTitleAndDescription = 10,
    }
}
