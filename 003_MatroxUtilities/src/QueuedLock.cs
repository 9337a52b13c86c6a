using System.Threading;

namespace Matrox.Utilities
{
    /// <summary>
    /// This class provides thread synchrnonization in a FIFO mode. 
    /// </summary>    
    public sealed class QueuedLock
    {
        #region Public Methods

        /// <summary>Simulates the taking of a ticket at the grocery store.</summary>
        public void Enter()
        {
            // Take a ticket
            int myTicket = Interlocked.Increment(ref ticketsCount);

            // Wait until our number is called.
            Monitor.Enter(innerSyncLock);
            // The monitor stays held after Enter returns, so Exit must run on the same thread, or
            // Monitor.Exit throws.
            while (myTicket != ticketToRide)
            {
                // Wait releases the monitor so the current holder can Exit. Woken threads recheck
                // their own ticket.
                Monitor.Wait(innerSyncLock);
            }
        }

        /// <summary>Simulates the freeing of a ticket at the grocery store.</summary>
        public void Exit()
        {
            // Now let the next person waiting be allowed entrance
            Interlocked.Increment(ref ticketToRide);

            // Wake up everyone waiting so that one person can have the lock
            Monitor.PulseAll(innerSyncLock);
            // Threads woken by PulseAll resume only after this release. All but the next ticket go
            // back to waiting.
            Monitor.Exit(innerSyncLock);
        }
        #endregion

        #region Private data members
        private int ticketsCount = 0;
        private object innerSyncLock = new object();
        /// <summary>
        /// Starts at 1 because Interlocked.Increment returns the new value, so the first ticket
        /// issued is 1.
        /// </summary>
        private int ticketToRide = 1;
        #endregion
    }

}
