using System.Text.RegularExpressions;

namespace Certes.AuctionSearcher.Client.Net.eBay {
	/// <summary>
	/// Describes a complex internal data structure used to store regex and named
	/// capture values from an XML config source - along with an additional set of
	/// values to be used to determine if a certain part of the web page (JS) 
	/// already exists in a particular string.
	/// </summary>
	public struct MethodConfigValueExists{
		/// <summary>
		/// NamedCapture, CaptureValue and CaptureValueShouldExist are read as parallel arrays, so
		/// entry i of each describes the same check and their lengths should agree.
		/// </summary>
		public Regex RegEx;
		public string[] NamedCapture;
		public string[] CaptureValue;
		public bool[] CaptureValueShouldExist;
	}
}
