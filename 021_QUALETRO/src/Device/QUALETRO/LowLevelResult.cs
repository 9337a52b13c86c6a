using QUALETRO.Types;
using LowLevelReturnCode = ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode;

namespace Device.QUALETRO
{
    /// <summary>
    /// The result of a low-level call: a success for Ok, otherwise a low-level failure that names
    /// the return code.
    /// </summary>
    internal class LowLevelResult : Result
    {
        public LowLevelResult(LowLevelReturnCode returnCode)
            : base(returnCode == LowLevelReturnCode.Ok ? ResultValue.Success : ResultValue.LowLevelFailed, "LowLevel", returnCode.ToString())
        {
            ReturnCode = returnCode;
        }

        public LowLevelReturnCode ReturnCode { get; }
    }
}
