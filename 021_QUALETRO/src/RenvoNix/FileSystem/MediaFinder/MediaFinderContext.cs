/*
 * Wires up the media context and exposes its media sets to callers. Initialize resolves the
 * background task manager, settings context and media finder from the container, seeds both sets
 * from the stored settings, and registers the refresh task last. Readers get list snapshots taken
 * under syncObject, which the refresh also holds while it changes the sets.
 */
using RenvoNix.FileSystem.Settings;
using RenvoNix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvoNix.FileSystem.MediaFinder
{
    public partial class MediaFinderContext : IMediaFinderContext, IMediaFinder, IInitializableService, IDisposable
    {
        // Service used by our class
        private IBackgroundTaskManager backgroundTaskManager;
        private ISettingsContext settingsContext;
        private IMediaFinder mediaFinder;

        // Public state
        public IEnumerable<MediaInformation> USBMedias { get { lock (syncObject) { return usbMedias.Select(p => p).ToList(); } } }
        /// <summary>
        /// Copying to a list inside the lock lets callers enumerate the result while a refresh
        /// edits the set. Before Initialize the sets are null, so reading either property throws.
        /// </summary>
        public IEnumerable<MediaInformation> InternalMemoryMedias { get { lock (syncObject) { return internalMemoryMedias.Select(p => p).ToList(); } } }

        // Private state
        private HashSet<MediaInformation> usbMedias;
        private HashSet<MediaInformation> internalMemoryMedias;
        private readonly object syncObject = new object();

        public MediaFinderContext(Funq.Container container)
        {
        }

        public void Initialize(Funq.Container container)
        {
            // Inject services
            container.AutoWire(container, this);
            backgroundTaskManager = container.Resolve<IBackgroundTaskManager>();
            settingsContext = container.Resolve<ISettingsContext>();
            mediaFinder = container.Resolve<IMediaFinder>();

            // Both sets are seeded before the task is added, so the first refresh never meets a
            // null set.
            lock (syncObject)
            {
                // Load from setup
                usbMedias = new HashSet<MediaInformation>(settingsContext.USBMedias, MediaInformation.DefaultContentComparer);
                internalMemoryMedias = new HashSet<MediaInformation>(settingsContext.InternalMemoryMedias, MediaInformation.DefaultContentComparer);
            }

            // Our background task
            backgroundTaskManager.Add(RefreshMediaListsAsync, TimeSpan.FromSeconds(30));
        }
    }
}
