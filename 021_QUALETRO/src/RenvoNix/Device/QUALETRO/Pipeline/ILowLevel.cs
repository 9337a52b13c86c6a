/*
 * Reports the number of video and audio outputs of the device.
 */
namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface ILowLevel
    {
        uint GetDeviceVOutCount();
        uint GetDeviceAOutCount();
    }
}
