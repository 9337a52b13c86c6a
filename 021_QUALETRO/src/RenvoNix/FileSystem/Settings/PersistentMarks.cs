/*
 * Holds two counters that are persisted as JSON through SettingsContext, with BootMark also
 * mirrored into a separate plain-text file. Restore loads the JSON and then, on a non-Windows host
 * using the real FileSystem, lets the text file override BootMark. Save writes both files. The
 * paths are defined only on Linux.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Funq;
using System.Runtime.InteropServices;
using FileSystem = RenvoNix.FileSystem.FileSystem;
using Container = Funq.Container;

namespace RenvoNix.FileSystem.Settings
{
    [DataContract]
    public class PersistentMarks
    {
        static string? ConfigurationPath => RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? Constants.PersistantMarksConfigFilePath : null;
        static string? BootMarkPath => RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? Constants.BootMarksConfigFilePath : null;

        public static PersistentMarks Restore(Container container)
        {
            var res = SettingsContext.Restore<PersistentMarks>(ConfigurationPath, container);
            var fileSystem = container.Resolve<IFileSystem>();
            if (fileSystem is FileSystem && !RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                if (fileSystem.FileExists(BootMarkPath))
                {
                    try
                    {
                        // Text that is not a valid Int64, such as "abc" or an empty file, throws
                        // and is ignored, which leaves the value read from the JSON.
                        res.BootMark = Convert.ToInt64(fileSystem.ReadAllText(BootMarkPath));
                    }
                    catch { }
                }
            }
            return res;
        }

        public void Save(Container container)
        {
            SettingsContext.Save(ConfigurationPath, this, container);
            var fileSystem = container.Resolve<IFileSystem>();
            if (fileSystem is FileSystem && !RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                if (fileSystem.FileExists(BootMarkPath))
                {
                    fileSystem.DeleteFile(BootMarkPath);
                }
                // A BootMark of 42 is written as the text "42", which Restore parses back.
                fileSystem.WriteAllText(BootMarkPath, $"{BootMark}");
            }
        }

        /// <summary>
        /// Under the serializer's IgnoreAndPopulate handling, a value of 1 is left out of the JSON,
        /// and a missing entry reads back as 1.
        /// </summary>
        [DataMember]
        [DefaultValue(1)]
        public long BootMark { get; set; } = 1;


        [DataMember]
        [DefaultValue(1)]
        public long UserAccountMark { get; set; } = 1;
    }
}
