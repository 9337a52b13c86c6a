/*
 * Reads the video and audio content information of a network client module through its NM
 * interface. Without an interface both outputs are set to their default structs, so callers get
 * zeroed data instead of an exception.
 */
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XNetClientExtensions
    {
        public static void GetContentInfo(this IXNetClient module, out NativeMethods.Xmsl_VideoContentInfo videoInformation,
            out NativeMethods.Xmsl_AudioContentInfo audioInformation)
        {
            var nm = module.GetNMInterface();

            if (nm == null)
            {
                videoInformation = default(NativeMethods.Xmsl_VideoContentInfo);
                audioInformation = default(NativeMethods.Xmsl_AudioContentInfo);
                return;
            }

            nm.GetNetClientContentInfo(module, out videoInformation, out audioInformation);
        }
    }
}
