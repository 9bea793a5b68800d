using System.Text.RegularExpressions;

namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// Describes a complex internal data structure used to store regex and named
	/// capture values from an XML config source.
	/// </summary>
	public struct MethodConfigValue{
		/// <summary>
		/// Pairs one compiled pattern with the group names to read from its matches.
		/// </summary>
		public Regex RegEx;
		public string[] NamedCapture;
	}
}
