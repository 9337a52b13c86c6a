/*
 * Forwards a histogram request for an audio decoder to the module's NM interface, and does nothing
 * when the module has none.
 */
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XAudioDecoderExtensions
    {
        public static void GetAudioDecoderHistogram(this IXAudioDecoder module, byte[] audioData)
        {
            module.GetNMInterface()?.GetAudioDecoderHistogram(module, audioData);
        }
    }
}
