/*
 * A running stream: its identity, preview grabbing, a unique id, live statistics, and a bit set of
 * used outputs.
 */
using QUALETRO.Types.Decoder;
using System;
using System.Collections.Specialized;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IActiveStream : IStreamIdentity, IPreviewGrabber
    {
        Guid StreamId { get; }
        IActiveStreamStatistics Statistics { get; }
        BitVector32 OutputUsed { get; }
    }

}
