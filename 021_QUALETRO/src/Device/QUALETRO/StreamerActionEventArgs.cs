/*
 * Tells handlers whether a streamer module, named by its Guid, is active, and the constructor's
 * isProcessing argument becomes IsActive.
 */
using System;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;

namespace Device.QUALETRO
{
    public class StreamerActionEventArgs : ModuleEventArgs
    {
        public StreamerActionEventArgs(Guid moduleID, bool isProcessing)
            : base(moduleID)
        {
            this.IsActive = isProcessing;
        }

        public bool IsActive { get; set; }
    }
}
