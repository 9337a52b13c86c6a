/*
 * Identifies a link by a position, a display connector name and a stream index, and hands itself
 * back to its owning IKSVOwnerPrivateAPI through FreeKsvLink when disposed.
 */
using System;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public sealed class KsvLink : IDisposable
    {
        public (int xpos, string displayConnectorName, int streamIndex) Key { get; }
        public IKSVOwnerPrivateAPI KsvOwner { get; }

        public KsvLink(IKSVOwnerPrivateAPI pipelineController, ValueTuple<int, string, int> key)
        {
            KsvOwner = pipelineController;
            Key = key;
        }

        #region IDisposable Support
        private bool disposedValue = false; // Pour détecter les appels redondants

        ~KsvLink()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the first explicit Dispose notifies the owner; the finalizer path does not.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    KsvOwner.FreeKsvLink(this);
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
