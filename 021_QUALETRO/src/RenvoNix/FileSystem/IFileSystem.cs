/*
 * Abstracts file system access: file and directory existence checks, move, delete, whole-file text
 * read and write, file info, and path enumeration with an optional predicate, recursive through
 * all directories by default.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RenvoNix.FileSystem
{
    public interface IFileSystem
    {
        bool FileExists(string path);
        bool DirectoryExists(string path);
        void MoveFile(string path, string destPath);
        void DeleteFile(string path);
        string ReadAllText(string path);
        void WriteAllText(string path, string content);
        FileInfo GetFileInfo(string path);
        IEnumerable<string> EnumeratesAll(string path, Func<string, bool> predicate = null, SearchOption searchOptions = SearchOption.AllDirectories);
    }
}
