/*
 * Base event data holding a module's ulong handle, from which the file, first-frame, latency,
 * return-code and net-server event types derive.
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLModuleEventArgs : EventArgs
    {
        public XMSLModuleEventArgs(ulong moduleHandle)
        {
            this.ModuleHandle = moduleHandle;
        }

        public ulong ModuleHandle { get; private set; }
    }
}
