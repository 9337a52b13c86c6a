/*
 * Reports a monitor being plugged or unplugged on a video port. The constructor's inputPortIndex
 * is stored as VideoInPortIndex, and IsOnBoardDisplayPort marks whether that port is the on-board
 * display port.
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLMonitorHotPlugDetectedEventArgs : EventArgs
    {
        public XMSLMonitorHotPlugDetectedEventArgs(bool isPlugged, uint inputPortIndex, bool isOnBoardDisplayPort)
        {
            this.IsPlugged = isPlugged;
            this.VideoInPortIndex = inputPortIndex;
            this.IsOnBoardDisplayPort = isOnBoardDisplayPort;
        }

        public bool IsPlugged { get; private set; }

        public uint VideoInPortIndex { get; private set; }

        public bool IsOnBoardDisplayPort { get; private set; }
    }
}
