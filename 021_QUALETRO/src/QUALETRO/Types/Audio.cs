/*
 * Enums for AAC settings, audio/video mix flags, audio sampling formats, signal type and log file
 * handling.
 */
using System;

namespace QUALETRO.Types
{
    public enum AACQualityLevel
    {
		Level0 = 0,
		Level1 = 1,
		Level2 = 2,
		/// <summary>
		/// LevelUnknown is -1 so it can never collide with the valid levels 0 to 2.
		/// </summary>
		LevelUnknown = -1
    }

	public enum AACProfile
	{
		LC = 0,
		HEV1 = 1,
		HEV2 = 2,
		Unknown = -1
	}

    public enum AACStreamFormat
	{
		Raw = 0,
		ADTS = 1,
		/// <summary>
		/// With the error flag set to true, any use of ADIF fails to compile, yet the value 2 stays
		/// taken.
		/// </summary>
		[Obsolete("This has never been properly supported and is now deprecated", true)]
		ADIF = 2,
		Unknown = -1
	}

    /// <summary>
    /// AudioAndVideo is the bitwise OR of the two flags: 1 | 2 = 3.
    /// </summary>
    [Flags]
	public enum AVCombination
	{
		None = 0,
		Audio = 1,
		Video = 2,
		AudioAndVideo = Audio | Video,
	}

    public enum AudioSamplingFormat
	{
		Unknown = 0,
        /// <summary>
        /// Each value is a single bit (1, 2, 4 … 256), so formats can be OR-ed into a mask even
        /// without [Flags].
        /// </summary>
        SampleAt16BitStereo22050Hz = 1,
        SampleAt16BitStereo24000Hz = 2,
        SampleAt16BitStereo32000Hz = 4,
		SampleAt16BitStereo44100Hz = 8,
        SampleAt16BitStereo48000Hz = 16,
        SampleAt16BitStereo88200Hz = 32,
        SampleAt16BitStereo96000Hz = 64,
        SampleAt16BitStereo176400Hz = 128,
		SampleAt16BitStereo192000Hz = 256 ,
	}

	public enum AudioSignalType
	{
		Analog = 1,
		Digital = 2
	}

	[Flags]
	public enum LogFileType
	{
		/// <summary>
		/// Uninitialized gets the implicit value 0, which is the empty flag set.
		/// </summary>
		Uninitialized,
		Log = 1,
		Audit = 2
	}

	public enum LogDeletionCriteria
	{
		Uninitialized,

		DeleteAllPackagesAndLogs,

		DeleteExpiredPackages
	}
}
