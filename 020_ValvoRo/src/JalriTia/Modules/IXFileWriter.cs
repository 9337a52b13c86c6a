using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A destination that writes what it receives to a file.
    /// </summary>
    public interface IXFileWriter : IXVideoModule, IXAudioModule, IXSinkNode
    {
        ref NativeMethods.Xmsl_WriteFileParam Parameters { get; }
    }
}
