/*
 * Fixed Linux paths for the JSON settings, marks and media-info files, the plain-text boot mark,
 * the media mount root, and the internal memory mount that is walked for media.
 */
namespace RenvoNix.FileSystem
{
    static class Constants
    {
        internal const string ConfigFilePath = @"/rw/config/garvevik2.json";
        internal const string BootMarksConfigFilePath = @"/rw/config/BootMark.txt";
        internal const string PersistantMarksConfigFilePath = @"/rw/config/garvevik2.marks.json";
        internal const string PersistantMediaInfoConfigFilePath = @"/rw/config/garvevik2.mediaInfo.json";
        internal const string MediaMountPoints = @"/media";
        internal static readonly string InternalMemoryMountPoint = @"/failsafe";
    }
}
