/*
 * Common contract for submenu states: a settable flag marking the OSD function as active.
 */
namespace RenvoNix.Device.OSD.SubMenuStates
{
    public interface ISubMenuState
    {
        bool OSDFunctionActivated { get; set; }
    }
}
