/*
 * Provides two fixed strings, one for automatic IPv4 and one for automatic IPv6.
 */
namespace QUALETRO.Types
{
    public static class StreamSourceAddressAutomatic {
    public static string Ipv4 { get; } = "Automatic IPv4";
    public static string Ipv6 { get; } = "Automatic IPv6";
    }
}
