/*
 * Reads, sets and mutes a module's audio volume through its NM interface. Setting and muting do
 * nothing without an interface, and reading then returns zero limits, zero levels and unmuted.
 */
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XVolumeControlExtensions
    {
        public static void GetVolume(this IXVolumeControl module, out NativeMethods.Xmsl_AudioVolumeInfo audioVolume)
        {
            var nm = module.GetNMInterface();

            if (nm == null)
            {
                // Each field is assigned one by one; the out struct counts as assigned only once
                // every field is, so any new field must be set here too.
                audioVolume.m_uiMinVolume = 0;
                audioVolume.m_uiMaxVolume = 0;
                audioVolume.m_uiCurVolume = 0;
                audioVolume.m_bMuted = false;
                audioVolume.m_iMinVolumeGainDb = 0;
                audioVolume.m_iMaxVolumeGainDb = 0;
                audioVolume.m_iCurVolumeGainDb = 0;
                return;
            }

            nm.GetAudioModuleVolume(module, out audioVolume);
        }

        public static void SetVolume(this IXVolumeControl module, int gain)
        {
            module.GetNMInterface()?.SetAudioModuleVolume(module, gain);
        }

        public static void Mute(this IXVolumeControl module, bool muteState)
        {
            module.GetNMInterface()?.MuteAudioModule(module, muteState);
        }
    }
}
