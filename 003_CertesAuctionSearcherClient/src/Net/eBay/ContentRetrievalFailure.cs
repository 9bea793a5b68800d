namespace Certes.AuctionSearcher.Client.Net.eBay {
    /// <summary>
    /// UNINITIALIZED is first, so it is the default value of an unset field.
    /// </summary>
    public enum ContentRetrievalFailure {
  		UNINITIALIZED,
		NoResponse,
		BadResponse,
		AccessDenied,
	}
}
