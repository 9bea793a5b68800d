/*
 * Empty marker type that ResourceLoader uses to find general resources such as images.
 */
namespace Certes.AuctionSearcher.Client.ResX
{
	public class Resources
	{
		public Resources()
		{
		}
	}
}
