using System;
using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia
{
    /// <summary>
    /// An audio connection from a source module to a port of a destination module. Parameters are
    /// applied when the link connects.
    /// </summary>
    public interface IXAudioLink : IDisposable
    {
        string Name { get; set; }

        IXAudioModule Source { get; set; }

        IXAudioModule Destination { get; set; }

        uint DestinationPortIndex { get; set; }

        ref NativeMethods.Xmsl_ModLinkAudioParam Parameters { get; }

        bool IsConnected { get; }

        void Connect();

        void Connect(IXAudioModule source, IXAudioModule destination, uint destinationPortIndex = 0);

        void Disconnect();
    }
}
