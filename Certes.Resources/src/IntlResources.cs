/*
 * Empty marker type; ResourceLoader finds a resource set by its full name and assembly.
 */
namespace Certes.Resources
{
    public class IntlResources
    {

    }
}
