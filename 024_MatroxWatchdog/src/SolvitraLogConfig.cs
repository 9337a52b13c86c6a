namespace Matrox.Watchdog
{
    using System.IO;
    using Matrox.Utilities;

    /// <summary>
    /// Where and under which source name the watchdog logs.
    /// </summary>
    public class SolvitraLogConfig
    {
        /// <summary>
        /// Size at which the log file is emptied and started again.
        /// </summary>
        private const long MaxLogFileSize = 1024 * 1024;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolvitraLogConfig"/> class.
        /// </summary>
        /// <param name="path">Path of the log file; its folder is created if missing.</param>
        /// <param name="source">Source name written on each line.</param>
        public SolvitraLogConfig(string path, string source)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            Source = source;
            Log = new FixedSizeLog(path, MaxLogFileSize, LogFullBehavior.FlushExistingContent);
        }

        /// <summary>
        /// Gets the source name.
        /// </summary>
        public string Source { get; private set; }

        /// <summary>
        /// Gets the log file.
        /// </summary>
        public FixedSizeLog Log { get; private set; }
    }
}
