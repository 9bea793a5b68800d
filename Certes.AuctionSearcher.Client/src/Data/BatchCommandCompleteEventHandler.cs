using System;

namespace Certes.AuctionSearcher.Client.Data {
    /// <summary>
    /// This delegate will notify the caller that the results of the BatchCommand have been
    /// returned.
    /// </summary>
    /// <param name="sender">the object that initialized the command being returned.</param>
    /// <param name="e">the underlying BatchCommand being returned.</param>
    public delegate void BatchCommandCompleteEventHandler(Object sender, BatchCommandEventArgs e);
}
