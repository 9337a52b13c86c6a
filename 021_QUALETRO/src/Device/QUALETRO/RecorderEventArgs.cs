/*
 * Recorder status for one module Guid: recording and scheduled flags, plus a nullable file-closing
 * flag that may carry no value. All three have public setters, so handlers can change them.
 */
using System;

namespace Device.QUALETRO
{
    public class RecorderEventArgs : ModuleEventArgs
    {
        public RecorderEventArgs(Guid moduleID, bool isRecording, bool isScheduled, bool? isFileClosing) 
            : base(moduleID)
        {
            this.IsRecording = isRecording;
            this.IsScheduled = isScheduled;
            this.IsFileClosing = isFileClosing;
        }

        public bool IsRecording { get; set; }

        public bool IsScheduled { get; set; }

        public bool? IsFileClosing { get; set; }
    }
}
