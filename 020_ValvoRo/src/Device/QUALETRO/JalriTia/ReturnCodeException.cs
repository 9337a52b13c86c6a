/*
 * Carries the low-level return code of a failed native call together with the message, so callers
 * can catch a JalriTiaException and still read the code.
 */
using System;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    public class ReturnCodeException : JalriTiaException
    {
        public ReturnCodeException(string message, LowLevelReturnCode returnCode)
            : base(message)
        {
            this.ReturnCode = returnCode;
        }

        public ReturnCodeException(string message, Exception innerException, LowLevelReturnCode returnCode)
            : base(message, innerException)
        {
            this.ReturnCode = returnCode;
        }

        public LowLevelReturnCode ReturnCode { get; }
    }
}
