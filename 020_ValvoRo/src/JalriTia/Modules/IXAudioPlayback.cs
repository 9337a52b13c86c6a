using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A destination that plays audio on an output port; its volume is the port's volume.
    /// </summary>
    public interface IXAudioPlayback : IXAudioModule, IXSinkNode, IXVolumeControl, IXHasExtendedParams<NativeMethods.Xmsl_AudioPlaybackParamExTyped>
    {
        ref NativeMethods.Xmsl_AudioPlaybackParam Parameters { get; }
    }
}
