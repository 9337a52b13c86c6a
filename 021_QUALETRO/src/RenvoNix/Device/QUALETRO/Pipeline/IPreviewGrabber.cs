/*
 * Returns preview data and audio histogram data as byte spans.
 */
using System;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IPreviewGrabber
    {
        Span<byte> GrabPreview();
        Span<byte> GrabAudioHistogram();
    }
}
