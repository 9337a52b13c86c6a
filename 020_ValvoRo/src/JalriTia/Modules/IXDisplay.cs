using System.Collections.Generic;
using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A destination that drives a video output port.
    /// </summary>
    public interface IXDisplay : IXVideoModule, IXSinkNode, IXDisplayInformable, IXVideoFrameInformable
    {
        ref NativeMethods.Xmsl_DisplayParam Parameters { get; }

        /// <summary>
        /// The video parameters the output port can drive.
        /// </summary>
        IEnumerable<NativeMethods.Xmsl_VideoParameters> GetSupportedVideoParams();
    }
}
