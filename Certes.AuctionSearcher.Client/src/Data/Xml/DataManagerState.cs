namespace Certes.AuctionSearcher.Client.Data.Xml {
	/// <summary>
	/// Describes the state of the DataManager at any given time.
	/// </summary>
	public enum DataManagerState {
		/// <summary>
		/// no state has been set yet. This is the default value.
		/// </summary>
		UNINITIALIZED,
		/// <summary>
		/// The DataManager is available for use.
		/// </summary>
		Open,
		/// <summary>
		/// the DataManager has saved any unsaved data to the file system, has
		/// unlocked the user data file.  The underlying objects are available
		/// for use, but doing so should launch an exception, as the underlying
		/// container files are not available.
		/// </summary>
		Closed,
	}
}
