using System;

namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// Describes an item returned in our result set.
	/// </summary>
	public struct Item{
		/// <summary>
		/// Kept as a string, so item numbers are compared as text, not numerically.
		/// </summary>
		public string ItemNumber;
		public string Title;
		/// <summary>
		/// this price should be parsed with regular expression to strip the '$'
		/// when this item is originally instantiated.
		/// </summary>
		public double Price;
		/// <summary>
		/// A struct, so assigning an Item copies every field, and a new one starts with zero bids
		/// and DateTime.MinValue.
		/// </summary>
		public int Bids;
		public DateTime EndDate;
		public string SubTitle;
		public bool HasPic;
		public bool IsGift;
		public bool AcceptsPayPal;
		public bool HasPayPalBuyerProtection;
		public bool HasBuyItNow;
	}
}
