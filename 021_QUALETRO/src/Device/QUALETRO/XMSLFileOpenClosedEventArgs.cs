/*
 * Reports that a module, identified by the handle kept in XMSLModuleEventArgs, has opened or
 * closed a file, along with the file's path and duration. ToString renders all four values as
 * Name=value pairs inside braces for logging.
 */
using System;

namespace Device.QUALETRO
{
    public class XMSLFileOpenClosedEventArgs : XMSLModuleEventArgs
    {
        /// <summary>
        /// Event args for a file being opened or closed.
        /// </summary>
        /// <param name="isOpening">true = opened, false = closed</param>
        public XMSLFileOpenClosedEventArgs(ulong moduleHandle, bool isOpening, string filePath, TimeSpan fileDuration)
            : base(moduleHandle)
        {
            this.IsOpening = isOpening;
            this.FilePath = filePath;
            this.FileDuration = fileDuration;
        }

        public bool IsOpening { get; private set; }

        public string FilePath { get; private set; }

        public TimeSpan FileDuration { get; private set; }

        public override string ToString()
        {
            // nameof yields just the member names, so the output looks like
            // "XMSLFileOpenClosedEventArgs{ModuleHandle=7, IsOpening=False, FilePath=a.ts,
            // FileDuration=00:00:10}".
            return $"{nameof(XMSLFileOpenClosedEventArgs)}"
            + "{"
            + $"{nameof(XMSLModuleEventArgs.ModuleHandle)}={this.ModuleHandle}, "
            + $"{nameof(this.IsOpening)}={this.IsOpening}, "
            + $"{nameof(this.FilePath)}={this.FilePath}, "
            + $"{nameof(this.FileDuration)}={this.FileDuration}"
            + "}";
        }
    }
}
