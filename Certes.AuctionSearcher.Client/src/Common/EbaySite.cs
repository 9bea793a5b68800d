namespace Certes.AuctionSearcher.Common
{
	/// <summary>
	/// The eBay sites a search can run on; stored in searches and the registry as the integer value.
	/// </summary>
	public enum EbaySite
	{
		Empty = -1,
		/// <summary>
		/// The default site, so 0 or a missing value reads as it.
		/// </summary>
		UnitedStatesOfAmerica = 0,
		US = UnitedStatesOfAmerica,
		UnitedStatesMotorsSite = 1,
		UnitedKingdom = 2,
		Germany = 3,
		Australia = 4
	}
}
