/*
 * Pairs a module handle with the LowLevelReturnCode reported for that module.
 */
using ValvoRo.Device.QUALETRO.Native;

namespace Device.QUALETRO
{
    public class XMSLModuleReturnCodeEventArgs : XMSLModuleEventArgs
    {
        public XMSLModuleReturnCodeEventArgs(ulong moduleHandle, LowLevelReturnCode returnCode)
            :base(moduleHandle)
        {
            this.ReturnCode = returnCode;
        }

        public LowLevelReturnCode ReturnCode { get; private set; }
    }
}
