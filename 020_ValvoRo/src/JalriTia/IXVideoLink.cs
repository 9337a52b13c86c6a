using System;
using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A video connection from a source module to a port of a destination module. Parameters are
    /// applied when the link connects.
    /// </summary>
    public interface IXVideoLink : IDisposable
    {
        string Name { get; set; }

        IXModule Source { get; set; }

        IXModule Destination { get; set; }

        uint DestinationPortIndex { get; set; }

        ref NativeMethods.Xmsl_ModLinkVideoParam Parameters { get; }

        bool IsConnected { get; }

        void Connect();

        void Connect(IXModule source, IXModule destination, uint destinationPortIndex = 0);

        void Disconnect();
    }
}
