/*
 * Base event data that names a module by its Guid, extended by the recorder and streamer event
 * types.
 */
using System;

namespace Device.QUALETRO
{
    public class ModuleEventArgs : EventArgs
    {
        public ModuleEventArgs(Guid moduleID)
        {
            this.ModuleID = moduleID;
        }

        public Guid ModuleID { get; private set; }
    }
}
