/*
 * Settings state: a friendly name, two long marks, the USB and internal-memory media lists, and
 * the decoder pipeline.
 */
using System.Collections.Generic;
using RenvoNix.FileSystem.MediaFinder;
using RenvoNix.FileSystem.Settings;
using QUALETRO.Types.Decoder;

namespace RenvoNix.FileSystem.Settings
{
    public interface ISettingsContext
    {
        string FriendlyName { get; set; }
        long BootMark { get; set; }
        long UserAccountMark { get; set; }
        /// <summary>
        /// These are IEnumerable, so an implementation may return a lazy sequence that is evaluated
        /// again on each enumeration.
        /// </summary>
        IEnumerable<MediaInformation> USBMedias { get; set; }
        IEnumerable<MediaInformation> InternalMemoryMedias { get; set; }
        /// <summary>
        /// Pipeline comes from QUALETRO.Types.Decoder, not from this namespace.
        /// </summary>
        Pipeline Pipeline { get; set; }
    }
}
