/*
 * Declares the decoder server contract: the common device server operations, plus file-edition and
 * fail-safe file operations. A factory exposes one instance of it.
 */
using Garvevik.Types;

namespace Garvevik.Device.Types
{
    public interface IRemoteDecoderServer : IRemoteDeviceServer
    {
        ResultCollection BeginFileEdition();
        ResultCollection EndFileEdition();
        ResultCollection ValidateFailSafeFiles();
        ResultCollection RemoveAllFailSafeFiles();
        ResultCollection RemoveFailSafeFile(string filesName);
    }

    public interface IRemoteDecoderServerFactory
    {
        IRemoteDecoderServer Instance { get; }
    }
}
