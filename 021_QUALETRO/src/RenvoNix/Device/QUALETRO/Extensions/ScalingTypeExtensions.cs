/*
 * Maps the managed ScalingType to the native scale mode. Exactly three values are supported:
 * NoScale, ScaleToFill and ScaleToFit.
 */
using System;
using NativeMethods = ValvoRo.Device.QUALETRO.Native.NativeMethods;
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.Extensions
{
    public static class ScalingTypeExtensions
    {
        public static NativeMethods.Xmsl_ScaleType ToXmslScalingType(this ScalingType scalingType)
        {
            switch (scalingType)
            {
                case ScalingType.NoScale:
                    return NativeMethods.Xmsl_ScaleType.XmslScType_NoScCorner;

                case ScalingType.ScaleToFill:
                    return NativeMethods.Xmsl_ScaleType.XmslScType_Fill;

                case ScalingType.ScaleToFit:
                    return NativeMethods.Xmsl_ScaleType.XmslScType_Fit;

                // Any other value, including an undefined cast value, throws
                // NotImplementedException rather than falling back to a default mode.
                default:
                    throw new NotImplementedException($"Unsupported scaling type {scalingType}.");
            }
        }
    }
}
