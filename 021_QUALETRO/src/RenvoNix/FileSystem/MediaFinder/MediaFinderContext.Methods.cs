/*
 * Keeps the context's two media sets in step with what the media finder reports.
 * RefreshMediaListsAsync snapshots the internal-memory and USB lists, checking cancellation before
 * each read. UpdateStateFrom then diffs each stored set against its snapshot under syncObject and
 * writes both sets to the settings context only if either one changed.
 */
using RenvoNix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RenvoNix.FileSystem.MediaFinder
{
    public partial class MediaFinderContext : IMediaFinderContext
    {
        // Refresh internal memory and USB medias
        private async Task RefreshMediaListsAsync(SubTask task, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var newInternalMemoryMedias = mediaFinder.InternalMemoryMedias.ToList();
            token.ThrowIfCancellationRequested();
            var newUSBMedias = mediaFinder.USBMedias.ToList();

            UpdateStateFrom(newUSBMedias, newInternalMemoryMedias);

            // The work is synchronous, and awaiting a completed task only satisfies the async
            // signature.
            await Task.CompletedTask;
        }

        private void UpdateStateFrom(List<MediaInformation> newUSBMedias, List<MediaInformation> newInternalMemoryMedias)
        {
            // Helper to update list
            bool UpdateList(HashSet<MediaInformation> dest, IEnumerable<MediaInformation> newSrc)
            {
                // Determine eqality principles
                var defaultEqualityComparer = new MediaInformation.DefaultContentEqualityComparer(true);
                // Example: dest {A, B} and new {B, C} give intersect {B}, so A is removed, C is
                // added and the result is true. Matching goes by the comparer, not by reference.
                var intersect = dest.Intersect(newSrc, defaultEqualityComparer).ToList();

                // Helpers to determine if has changed
                var removeItems = dest.Except(intersect, defaultEqualityComparer).ToList();
                var addItems = newSrc.Except(intersect, defaultEqualityComparer).ToList();
                bool hasChanges = removeItems.Any() || addItems.Any();

                // Update item collection
                foreach (var item in removeItems) dest.Remove(item);
                foreach (var item in addItems) dest.Add(item);

                // Done
                return hasChanges;
            }

            bool stateChanged = false;

            lock (syncObject)
            {
                // Update local state
                stateChanged = UpdateList(internalMemoryMedias, newInternalMemoryMedias) || stateChanged;
                // The call comes before || so that both sets are always updated. With stateChanged
                // first, short-circuiting would skip the USB update whenever internal memory had
                // changed.
                stateChanged = UpdateList(usbMedias, newUSBMedias) || stateChanged;

                // Perform full updates
                if (stateChanged)
                {
                    // Update setting context
                    settingsContext.USBMedias = usbMedias;
                    // Settings are written only when a set changed, so a refresh that finds
                    // nothing new leaves them untouched.
                    settingsContext.InternalMemoryMedias = internalMemoryMedias;
                }
            }
        }
    }
}
