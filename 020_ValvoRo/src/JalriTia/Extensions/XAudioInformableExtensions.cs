/*
 * Reads a module's audio parameters through its NM interface; when there is no interface, the out
 * value is the default struct instead of an exception.
 */
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XAudioInformableExtensions
    {
        public static void GetAudioParameters(this IXAudioInformable module, out NativeMethods.Xmsl_AudioParameters audioParameters)
        {
            var nm = module.GetNMInterface();

            if (nm == null)
            {
                audioParameters = default(NativeMethods.Xmsl_AudioParameters);
                return;
            }

            nm.GetAudioParameters(module, out audioParameters);
        }
    }
}
