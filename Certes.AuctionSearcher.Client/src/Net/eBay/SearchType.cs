namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// Describes the type of search being loaded/saved.
	/// </summary>
	public enum SearchType {
		/// <summary>
		/// UNINITIALIZED is first, so it is the default for an unset field.
		/// </summary>
		UNINITIALIZED,
		Auction,
		Seller
	}
}
