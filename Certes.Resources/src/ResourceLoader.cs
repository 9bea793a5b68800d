/*
 * Holds two shared resource managers, each built from an empty marker type whose full name and
 * assembly tell it where to find its resource set.
 */
using System.Resources;

namespace Certes.Resources
{
    public class ResourceLoader
    {
        /// <summary>
        /// These static initializers run once, so all callers share one manager and its cache.
        /// </summary>
        private static System.Resources.ResourceManager _intlResources =
            new ResourceManager(typeof(IntlResources));

        private static System.Resources.ResourceManager _resources =
            new ResourceManager(typeof(Resources));

        public static System.Resources.ResourceManager IntlResources
        {
            get { return _intlResources; }
        }

        public static System.Resources.ResourceManager Resources
        {
            get { return _resources; }
        }
    }
}
