/*
 * Releases the context's background refresh: an explicit Dispose removes RefreshMediaListsAsync
 * from the background task manager and then disposes that manager, while the finalizer path only
 * marks the object disposed.
 */
using System;
using System.Collections.Generic;
using RenvoNix.Utils;

namespace RenvoNix.FileSystem.MediaFinder
{
    public partial class MediaFinderContext : IMediaFinderContext
    {
        #region IDisposable Support
        private bool disposedValue = false;

        ~MediaFinderContext()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        public void Dispose()
        {
            // Dispose of managed resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Any call after the first, from either path, does nothing because disposedValue stays
            // true.
            if (!disposedValue)
            {
                // Free managed resource
                if (disposing)
                {
                    // The null-conditional calls let a context whose Initialize never ran be
                    // disposed without error.
                    backgroundTaskManager?.Remove(RefreshMediaListsAsync);
                    backgroundTaskManager?.Dispose();
                }

                disposedValue = true;
            }
        }
        #endregion
    }
}
