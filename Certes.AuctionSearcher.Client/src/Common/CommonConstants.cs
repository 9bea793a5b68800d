using System;
using System.IO;
using System.Text;

namespace Certes.AuctionSearcher.Common
{
	/// <summary>
	/// Constants and conversions shared by the client and the vendor's services.
	/// </summary>
	public class CommonConstants
	{
		public static readonly string	FILE_DIR_SEPARATOR = Path.DirectorySeparatorChar.ToString();
		public const string				REDIRECT_URL = "http://www.vendor.example/AuctionSearcher/redirect.aspx";

		private static readonly EbaySite[] _sites = { EbaySite.UnitedStatesOfAmerica, EbaySite.UnitedStatesMotorsSite, EbaySite.UnitedKingdom, EbaySite.Germany, EbaySite.Australia };
		private static readonly string[] _siteNames = { "United States", "United States Motors", "United Kingdom", "Germany", "Australia" };

		/// <summary>
		/// The vendor's redirect URL for a redirect id; null parts are left out.
		/// </summary>
		public static string GetRedirectUrl(string rId, string locale, string rV0, string rV1, string rV2, string cV0)
		{
			StringBuilder sb = new StringBuilder(REDIRECT_URL);
			string[] names = { "rId", "locale", "rV0", "rV1", "rV2", "cV0" };
			string[] values = { rId, locale, rV0, rV1, rV2, cV0 };
			for (int i = 0; i < names.Length; i++)
			{
				if (values[i] != null)
					sb.Append(sb.Length == REDIRECT_URL.Length ? "?" : "&").Append(names[i]).Append('=').Append(Uri.EscapeDataString(values[i]));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The display text of a site, also the "(...)" part of its config file names; Empty gives "".
		/// </summary>
		public static string ConvertToEbaySiteString(EbaySite site)
		{
			int i = Array.IndexOf(_sites, site);
			return i < 0 ? string.Empty : _siteNames[i];
		}

		/// <summary>
		/// The site of a display text; unknown text gives the default site.
		/// </summary>
		public static EbaySite ConvertToEbaySiteEnum(string site)
		{
			int i = Array.IndexOf(_siteNames, site);
			return i < 0 ? EbaySite.US : _sites[i];
		}

		/// <summary>
		/// The display texts of all sites, for combo boxes.
		/// </summary>
		public static string[] GetEbaySiteList()
		{
			return (string[])_siteNames.Clone();
		}
	}
}
