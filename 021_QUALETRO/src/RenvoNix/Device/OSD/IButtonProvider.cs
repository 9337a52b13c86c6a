/*
 * Defines the four OSD buttons and an event raised with a pressed button's id.
 */
using System;

namespace RenvoNix.Device.OSD
{
    public enum ButtonId
    {
        Menu,
        Enter,
        Up,
        Down,
    }

    public interface IButtonProvider
    {
        event Action<ButtonId> ButtonEvent;
    }
}
