namespace Certes.AuctionSearcher.Client.UI {
	/// <summary>
	/// Describes the index of the tabpages declared on the auction search form.
	/// </summary>
	public enum SearchFormTabs {
		/// <summary>
		/// Values are spaced by ten, so they are not consecutive positions.
		/// </summary>
		UNINITIALIZED = 0,
		SearchParameters = 10,
		Preview = 20,
		Results = 30
	}
}
