namespace Certes.AuctionSearcher.Client.Data.Xml {
	/// <summary>
	/// The types of Xml based data structures this class can handle.
	/// </summary>
	public enum XmlDataManagerExceptionType {
		/// <summary>
		/// no exception type has been set yet - the default value.
		/// </summary>
		UNINITIALIZED,
		/// <summary>
		/// The search file is in the wrong format.  We should only need to throw this error once.
		/// </summary>
		SearchFileInWrongFormat,
	}
}
