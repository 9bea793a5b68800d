/*
 * Two scraper kinds with explicit values; the default value 0 names neither.
 */
using Certes.AuctionSearcher.Client.Net;

namespace Certes.AuctionSearcher.Client.Net.eBay {
    public enum ScraperType {
        Search = 4,
        Cookies = 5,
    }
}
