/*
 * One node of the OSD menu tree. It holds an id, a title, the input, activation, periodic and
 * deactivation callbacks, and a view. AddSubMenus links children back to this parent and appends
 * them, returning this so that trees can be built in nested expressions.
 */
using System;
using System.Collections.Generic;

namespace RenvoNix.Device.OSD
{
    public class MenuEntryContext
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public List<MenuEntryContext> SubMenus { get; private set; }

        public Action<IOSDContext, MenuEntryContext, ButtonId> Action { get; set; }

        public Action<IOSDContext, MenuEntryContext> ActivateAction { get; set; }

        public Action<IOSDContext, MenuEntryContext> PeriodicUpdateAction { get; set; }

        public TimeSpan PeriodicUpdateRate { get; set; }

        public Action<IOSDContext, MenuEntryContext> DeactivateAction { get; set; }

        public IView MenuView { get; set; }

        public MenuEntryContext ParentMenu { get; private set; }

        public MenuEntryContext AddSubMenus(params MenuEntryContext[] subMenuEntries)
        {
            foreach (var subMenuEntry in subMenuEntries)
            {
                // The parent is set on every child, including children added in later calls.
                subMenuEntry.ParentMenu = this;
            }

            // SubMenus stays null until the first call, so leaf entries have no list.
            if (SubMenus == null)
            {
                SubMenus = new List<MenuEntryContext>();
            }

            SubMenus.AddRange(subMenuEntries);

            return this;
        }
    }
}
