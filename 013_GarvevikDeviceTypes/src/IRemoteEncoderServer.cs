namespace Garvevik.Device.Types
{
    /// <summary>
    /// The encoder adds nothing to the remote device server.
    /// </summary>
    public interface IRemoteEncoderServer : IRemoteDeviceServer
    {
    }
}
