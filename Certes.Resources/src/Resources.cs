/*
 * Empty marker type; its full name and assembly let ResourceLoader's Resources manager find its
 * resources.
 */
namespace Certes.Resources
{
    public class Resources
    {

    }
}
