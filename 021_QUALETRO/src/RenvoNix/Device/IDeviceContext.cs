/*
 * Declares the device-wide context service: replaceable decoder settings, the current decoder
 * context, HDCP and NTP status flags, and a log method taking several messages at once.
 */
using Funq;
using RenvoNix.Device.QUALETRO.Extensions;
using RenvoNix.Device.QUALETRO.Pipeline;
using C = QUALETRO.Types.Decoder.Context;
using S = QUALETRO.Types.Decoder.ContextDetails.Settings;

namespace RenvoNix.Device
{
    public interface IDeviceContext : IInitializableService
    {
        #region Properties
        S Settings { get; set; }
        C Context { get; }
        bool IsHDCPEnabled { get; }
        bool IsNTPSynchronized { get; }
        #endregion

        #region Methods
        void AddLog(params string[] messages);
        #endregion
    }
}
