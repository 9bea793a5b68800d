/*
 * Creates the two resource managers once, at type initialization, and shares them across callers.
 * Each manager finds its resources by the full name and assembly of its marker type.
 */
using System.Resources;

namespace Certes.AuctionSearcher.Client.ResX
{
	public class ResourceLoader
	{
		private static ResourceManager _intlResources = new ResourceManager(typeof(IntlResources));
		private static ResourceManager _resources = new ResourceManager(typeof(Resources));

		public ResourceLoader()
		{
		}

		public static ResourceManager IntlResources
		{
			get { return ResourceLoader._intlResources; }
		}

		public static ResourceManager Resources
		{
			get { return ResourceLoader._resources; }
		}
	}
}
