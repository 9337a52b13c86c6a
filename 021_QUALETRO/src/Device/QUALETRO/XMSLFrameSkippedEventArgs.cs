/*
 * Reports how many frames a module skipped, and it keeps its own ModuleHandle instead of deriving
 * from XMSLModuleEventArgs, so it is not that type.
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLFrameSkippedEventArgs : EventArgs
    {
        public XMSLFrameSkippedEventArgs(ulong moduleHandle, uint skipCount)
        {
            this.ModuleHandle = moduleHandle;
            this.SkipCount = skipCount;
        }

        public ulong ModuleHandle { get; private set; }

        public uint SkipCount { get; private set; }
    }
}
