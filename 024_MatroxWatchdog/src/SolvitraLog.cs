namespace Matrox.Watchdog
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The watchdog's log.
    /// </summary>
    public static class SolvitraLog
    {
        /// <summary>
        /// Sets the log configuration. Nothing is written until it is set.
        /// </summary>
        public static SolvitraLogConfig LogConfig { private get; set; }

        /// <summary>
        /// Writes a time-stamped line to the log.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Write(string message)
        {
            SolvitraLogConfig config = LogConfig;

            if (config != null)
            {
                config.Log.Log(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}", DateTime.Now, config.Source, message));
            }
        }
    }
}
