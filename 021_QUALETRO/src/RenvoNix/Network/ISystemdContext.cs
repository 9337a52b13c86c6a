using System;
using RenvoNix.Network.SystemdContext.DBus;

namespace RenvoNix.Network
{
    /// <summary>
    /// The systemd manager on the system message bus; the owner must dispose it.
    /// </summary>
    public interface ISystemdContext : ISystemD1Manager, IDisposable
    {
    }
}
