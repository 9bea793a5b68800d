namespace Certes.AuctionSearcher.Client.UI {
	/// <summary>
	/// Describes the different panels contained in the MainForm UI's status bar.
	/// </summary>
	public enum MainFormStatusBarPanels {
		/// <summary>
		/// UNINITIALIZED is -1, so RunningSearch takes 0 and the panels take indices 0 to 3.
		/// </summary>
		UNINITIALIZED = -1,
		RunningSearch,
		ProgressBar,
		PercentComplete,
		StatusMessage
	}
}
