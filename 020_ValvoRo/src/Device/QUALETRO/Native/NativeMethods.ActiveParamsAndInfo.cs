/*
 * Declares bit-flag enums and interop structs used with native calls, and gives the structs value
 * equality, hashing and readable text. The bool fields are marshalled as 4-byte Win32 BOOL values,
 * and C# structs use sequential layout by default, so field order has to match the native layout.
 * For Xmsl_VideoContentInfo and Xmsl_AudioContentInfo, the m_uiActiveParams mask marks which
 * fields are valid. Their Equals requires both masks to agree on each flag and then compares only
 * the flagged fields. Their GetHashCode and ToString also skip fields whose flag is clear. The
 * other structs compare every field they list, except the muted flag of the volume info, and every
 * == and != operator routes through Equals(object), so both operands are boxed.
 */
namespace ValvoRo.Device.QUALETRO.Native
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes some low level C API native methods.
    /// </summary>
    public partial class NativeMethods
    {
        #region Enums

        /// <summary>
        /// Each member is a single bit, so callers can OR members together into one mask; for
        /// example, m_bBitRate | m_bProfile is 1 | 2 = 3.
        /// </summary>
        [Flags]
        public enum AudioEncodingActiveParams
        {
            m_bBitRate = 1 << 0,
            m_bProfile = 1 << 1,
            m_bStreamFormat = 1 << 2,
            m_bQualityLevel = 1 << 3,
            m_bUseTns = 1 << 4,
            /// <summary>
            /// The highest bit here is 32, so a mask with all six members set is 63.
            /// </summary>
            m_bMaxLatency = 1 << 5,
        }

        /// <summary>
        /// Holds one bit (value 1), so the only possible masks are 0 and 1.
        /// </summary>
        [Flags]
        public enum AudioPlaybackExActiveParams
        {
            m_bLowLatency = 1 << 0,
        }

        /// <summary>
        /// The two bits are independent of each other; setting both gives 3, and setting neither
        /// gives 0.
        /// </summary>
        [Flags]
        public enum AudioCaptureParamFlags
        {
            m_bEnableAudioHistogram = 1 << 0,
            m_bForceFailsafeFormat = 1 << 1,
        }

        /// <summary>
        /// Holds one bit (value 1).
        /// </summary>
        [Flags]
        public enum AudioCaptureExActiveParams
        {
            m_bRawIec60958 = 1 << 0,
        }

        /// <summary>
        /// Used as Xmsl_AudioContentInfo.m_uiActiveParams, where each bit decides whether the
        /// matching field takes part in Equals, GetHashCode and ToString.
        /// </summary>
        [Flags]
        public enum AudioContentInfoActiveParams
        {
            m_bAudioPresent = 1 << 0,
            m_bParameters = 1 << 1,
            m_bAacProfile = 1 << 2,
            m_bEncrypted = 1 << 3,
            /// <summary>
            /// 0xF is 1 | 2 | 4 | 8, the four bits above. A fifth member at 1 &lt;&lt; 4 (16) would
            /// fall outside m_bAll unless this value were widened as well.
            /// </summary>
            m_bAll = 0xF,
        }

        /// <summary>
        /// Four independent bits with values 1, 2, 4 and 8.
        /// </summary>
        [Flags]
        public enum CompositorExActiveParams
        {
            m_bLowLatency = 1 << 0,
            m_bSlaveMode = 1 << 1,
            m_bFpsModeration = 1 << 2,
            /// <summary>
            /// The compositor draws its background color under its inputs, so it gives frames even
            /// when no input does.
            /// </summary>
            m_bUseBackgroundScreen = 1 << 3,
        }

        /// <summary>
        /// Three independent bits; setting all of them gives 7.
        /// </summary>
        [Flags]
        public enum DynEncodingActiveParams
        {
            m_bTargetBitRate = 1 << 0,
            m_bGop = 1 << 1,
            m_bRateCtl = 1 << 2,
        }

        /// <summary>
        /// Five independent bits with values 1 to 16; setting all of them gives 31.
        /// </summary>
        [Flags]
        public enum DisplayExActiveParams
        {
            m_bResyncDisplay = 1 << 0,
            m_bAutoResync = 1 << 1,
            m_bFixedLatency = 1 << 2,
            m_bVideoSyncGroupId = 1 << 3,
            m_bSyncGroupIpAddr = 1 << 4,
        }

        /// <summary>
        /// Holds one bit (value 1).
        /// </summary>
        [Flags]
        public enum ExternalParamExActiveParams
        {
            m_bDirectAccess = 1 << 0,
        }

        #endregion

        public partial struct Xmsl_SessionParam
        {
            /// <summary>
            /// The mask and the user data must both match. The callback is compared only when the
            /// event-callback flag is set, so two values that differ only in a callback whose flag
            /// is clear are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_SessionParam e = (Xmsl_SessionParam)obj;

                // The masks are compared before the callback, so by the time the callback check
                // runs, both values agree on whether the event-callback flag is set.
                bool result = (this.m_uiActiveParams == e.m_uiActiveParams)
                    && (this.m_pvUserData == e.m_pvUserData);

                if (result)
                {
                    // Only this value's flag needs testing, because the mask comparison above
                    // already proved that the other value's flag matches.
                    if (this.m_uiActiveParams.HasFlag(SessionActiveParams.m_bEventCallback))
                    {
                        result = this.m_pfnEventNotifyCallback == e.m_pfnEventNotifyCallback;
                    }
                }

                return result;
            }

            /// <summary>
            /// Mixes the same three parts that Equals checks. The callback adds 0 when its flag is
            /// clear, so values that Equals treats as equal get the same hash.
            /// </summary>
            public override int GetHashCode()
            {
                // Each step shifts the running value left by two bits, ORs in its top bits moved
                // down by 30, and then adds the next part's hash. In the default unchecked
                // context, any overflow wraps around.
                int hash = m_uiActiveParams.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_pvUserData.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(SessionActiveParams.m_bEventCallback)
                    ? m_pfnEventNotifyCallback.GetHashCode() : 0);

                return hash;
            }

            /// <summary>
            /// Prints only the mask. A [Flags] enum formats the set bits as comma-separated names,
            /// so the user data and callback never appear in the text.
            /// </summary>
            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Session active elements = {0}",
                    m_uiActiveParams);
            }
        }

        /// <summary>
        /// Pairs an I/O type with a set of supported formats. Both fields always take part in
        /// equality and hashing.
        /// </summary>
        public struct Xmsl_AudioIoInfo
        {
            public Xmsl_AudioIoType m_eType;
            public Xmsl_AudioFormat m_flSupportedFormats;

            /// <summary>
            /// Goes through Equals(object), which boxes the second operand and checks its run-time
            /// type before comparing the fields.
            /// </summary>
            public static bool operator ==(Xmsl_AudioIoInfo value1, Xmsl_AudioIoInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_AudioIoInfo value1, Xmsl_AudioIoInfo value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Checking the run-time type first means any boxed value of another type yields false
            /// instead of throwing at the cast.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_AudioIoInfo e = (Xmsl_AudioIoInfo)obj;

                return (this.m_eType == e.m_eType)
                    && (this.m_flSupportedFormats == e.m_flSupportedFormats);
            }

            public override int GetHashCode()
            {
                // The type is hashed first and the formats second. Swapping these steps would
                // change every hash value, although it would not change equality.
                int hash = m_eType.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_flSupportedFormats.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // The brackets keep the formats visible as one group when the enum prints several
                // comma-separated flag names.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Type = {0}, Supported formats = [{1}]",
                    this.m_eType,
                    this.m_flSupportedFormats);
            }
        }

        /// <summary>
        /// Wraps a type tag together with an audio I/O description.
        /// </summary>
        public struct Xmsl_IoInfo
        {
            public Xmsl_IoInfoType m_eType;
            public Xmsl_AudioIoInfo m_oAudio;

            public static bool operator ==(Xmsl_IoInfo value1, Xmsl_IoInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_IoInfo value1, Xmsl_IoInfo value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_IoInfo e = (Xmsl_IoInfo)obj;

                // The audio part is compared through Xmsl_AudioIoInfo's own == operator, whatever
                // m_eType holds.
                return (this.m_eType == e.m_eType)
                    && (this.m_oAudio == e.m_oAudio);
            }

            public override int GetHashCode()
            {
                // The nested struct supplies its own mixed hash, which is then folded in as a
                // single value.
                int hash = m_eType.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_oAudio.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Type = {0}, Audio I/O info = [{1}]",
                    this.m_eType,
                    this.m_oAudio);
            }
        }

        /// <summary>
        /// Carries the volume on two scales: unsigned levels in the API's own range, and signed
        /// gains in dB.
        /// </summary>
        public struct Xmsl_AudioVolumeInfo
        {
            public uint m_uiMinVolume;                           // Minimum volume of the audio I/O in Xmsl range.
            public uint m_uiMaxVolume;                           // Maximum volume of the audio I/O in Xmsl range.
            public uint m_uiCurVolume;                           // Current volume of the audio I/O in Xmsl range.
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bMuted;                                // Based on the current volume setting, Presently volume ZERO means mute the volume.
            public int m_iMinVolumeGainDb;                       // Minimum volume in dB.
            public int m_iMaxVolumeGainDb;                       // Maximum volume in dB..
            public int m_iCurVolumeGainDb;                       // Current volume in dB..

            public static bool operator ==(Xmsl_AudioVolumeInfo value1, Xmsl_AudioVolumeInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_AudioVolumeInfo value1, Xmsl_AudioVolumeInfo value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_AudioVolumeInfo e = (Xmsl_AudioVolumeInfo)obj;

                // Compares the three levels and the three gains. The muted flag is not part of
                // this comparison.
                return (this.m_uiMinVolume == e.m_uiMinVolume)
                    && (this.m_uiMaxVolume == e.m_uiMaxVolume)
                    && (this.m_uiCurVolume == e.m_uiCurVolume)
                    && (this.m_iMinVolumeGainDb == e.m_iMinVolumeGainDb)
                    && (this.m_iMaxVolumeGainDb == e.m_iMaxVolumeGainDb)
                    && (this.m_iCurVolumeGainDb == e.m_iCurVolumeGainDb);
            }

            public override int GetHashCode()
            {
                // Seven mixing steps run in field-declaration order. The slot for the muted flag
                // adds nothing.
                int hash = m_uiMinVolume.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiMaxVolume.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiCurVolume.GetHashCode();
                // The fields are added in declaration order, so reordering these steps changes
                // every hash value. m_bMuted adds 0 because Equals does not compare it.
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + 0;

                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_iMinVolumeGainDb.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_iMaxVolumeGainDb.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_iCurVolumeGainDb.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Prints the muted flag even though equality ignores it, so two equal values can
                // still produce different text.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Volume min = {0}, max = {1}, current = {2}, muted = {3}; Gain min = {4}, max = {5} current = {6}",
                    this.m_uiMinVolume,
                    this.m_uiMaxVolume,
                    this.m_uiCurVolume,
                    this.m_bMuted,
                    this.m_iMinVolumeGainDb,
                    this.m_iMaxVolumeGainDb,
                    this.m_iCurVolumeGainDb);
            }
        }

        /// <summary>
        /// The m_uiActiveParams mask marks which of the following fields hold valid data. The bit
        /// layout of VideoContentInfoActiveParams is declared in another part of this class.
        /// </summary>
        public struct Xmsl_VideoContentInfo
        {
            public VideoContentInfoActiveParams m_uiActiveParams;

            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bVideoPresent;
            public Xmsl_VideoMode m_oMode;
            public Xmsl_PixelFormat m_ePixelFormat;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEncrypted;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bLowLatency;

            public static bool operator ==(Xmsl_VideoContentInfo value1, Xmsl_VideoContentInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_VideoContentInfo value1, Xmsl_VideoContentInfo value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// For each field, both masks must agree on its flag, and the field's value is compared
            /// only when that flag is set. For example, two values with m_bMode clear and different
            /// m_oMode contents are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_VideoContentInfo e = (Xmsl_VideoContentInfo)obj;

                // If one side flags the field and the other does not, the values differ no matter
                // what the field holds.
                if (this.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bVideoPresent)
                    != e.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bVideoPresent))
                {
                    return false;
                }

                // Reaching this step means both flags agree, so testing this value's flag alone
                // decides whether the field values matter.
                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bVideoPresent)
                    && this.m_bVideoPresent != e.m_bVideoPresent)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bMode)
                    != e.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bMode))
                {
                    return false;
                }

                // The mode is compared through its own != operator.
                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bMode)
                    && m_oMode != e.m_oMode)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bPixelFormat)
                    != e.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bPixelFormat))
                {
                    return false;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bPixelFormat)
                    && this.m_ePixelFormat != e.m_ePixelFormat)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bEncrypted)
                    != e.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bEncrypted))
                {
                    return false;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bEncrypted)
                    && this.m_bEncrypted != e.m_bEncrypted)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bLowLatency)
                    != e.m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bLowLatency))
                {
                    return false;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bLowLatency)
                    && this.m_bLowLatency != e.m_bLowLatency)
                {
                    return false;
                }

                // Reached only when every flagged field matched and every flag agreed.
                return true;
            }

            public override int GetHashCode()
            {
                // The hash starts from the whole mask. Each field then adds its own hash when
                // flagged, or 0 when its flag is clear, so the contents of unflagged fields never
                // affect the result.
                int hash = m_uiActiveParams.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bVideoPresent)
                    ? m_bVideoPresent.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bMode)
                    ? m_oMode.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bPixelFormat)
                    ? m_ePixelFormat.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bEncrypted)
                    ? m_bEncrypted.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bLowLatency)
                    ? m_bLowLatency.GetHashCode() : 0);
                return hash;
            }

            public override string ToString()
            {
                // If no flags are set, the result stays the empty string.
                string output = string.Empty;

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bVideoPresent))
                {
                    // A separator is added only after the first listed field. With video-present
                    // and pixel-format flags set, for example, the text reads "Video Present True,
                    // Pixel Format " followed by the format name.
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Video Present " + m_bVideoPresent;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bMode))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Video Mode " + m_oMode;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bPixelFormat))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Pixel Format " + m_ePixelFormat;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bEncrypted))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Encrypted " + m_bEncrypted;
                }

                if (m_uiActiveParams.HasFlag(VideoContentInfoActiveParams.m_bLowLatency))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Low latency " + m_bLowLatency;
                }

                // Fields always appear in this fixed order, whatever order the flags were set in.
                return output;
            }
        }

        /// <summary>
        /// Follows the same pattern as the video content info: each bit of m_uiActiveParams, from
        /// AudioContentInfoActiveParams, marks one of the four fields below as valid.
        /// </summary>
        public struct Xmsl_AudioContentInfo
        {
            public AudioContentInfoActiveParams m_uiActiveParams;

            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bAudioPresent;
            public Xmsl_AudioParameters m_oParameters;
            public Xmsl_AacProfile m_eAacProfile;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEncrypted;

            public static bool operator ==(Xmsl_AudioContentInfo value1, Xmsl_AudioContentInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_AudioContentInfo value1, Xmsl_AudioContentInfo value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Rejects the other value when the masks disagree on any flag. It then compares only
            /// the fields whose flag is set, so unflagged fields may hold anything.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_AudioContentInfo e = (Xmsl_AudioContentInfo)obj;

                if (this.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAudioPresent)
                    != e.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAudioPresent))
                {
                    return false;
                }

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAudioPresent)
                    && this.m_bAudioPresent != e.m_bAudioPresent)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bParameters)
                    != e.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bParameters))
                {
                    return false;
                }

                // The parameters struct is compared with its own != operator.
                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bParameters)
                    && this.m_oParameters != e.m_oParameters)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAacProfile)
                    != e.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAacProfile))
                {
                    return false;
                }

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAacProfile)
                    && this.m_eAacProfile != e.m_eAacProfile)
                {
                    return false;
                }

                if (this.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bEncrypted)
                    != e.m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bEncrypted))
                {
                    return false;
                }

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bEncrypted)
                    && this.m_bEncrypted != e.m_bEncrypted)
                {
                    return false;
                }

                return true;
            }

            public override int GetHashCode()
            {
                // Fields with clear flags add 0. For example, with m_bAll (0xF) set, all four
                // field hashes are mixed in after the mask.
                int hash = m_uiActiveParams.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAudioPresent)
                    ? m_bAudioPresent.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bParameters)
                    ? m_oParameters.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAacProfile)
                    ? m_eAacProfile.GetHashCode() : 0);
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bEncrypted)
                    ? m_bEncrypted.GetHashCode() : 0);

                return hash;
            }

            /// <summary>
            /// Builds a comma-separated list of the flagged fields only. With the audio-present and
            /// AAC-profile flags set, for example, the output reads "Audio Present True, AAC
            /// Profile " followed by the profile name.
            /// </summary>
            public override string ToString()
            {
                string output = string.Empty;

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAudioPresent))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Audio Present " + m_bAudioPresent;
                }

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bParameters))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Parameters " + m_oParameters;
                }

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bAacProfile))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "AAC Profile " + m_eAacProfile;
                }

                if (m_uiActiveParams.HasFlag(AudioContentInfoActiveParams.m_bEncrypted))
                {
                    if (output.Length > 0)
                    {
                        output += ", ";
                    }

                    output += "Encrypted " + m_bEncrypted;
                }

                return output;
            }
        }

        /// <summary>
        /// Reports monitor connection and EDID sizes. The per-field comments describe when each
        /// value is meaningful.
        /// </summary>
        public struct Xmsl_MonitorInfo
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bIsConnected;                          // If a monitor is plugged in or not
            public uint m_uiEdidSize;                            // The monitor EDID (0 if no monitor connected)
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEdidOverrideSupported;                // Once True, all subsequent fields are valid
            public uint m_uiEdidOverrideSize;                    // Size of EDID override data, 0 if no override

            public static bool operator ==(Xmsl_MonitorInfo value1, Xmsl_MonitorInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_MonitorInfo value1, Xmsl_MonitorInfo value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_MonitorInfo e = (Xmsl_MonitorInfo)obj;

                // All four fields are compared without any gating, so even fields described as
                // valid only under override support must match.
                return (this.m_bIsConnected == e.m_bIsConnected)
                    && (this.m_uiEdidSize == e.m_uiEdidSize)
                    && (this.m_bEdidOverrideSupported == e.m_bEdidOverrideSupported)
                    && (this.m_uiEdidOverrideSize == e.m_uiEdidOverrideSize);
            }

            public override int GetHashCode()
            {
                // Mixes the four fields in declaration order. Bools add 1 for true and 0 for
                // false.
                int hash = m_bIsConnected.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiEdidSize.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_bEdidOverrideSupported.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiEdidOverrideSize.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Is connected = {0}, EDID size = {1}, EDID override supported = {2}, EDID override size = {3}",
                    this.m_bIsConnected,
                    this.m_uiEdidSize,
                    this.m_bEdidOverrideSupported,
                    this.m_uiEdidOverrideSize);
            }
        }

        /// <summary>
        /// Repeats the four fields of Xmsl_MonitorInfo in the same order and appends a flags field,
        /// so sequential layout keeps the shared prefix in the same place.
        /// </summary>
        public struct Xmsl_MonitorInfoEx
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bIsConnected;                          // If a monitor is plugged in or not
            public uint m_uiEdidSize;                            // The monitor EDID (0 if no monitor connected)
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEdidOverrideSupported;                // Once True, all subsequent fields are valid
            public uint m_uiEdidOverrideSize;                    // Size of EDID override data, 0 if no override
                                                                 // Extended fields
            public Flags m_uiFlags;                              // HDCP flags

            public static bool operator ==(Xmsl_MonitorInfoEx value1, Xmsl_MonitorInfoEx value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_MonitorInfoEx value1, Xmsl_MonitorInfoEx value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_MonitorInfoEx e = (Xmsl_MonitorInfoEx)obj;

                // Compares the same four fields as Xmsl_MonitorInfo, plus the flags.
                return (this.m_bIsConnected == e.m_bIsConnected)
                    && (this.m_uiEdidSize == e.m_uiEdidSize)
                    && (this.m_bEdidOverrideSupported == e.m_bEdidOverrideSupported)
                    && (this.m_uiEdidOverrideSize == e.m_uiEdidOverrideSize)
                    && (this.m_uiFlags == e.m_uiFlags);
            }

            public override int GetHashCode()
            {
                int hash = m_bIsConnected.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiEdidSize.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_bEdidOverrideSupported.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiEdidOverrideSize.GetHashCode();
                // The flags are mixed in last, so two monitors that differ only in flags get
                // different hashes.
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiFlags.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // The flags print through the nested [Flags] enum, which shows "m_bIsHdcp" when
                // bit 0 is set and "0" when it is clear.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Is connected = {0}, EDID size = {1}, EDID override supported = {2}, EDID override size = {3}, Flags = {4}",
                    this.m_bIsConnected,
                    this.m_uiEdidSize,
                    this.m_bEdidOverrideSupported,
                    this.m_uiEdidOverrideSize,
                    this.m_uiFlags);
            }

            // Monitor Flags
            [Flags]
            public enum Flags
            {
                m_bIsHdcp = 1 << 0,                              // If 1, it's an HDCP monitor
            }
        }

        /// <summary>
        /// Together, the type and the zero-based index pick out one video output.
        /// </summary>
        public struct Xmsl_VoutId
        {
            // The Vout being asked about is identified by these two properties
            public Xmsl_VoutType m_eVoutType;
            public uint m_uiVoutIndex;      // This is zero-based (first is 0, next is 1, etc))

            public static bool operator ==(Xmsl_VoutId value1, Xmsl_VoutId value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_VoutId value1, Xmsl_VoutId value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_VoutId e = (Xmsl_VoutId)obj;

                // Compares the index before the type. This order only affects how soon a mismatch
                // returns, not the result.
                return (this.m_uiVoutIndex == e.m_uiVoutIndex)
                    && (this.m_eVoutType == e.m_eVoutType);
            }

            public override int GetHashCode()
            {
                // Hashes the type first and the index second, which is the reverse of the Equals
                // order. Only the hash order affects the hash value.
                int hash = m_eVoutType.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_uiVoutIndex.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Vout type = {0}, Index = {1}",
                    this.m_eVoutType,
                    this.m_uiVoutIndex);
            }
        }

        /// <summary>
        /// Links a video input index to an output identifier.
        /// </summary>
        public struct Xmsl_VinPassthroughInfo
        {
            public uint m_uiVinIndex;
            public Xmsl_VoutId m_oVoutId;

            public static bool operator ==(Xmsl_VinPassthroughInfo value1, Xmsl_VinPassthroughInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_VinPassthroughInfo value1, Xmsl_VinPassthroughInfo value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_VinPassthroughInfo e = (Xmsl_VinPassthroughInfo)obj;

                // The output identifier is compared through Xmsl_VoutId's ==, which in turn calls
                // its Equals.
                return (this.m_uiVinIndex == e.m_uiVinIndex)
                    && (this.m_oVoutId == e.m_oVoutId);
            }

            public override int GetHashCode()
            {
                // Starts from the input index and folds in the nested identifier's complete hash
                // as a single value.
                int hash = m_uiVinIndex.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_oVoutId.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Video Input Index = {0}, Identifier = {1}",
                    this.m_uiVinIndex,
                    this.m_oVoutId);
            }
        }

        /// <summary>
        /// Reports a cable being plugged into or removed from an input port.
        /// </summary>
        public struct Xmsl_VinCableDetectedEvent
        {
            public uint m_uiPortIndex;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bPlugged;

            public static bool operator ==(Xmsl_VinCableDetectedEvent value1, Xmsl_VinCableDetectedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_VinCableDetectedEvent value1, Xmsl_VinCableDetectedEvent value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_VinCableDetectedEvent e = (Xmsl_VinCableDetectedEvent)obj;

                return (this.m_uiPortIndex == e.m_uiPortIndex)
                    && (this.m_bPlugged == e.m_bPlugged);
            }

            public override int GetHashCode()
            {
                // For example, with port 3 and plugged true: 3 << 2 = 12, 3 >> 30 = 0, so the mix
                // gives 12, and adding true's hash of 1 gives 13. The same port unplugged gives
                // 12.
                int hash = m_uiPortIndex.GetHashCode();

                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_bPlugged.GetHashCode();

                return hash;
            }

            /// <summary>
            /// Prints the port index in brackets, followed by "Attached" when plugged or "detached"
            /// when not.
            /// </summary>
            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Video in Id = [{0}], Cable was {1}",
                    this.m_uiPortIndex,
                    m_bPlugged ? "Attached" : "detached");
            }
        }

        /// <summary>
        /// Same shape and equality rules as the input cable event, but for an analog audio output
        /// port.
        /// </summary>
        public struct Xmsl_AnalogAoutCableDetectedEvent
        {
            public uint m_uiPortIndex;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bPlugged;

            public static bool operator ==(Xmsl_AnalogAoutCableDetectedEvent value1, Xmsl_AnalogAoutCableDetectedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_AnalogAoutCableDetectedEvent value1, Xmsl_AnalogAoutCableDetectedEvent value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Check for null and compare run-time types.
                if ((obj == null) || (this.GetType() != obj.GetType()))
                {
                    return false;
                }

                Xmsl_AnalogAoutCableDetectedEvent e = (Xmsl_AnalogAoutCableDetectedEvent)obj;

                return (this.m_uiPortIndex == e.m_uiPortIndex)
                    && (this.m_bPlugged == e.m_bPlugged);
            }

            /// <summary>
            /// Uses the same mix as the input cable event, so identical port and plug values give
            /// identical hashes in both types.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = m_uiPortIndex.GetHashCode();
                hash = ((hash << 2) | (hash >> ((sizeof(int) * 8) - 2)))
                    + m_bPlugged.GetHashCode();

                return hash;
            }

            /// <summary>
            /// Prints "attached" or "detached", both in lowercase.
            /// </summary>
            public override string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "Audio out Id = [{0}], Cable was {1}",
                    this.m_uiPortIndex,
                    m_bPlugged ? "attached" : "detached");
            }
        }

        /// <summary>
        /// The members take the implicit values 0, 1 and 2. S5 and S0 are the ACPI soft-off and
        /// working power states.
        /// </summary>
        public enum AutoRestartBehavior
        {
            /// <summary>
            /// As the first member, StayInS5 has the value 0, so it is what
            /// default(AutoRestartBehavior) and any zero-initialized field hold.
            /// </summary>
            StayInS5,          // Remain in S5 after S5 -> S0 (default)
            GoToS0,            // Go to S0 after S5 -> S0
            GoToLastRecordedState, // Go to last recorded state after S5 -> S0
        }
    }
}
