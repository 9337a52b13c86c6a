using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A source that reads a media file and decodes it.
    /// </summary>
    public interface IXFileReader : IXStartable, IXPausable, IXVideoModule, IXAudioModule, IXSourceNode,
        IXVideoFrameInformable, IXAudioInformable, IXAudioDecoder, IXHasExtendedParams<NativeMethods.Xmsl_ReadFileParamExTyped>
    {
        ref NativeMethods.Xmsl_ReadFileParam Parameters { get; }

        void GetContentInfo(out NativeMethods.Xmsl_VideoContentInfo videoInformation, out NativeMethods.Xmsl_AudioContentInfo audioInformation);
    }
}
