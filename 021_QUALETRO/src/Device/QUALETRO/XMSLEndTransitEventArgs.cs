/*
 * Signals the end of a transit for one input index of a compositor, named by a ulong handle, and
 * ToString prints both numbers, for example "XMSLEndTransitEventArgs(5, 1)".
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLEndTransitEventArgs : EventArgs
    {
        public XMSLEndTransitEventArgs(ulong compositorHandle, uint inputIndex)
        {
            this.CompositorHandle = compositorHandle;
            this.InputIndex = inputIndex;
        }

        public ulong CompositorHandle { get; private set; }

        public uint InputIndex { get; private set; }

        public override string ToString()
        {
            return $"XMSLEndTransitEventArgs({this.CompositorHandle}, {this.InputIndex})";
        }
    }
}
