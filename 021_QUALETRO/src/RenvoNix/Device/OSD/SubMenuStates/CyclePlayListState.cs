/*
 * Submenu state for cycling a playlist, with steps for selecting a layout, a panel and a stream,
 * starting at layout selection, plus the activation flag.
 */
namespace RenvoNix.Device.OSD.SubMenuStates
{
    public class CyclePlayListState : ISubMenuState
    {
        #region SubTypes
        public enum Steps
        {
            SelectLayout,
            SelectPanel,
            SelectStream
        }
        #endregion

        #region Properties
        public Steps CurrentStep { get; set; } = Steps.SelectLayout;
        public bool OSDFunctionActivated { get; set; }
        #endregion
    }
}
