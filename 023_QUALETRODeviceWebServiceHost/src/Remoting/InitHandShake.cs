using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace QUALETRO.Device.Remoting.Utils
{
    /// <summary>
    /// The start handshake with the device process: the device writes its pid in the pid file, and
    /// once it is initialized, the ready file named after that pid.
    /// </summary>
    public static class InitHandShake
    {
        /// <summary>
        /// The file in which the device process writes its pid.
        /// </summary>
        public const string PidFile = "/tmp/Device_pid";

        /// <summary>
        /// The ready file of the device is this prefix followed by its pid.
        /// </summary>
        public const string ReadyFilePrefix = "/tmp/DeviceRemotingReady.";

        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Completes when the device is ready; canceled when the token is.
        /// </summary>
        public static async Task WaitForDeviceReadyAsync(CancellationToken cancellationToken)
        {
            while (!File.Exists(PidFile))
            {
                await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
            }

            // The text is used as-is, as the device writes it: the pid without a newline.
            string readyFile = ReadyFilePrefix + File.ReadAllText(PidFile);
            while (!File.Exists(readyFile))
            {
                await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
