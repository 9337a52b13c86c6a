using System.Collections.Generic;

namespace RenvoNix.FileSystem.MediaFinder
{
    /// <summary>
    /// The media lists kept up to date in the background and remembered in the settings.
    /// </summary>
    public interface IMediaFinderContext
    {
        IEnumerable<MediaInformation> USBMedias { get; }
        IEnumerable<MediaInformation> InternalMemoryMedias { get; }
    }
}
