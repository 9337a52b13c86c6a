/*
 * Narrows the lazy tree walk to entries with the Directory attribute. With the default
 * TopDirectoryOnly it yields the start path, if it is a directory, and its immediate
 * subdirectories.
 */
using System.Collections.Generic;
using System.IO;

namespace RenvoNix.FileSystem
{
    public static class FileSystemExtensions
    {
        public static IEnumerable<string> AllDirectories(this IFileSystem fileSystem, string path, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return fileSystem.EnumeratesAll(path, p => fileSystem.GetFileInfo(p).Attributes.HasFlag(FileAttributes.Directory), searchOption);
        }
    }
}
