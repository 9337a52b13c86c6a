using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using System;
using System.Runtime.CompilerServices;

namespace ValvoRo.Device.QUALETRO.JalriTia.Extensions
{
    /// <summary>
    /// Extension methods of LowLevelReturnCode
    /// </summary>
    public static class LowLevelReturnCodeExtensions
    {
        /// <summary>
        /// Throws a ReturnCodeException if the code doesn't equal Ok.
        /// </summary>
        /// <returns>Returns the code for inline expressions.</returns>
        public static LowLevelReturnCode ThrowJalriTiaExceptionIfFailed(this LowLevelReturnCode code, string details = "", [CallerMemberName] string callsite = "")
        {
            // Only Ok counts as success; any other code, including other success-like codes,
            // throws.
            if(code != LowLevelReturnCode.Ok)
            {
                string message = $"{callsite}: fails with the error {System.Enum.GetName(code.GetType(), code)}.";
                // Details go on a new line only when non-empty, so the default call yields a
                // single-line message.
                if (!string.IsNullOrEmpty(details)) message += $"\n{details}";
                throw new ReturnCodeException(message, code);
            }
            return code;
        }
    }

    /// <summary>
    /// Extension methods for XModule to access the  NativeMethods wrapper directly.
    /// </summary>
    public static class XModuleNativeExtensions
    {
        /// <summary>
        /// Gives access to the native method interface via IXModule.
        /// </summary>
        internal static INativeMethods GetNMInterface(this IXModule module)
        {
            // Any module that doesn't implement the internal interface is rejected, since only
            // those expose the native methods wrapper.
            var xModule = module as IXModuleBaseInternal;
            if(!(module is IXModuleBaseInternal))
            {
                throw new InvalidOperationException($"{module} isn't a JalriTia module.");
            }
            return xModule.NativeMethodsInterface;
        }
    }

}
