namespace Certes.AuctionSearcher.Client.UI {
    /// <summary>
    /// Implementers decide which children are marked for deletion.
    /// </summary>
    public interface IDelete {
        /// <summary>
        /// Deletes the node and any children that are marked for deletion.
        /// </summary>
        void Delete();
    }
}
