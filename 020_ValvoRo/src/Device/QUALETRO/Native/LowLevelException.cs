using System;

namespace ValvoRo.Device.QUALETRO.Native
{
    /// <summary>
    /// A failed call into the native library, with the return code it gave.
    /// </summary>
    public class LowLevelException : Exception
    {
        public LowLevelException(string message, LowLevelReturnCode returnCode)
            : base(message)
        {
            this.ReturnCode = returnCode;
        }

        public LowLevelReturnCode ReturnCode { get; }
    }
}
