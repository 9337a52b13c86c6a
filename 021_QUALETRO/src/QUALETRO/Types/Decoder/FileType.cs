namespace QUALETRO.Types.Decoder
{
    // Video stream recording file formats
    public enum FileType : int
    {
        /// <summary>
        /// These numbers differ from RecordingFileFormat, where MP4 is 0x1, so the two types must
        /// not be cast into each other.
        /// </summary>
        MP4 = 0,
        FragmentedMP4 = 1,
        H264 = 2,

        JPEG = 3,
        PNG = 4
    };
};
