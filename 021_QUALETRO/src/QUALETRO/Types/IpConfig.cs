/*
 * IP address modes for each family, plus a flag set saying which families are on.
 */
namespace QUALETRO.Types
{
	public enum IPv4Mode
    {
        Unknown,
        DHCP,
        Manual
    }

	public enum IPv6Mode
	{
		Unknown,
        DHCP,
        Manual
	}

    [System.Flags]
    public enum IpConfig
	{
        Disable = 0x0,
        IPv4 = 0x1,
        IPv6 = 0x2,
        /// <summary>
        /// Both is IPv4 | IPv6 = 0x3.
        /// </summary>
        Both = 0x3
    }
}
