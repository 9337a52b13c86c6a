/*
 * Declares the disposable OSD controller service: an enabled flag, reset, full redraw, and a
 * border redraw for a given layout and panel.
 */
using QUALETRO.Types.Decoder;
using System;

namespace RenvoNix.Device.OSD
{
    public interface IOSDController : IInitializableService, IDisposable
    {
        bool IsEnabled { get; }
        void Reset();
        void RedrawOSD();
        void RedrawOSDBorder(VideoLayout layout, VideoPanel panel);
    }
}
