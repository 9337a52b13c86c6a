using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A source that captures an audio input port; its volume is the input gain.
    /// </summary>
    public interface IXAudioCapture : IXStartable, IXPausable, IXAudioModule, IXSourceNode, IXAudioInformable, IXVolumeControl,
        IXHasExtendedParams<NativeMethods.Xmsl_AudioCaptureParamExTyped>
    {
        ref NativeMethods.Xmsl_AudioCaptureParam Parameters { get; }
    }
}
