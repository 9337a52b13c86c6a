/*
 * Device-level enums: encoder/decoder role flags, process kinds, display power states and log
 * levels.
 */
using System;

namespace QUALETRO.Types
{
	[Flags]
	public enum DeviceType
	{
		Unknown = 0,
        /// <summary>
        /// Bit flags, so a device that both encodes and decodes holds 3.
        /// </summary>
        Encoder = 1 << 0,
        Decoder = 1 << 1
    }

    public enum DeviceProcess
    {
        Unknown,
        Device,
        DeviceWebService,
        CommandWebService,
        Upnp,
        /// <summary>
        /// This Obsolete has no error flag, so using it only warns, and Watchdog keeps ordinal 5.
        /// </summary>
        [Obsolete("QUALETRO.Watchdog.exe has been replaced by the system's watchdog mechanism")]
        Watchdog,
        TcpServer,
        UpdaterWebService
    }

    public enum DisplayPowerState
    {
        XmslPowerState_Unknown = -1,
        On = 0,
        Blanked = 1,
        Standby = 2,
        Suspend = 3,
        Off = 4,
    }

    public enum LogLevel
	{
		Unknown = 0,
		/// <summary>
		/// Values rise with severity, so a threshold can be compared numerically; All (1) is below
		/// Debug and Off (7) is above Fatal.
		/// </summary>
		All = 1,
		Debug = 2,
		Info = 3,
		Warn = 4,
		Error = 5,
		Fatal = 6,
        Off = 7
	}
}
