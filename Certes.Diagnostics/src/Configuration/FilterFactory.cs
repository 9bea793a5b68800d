using System.Configuration;

namespace Certes.Diagnostics.Configuration
{
	public abstract class FilterFactory
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterFactory"/> class.
		/// </summary>
		protected FilterFactory()
		{
		}

		/// <summary>
		/// Returns null for every configuration, so callers must handle a null filter.
		/// </summary>
		public static Filter CreateFilter(FilterConfiguration configuration)
		{
			return null;
		}
	}
}
