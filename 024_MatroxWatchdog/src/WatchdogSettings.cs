using Matrox.Utilities;

namespace Matrox.Watchdog
{
    /// <summary>
    /// Settings of the watchdog, stored at a fixed absolute path. 
    /// </summary>
    public class WatchdogSettings : SettingsBase
    {
        private const string File = "/rw/config/Watchdog.Settings.xml";
        private static WatchdogSettings instance;

        /// <summary>
        ///   Initializes the <see cref="WatchdogSettings"/> class.
        /// </summary>
        static WatchdogSettings()
        {
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>The instance.</value>
        public static WatchdogSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    // The as cast gives null whenever Load returns anything other than a
                    // WatchdogSettings, which falls through to defaults.
                    instance = Load(File, typeof(WatchdogSettings)) as WatchdogSettings;

                    //if it was not loaded, create a default one
                    if (instance == null)
                    {
                        instance = new WatchdogSettings();
                    }

                    // Set on both paths so a default instance also saves to the fixed path.
                    instance.FileName = File;
                }
                return instance;
            }
        }

        private SolvitraWatchdogConfigList configList = new SolvitraWatchdogConfigList();
        public SolvitraWatchdogConfigList ConfigList
        {
            get
            {
                return configList;
            }
            set
            {
                configList = value;
                // Only assigning the property saves; changing the returned list in place does not.
                AutoSaveNow();
            }
        }
    }
}
