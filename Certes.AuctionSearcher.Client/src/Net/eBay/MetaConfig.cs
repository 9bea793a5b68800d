namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// A complex data type for describing one eBay property in the XML config files.
	/// </summary>
	public struct MetaConfig{
		/// <summary>
		/// User-friendly name.  This field isn't that necessary, as it can just be 
		/// used for human debugging.
		/// </summary>
		public string Name;
		/// <summary>
		/// Contains each Javascript or Html content.  Technically, this variable isn't
		/// necessary either, as ScraperService can be cross referenced to determine
		/// if this setting is a JS or HTML-based Regex.
		/// </summary>
		public string[] Value;
	}
}
