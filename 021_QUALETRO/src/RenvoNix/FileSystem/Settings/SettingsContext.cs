/*
 * Holds the central device settings. The friendly name and the decoding pipeline are serialized to
 * the main JSON file, while the marks and media lists are loaded lazily from their own files and
 * delegated to. Every setter takes one lock, applies the change and rewrites the affected file at
 * once. The static Restore and Save helpers keep a .bk copy of the previous file and fall back to
 * it when the main file is missing or unreadable. Container must be set before any property
 * touches the disk.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using Funq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ServiceStack;
using System.Runtime.InteropServices;
using System.Xml;
using System.Linq;
using FileSystem = RenvoNix.FileSystem.FileSystem;
using RenvoNix.FileSystem.MediaFinder;
using RenvoNix.Device.QUALETRO.Pipeline;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Extensions;

namespace RenvoNix.FileSystem.Settings
{
    [DataContract]
    public class SettingsContext : ISettingsContext
    {
        readonly object synchronizationObject = new object();

        /// <summary>
        /// True for any in or out that is not a ModuleMarker. A pipeline counts as frozen when no
        /// module has an in or out that matches this.
        /// </summary>
        static readonly Func<IModule, bool> Predicate = p => !(p is QUALETRO.Types.ModuleMarker);

        /// <summary>
        /// IgnoreAndPopulate drops members equal to their DefaultValue on write and fills in absent
        /// ones on read. TypeNameHandling.Auto writes $type only where the runtime type differs
        /// from the declared type.
        /// </summary>
        static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings()
        {
            Formatting = Newtonsoft.Json.Formatting.Indented,
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
            TypeNameHandling = TypeNameHandling.Auto,
            Converters = new List<JsonConverter>
            {
                new IsoDateTimeConverter(),
                new StringEnumConverter()
            }
        };

        public Container Container { get; set; }
        
        #region Persistent Settings

        /// <summary>
        /// These are not data members, so under DataContract opt-in they stay out of the main JSON;
        /// each is filled on first access from its own file.
        /// </summary>
        PersistentMarks persistentMarks; 
        PersistentMediaInformation persistentMediaInfo; 

        [DataMember] QUALETRO.Types.Decoder.Pipeline pipeline;
        [DataMember] string friendlyName;
        #endregion

        public string FriendlyName
        {
            get => friendlyName;
            set => ModifySelf(p => p.friendlyName = value);
        }

        public long BootMark
        {
            get => PersistentMarks.BootMark;
            set => ModifyPersistentMarks(p => p.BootMark = value);
        }

        public long UserAccountMark
        {
            get => PersistentMarks.UserAccountMark;
            set => ModifyPersistentMarks(p => p.UserAccountMark = value);
        }

        public IEnumerable<MediaInformation> USBMedias
        {
            get
            {
                lock (synchronizationObject)
                {
                    // The list is built inside the lock, so the caller gets a snapshot; a null
                    // stored list becomes an empty one.
                    return PersistentMediaInfo.USBMedias?.Select(p => new MediaInformation(p)).ToList() ?? new List<MediaInformation>();
                }
            }
            set => ModifyPersistentMediaInformation(p => p.USBMedias = value.ToList());
        }

        public IEnumerable<MediaInformation> InternalMemoryMedias
        {
            get
            {
                lock (synchronizationObject)
                {
                    return PersistentMediaInfo.InternalMemoryMedias?.Select(p => new MediaInformation(p)).ToList() ?? new List<MediaInformation>();
                }
            }
            set => ModifyPersistentMediaInformation(p => p.InternalMemoryMedias = value.ToList());
        }

        public QUALETRO.Types.Decoder.Pipeline Pipeline
        {
            get
            {
                // Reading has a side effect: an unfrozen pipeline is frozen in place and the main
                // file is rewritten.
                if (pipeline?.Modules?.Any(p => p.Ins().Any(Predicate) || p.Outs().Any(Predicate)) == true)
                {
                    pipeline.FreezeForSerialization();
                    Save(Container);
                }

                return pipeline;
            }
            set => ModifySelf(p =>
            {
                if(value.Modules?.Any(g => g.Ins().Any(Predicate) || g.Outs().Any(Predicate)) == true)
                {
                    throw new InvalidOperationException("Pipeline is expected to be frozen.");
                }

                p.pipeline = value;
            });
        }        
        
        PersistentMarks PersistentMarks
        {
            get
            {
                lock (synchronizationObject)
                {
                    // Each object is loaded once and cached. Monitor locks are re-entrant, so the
                    // Modify helpers can reach this property inside their own lock without
                    // deadlocking.
                    return persistentMarks ?? (persistentMarks = PersistentMarks.Restore(Container));
                }
            }
        }

        PersistentMediaInformation PersistentMediaInfo
        {
            get
            {
                lock (synchronizationObject)
                {
                    return persistentMediaInfo ?? (persistentMediaInfo = PersistentMediaInformation.Restore(Container));
                }
            }
        }

        /// <summary>
        /// The change and the save happen under the same lock, so concurrent setters cannot write a
        /// half-applied state to the file.
        /// </summary>
        void ModifySelf(Action<SettingsContext> p)
        {
            lock (synchronizationObject)
            {
                p(this);
                Save(Container);
            }
        }

        void ModifyPersistentMarks(Action<PersistentMarks> p)
        {
            lock (synchronizationObject)
            {
                p(PersistentMarks);
                PersistentMarks.Save(Container);
            }
        }

        void ModifyPersistentMediaInformation(Action<PersistentMediaInformation> p)
        {
            lock (synchronizationObject)
            {
                p(PersistentMediaInfo);
                PersistentMediaInfo.Save(Container);
            }
        }

        static string ConfigurationPath => Constants.ConfigFilePath;

        public static T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data, SerializerSettings);
        }

        public static string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value, SerializerSettings);
        }

        public static SettingsContext Restore(Container container)
        {
            var settingsContext = Restore<SettingsContext>(ConfigurationPath, container);
            if (settingsContext != null)
            {
                settingsContext.Container = container;
                // Container is assigned first because the Pipeline getter and setter both save
                // through it. A file without a pipeline gets the default one, which the setter
                // saves at once.
                if (settingsContext.Pipeline == null)
                {
                    settingsContext.Pipeline = DefaultPipelineBuilder.NewDefaultPipeline();
                }
            }
            return settingsContext;
        }

        public static T Restore<T>(string path, Container container) where T : class, new()
        {
            var fileSystem = container.Resolve<IFileSystem>();
            // On Windows with the real FileSystem, nothing is read and a fresh default instance is
            // returned.
            if (fileSystem is FileSystem && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return new T();
            }
            const string BackUpSuffix = ".bk";
            T res = default;
            if (res == null && fileSystem.FileExists(path))
            {
                try
                {
                    // A parse failure, or a file that holds only null, leaves res null, so the
                    // backup is tried next.
                    res = SettingsContext.Deserialize<T>(fileSystem.ReadAllText(path));
                }
                catch { }
            }

            var backUpPath = path + BackUpSuffix;
            if (res == null && fileSystem.FileExists(backUpPath))
            {
                try
                {
                    res = SettingsContext.Deserialize<T>(fileSystem.ReadAllText(backUpPath));
                }
                catch { }
            }
            // If neither file is usable, a new default instance is returned, so this method never
            // returns null.
            return res ?? new T();
        }

        public static void Save<T>(string path, T value, Container container) where T : class
        {
            var fileSystem = container.Resolve<IFileSystem>();
            if(fileSystem is FileSystem && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Serialize(value);
                return;
            }

            const string BackUpSuffix = ".bk";

            var backUpPath = path + BackUpSuffix;

            // The current file is moved to the .bk path before the write, so garvevik2.json
            // becomes garvevik2.json.bk. A write that fails partway then leaves the previous copy
            // for Restore to fall back on.
            if (fileSystem.FileExists(path))
            {
                fileSystem.DeleteFile(backUpPath);
                fileSystem.MoveFile(path, backUpPath);
            }
            fileSystem.WriteAllText(path, SettingsContext.Serialize(value));
        }

        public void Save(Container container) => Save(ConfigurationPath, this, container);
    }
}
