using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A destination that streams what it receives over the network.
    /// </summary>
    public interface IXNetServer : IXVideoModule, IXAudioModule, IXSinkNode, IXHasExtendedParams<NativeMethods.Xmsl_NetServerParamExTyped>
    {
        ref NativeMethods.Xmsl_NetServerParam Parameters { get; }
    }
}
