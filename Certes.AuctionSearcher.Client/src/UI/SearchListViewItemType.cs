namespace Certes.AuctionSearcher.Client.UI {
	/// <summary>
	/// Describes the type of ListViewItem we are currently adding to a current control.
	/// </summary>
	public enum SearchListViewItemType {
		/// <summary>
		/// We are adding a SearchCommand.
		/// </summary>
		Search = 1, 
		/// <summary>
		/// We are adding a collection of searches and other folders.
		/// </summary>
		Folder = 2, 
		/// <summary>
		/// We are adding some default entry.
		/// </summary>
		Default = 3,
		/// <summary>
		/// This node represents the conceptual root of this application. 
		/// </summary>
		Root = 4
	}
}
