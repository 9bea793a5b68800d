/*
 * Carries four values that are fixed at construction and exposed read-only. The parameterless
 * constructor gives id 0, a null name and message, and 0 percent.
 */
using System;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Progress of one search run: which search, a status message and the percent complete.
	/// </summary>
	public class SearchRetrievalEventArgs : EventArgs
	{
		private readonly int _searchId;
		private readonly string _searchName;
		private readonly string _message;
		private readonly int _percentComplete;

		public SearchRetrievalEventArgs() : this(0, null, null, 0) { }

		/// <summary>
		/// No range check is made: percentComplete is stored as given, so values outside 0–100 pass
		/// through.
		/// </summary>
		public SearchRetrievalEventArgs(int searchId, string searchName, string message, int percentComplete)
		{
			_searchId = searchId;
			_searchName = searchName;
			_message = message;
			_percentComplete = percentComplete;
		}

		public int SearchId { get { return _searchId; } }
		public string SearchName { get { return _searchName; } }
		public string Message { get { return _message; } }
		public int PercentComplete { get { return _percentComplete; } }
	}
}
