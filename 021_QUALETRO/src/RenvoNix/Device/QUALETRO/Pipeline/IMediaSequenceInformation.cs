/*
 * Media sequence details, exposing only the identity of a stream.
 */
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IMediaSequenceInformation
    {
        IStreamIdentity StreamIdentity { get; }
    }
}
