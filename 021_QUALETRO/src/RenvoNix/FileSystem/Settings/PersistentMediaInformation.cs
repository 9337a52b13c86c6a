/*
 * Keeps the last known USB and internal memory media lists in their own JSON file. It loads and
 * writes them through SettingsContext's generic Restore and Save, which provide the backup
 * fallback. Off Linux the path is null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using RenvoNix.FileSystem.MediaFinder;
using System.Runtime.InteropServices;
using Funq;

namespace RenvoNix.FileSystem.Settings
{
    [DataContract]
    public class PersistentMediaInformation
    {
        [DataMember]
        public List<MediaInformation> USBMedias { set; get; }

        [DataMember]
        public List<MediaInformation> InternalMemoryMedias { set; get; }

        private static string? ConfigurationPath => RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? Constants.PersistantMediaInfoConfigFilePath : null;

        public static PersistentMediaInformation Restore(Container container)
        {
            return SettingsContext.Restore<PersistentMediaInformation>(ConfigurationPath, container);
        }

        public void Save(Container container)
        {
            SettingsContext.Save(ConfigurationPath, this, container);
        }
    }
}
