/*
 * Reads a module's display video parameters through its NM interface, and returns the default
 * struct instead of failing when the module has no interface.
 */
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XDisplayInformableExtensions
    {
        public static void GetDisplayVideoParameters(this IXDisplayInformable module, out NativeMethods.Xmsl_VideoParameters videoParameters)
        {
            var nm = module.GetNMInterface();

            if (nm == null)
            {
                videoParameters = default(NativeMethods.Xmsl_VideoParameters);
                return;
            }

            nm.GetDisplayVideoParameters(module, out videoParameters);
        }
    }
}
