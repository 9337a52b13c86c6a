/*
 * Gives a streamer failure its own type while carrying exactly the data of StreamerEventArgs,
 * passing every constructor argument through unchanged. Handlers can therefore tell failures apart
 * by type and still read the same properties.
 */
using System;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using PixelFormat = QUALETRO.Types.Decoder.PixelFormat;

namespace Device.QUALETRO
{
    public class StreamerFailureEventArgs : StreamerEventArgs
    {
        public StreamerFailureEventArgs(Guid moduleID, bool isActive, string serverURL, StreamingProtocol protocol, string sessionDescriptionProtocol, string friendlyName, Size frameSize, FrameRate frameRate, PixelFormat pixelFormat, bool isAudioPresent, AACProfile audioProfile, bool streamCredentialsExist)
            : base(moduleID, isActive, serverURL, protocol, sessionDescriptionProtocol, friendlyName, frameSize, frameRate, pixelFormat, isAudioPresent, audioProfile, streamCredentialsExist)
        {
        }
    }
}
