/*
 * Submenu state for cycling panels: whether the current step selects a layout or a panel, plus the
 * activation flag.
 */
namespace RenvoNix.Device.OSD.SubMenuStates
{
    public class CyclePanelState : ISubMenuState
    {
        #region SubTypes
        public enum Steps
        {
            SelectLayout,
            SelectPanel
        }
        #endregion

        #region Properties
        public Steps CurrentStep { get; set; }
        public bool OSDFunctionActivated { get; set; }
        #endregion
    }

}
