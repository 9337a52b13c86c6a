/*
 * Declares OSD fullscreen operations: stepping forward or back through layouts and panels,
 * optionally entering fullscreen on the panel, drawing the layout border, exiting fullscreen, and
 * redrawing with optional reset.
 */
namespace RenvoNix.Device.OSD
{
    public interface IFullscreenFeatureController
    {
        void ResetOSDFullscreenFeatures();

        void DrawLayoutBorder();

        void SelectNextLayout();

        void SelectPreviousLayout();

        void SelectNextPanel(bool enterFullscreen);

        void SelectPreviousPanel(bool enterFullscreen);

        void ShowPanelInFullScreen();

        void ExitFullscreen();

        void RedrawOSDView(bool resetOSD = false);
    }
}
