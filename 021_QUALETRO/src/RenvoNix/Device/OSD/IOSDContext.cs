/*
 * Holds OSD menu navigation state: the shown and selected menu entries, the active submenu state,
 * a read-only root entry, and a reset.
 */
using RenvoNix.Device.OSD.SubMenuStates;

namespace RenvoNix.Device.OSD
{
    public interface IOSDContext
    {
        #region Properties
        MenuEntryContext SelectedMenu { get; set; }
        MenuEntryContext CurrentMenu { get; set; }
        ISubMenuState MenuState { get; set; }
        MenuEntryContext RootMenuEntry { get; }
        #endregion

        #region Methods
        void Reset();
        #endregion
    }
}
