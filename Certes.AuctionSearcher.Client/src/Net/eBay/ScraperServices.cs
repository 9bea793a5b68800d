/*
 * Names each lookup the eBay search scraper can request, mainly as paired HTML and JavaScript
 * variants of one result field. Every member has an explicit integer value, and the values run
 * from 2 to 31 with no gaps. Nothing here ties a member to a regular expression or a config entry.
 */
using Certes.AuctionSearcher.Client.Net;

namespace Certes.AuctionSearcher.Client.Net.eBay {
    public enum ScraperServices {
        /// <summary>
        /// No member has value 0, so default(ScraperServices) matches no named member.
        /// </summary>
        SearchAuctionGetTotalResults = 2, 
        SearchSellerGetTotalResults = 3,
        /// <summary>
        /// From here through 29, each field has an Html member with an even value and a Js member
        /// exactly one higher.
        /// </summary>
        SearchGetItemContentHtml = 4,
        SearchGetItemContentJs = 5,
        SearchGetItemNumberHtml = 6,
        SearchGetItemNumberJs = 7,
        SearchGetTitleHtml = 8, 
        SearchGetTitleJs = 9,
        SearchGetPriceHtml = 10, 
        SearchGetPriceJs = 11, 
        SearchGetBidsHtml = 12, 
        SearchGetBidsJs = 13,
        SearchGetEndsDateHtml = 14,
        SearchGetEndsDateJs = 15,
        SearchGetSubTitleHtml = 16,
        SearchGetSubTitleJs = 17,
        SearchGetHasPicHtml = 18,
        SearchGetHasPicJs = 19,
        SearchGetIsGiftHtml = 20, 
        SearchGetIsGiftJs = 21,
        SearchGetAcceptsPayPalHtml = 22, 
        SearchGetAcceptsPayPalJs = 23, 
        SearchGetHasPayPalBuyerProtectionHtml = 24, 
        SearchGetHasPayPalBuyerProtectionJs = 25,
        SearchGetHasBuyItNowHtml = 26,
        SearchGetHasBuyItNowJs = 27, 
        SearchGetEndsTimeHtml = 28,
        SearchGetEndsTimeJs = 29,
        /// <summary>
        /// Values 30 and 31 have no Html counterpart.
        /// </summary>
        SearchResultsGetIsJs = 30,
        SearchGetSaleTypeJs = 31,
    }
}
