using System.Threading;
using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A destination that hands the frames it receives to the caller.
    /// </summary>
    public interface IXExternal : IXVideoModule, IXSinkNode
    {
        ref NativeMethods.Xmsl_ExternalParam Parameters { get; }

        LowLevelReturnCode WritePng(string filePath, bool waitForData = false, CancellationToken cancelToken = default(CancellationToken));

        void WaitForData(CancellationToken cancelToken);
    }
}
