/*
 * Delegate signature for handlers receiving a SearchUpdatedEventArgs when a search is updated.
 */
using System;

namespace Certes.AuctionSearcher.Client.Data.Xml {
    public delegate void SearchUpdatedEventHandler(Object sender, SearchUpdatedEventArgs e);
}
