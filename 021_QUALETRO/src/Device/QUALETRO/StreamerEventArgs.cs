/*
 * Holds one snapshot of a streamer module's output settings and state, keyed by the module Guid
 * from ModuleEventArgs. The constructor copies each argument into the property of the same
 * meaning. ServerURL is the only property with a private setter, so handlers can change every
 * other value but not the URL. The PixelFormat alias pins that name to the decoder type throughout
 * the file.
 */
using System;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using PixelFormat = QUALETRO.Types.Decoder.PixelFormat;

namespace Device.QUALETRO
{
    public class StreamerEventArgs : ModuleEventArgs
    {
        public StreamerEventArgs(Guid moduleID, bool isActive, string serverURL, StreamingProtocol protocol, string sessionDescriptionProtocol, string friendlyName, Size frameSize, FrameRate frameRate, PixelFormat pixelFormat, bool isAudioPresent, AACProfile audioProfile, bool streamCredentialsExist)
            : base(moduleID)
        {
            this.IsActive = isActive;
            this.ServerURL = serverURL;
            this.Protocol = protocol;
            this.SessionDescriptionProtocol = sessionDescriptionProtocol;
            this.FriendlyName = friendlyName;
            this.FrameSize = frameSize;
            this.FrameRate = frameRate;
            this.PixelFormat = pixelFormat;
            this.IsAudioPresent = isAudioPresent;
            // The audioProfile argument is stored under the property name AACProfile.
            this.AACProfile = audioProfile;
            this.StreamCredentialsExist = streamCredentialsExist;
        }

        public bool IsActive { get; set; }

        public string ServerURL { get; private set; }

        public StreamingProtocol Protocol { get; set; }

        public string SessionDescriptionProtocol { get; set; }

        public string FriendlyName { get; set; }

        public Size FrameSize { get; set; }

        public FrameRate FrameRate { get; set; }

        public PixelFormat PixelFormat { get; set; }

        public bool IsAudioPresent { get; set; }

        public AACProfile AACProfile { get; set; }

        /// <summary>
        /// Only tells whether credentials exist, and no credential values are carried in these
        /// event arguments.
        /// </summary>
        public bool StreamCredentialsExist { get; set; }
    }
}
