/*
 * Empty marker type that ResourceLoader uses to find the localized UI strings.
 */
namespace Certes.AuctionSearcher.Client.ResX
{
	public class IntlResources
	{
		public IntlResources()
		{
		}
	}
}
