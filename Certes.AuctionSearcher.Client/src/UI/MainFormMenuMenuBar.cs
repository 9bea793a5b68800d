namespace Certes.AuctionSearcher.Client.UI {
	/// <summary>
	/// Describes each menu contained in the Main Form's menu toolstrip.
	/// </summary>
	public enum MainFormMenuMenuBar {
		/// <summary>
		/// Members follow the menu order, starting at 0 for FILE.
		/// </summary>
		FILE,
		EDIT,
		VIEW,
		DATA,
		TOOLS,
		WINDOW,
		HELP
	}
}
