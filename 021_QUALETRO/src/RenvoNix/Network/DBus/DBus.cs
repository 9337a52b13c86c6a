/*
 * Well-known D-Bus bus and interface names for ConnMan, systemd and timedated, gathered as
 * constants.
 */
using log4net;
using Newtonsoft.Json;
using ServiceStack.Host;
using Tmds.DBus;
using QUALETRO.WebServiceModel;

namespace RenvoNix.Network.DBus
{
    public static class DBus
    {
        /// <summary>
        /// ConnMan and SystemD are bus names; the names ending in Manager, Service and Unit are
        /// interface names that match the DBusInterface attributes on the proxies.
        /// </summary>
        public const string ConnMan = "net.connman";
        public const string ConnManManager = "net.connman.Manager";
        public const string ConnManService = "net.connman.Service";
        public const string SystemD = "org.freedesktop.systemd1";
        public const string TimeDateService = "org.freedesktop.timedate1";
        public const string SystemD1Manager = "org.freedesktop.systemd1.Manager";
        public const string SystemD1Unit = "org.freedesktop.systemd1.Unit";
    }
}
