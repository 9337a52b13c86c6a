/*
 * Disposable network service holding the same Decoder.ContextDetails settings type as the context.
 */
using QUALETRO.Types;
using QUALETRO.Types.Decoder.ContextDetails;
using System;
using System.Net.Sockets;
using Settings = QUALETRO.Types.Decoder.ContextDetails.Settings;

namespace RenvoNix.Network
{
    public interface INetworkService : IDisposable
    {
        Settings Settings { get; set; }
    }
}
