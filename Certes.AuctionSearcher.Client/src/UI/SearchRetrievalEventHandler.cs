using System;

namespace Certes.AuctionSearcher.Client.UI {
    /// <summary>
    /// Defines the delegate we will use to define explicit event handlers that occur at
    /// different phases in the search retrieval proccess.
    /// </summary>
	public delegate void SearchRetrievalBeginEventHandler(Object sender, SearchRetrievalEventArgs e);
	/// <summary>
	/// Defines the delegate we will use to define explicit event handlers that occur at
	/// different phases in the search retrieval proccess.
	/// </summary>
	public delegate void SearchRetrievalProgressEventHandler(Object sender, SearchRetrievalEventArgs e);
	/// <summary>
	/// Defines the delegate we will use to define explicit event handlers that occur at
	/// different phases in the search retrieval proccess.
	/// </summary>
	public delegate void SearchRetrievalCompleteEventHandler(Object sender, SearchRetrievalEventArgs e);
}
