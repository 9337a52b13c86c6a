/*
 * Reports that scrolling text on one LCD, identified by its hardware ID, has looped, along with
 * the line position that the raiser supplies.
 */
using System;
using QUALETRO.Types;

namespace Device.QUALETRO
{
    public class LCDScrollLoopedEventArgs : EventArgs
    {
        public LCDScrollLoopedEventArgs(InterfaceHardwareID lcdID, uint linePosition)
        {
            this.LCDID = lcdID;
            this.LinePosition = linePosition;
        }

        public InterfaceHardwareID LCDID { get; private set; }

        public uint LinePosition { get; private set; }
    }
}
