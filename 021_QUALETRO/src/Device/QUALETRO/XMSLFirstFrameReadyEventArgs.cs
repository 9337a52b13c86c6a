/*
 * Reports that the first frame for one input index of a module is ready, with a raw ulong
 * timestamp, and its get-only properties can be set only in the constructor.
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLFirstFrameReadyEventArgs : XMSLModuleEventArgs
    {
        public XMSLFirstFrameReadyEventArgs(ulong moduleHandle, uint inputIndex, ulong timestamp)
            : base(moduleHandle)
        {
            this.InputIndex = inputIndex;
            this.Timestamp = timestamp;
        }

        public uint InputIndex { get; }

        public ulong Timestamp { get; }

        public override string ToString()
        {
            // An example of the output is "XMSLFirstFrameReadyEventArgs ModuleHandle=4,
            // InputIndex=0, Timestamp=1200".
            return $"{nameof(XMSLFirstFrameReadyEventArgs)} {nameof(this.ModuleHandle)}={this.ModuleHandle}, " + $"{nameof(this.InputIndex)}={this.InputIndex}, {nameof(this.Timestamp)}={this.Timestamp}";
        }
    }
}
