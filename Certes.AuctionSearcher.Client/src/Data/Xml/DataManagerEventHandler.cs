/*
 * Delegate signature for DataManager notifications, which carry plain EventArgs without extra
 * data.
 */
using System;

namespace Certes.AuctionSearcher.Client.Data.Xml {
    public delegate void DataManagerEventHandler(Object sender, EventArgs e);
}
