/*
 * Holds the AAC audio limits and applies them to encoder audio settings. GetMaxBitrate checks the
 * channel count and the sampling-rate range of the chosen profile, then derives a maximum bitrate
 * in kbps from the rate. EnforceConstraints edits the settings in place: it first switches a
 * high-efficiency profile to LC when the rate is outside the high-efficiency range, then clamps
 * the bitrate between the minimum and that profile's maximum. It returns true if anything was
 * changed.
 */
using System;

namespace QUALETRO.Types
{
    public static class AudioEncodingConstraints
    {
        #region Constants

        public static readonly int MinimumBitrate = 32; // Kbps

        public static readonly int MinimumSamplingRateSupportedByAACProfileLC = 8000; // Hz
        public static readonly int MaximumSamplingRateSupportedByAACProfileLC = 128000; // Hz

        /// <summary>
        /// HEV1 and HEV2 share the range 32000–48000 Hz, so EnforceConstraints checks only the HEV1
        /// bounds for every profile other than LC.
        /// </summary>
        public static readonly int MinimumSamplingRateSupportedByAACProfileHEV1 = 32000; // Hz
        public static readonly int MaximumSamplingRateSupportedByAACProfileHEV1 = 48000; // Hz

        public static readonly int MinimumSamplingRateSupportedByAACProfileHEV2 = 32000; // Hz
        public static readonly int MaximumSamplingRateSupportedByAACProfileHEV2 = 48000; // Hz

        #endregion

        #region Bitrate calculators

        // Get the maximum bitrate allowed for an encoding profile based on sampling rate and channel count. This is an
        // approximation only and may vary depending on the used encoder.
        public static int GetMaxBitrate(int samplingRate, int channelCount, AACProfile encodingProfile)
        {
            // Checked before the profile, so a channel count of 0 throws for any profile.
            if(channelCount < 1)
                throw new ArgumentOutOfRangeException(nameof(channelCount), channelCount, "Channel count must be 1 or above");

            switch(encodingProfile)
            {
                case AACProfile.HEV1:
                    if ((samplingRate < MinimumSamplingRateSupportedByAACProfileHEV1) || (samplingRate > MaximumSamplingRateSupportedByAACProfileHEV1))
                        throw new ArgumentOutOfRangeException(nameof(samplingRate), samplingRate, "Sampling rate outside valid range ofr AACProfile.HEV1");
                    // For 48000 Hz stereo: 3 * 48000 * 2 / 1000 = 288 kbps.
                    return (3 * samplingRate * channelCount /1000);
                case AACProfile.HEV2:
                    if ((samplingRate < MinimumSamplingRateSupportedByAACProfileHEV2) || (samplingRate > MaximumSamplingRateSupportedByAACProfileHEV2))
                        throw new ArgumentOutOfRangeException(nameof(samplingRate), samplingRate, "Sampling rate outside valid range ofr AACProfile.HEV2");
                    // Ignores channelCount; at 48000 Hz this gives 144 kbps for any channel count.
                    return (3 * samplingRate / 1000);
                case AACProfile.LC:
                    if ((samplingRate < MinimumSamplingRateSupportedByAACProfileLC) || (samplingRate > MaximumSamplingRateSupportedByAACProfileLC))
                        throw new ArgumentOutOfRangeException(nameof(samplingRate), samplingRate, "Sampling rate outside valid range ofr AACProfile.LC");
                    // For 44100 Hz stereo: 6 * 44100 * 2 / 1000 = 529200 / 1000 = 529 kbps, with
                    // the remainder cut off by integer division.
                    return (6 * samplingRate * channelCount / 1000);
                default:
                    throw new ArgumentException($"Invalid encoding profile: {encodingProfile}", nameof(encodingProfile));
            }
        }

        #endregion

        #region IsOkay

        public static bool EnforceConstraints(EncoderAudioSettings audioSettings, int samplingRate, int sampleSize, int channelCount)
        {
            if(null == audioSettings)
                throw new ArgumentNullException(nameof(audioSettings));

            bool corrections = false;

            // A profile other than LC at 22050 Hz becomes LC; at 44100 Hz it stays as it is.
            if(AACProfile.LC != audioSettings.Profile)
            {
                if((samplingRate < MinimumSamplingRateSupportedByAACProfileHEV1) || (samplingRate > MaximumSamplingRateSupportedByAACProfileHEV1))
                {
                    audioSettings.Profile = AACProfile.LC;
                    corrections = true;
                }
            }

            // Uses the profile as it may have just been changed. If the rate is outside
            // 8000–128000 Hz or channelCount is below 1, this call throws, and any profile change
            // already made stays.
            var maxBitrate = GetMaxBitrate(samplingRate, channelCount, audioSettings.Profile);
            // The minimum is checked first, so a bitrate of 16 becomes 32. A bitrate of 600 at LC,
            // 44100 Hz stereo, becomes 529.
            if(audioSettings.Bitrate < MinimumBitrate)
            {
                audioSettings.Bitrate = MinimumBitrate;
                corrections = true;
            }
            else if(audioSettings.Bitrate > maxBitrate)
            {
                audioSettings.Bitrate = maxBitrate;
                corrections = true;
            }

            return corrections;
        }

        #endregion

    }
}
