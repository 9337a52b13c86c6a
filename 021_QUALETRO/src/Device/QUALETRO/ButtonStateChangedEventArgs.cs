/*
 * Carries one button change to event handlers: the button's hardware ID, whether it is now
 * pressed, and how long it stayed in its previous state.
 */
using System;
using QUALETRO.Types;

namespace Device.QUALETRO
{
    public class ButtonStateChangedEventArgs : EventArgs
    {
        public ButtonStateChangedEventArgs(InterfaceHardwareID buttonID, bool isPressed, TimeSpan previousStateDuration)
        {
            this.ButtonID = buttonID;
            this.IsPressed = isPressed;
            this.PreviousStateDuration = previousStateDuration;
        }

        public InterfaceHardwareID ButtonID { get; private set; }

        public bool IsPressed { get; private set; }

        public TimeSpan PreviousStateDuration { get; private set; }
    }
}
