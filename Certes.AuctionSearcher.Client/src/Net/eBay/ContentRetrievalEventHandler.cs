/*
 * Delegate signature for handlers receiving a ContentRetrievalEventArgs during eBay content
 * retrieval.
 */
using System;

namespace Certes.AuctionSearcher.Client.Net.eBay {
    public delegate void ContentRetrievalEventHandler(Object sender, ContentRetrievalEventArgs e);
}
