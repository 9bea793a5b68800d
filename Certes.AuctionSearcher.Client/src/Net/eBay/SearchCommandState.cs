namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// Describes the state of the search command (live by the user) to a value.
	/// </summary>
	public enum SearchCommandState {
		/// <summary>
		/// Starts at 1, so a zero default matches no member.
		/// </summary>
		New = 1,
		Changed = 2,
		Saved = 3
	}
}
