/*
 * Declares a redrawable, clearable OSD view that holds a settable video layout and video panel.
 */
using RenvoNix.Device.OSD;
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.OSD
{
    public interface IOSDBorder : IView
    {
        #region Properties
        VideoLayout VideoLayout { get; set; }
        VideoPanel VideoPanel { get; set; }
        #endregion
    }
}
