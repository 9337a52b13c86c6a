using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// Composes the video of the links into its input ports into one frame.
    /// </summary>
    public interface IXCompositor : IXVideoModule, IXVideoFrameInformable, IXHasExtendedParams<NativeMethods.Xmsl_CompositorParamExTyped>
    {
        ref NativeMethods.Xmsl_CompositorParam Parameters { get; }
    }
}
