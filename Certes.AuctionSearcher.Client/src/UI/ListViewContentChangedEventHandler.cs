/*
 * Delegate signature for handlers told that a ListView's content has changed.
 */
using System;

namespace Certes.AuctionSearcher.Client.UI {
    public delegate void ListViewContentChangedEventHandler(Object sender, ListViewContentChangedEventArgs e);
}
