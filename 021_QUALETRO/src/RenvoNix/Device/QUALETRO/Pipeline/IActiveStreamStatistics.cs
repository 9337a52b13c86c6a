/*
 * Snapshot of a stream's measurements with the time it was taken: frame size and rate, pixel
 * format, average bit rate, stream state, the net channel flag, and nullable audio profile,
 * sampling rate and channel count.
 */
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using System;
using PixelFormat = QUALETRO.Types.Decoder.PixelFormat;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IActiveStreamStatistics
    {
        DateTime UpdateTime { get; }
        Size FrameSize { get; }
        FrameRate FrameRate { get; }
        PixelFormat PixelFormat { get; }
        double AverageBitRate { get; }
        AACProfile? AACProfile { get; }
        int? AudioSamplingRate { get; }
        int? NumberOfAudioChannels { get; }
        StreamState StreamState { get; }
        bool NetChannelEnabled { get; }
    }
}
