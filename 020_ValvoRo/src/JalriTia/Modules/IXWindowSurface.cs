using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A source that captures a window surface.
    /// </summary>
    public interface IXWindowSurface : IXStartable, IXPausable, IXVideoModule, IXSourceNode, IXVideoFrameInformable
    {
        ref NativeMethods.Xmsl_XDisplayParam Parameters { get; }
    }
}
