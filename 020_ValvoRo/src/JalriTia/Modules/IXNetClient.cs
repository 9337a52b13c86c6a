using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A source that receives a network stream and decodes it.
    /// </summary>
    public interface IXNetClient : IXStartable, IXPausable, IXVideoModule, IXAudioModule, IXSourceNode,
        IXVideoFrameInformable, IXAudioInformable, IXAudioDecoder, IXHasExtendedParams<NativeMethods.Xmsl_NetClientParamExTyped>
    {
        ref NativeMethods.Xmsl_NetClientParam Parameters { get; }
    }
}
