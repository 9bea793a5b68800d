/*
 * Lists the ways eBay content retrieval can fail, with UNINITIALIZED as the default value.
 */
namespace Certes.AuctionSearcher.Client.Net.eBay {
    public enum ContentRetrievalFailure {
  		UNINITIALIZED,
		NoResponse,
		BadResponse,
		AccessDenied,
		WEB_EXCEPTION_OCCURRED,
		SCRAPER_EXCEPTION_OCCURRED,
	}
}
