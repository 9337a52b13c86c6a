/*
 * Recording container flags; MP4 and MOV are separate bits, so both can be combined.
 */
using System;

namespace QUALETRO.Types
{
    [Flags]
    public enum RecordingFileFormat : int
    {
        MP4 = 0x1,
        MOV = 0x2
    }
}
