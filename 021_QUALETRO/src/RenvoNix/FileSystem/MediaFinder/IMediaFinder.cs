/*
 * Lists media found on USB storage and in internal memory.
 */
using System.Collections.Generic;

namespace RenvoNix.FileSystem.MediaFinder
{
    public interface IMediaFinder
    {
        IEnumerable<MediaInformation> USBMedias { get; }
        IEnumerable<MediaInformation> InternalMemoryMedias { get; }
    }
}
