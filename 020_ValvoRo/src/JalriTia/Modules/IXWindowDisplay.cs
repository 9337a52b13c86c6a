using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A destination that shows video in a desktop window.
    /// </summary>
    public interface IXWindowDisplay : IXVideoModule, IXSinkNode
    {
        ref NativeMethods.Xmsl_XWindowParam Parameters { get; }

        NativeMethods.Xmsl_Size Size { get; set; }
    }
}
