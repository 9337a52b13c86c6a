/*
 * Defines value-type counterparts of the device library's info and parameter records, with
 * marshaling attributes that fix their inline layout of fixed-size strings, arrays and four-byte
 * booleans. Most of the structs implement value equality, == and !=, a hash code and a readable
 * ToString. Equality goes field by field. Several structs compare a dependent field only when a
 * governing count, flag or protocol value makes it relevant, so settings that are switched off do
 * not make two values unequal. Hash codes are built by repeatedly shifting the running value and
 * adding each field's hash.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace ValvoRo.Device.QUALETRO.Native
{
    // ReSharper disable InconsistentNaming
    // ReSharper disable IdentifierTypo
    public partial class NativeMethods
    {
        /// <summary>
        /// Device identity, revision, memory-size and port-count record. The field order and the
        /// SizeConst values define its marshaled layout, so reordering fields or changing sizes
        /// changes what is read from native memory.
        /// </summary>
        [Serializable]
        public struct Xmsl_DeviceInfo
        {
            public ushort m_uiDeviceId;
            public ushort m_uiVendorId;
            public uint m_uiSubSystemId;
            public uint m_uiAsicRev;
            public uint m_uiPcbRev;
            /// <summary>
            /// ByValTStr marshals each of these strings as an inline character buffer of 64
            /// characters. A longer managed string cannot be carried in full.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szProductName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szSerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szPcbNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szFirmwareVersion;
            /// <summary>
            /// UnmanagedType.Bool marshals each of these flags as a four-byte BOOL rather than a
            /// single byte, which keeps the offsets of the following fields aligned with the native
            /// layout.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bSysProcessorOnBoard;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bSysProcessorOnPrimaryBus;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bExtProcessorAvailable;
            public uint m_uiLocalMemorySize;
            public uint m_uiSystemMemorySize;
            public uint m_uiMaxApertureSize;
            public uint m_uiChipCount;
            public uint m_uiChipIndex;
            /// <summary>
            /// This buffer holds only 12 characters, unlike the 64-character strings above.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string m_szPinsReleaseDate;
            public uint m_uiVinCount;
            public uint m_uiVinPassthroughCount;
            public uint m_uiVoutCount;
            public uint m_uiOnBoardVoutCount;
            public uint m_uiAinCount;
            public uint m_uiAoutCount;
            public uint m_uiThermometerCount;
            /// <summary>
            /// The array always occupies eight inline slots. GetHashCode and ToString read only the
            /// first m_uiThermometerCount of them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public NativeMethods.Xmsl_ThermometerInfo[] m_aoThermoInfo;

            /// <summary>
            /// Both operators delegate to Equals(object), so each comparison boxes the right-hand
            /// operand.
            /// </summary>
            public static bool operator ==(NativeMethods.Xmsl_DeviceInfo value1, NativeMethods.Xmsl_DeviceInfo value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_DeviceInfo value1, NativeMethods.Xmsl_DeviceInfo value2) { return !(value1 == value2); }

            /// <summary>
            /// Returns false for null or for any other runtime type. It then compares each scalar,
            /// boolean and string field with short-circuiting &amp;&amp;, where string == compares
            /// by ordinal value.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                NativeMethods.Xmsl_DeviceInfo value2 = (NativeMethods.Xmsl_DeviceInfo)obj;
                bool bRet = m_uiDeviceId == value2.m_uiDeviceId
                         && m_uiVendorId == value2.m_uiVendorId
                         && m_uiSubSystemId == value2.m_uiSubSystemId
                         && m_uiAsicRev == value2.m_uiAsicRev
                         && m_uiPcbRev == value2.m_uiPcbRev
                         && m_szProductName == value2.m_szProductName
                         && m_szSerialNumber == value2.m_szSerialNumber
                         && m_szPcbNumber == value2.m_szPcbNumber
                         && m_szFirmwareVersion == value2.m_szFirmwareVersion
                         && m_bSysProcessorOnBoard == value2.m_bSysProcessorOnBoard
                         && m_bSysProcessorOnPrimaryBus == value2.m_bSysProcessorOnPrimaryBus
                         && m_bExtProcessorAvailable == value2.m_bExtProcessorAvailable
                         && m_uiLocalMemorySize == value2.m_uiLocalMemorySize
                         && m_uiSystemMemorySize == value2.m_uiSystemMemorySize
                         && m_uiMaxApertureSize == value2.m_uiMaxApertureSize
                         && m_uiChipCount == value2.m_uiChipCount
                         && m_uiChipIndex == value2.m_uiChipIndex
                         && m_szPinsReleaseDate == value2.m_szPinsReleaseDate
                         && m_uiVinCount == value2.m_uiVinCount
                         && m_uiVinPassthroughCount == value2.m_uiVinPassthroughCount
                         && m_uiVoutCount == value2.m_uiVoutCount
                         && m_uiOnBoardVoutCount == value2.m_uiOnBoardVoutCount
                         && m_uiAinCount == value2.m_uiAinCount
                         && m_uiAoutCount == value2.m_uiAoutCount
                         && m_uiThermometerCount == value2.m_uiThermometerCount;
                // The thermometer array is consulted only after everything else matches and the
                // count is nonzero. With count 0 the slots are ignored, so two infos differing
                // only in unused slots compare equal. When it does run, SequenceEqual walks every
                // element of both arrays, not just the first m_uiThermometerCount.
                if (bRet && (m_uiThermometerCount > 0u))
                {
                    bRet = m_aoThermoInfo.SequenceEqual(value2.m_aoThermoInfo);
                }

                return bRet;
            }

            /// <summary>
            /// Each step shifts the running hash left two bits, ORs in the same value shifted right
            /// 30, then adds the next field's hash. For example, a running hash of 5 becomes 20 | 0
            /// = 20, and adding a field hash of 3 gives 23. Sums wrap on overflow in the default
            /// unchecked context.
            /// </summary>
            public override int GetHashCode()
            {
                int iHash = m_uiDeviceId.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiVendorId.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiSubSystemId.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiAsicRev.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiPcbRev.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_szProductName.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_szSerialNumber.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_szPcbNumber.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_szFirmwareVersion.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_bSysProcessorOnBoard.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_bSysProcessorOnPrimaryBus.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_bExtProcessorAvailable.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiLocalMemorySize.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiSystemMemorySize.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiMaxApertureSize.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiChipCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiChipIndex.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_szPinsReleaseDate.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiVinCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiVinPassthroughCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiVoutCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiOnBoardVoutCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiAinCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiAoutCount.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiThermometerCount.GetHashCode());
                // Only populated thermometer slots are mixed in. The int index is compared with
                // the uint count after both are widened to long.
                for (int i = 0; i < m_uiThermometerCount; i++)
                {
                    iHash = ((iHash << 2) | (iHash >> 30)) + (m_aoThermoInfo[i].GetHashCode());
                }

                return iHash;
            }

            /// <summary>
            /// Formats with the invariant culture. Placeholder {7}, the PCB number, sits before
            /// {4}, the PCB revision, so text order differs from argument order. The first three
            /// values print as device.vendor.subsystem in decimal, e.g. 4660.4386.1.
            /// </summary>
            public override string ToString()
            {
                string sRet = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}, ASIC rev = {3}, PCB #{7} rev {4}, Product name = '{5}', Serial = {6}, FW rev = {8}, System Proc: {9} on-board, {10} on primary bus, {11} external; Local mem = {12}, System mem = {13}, Max aperture = {14}, Chip count = {15}, Chip index = {16}, PINS release date = {17}, VIn Count = {18}, VIn Passthrough Count = {19}, VOut count = {20}, On-board VOut count = {21}, Audio In Count = {22}, Audio Out Count = {23}",
                                            m_uiDeviceId, m_uiVendorId, m_uiSubSystemId, m_uiAsicRev, m_uiPcbRev, m_szProductName, m_szSerialNumber, m_szPcbNumber, m_szFirmwareVersion, m_bSysProcessorOnBoard, m_bSysProcessorOnPrimaryBus, m_bExtProcessorAvailable, m_uiLocalMemorySize, m_uiSystemMemorySize, m_uiMaxApertureSize, m_uiChipCount, m_uiChipIndex, m_szPinsReleaseDate, m_uiVinCount, m_uiVinPassthroughCount, m_uiVoutCount, m_uiOnBoardVoutCount, m_uiAinCount, m_uiAoutCount);

                // Each populated thermometer entry's own ToString is appended after a comma and
                // space.
                for (int i = 0; i < m_uiThermometerCount; i++)
                {
                    sRet = sRet + ", " + m_aoThermoInfo[i].ToString();
                }

                return sRet;
            }
        }

        /// <summary>
        /// Video capture settings: the module header, a port index and a pixel format. Equality and
        /// hash cover all three fields.
        /// </summary>
        public struct Xmsl_CaptureParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public uint m_uiPortIndex;
            public NativeMethods.Xmsl_PixelFormat m_oPixFmt;

            public static bool operator ==(NativeMethods.Xmsl_CaptureParam value1, NativeMethods.Xmsl_CaptureParam value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_CaptureParam value1, NativeMethods.Xmsl_CaptureParam value2) { return !(value1 == value2); }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                NativeMethods.Xmsl_CaptureParam value2 = (NativeMethods.Xmsl_CaptureParam)obj;
                return (m_oParamHdr == value2.m_oParamHdr)
                    && (m_oPixFmt == value2.m_oPixFmt)
                    && (m_uiPortIndex == value2.m_uiPortIndex);
            }

            public override int GetHashCode()
            {
                // Uses the same shift-OR-add mix as the device info, seeded with the header's
                // hash.
                int iHash = m_oParamHdr.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_oPixFmt.GetHashCode());
                iHash = ((iHash << 2) | (iHash >> 30)) + (m_uiPortIndex.GetHashCode());
                return iHash;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Header = [{0}], Port index = {1}, Pixel format = {2}", m_oParamHdr, m_uiPortIndex, m_oPixFmt);
            }
        }

        /// <summary>
        /// Audio capture settings in which the failsafe fields form a chain.
        /// m_bAllowStartInFailsafe matters only when the silence failsafe is enabled, and
        /// m_eDefaultFailsafeFormat only when starting in failsafe is also allowed.
        /// </summary>
        public struct Xmsl_AudioCaptureParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public uint m_uiPortIndex;
            public NativeMethods.Xmsl_AudioFormat m_eFormat;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bLowLatency;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEnableSilenceFailsafe;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bAllowStartInFailsafe;
            public NativeMethods.Xmsl_AudioFormat m_eDefaultFailsafeFormat;
            /// <summary>
            /// Equals inspects only the histogram and force-failsafe-format bits of this value.
            /// ToString reports the same two.
            /// </summary>
            public NativeMethods.AudioCaptureParamFlags m_flFlags;

            public static bool operator ==(NativeMethods.Xmsl_AudioCaptureParam value1, NativeMethods.Xmsl_AudioCaptureParam value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_AudioCaptureParam value1, NativeMethods.Xmsl_AudioCaptureParam value2) { return !(value1 == value2); }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                NativeMethods.Xmsl_AudioCaptureParam value2 = (NativeMethods.Xmsl_AudioCaptureParam)obj;
                // The histogram bit is compared whatever the failsafe state. Other flag bits do
                // not take part in equality here.
                bool bRet = (this.m_oParamHdr == value2.m_oParamHdr)
                            && (this.m_uiPortIndex == value2.m_uiPortIndex)
                            && (this.m_eFormat == value2.m_eFormat)
                            && (this.m_bLowLatency == value2.m_bLowLatency)
                            && (this.m_bEnableSilenceFailsafe == value2.m_bEnableSilenceFailsafe)
                            && this.m_flFlags.HasFlag(AudioCaptureParamFlags.m_bEnableAudioHistogram) == value2.m_flFlags.HasFlag(AudioCaptureParamFlags.m_bEnableAudioHistogram);
                // m_bEnableSilenceFailsafe has already matched, so testing only this side's flag
                // gives the same answer from either side. For example, two values differing only
                // in m_bAllowStartInFailsafe while the failsafe is off compare equal.
                if (bRet && this.m_bEnableSilenceFailsafe)
                {
                    bRet = (this.m_bAllowStartInFailsafe == value2.m_bAllowStartInFailsafe);
                    if (bRet && this.m_bAllowStartInFailsafe)
                    {
                        bRet = (this.m_eDefaultFailsafeFormat == value2.m_eDefaultFailsafeFormat);
                    }

                    if (bRet)
                    {
                        // The force-format bit is compared whenever the failsafe is enabled, even
                        // when starting in failsafe is not allowed.
                        bRet = this.m_flFlags.HasFlag(AudioCaptureParamFlags.m_bForceFailsafeFormat) == value2.m_flFlags.HasFlag(AudioCaptureParamFlags.m_bForceFailsafeFormat);
                    }
                }

                return bRet;
            }

            /// <summary>
            /// Failsafe fields that Equals would skip contribute 0 instead of their own hash. The
            /// whole flags value is mixed in, not just the two bits Equals reads.
            /// </summary>
            public override int GetHashCode()
            {
                int iHash = this.m_oParamHdr.GetHashCode();
                iHash = (iHash << 2 | iHash >> 30) + this.m_uiPortIndex.GetHashCode();
                iHash = (iHash << 2 | iHash >> 30) + this.m_eFormat.GetHashCode();
                iHash = (iHash << 2 | iHash >> 30) + this.m_bLowLatency.GetHashCode();
                iHash = (iHash << 2 | iHash >> 30) + this.m_bEnableSilenceFailsafe.GetHashCode();
                iHash = (iHash << 2 | iHash >> 30) + (this.m_bEnableSilenceFailsafe ? this.m_bAllowStartInFailsafe.GetHashCode() : 0);
                iHash = (iHash << 2 | iHash >> 30) + ((this.m_bEnableSilenceFailsafe && this.m_bAllowStartInFailsafe) ? this.m_eDefaultFailsafeFormat.GetHashCode() : 0);
                iHash = (iHash << 2 | iHash >> 30) + this.m_flFlags.GetHashCode();
                return iHash;
            }

            /// <summary>
            /// Builds the failsafe description only when the failsafe is enabled: "Force start in"
            /// or "Allow start in" plus the default format, or "No start in silence". It stays
            /// empty when the failsafe is off. The description is appended directly after the
            /// enabled/disabled word.
            /// </summary>
            public override string ToString()
            {
                string str = string.Empty;
                if (m_bEnableSilenceFailsafe)
                {
                    if (m_bAllowStartInFailsafe)
                    {
                        str = (m_flFlags.HasFlag(AudioCaptureParamFlags.m_bForceFailsafeFormat) ? "Force start in " : "Allow start in ") + m_eDefaultFailsafeFormat.ToString();
                    }
                    else
                    {
                        str = "No start in silence";
                    }
                }

                return string.Format("Header = [{0}], Port index = {1}, Format = {2}, ", m_oParamHdr, m_uiPortIndex, m_eFormat)
                    + "Low Latency = " + (m_bLowLatency ? "enabled" : "disabled")
                    + ", Enable silence failsafe = " + (m_bEnableSilenceFailsafe ? "enabled" : "disabled") + str
                    + ", Audio histogram is " + (m_flFlags.HasFlag(AudioCaptureParamFlags.m_bEnableAudioHistogram) ? "enabled" : "disabled");
            }
        }

        /// <summary>
        /// Audio playback settings made of just the module header and a port index. Equality and
        /// hash cover both fields.
        /// </summary>
        public struct Xmsl_AudioPlaybackParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public uint m_uiPortIndex;

            public static bool operator ==(NativeMethods.Xmsl_AudioPlaybackParam value1, NativeMethods.Xmsl_AudioPlaybackParam value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_AudioPlaybackParam value1, NativeMethods.Xmsl_AudioPlaybackParam value2) { return !(value1 == value2); }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                NativeMethods.Xmsl_AudioPlaybackParam value2 = (NativeMethods.Xmsl_AudioPlaybackParam)obj;
                return (m_oParamHdr == value2.m_oParamHdr)
                    && (m_uiPortIndex == value2.m_uiPortIndex);
            }

            public override int GetHashCode()
            {
                int iHash = this.m_oParamHdr.GetHashCode();
                iHash = (iHash << 2 | iHash >> 30) + this.m_uiPortIndex.GetHashCode();
                return iHash;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Header = [{0}], Port index = {1}", m_oParamHdr, m_uiPortIndex);
            }
        }

        /// <summary>
        /// Wraps a single active-parameters flags value. Equality and hash are those of that value.
        /// </summary>
        public struct Xmsl_AudioPlaybackParamEx
        {
            public NativeMethods.AudioPlaybackExActiveParams m_uiActiveParams;

            public static bool operator ==(NativeMethods.Xmsl_AudioPlaybackParamEx value1, NativeMethods.Xmsl_AudioPlaybackParamEx value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_AudioPlaybackParamEx value1, NativeMethods.Xmsl_AudioPlaybackParamEx value2) { return !(value1 == value2); }

            public override bool Equals(object obj)
            {
                // Accepts only this exact type. Since value2 is statically this struct, the call
                // binds to the Equals(in ...) overload rather than recursing into Equals(object).
                if (obj != null && obj.GetType() == typeof(NativeMethods.Xmsl_AudioPlaybackParamEx))
                {
                    var value1 = this;
                    var value2 = (NativeMethods.Xmsl_AudioPlaybackParamEx)obj;
                    return value1.Equals(value2);
                }
                return false;
            }

            /// <summary>
            /// Takes the other value by read-only reference and compares the flags value as a
            /// whole.
            /// </summary>
            public bool Equals(in NativeMethods.Xmsl_AudioPlaybackParamEx other)
            {
                if (this.GetType() != other.GetType())
                {
                    return false;
                }

                return (m_uiActiveParams == other.m_uiActiveParams);
            }

            public override int GetHashCode()
            {
                return m_uiActiveParams.GetHashCode();
            }

            public override string ToString()
            {
                // Reports only the low-latency bit. Any other bits still yield "[]".
                if (!m_uiActiveParams.HasFlag(AudioPlaybackExActiveParams.m_bLowLatency)) return "[]";
                return "[Low latency mode enabled]";
            }
        }

        /// <summary>
        /// Wraps the network-client active-parameters flags. It follows the same equality, hash and
        /// overload pattern as the audio playback extension.
        /// </summary>
        public struct Xmsl_NetClientParamEx
        {
            public NativeMethods.NetClientExActiveParams m_uiActiveParams;

            public static bool operator ==(NativeMethods.Xmsl_NetClientParamEx value1, NativeMethods.Xmsl_NetClientParamEx value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_NetClientParamEx value1, NativeMethods.Xmsl_NetClientParamEx value2) { return !(value1 == value2); }

            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(NativeMethods.Xmsl_NetClientParamEx))
                {
                    var value1 = this;
                    var value2 = (NativeMethods.Xmsl_NetClientParamEx)obj;
                    return value1.Equals(value2);
                }
                return false;
            }

            public bool Equals(in NativeMethods.Xmsl_NetClientParamEx other)
            {
                if (this.GetType() != other.GetType())
                {
                    return false;
                }

                return (m_uiActiveParams == other.m_uiActiveParams);
            }

            public override int GetHashCode()
            {
                return m_uiActiveParams.GetHashCode();
            }

            /// <summary>
            /// Each set flag appends a bracketed tag and a trailing space, in a fixed order. No
            /// flags gives an empty string. Audio stream and video decoding disabled gives "[Audio
            /// Stream Disabled] [Video Decoding Disabled] ".
            /// </summary>
            public override string ToString()
            {
                string str = string.Empty;

                if (m_uiActiveParams.HasFlag(NetClientExActiveParams.m_bDisableAudioStream))
                {
                    str += "[Audio Stream Disabled] ";
                }

                if (m_uiActiveParams.HasFlag(NetClientExActiveParams.m_bDisableVideoStream))
                {
                    str += "[Video Stream Disabled] ";
                }

                if (m_uiActiveParams.HasFlag(NetClientExActiveParams.m_bDisableAudioDecoding))
                {
                    str += "[Audio Decoding Disabled] ";
                }

                if (m_uiActiveParams.HasFlag(NetClientExActiveParams.m_bDisableVideoDecoding))
                {
                    str += "[Video Decoding Disabled] ";
                }

                return str;
            }
        }

        /// <summary>
        /// Wraps the file-reading active-parameters flags. It follows the same equality, hash and
        /// overload pattern as the other extension structs.
        /// </summary>
        public struct Xmsl_ReadFileParamEx
        {
            public NativeMethods.ReadFileExActiveParams m_uiActiveParams;

            public static bool operator ==(NativeMethods.Xmsl_ReadFileParamEx value1, NativeMethods.Xmsl_ReadFileParamEx value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_ReadFileParamEx value1, NativeMethods.Xmsl_ReadFileParamEx value2) { return !(value1 == value2); }

            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(NativeMethods.Xmsl_ReadFileParamEx))
                {
                    var value1 = this;
                    var value2 = (NativeMethods.Xmsl_ReadFileParamEx)obj;
                    return value1.Equals(value2);
                }
                return false;
            }

            public bool Equals(in NativeMethods.Xmsl_ReadFileParamEx other)
            {
                if (this.GetType() != other.GetType())
                {
                    return false;
                }

                return (m_uiActiveParams == other.m_uiActiveParams);
            }

            public override int GetHashCode()
            {
                return m_uiActiveParams.GetHashCode();
            }

            /// <summary>
            /// Tags the two disable bits in order, each with a trailing space. It returns an empty
            /// string when neither bit is set.
            /// </summary>
            public override string ToString()
            {
                string str = string.Empty;

                if (m_uiActiveParams.HasFlag(ReadFileExActiveParams.m_bDisableAudio))
                {
                    str += "[Audio Decoding Disabled] ";
                }

                if (m_uiActiveParams.HasFlag(ReadFileExActiveParams.m_bDisableVideo))
                {
                    str += "[Video Decoding Disabled] ";
                }

                return str;
            }
        }

        public partial struct Xmsl_NetClientParam
        {
            /// <summary>
            /// Network client settings whose marshaled layout is fixed by field order and SizeConst
            /// values. Many fields only apply under a given protocol or option bit, and Equals
            /// mirrors those conditions.
            /// </summary>
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public NativeMethods.Xmsl_NetProtocol m_eProtocol;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szUrl;
            public ushort m_uiBasePort;
            /// <summary>
            /// IPv4 multicast address as four inline bytes. Equals reads it only when m_bUseIPv6 is
            /// false.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] m_auiMcastAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szNetInterface;
            public uint m_uiMaxBitRate;
            public ushort m_uiRtpAudioPort;
            public ushort m_uiNetChannelPort;
            /// <summary>
            /// These option bits decide whether Equals compares m_eSrtMode, m_szLongUrl,
            /// m_uiParseTimeoutMsec and m_eNetLibrary.
            /// </summary>
            public NativeMethods.NetChannelClientOptions m_uiNetChannelOptions;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEnableSrt;
            public uint m_uiSrtLatencyMsec;
            public uint m_uiSrtKeyLength;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szSrtPassphrase;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bUseIPv6;                                 // use IPv6 multicast address
            /// <summary>
            /// Marshaled inline as eight unsigned 16-bit groups.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.U2)]
            public ushort[] m_auiMcastAddrIPv6;                     // IPv6 multicast address
            public NativeMethods.Xmsl_SrtMode m_eSrtMode;
            /// <summary>
            /// A 1024-character buffer that Equals compares only when the long-URL option bit is
            /// set.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string m_szLongUrl;
            public uint m_uiParseTimeoutMsec;
            public NativeMethods.Xmsl_NetLibrary m_eNetLibrary;

            public static bool operator ==(NativeMethods.Xmsl_NetClientParam value1, NativeMethods.Xmsl_NetClientParam value2) { return value1.Equals(value2); }
            public static bool operator !=(NativeMethods.Xmsl_NetClientParam value1, NativeMethods.Xmsl_NetClientParam value2) { return !(value1 == value2); }

            /// <summary>
            /// Rejects null and other runtime types. It then compares the always-relevant fields,
            /// the selected address family, and finally each protocol- or option-dependent field in
            /// turn.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                NativeMethods.Xmsl_NetClientParam value2 = (NativeMethods.Xmsl_NetClientParam)obj;
                // These fields are compared unconditionally. m_szUrl is included even when the
                // long-URL option is set.
                bool bRet = m_oParamHdr == value2.m_oParamHdr
                            && m_eProtocol == value2.m_eProtocol
                            && m_uiBasePort == value2.m_uiBasePort
                            && m_uiNetChannelPort == value2.m_uiNetChannelPort
                            && m_szNetInterface == value2.m_szNetInterface
                            && m_szUrl == value2.m_szUrl
                            && (m_uiMaxBitRate == value2.m_uiMaxBitRate)
                            && (m_bUseIPv6 == value2.m_bUseIPv6)
                            && (m_uiNetChannelOptions == value2.m_uiNetChannelOptions);
                if (bRet)
                {
                    // Only the address family chosen by m_bUseIPv6 is compared; the other array is
                    // ignored. The length test short-circuits before SequenceEqual walks the
                    // elements.
                    if (m_bUseIPv6)
                    {
                        bRet = (m_auiMcastAddrIPv6.Length == value2.m_auiMcastAddrIPv6.Length)
                               && (m_auiMcastAddrIPv6.SequenceEqual(value2.m_auiMcastAddrIPv6));
                    }
                    else
                    {
                        bRet = (m_auiMcastAddr.Length == value2.m_auiMcastAddr.Length)
                               && (m_auiMcastAddr.SequenceEqual(value2.m_auiMcastAddr));
                    }
                }

                // SRT settings count only for the Ts protocol, and the passphrase only when the
                // key length is nonzero. For example, two Ts values with SRT enabled and key
                // length 0 but different passphrases compare equal.
                if (bRet && (m_eProtocol == NativeMethods.Xmsl_NetProtocol.XmslProtocol_Ts))
                {
                    bRet = m_bEnableSrt == value2.m_bEnableSrt;
                    if (bRet && m_bEnableSrt)
                    {
                        bRet = (m_uiSrtLatencyMsec == value2.m_uiSrtLatencyMsec)
                               && (m_uiSrtKeyLength == value2.m_uiSrtKeyLength);

                        if (bRet && m_uiSrtKeyLength != 0u)
                        {
                            bRet = (m_szSrtPassphrase == value2.m_szSrtPassphrase);
                        }
                    }
                }

                // The RTP audio port is compared only under the Rtp protocol. m_eProtocol already
                // matched, so this side's value decides for both.
                if (bRet && (m_eProtocol == NativeMethods.Xmsl_NetProtocol.XmslProtocol_Rtp))
                {
                    bRet = m_uiRtpAudioPort == value2.m_uiRtpAudioPort;
                }

                // m_uiNetChannelOptions has already matched, so testing this side's bit is enough.
                // Each gated field is compared only when its bit is set.
                if (bRet && (m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bSrtMode)))
                {
                    bRet = m_eSrtMode == value2.m_eSrtMode;
                }

                if (bRet && (m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bLongUrl)))
                {
                    bRet = m_szLongUrl == value2.m_szLongUrl;
                }

                if (bRet && (m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bParseTimeoutMsec)))
                {
                    bRet = m_uiParseTimeoutMsec == value2.m_uiParseTimeoutMsec;
                }

                if (bRet && (m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bNetLibrary)))
                {
                    bRet = m_eNetLibrary == value2.m_eNetLibrary;
                }

                return bRet;
            }
        }
    };
}
