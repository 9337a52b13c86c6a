/*
 * Exposes a single encoder server instance through one property, like the decoder factory.
 */
namespace Garvevik.Device.Types
{
    public interface IRemoteEncoderServerFactory
    {
        IRemoteEncoderServer Instance { get; }
    }
}
