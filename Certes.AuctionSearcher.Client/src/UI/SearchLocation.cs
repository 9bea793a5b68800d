namespace Certes.AuctionSearcher.Client.UI {
	/// <summary>
	/// Describes different locations where searches may be searched.
	/// </summary>
	public enum SearchLocation{
		/// <summary>
		/// UNINITIALIZED is first, so it is the default value.
		/// </summary>
		UNINITIALIZED,
		Online
	}
}
