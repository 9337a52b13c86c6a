/*
 * Holds a public class with no members.
 */
namespace RenvoNix.Network.PowerStreamWebAPI.Tests
{
    public class Utils
    {
    }
}
