/*
 * Wraps an active stream, which may be null, together with an XMediaSequence. Identity, statistics
 * and grab calls go to the inner stream, falling back to Guid.Empty, null or an empty span when it
 * is absent, while OutputUsed always comes from the sequence.
 */
using QUALETRO.Types.Decoder;
using System;
using System.Collections.Specialized;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public class ActiveStreamInformation : IActiveStream, IStreamIdentity, IPreviewGrabber
    {
        private IActiveStream activeStream;
        private XMediaSequence xMediaSequence;

        public ActiveStreamInformation(IActiveStream activeStream, XMediaSequence xMediaSequence)
        {
            this.activeStream = activeStream;
            this.xMediaSequence = xMediaSequence;
        }

        public Guid StreamId => this.activeStream?.StreamId ?? Guid.Empty;

        public IActiveStreamStatistics Statistics => this.activeStream?.Statistics;

        public string FriendlyName => this.activeStream?.FriendlyName;

        public Uri Uri => this.activeStream?.Uri;

        public BitVector32 OutputUsed => this.xMediaSequence.OutputUsed;

        public Span<byte> GrabAudioHistogram()
        {
            if (this.activeStream != null)
            {
                return this.activeStream.GrabAudioHistogram();
            }

            // The null array converts implicitly to an empty Span<byte>, so callers get Length 0
            // rather than a null.
            return (byte[])null;
        }

        public Span<byte> GrabPreview()
        {
            if (this.activeStream != null)
            {
                return this.activeStream.GrabPreview();
            }

            return (byte[])null;
        }
    }
}
