/*
 * Reports a cable being plugged into or removed from an analog Aout port, given by its index, and
 * IsPlugged is false on removal.
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLAnalogAoutCableDetectedEventArgs : EventArgs
    {
        public XMSLAnalogAoutCableDetectedEventArgs(bool isPlugged, uint portIndex)
        {
            this.IsPlugged = isPlugged;
            this.PortIndex = portIndex;
        }

        public bool IsPlugged { get; private set; }

        public uint PortIndex { get; private set; }
    }
}
