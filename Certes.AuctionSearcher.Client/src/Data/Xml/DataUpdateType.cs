namespace Certes.AuctionSearcher.Client.Data.Xml {
	/// <summary>
	/// Describes the type of update that is being performed.  This is an integer value so 
	/// some other class can perform some arihmetic on this value to determine what functionality
	/// to execute.
	/// </summary>
	public enum DataUpdateType {
		/// <summary>
		/// This update represents an Add function.
		/// </summary>
		Add = 1,
		/// <summary>
		/// This update represents an Change function.
		/// </summary>
		Change = 2,
		/// <summary>
		/// This update represents a Remove function.
		/// </summary>
		Remove = 3
	}
}
