using System.IO;

namespace Garvevik.Types
{
    /// <summary>
    /// State of a firmware update of the device.
    /// </summary>
    public static class FirmwareUpdateInfo
    {
        /// <summary>
        /// Written by the firmware updater while it writes the update partition, removed when it
        /// is done.
        /// </summary>
        public const string InProgressFilePath = "/tmp/FirmwareUpdateInProgress";

        /// <summary>
        /// Tells whether a firmware update is being written, when the device must not reboot.
        /// </summary>
        /// <returns>True while the updater's in-progress file exists.</returns>
        public static bool IsInProgress()
        {
            return File.Exists(InProgressFilePath);
        }
    }
}
