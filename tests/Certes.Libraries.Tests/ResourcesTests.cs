/*
 * Checks that ResourceLoader's two managers each load their own set, by reading the name each set
 * stores.
 */
using Certes.Resources;
using Xunit;

namespace Certes.Libraries.Tests
{
	public class ResourcesTests
	{
		[Fact]
		public void ManagersLoadTheirResourceSets()
		{
			Assert.Equal("Resources", ResourceLoader.Resources.GetString("ResourceSetName"));
			Assert.Equal("IntlResources", ResourceLoader.IntlResources.GetString("ResourceSetName"));
		}
	}
}
