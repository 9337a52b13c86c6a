using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using ServiceStack.Text;
using QUALETRO.Types;
using QUALETRO.WebServiceModel;
using Utilities.Device;
using Information = QUALETRO.Types.Decoder.ContextDetails.Information;
using StaticInformation = QUALETRO.Types.Decoder.ContextDetails.StaticInformation;

namespace QUALETRO.Device.ServiceInterface
{
    /// <summary>
    /// The context of the device: its information, settings and statistics, each with a mark that
    /// changes with it, so that a client that sends back the marks it got is given only what changed.
    /// The settings are kept in <see cref="SettingsPath"/>.
    /// </summary>
    public sealed class DeviceContextHelper
    {
        #region Private data members

        /// <summary>
        /// The file that keeps the settings, as JSON with the type names of the pipeline modules.
        /// </summary>
        public const string SettingsPath = "/rw/config/QUALETRO.Device.Settings.json";

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly TimeSpan StatisticsInterval = TimeSpan.FromSeconds(1);

        private readonly object syncLock = new object();

        private string serialNumber;
        private General general;
        private Information info;
        private Settings settings;
        private Statistics statistics;
        private Thread processingThread;

        #endregion // Private data members
        #region Constructor

        private DeviceContextHelper()
        {
        }

        #endregion // Constructor
        #region Public properties

        /// <summary>
        /// The context of this process.
        /// </summary>
        public static DeviceContextHelper Instance { get; } = new DeviceContextHelper();

        /// <summary>
        /// The settings of a new device: the default settings of each part, with the serial number
        /// as friendly name.
        /// </summary>
        public Settings DefaultSettings
        {
            get
            {
                return new Settings { FriendlyName = serialNumber };
            }
        }

        /// <summary>
        /// The friendly name of the device.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                lock (syncLock)
                {
                    return settings.FriendlyName;
                }
            }
        }

        #endregion // Public properties
        #region Methods

        /// <summary>
        /// Reads the device information and the kept settings (the default settings when none are
        /// kept), and starts a new boot mark.
        /// </summary>
        public void Init()
        {
            var persistentInfo = new DevicePersistentInfo();

            lock (syncLock)
            {
                serialNumber = persistentInfo.SerialNumber;
                info = new Information
                {
                    StaticInformation = new StaticInformation
                    {
                        SerialNumber = persistentInfo.SerialNumber,
                        ProductName = persistentInfo.ProductName,
                        DeviceType = DeviceType.Encoder
                    }
                };

                settings = LoadSettings() ?? DefaultSettings;
                general = new General
                {
                    BootKey = (ulong)DateTime.UtcNow.Ticks,
                    UserAccountKey = 1,
                    InfoKey = 1,
                    SettingsKey = 1
                };
                statistics = null;
            }
        }

        /// <summary>
        /// Starts the thread that takes a statistics sample of the device every second.
        /// </summary>
        public void StartDeviceProcessingThread()
        {
            processingThread = new Thread(DeviceProcessing) { IsBackground = true, Name = "DeviceProcessingThread" };
            processingThread.Start();
        }

        /// <summary>
        /// The context with the parts whose marks differ from those of the request; all of it when
        /// the boot mark differs. The general part is always given.
        /// </summary>
        public Context GetContext(ContextRequest marks)
        {
            lock (syncLock)
            {
                bool sameBoot = (ulong)marks.BootMark == general.BootKey;
                var context = new Context { General = (General)general.DeepClone() };

                if (!sameBoot || (ulong)marks.InfoMark != general.InfoKey)
                {
                    context.Info = (Information)info.DeepClone();
                }

                if (!sameBoot || (ulong)marks.SettingsMark != general.SettingsKey)
                {
                    context.Settings = (Settings)settings.DeepClone();
                }

                // The statistics mark is the mark of the last sample the client got.
                if (statistics != null && (!sameBoot || statistics.Mark > marks.StatisticsMark))
                {
                    context.Statistics = new[] { (Statistics)statistics.DeepClone() };
                }

                return context;
            }
        }

        /// <summary>
        /// A copy of the current settings.
        /// </summary>
        public Settings GetSettings()
        {
            lock (syncLock)
            {
                return (Settings)settings.DeepClone();
            }
        }

        /// <summary>
        /// Takes and keeps the settings if their pipeline breaks none of the pipeline rules.
        /// </summary>
        public Result UpdateSettings(Settings newSettings)
        {
            var pipeline = newSettings.Pipeline;
            pipeline.UnfreezeFromSerialization();
            var violations = pipeline.Validate();
            pipeline.FreezeForSerialization();
            if (violations.Count > 0)
            {
                return new PipelineViolationsResult(violations, nameof(UpdateSettings));
            }

            lock (syncLock)
            {
                settings = newSettings;
                SaveSettings();
            }

            return new Result(ResultValue.Success, nameof(UpdateSettings));
        }

        /// <summary>
        /// Sets and keeps the friendly name.
        /// </summary>
        public Result UpdateFriendlyName(string friendlyName)
        {
            lock (syncLock)
            {
                settings.FriendlyName = friendlyName;
                SaveSettings();
            }

            return new Result(ResultValue.Success, nameof(UpdateFriendlyName));
        }

        /// <summary>
        /// Tells that the user accounts changed.
        /// </summary>
        public void UserAccountsChanged()
        {
            lock (syncLock)
            {
                general.UserAccountKey++;
            }
        }

        private static Settings LoadSettings()
        {
            if (!File.Exists(SettingsPath))
            {
                return null;
            }

            try
            {
                return JsonSerializer.DeserializeFromString<Settings>(File.ReadAllText(SettingsPath));
            }
            catch (Exception ex)
            {
                Log.Error("The kept settings cannot be read, the default settings are used.", ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the settings and moves the settings mark; under the lock.
        /// </summary>
        private void SaveSettings()
        {
            using (JsConfig.With(new Config { IncludeTypeInfo = true }))
            {
                File.WriteAllText(SettingsPath, JsonSerializer.SerializeToString(settings));
            }

            general.SettingsKey++;
        }

        private void DeviceProcessing()
        {
            var process = Process.GetCurrentProcess();
            long[] previousCpuTimes = ReadCpuTimes();
            TimeSpan previousProcessTime = process.TotalProcessorTime;
            var watch = Stopwatch.StartNew();

            while (true)
            {
                Thread.Sleep(StatisticsInterval);

                long[] cpuTimes = ReadCpuTimes();
                process.Refresh();
                TimeSpan processTime = process.TotalProcessorTime;
                double elapsed = watch.Elapsed.TotalMilliseconds * Environment.ProcessorCount;
                watch.Restart();

                // /proc/stat: user nice system idle iowait ...; idle and iowait are the idle time.
                long total = cpuTimes.Sum() - previousCpuTimes.Sum();
                long idle = cpuTimes[3] + cpuTimes[4] - previousCpuTimes[3] - previousCpuTimes[4];
                var sample = new Statistics
                {
                    // Milliseconds since the machine started.
                    Mark = Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000),
                    CpuUsage = total > 0 ? (float)(100.0 * (total - idle) / total) : 0,
                    ProcessUsage = elapsed > 0 ? (float)(100.0 * (processTime - previousProcessTime).TotalMilliseconds / elapsed) : 0
                };
                previousCpuTimes = cpuTimes;
                previousProcessTime = processTime;

                lock (syncLock)
                {
                    statistics = sample;
                }
            }
        }

        private static long[] ReadCpuTimes()
        {
            string cpuLine = File.ReadLines("/proc/stat").First();
            return cpuLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(long.Parse).ToArray();
        }

        #endregion // Methods
    }
}
