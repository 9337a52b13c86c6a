/*
 * Declares the minimal OSD view contract: redraw its content or clear it.
 */
namespace RenvoNix.Device.OSD
{
    public interface IView
    {
        void Redraw();
        void Clear();
    }
}
