/*
 * Stand-in for the board SDK library libGarvevikNativeNetworkInfo.so (part of the device).
 *
 * On the device it reports the addresses of one of its network interfaces. This stand-in reads
 * them from this machine (getifaddrs); it only reads and changes nothing. The callers pass
 * StringBuilders with no length: IPv4 texts need 16 bytes, IPv6 texts 46 (INET6_ADDRSTRLEN).
 *
 * Built by stubs/Garvevik/Garvevik.Native.targets with gcc.
 */
#include <stdint.h>
#include <string.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <arpa/inet.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL;

/* Address, broadcast address and subnet mask of the interface's first IPv4 address. */
EXPORT BOOL GetIPv4NetworkInfo(const char *interfaceName, char *address, char *broadcastAddress, char *subnetMask)
{
	struct ifaddrs *list, *ifa;
	BOOL found = 0;

	address[0] = broadcastAddress[0] = subnetMask[0] = '\0';
	if (interfaceName == NULL || getifaddrs(&list) != 0)
		return 0;
	for (ifa = list; ifa != NULL && !found; ifa = ifa->ifa_next) {
		struct in_addr addr, mask, broadcast;
		if (ifa->ifa_addr == NULL || ifa->ifa_addr->sa_family != AF_INET || strcmp(ifa->ifa_name, interfaceName) != 0)
			continue;
		addr = ((struct sockaddr_in *)ifa->ifa_addr)->sin_addr;
		mask.s_addr = ifa->ifa_netmask != NULL ? ((struct sockaddr_in *)ifa->ifa_netmask)->sin_addr.s_addr : 0;
		if ((ifa->ifa_flags & IFF_BROADCAST) && ifa->ifa_broadaddr != NULL)
			broadcast = ((struct sockaddr_in *)ifa->ifa_broadaddr)->sin_addr;
		else
			broadcast.s_addr = addr.s_addr | ~mask.s_addr;
		inet_ntop(AF_INET, &addr, address, INET_ADDRSTRLEN);
		inet_ntop(AF_INET, &broadcast, broadcastAddress, INET_ADDRSTRLEN);
		inet_ntop(AF_INET, &mask, subnetMask, INET_ADDRSTRLEN);
		found = 1;
	}
	freeifaddrs(list);
	return found;
}

/* The interface's IPv6 address, a global one before a link-local one. */
EXPORT BOOL GetIPv6Address(const char *interfaceName, char *address)
{
	struct ifaddrs *list, *ifa;
	BOOL found = 0;

	address[0] = '\0';
	if (interfaceName == NULL || getifaddrs(&list) != 0)
		return 0;
	for (ifa = list; ifa != NULL; ifa = ifa->ifa_next) {
		struct in6_addr *addr;
		if (ifa->ifa_addr == NULL || ifa->ifa_addr->sa_family != AF_INET6 || strcmp(ifa->ifa_name, interfaceName) != 0)
			continue;
		addr = &((struct sockaddr_in6 *)ifa->ifa_addr)->sin6_addr;
		if (!found || !IN6_IS_ADDR_LINKLOCAL(addr)) {
			inet_ntop(AF_INET6, addr, address, INET6_ADDRSTRLEN);
			found = 1;
			if (!IN6_IS_ADDR_LINKLOCAL(addr))
				break;
		}
	}
	freeifaddrs(list);
	return found;
}
