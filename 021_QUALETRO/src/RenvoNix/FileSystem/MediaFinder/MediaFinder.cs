/*
 * Finds video files by walking the internal memory mount through the injected IFileSystem, which
 * must be set before the result is enumerated. The USB list is reported as an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace RenvoNix.FileSystem.MediaFinder
{
    public class MediaFinder : IMediaFinder
    {
        public IFileSystem FileSystem { get; set; }

        public IEnumerable<MediaInformation> USBMedias => NoMedias;

        public IEnumerable<MediaInformation> InternalMemoryMedias => EnumerateMedias(Constants.InternalMemoryMountPoint);

        static IEnumerable<MediaInformation> NoMedias => Enumerable.Empty<MediaInformation>();

        /// <summary>
        /// Runs again on every InternalMemoryMedias access. The existence check goes straight to
        /// the disk, and a missing mount yields an empty sequence.
        /// </summary>
        IEnumerable<MediaInformation> EnumerateMedias(string path)
        {
            var res = Enumerable.Empty<MediaInformation>();
            if (Directory.Exists(path))
            {
                bool IsExpectedFile(string p)
                {
                    var attribute = FileSystem.GetFileInfo(p).Attributes;
                    return !attribute.HasFlag(FileAttributes.Directory | FileAttributes.ReparsePoint);
                }

                // Case-insensitive suffix test: "A.MP4" and "clip.h264" match, but "clip.h265"
                // does not.
                bool IsMedia(string p)
                {
                    var lowerCase = p.ToLower();
                    return lowerCase.EndsWith(".mp4") || lowerCase.EndsWith("264");
                }


                res = FileSystem.EnumeratesAll(path, IsExpectedFile)
                        .Where(IsMedia)
                        .Select(p => new MediaInformation(p));
            }
            return res;
        }
    }
}
