/*
 * Declares an empty public configuration class that has no members.
 */
using System.Web.Caching;
using System.Configuration;
using System.Web.Configuration;

namespace Certes.Diagnostics.Configuration
{
	public class FilterConfiguration
	{
	}
}
