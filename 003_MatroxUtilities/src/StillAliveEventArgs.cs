/*
 * Event data carrying one settable flag that tells whether something is still alive; the
 * parameterless constructor leaves it false.
 */
using System;

namespace Matrox.Utilities
{
    public class StillAliveEventArgs : EventArgs
    {
        public StillAliveEventArgs(bool stillAlive)
        {
            this.StillAlive = stillAlive;
        }

        public StillAliveEventArgs()
        {
        }

        public bool StillAlive { get; set; }
    }
}
