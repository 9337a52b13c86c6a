/*
 * Exposes System.IO file and directory calls as instance methods behind IFileSystem, so the
 * settings and media code reach the disk through that interface. Its one non-trivial member walks
 * a directory tree lazily and yields paths in depth-first pre-order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenvoNix.FileSystem
{
    public class FileSystem : IFileSystem
    {
        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void MoveFile(string path, string destPath)
        {
            File.Move(path, destPath);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllText(string path, string content)
        {
            File.WriteAllText(path, content);
        }

        public FileInfo GetFileInfo(string path)
        {
            return new FileInfo(path);
        }

        /// <summary>
        /// The start path is yielded first if it passes the predicate, and then the walk recurses
        /// into it. The predicate only filters what is yielded, so a rejected directory is still
        /// descended. Example with AllDirectories over /a holding b/c.txt and no predicate: /a,
        /// /a/b, /a/b/c.txt.
        /// </summary>
        public IEnumerable<string> EnumeratesAll(string path, Func<string, bool>? predicate = null, SearchOption searchOptions = SearchOption.AllDirectories)
        {
            var internalPredicate = predicate ?? (p => true);

            IEnumerable<string> Iterator(string file, int depth)
            {
                if (internalPredicate(file))
                {
                    yield return file;
                }

                // The start path has depth 0, so TopDirectoryOnly still lists its direct entries
                // but goes no deeper. A plain file or a missing path stops the recursion.
                if (Directory.Exists(file) && (depth == 0 || searchOptions == SearchOption.AllDirectories))
                {
                    IEnumerable<string> SubIterator(string f) => Iterator(f, depth + 1);
                    foreach (var f in Directory.EnumerateFileSystemEntries(file).Select(SubIterator).SelectMany(f => f))
                    {
                        yield return f;
                    }
                }
            }

            return Iterator(path, 0);
        }
    }
}
