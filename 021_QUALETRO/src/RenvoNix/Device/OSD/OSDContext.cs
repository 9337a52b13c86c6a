/*
 * Holds OSD menu navigation state. Reset clears the current menu, the selected menu and the menu
 * state, while the root entry persists.
 */
using RenvoNix.Device.OSD.SubMenuStates;

namespace RenvoNix.Device.OSD
{
	public class OSDContext : IOSDContext
	{
		public MenuEntryContext RootMenuEntry { get; } = new MenuEntryContext(){Id = Constants.RootMenuId};
		public MenuEntryContext SelectedMenu { get; set; }
		public MenuEntryContext CurrentMenu { get; set; }
		public ISubMenuState MenuState { get; set; }

		public void Reset()
		{
			CurrentMenu = null;
			SelectedMenu = null;
			MenuState = null;
		}
	}
}
