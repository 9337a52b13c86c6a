using System;
using System.Linq;

namespace Device.QUALETRO
{
    internal partial class LowLevelFrontEnd
    {
        /// <summary>
        /// Disposes the registered early items first, since they use the session, then stops the
        /// event thread and destroys the session. The finalizer passes false and only releases the
        /// native session.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                preDisposeInProgress = true;
                // Items remove themselves from the list while they are disposed.
                foreach (var item in preDisposeList.ToList())
                {
                    item.Dispose();
                }
                preDisposeList.Clear();
                preDisposeInProgress = false;

                cancelSource.Cancel();
                thread?.Join();
                cancelSource.Dispose();
                lowLevelEventQueue.Dispose();
            }

            if (SessionHandle != IntPtr.Zero)
            {
                ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_DestroySession(SessionHandle);
                SessionHandle = IntPtr.Zero;
            }

            disposed = true;
        }
    }
}
