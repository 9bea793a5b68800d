namespace Certes.AuctionSearcher.Client.UI {
    /// <summary>
    /// Describes the type of update that occured on a ListView control.
    /// </summary>
    public enum ListViewContentUpdateType {
        /// <summary>
        /// Starts at 1, so a zero default matches no member.
        /// </summary>
        Add = 1,
        Remove = 2,
        Update = 3,
        Clear = 4
    }
}
