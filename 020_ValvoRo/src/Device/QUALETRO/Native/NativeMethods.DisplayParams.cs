/*
 * Defines the managed mirrors of several native parameter blocks: network client and server
 * streams, file reading, drawing, display, extended display sync, X window and X display. The
 * structs with a sequential layout and MarshalAs attributes can be copied field by field to and
 * from native memory. Most of the structs also provide value equality, a hash code and a readable
 * description. Several of them read an active-parameters or options flag set, or the protocol and
 * address family, before touching a field. A field that is switched off that way is left out of
 * the comparison, the hash and the text.
 */
using System;
using System.Runtime.InteropServices;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.Native
{
    public partial class NativeMethods
    {
        #region Structs

        public partial struct Xmsl_NetClientParam
        {
            /// <summary>
            /// Builds the hash in a chain: take the running value, shift it left two bits, OR in
            /// the running value shifted right thirty bits, then add the next field's hash. Fields
            /// are taken in a fixed order, so two structs whose fields feed the chain in the same
            /// order with the same values get the same result.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = this.m_oParamHdr.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_eProtocol.GetHashCode();
                // The string may be null, so the addition is lifted to int?. With a null
                // m_szNetInterface the sum is null, and the ?? turns the whole running value into
                // 0, which drops the header, protocol and any other field folded in before it.
                hashCode = (((hashCode << 2) | (hashCode >> 30)) + this.m_szNetInterface?.GetHashCode()) ?? 0;
                hashCode = (((hashCode << 2) | (hashCode >> 30)) + this.m_szUrl?.GetHashCode()) ?? 0;
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiBasePort.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiMaxBitRate.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_bUseIPv6.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiNetChannelOptions.GetHashCode();

                // SRT settings only feed the hash for the transport stream protocol. For that
                // protocol the passphrase is only used when SRT is enabled and a key length is
                // set.
                if (this.m_eProtocol == NativeMethods.Xmsl_NetProtocol.XmslProtocol_Ts)
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_bEnableSrt.GetHashCode();
                    if (this.m_bEnableSrt)
                    {
                        hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiSrtLatencyMsec.GetHashCode();
                        hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiSrtKeyLength.GetHashCode();
                        if (this.m_uiSrtKeyLength != 0)
                        {
                            hashCode = (((hashCode << 2) | (hashCode >> 30)) + this.m_szSrtPassphrase?.GetHashCode()) ?? 0;
                        }
                        else
                        {
                            // With SRT enabled but a key length of 0, the passphrase step still
                            // shifts without adding anything. Only this path keeps the same number
                            // of steps as the path with a passphrase.
                            hashCode = ((hashCode << 2) | (hashCode >> 30));
                        }
                    }
                }
                else
                {
                    // For every protocol other than transport stream, a single shift stands in for
                    // the SRT block, so the fields that follow are still folded one step further
                    // along.
                    hashCode = ((hashCode << 2) | (hashCode >> 30));
                }

                // The RTP audio port only counts for the RTP protocol. Any other protocol gets a
                // bare shift in its place.
                if (this.m_eProtocol == NativeMethods.Xmsl_NetProtocol.XmslProtocol_Rtp)
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiRtpAudioPort.GetHashCode();
                }
                else
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30));
                }

                // Only the address array for the family selected by m_bUseIPv6 is hashed, so a
                // leftover value in the other array does not change the result. A null array adds
                // no steps at all.
                if (this.m_bUseIPv6)
                {
                    if (this.m_auiMcastAddrIPv6 != null)
                    foreach (var eMIdx in this.m_auiMcastAddrIPv6)
                    {
                        hashCode = ((hashCode << 2) | (hashCode >> 30)) + eMIdx.GetHashCode();
                    }
                }
                else
                {
                    if (this.m_auiMcastAddr != null)
                    foreach (var eMIdx in this.m_auiMcastAddr)
                    {
                        hashCode = ((hashCode << 2) | (hashCode >> 30)) + eMIdx.GetHashCode();
                    }
                }

                // Each of these trailing fields is hashed only when its bit is present in
                // m_uiNetChannelOptions. HasFlag is true only when every bit of the given flag is
                // set.
                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bSrtMode))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_eSrtMode.GetHashCode();
                }

                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bLongUrl))
                {
                    // As with the other strings, a null m_szLongUrl with the flag set resets the
                    // running hash to 0 through the lifted addition and ??.
                    hashCode = (((hashCode << 2) | (hashCode >> 30)) + this.m_szLongUrl?.GetHashCode()) ?? 0;
                }

                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bParseTimeoutMsec))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiParseTimeoutMsec.GetHashCode();
                }

                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bNetLibrary))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_eNetLibrary.GetHashCode();
                }

                return hashCode;
            }

            /// <summary>
            /// The multicast address is rendered first, from whichever array m_bUseIPv6 selects.
            /// The fixed fields are then formatted, and the protocol-specific and option-gated
            /// fields are appended in the same conditions the hash uses.
            /// </summary>
            public override string ToString()
            {
                string mcastAddrStr = string.Empty;
                // IPv6 groups are printed in lowercase hexadecimal, joined by colons with no zero
                // compression. For example, groups 0xff02, 0, 0, 0, 0, 0, 0, 1 give
                // "ff02:0:0:0:0:0:0:1".
                if (this.m_bUseIPv6)
                {
                    if (this.m_auiMcastAddrIPv6 != null)
                    foreach (var eMIdx in this.m_auiMcastAddrIPv6)
                    {
                        if (mcastAddrStr.Length > 0)
                        {
                            mcastAddrStr += ':';
                        }
                        mcastAddrStr += eMIdx.ToString("x");
                    }
                }
                else
                {
                    if (this.m_auiMcastAddr != null)
                    foreach (var eMIdx in this.m_auiMcastAddr)
                    {
                        if (mcastAddrStr.Length > 0)
                        {
                            mcastAddrStr += '.';
                        }
                        mcastAddrStr += eMIdx.ToString("D");
                    }
                }

                // The invariant culture keeps numbers in this first part culture-neutral. A null
                // interface name is shown as "(default interface)".
                var ret = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Header = [{0}], Protocol = {1}, Network interface = {2}, Network server address = {3}, " +
                        "Base port = {4}, Multicast address = {5}, Maximum bitrate = {6}, NetChannelClientOptions = {7}",
                        this.m_oParamHdr, this.m_eProtocol, this.m_szNetInterface ?? "(default interface)", this.m_szUrl,
                        this.m_uiBasePort, mcastAddrStr, this.m_uiMaxBitRate, this.m_uiNetChannelOptions);

                // The SRT passphrase itself is never written into the text. Only whether
                // encryption is on is shown, taken as a key length other than 0.
                if (this.m_eProtocol == NativeMethods.Xmsl_NetProtocol.XmslProtocol_Ts)
                {
                    ret += ", Enable SRT = " + this.m_bEnableSrt;
                    if (this.m_bEnableSrt)
                    {
                        ret += ", SRT Latency = " + this.m_uiSrtLatencyMsec + " ms";
                        ret += ", SRT Encryption enabled = " + (this.m_uiSrtKeyLength != 0);
                    }
                }

                if (this.m_eProtocol == NativeMethods.Xmsl_NetProtocol.XmslProtocol_Rtp)
                {
                    ret += ", RTP audio port = " + this.m_uiRtpAudioPort;
                }

                // These appended parts use plain string concatenation, so unlike the first part
                // they follow the default formatting of each value.
                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bSrtMode))
                {
                    ret += ", SrtMode =" + this.m_eSrtMode;
                }

                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bLongUrl))
                {
                    ret += ", LongURL =" + this.m_szLongUrl;
                }

                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bParseTimeoutMsec))
                {
                    ret += ", ParseTimeoutMsec =" + this.m_uiParseTimeoutMsec;
                }

                if (this.m_uiNetChannelOptions.HasFlag(NetChannelClientOptions.m_bNetLibrary))
                {
                    ret += ", NetLibrary =" + this.m_eNetLibrary;
                }

                return ret;
            }
        };

        /// <summary>
        /// Parameters for reading media from a file: a header, a path and a loop switch.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_ReadFileParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            /// <summary>
            /// ByValTStr embeds a fixed 512-character buffer in the native layout, including its
            /// terminator. Longer managed strings are cut to fit when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string m_szPath;
            /// <summary>
            /// UnmanagedType.Bool marshals the flag as a 4-byte Win32 BOOL rather than a single
            /// byte, which keeps the native field size.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bLoop;

            /// <summary>
            /// Both operators forward to Equals, so they always agree with it.
            /// </summary>
            public static bool operator ==(Xmsl_ReadFileParam value1, Xmsl_ReadFileParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_ReadFileParam value1, Xmsl_ReadFileParam value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Equals only accepts a boxed value of exactly this struct type. Null and any other
            /// type give false before any field is read.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;
                // The cast unboxes a copy, so comparing it cannot alter the boxed argument.
                Xmsl_ReadFileParam value = (Xmsl_ReadFileParam)obj;
                // The header is compared with its own == operator. The path uses string ==, which
                // is an ordinal comparison and treats two null paths as equal.
                return this.m_oParamHdr == value.m_oParamHdr &&
                        this.m_bLoop == value.m_bLoop &&
                        this.m_szPath == value.m_szPath;

            }

            public override int GetHashCode()
            {
                int hashCode = this.m_oParamHdr.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_bLoop.GetHashCode();
                // A null path makes the lifted sum null, and ?? then returns 0 for the whole hash,
                // whatever the header and loop flag were.
                hashCode = (((hashCode << 2) | (hashCode >> 30)) + this.m_szPath?.GetHashCode()) ?? 0;
                return hashCode;
            }

            public override string ToString()
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Header = [{0}], File path = '{1}', Play in loop = {2}", this.m_oParamHdr, this.m_szPath, this.m_bLoop);
            }
        };

        /// <summary>
        /// Parameters for a drawing source: header, frame size and frame rate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_DrawingParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public NativeMethods.Xmsl_Size m_oFrameSize;
            public NativeMethods.Xmsl_FrameRate m_oFrameRate;

            public static bool operator ==(Xmsl_DrawingParam value1, Xmsl_DrawingParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_DrawingParam value1, Xmsl_DrawingParam value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;
                Xmsl_DrawingParam value = (Xmsl_DrawingParam)obj;
                // Each nested struct is compared through its own == operator, so this result
                // depends on how those types define equality.
                return this.m_oParamHdr == value.m_oParamHdr &&
                        this.m_oFrameSize == value.m_oFrameSize &&
                        this.m_oFrameRate == value.m_oFrameRate;

            }

            /// <summary>
            /// Uses the same shift-and-add chain as the other structs, over the header, the frame
            /// size and the frame rate in that order.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = this.m_oParamHdr.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_oFrameSize.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_oFrameRate.GetHashCode();

                return hashCode;
            }

            public override string ToString()
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Header = [{0}], Frame Size = {1}, Frame Rate = {2}", this.m_oParamHdr , this.m_oFrameSize , this.m_oFrameRate);
            }
        };

        /// <summary>
        /// Display output parameters: a port index, an optional forced video format, the input and
        /// output pixel formats, and a range/colorimetry switch.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_DisplayParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public uint m_uiPortIndex;
            /// <summary>
            /// Marshaled as a 4-byte BOOL, like the other flags here.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bForceVideoParams;
            public NativeMethods.Xmsl_VideoParameters m_oVideoParams;
            public NativeMethods.Xmsl_PixelFormat m_eInPixelFormat;
            public NativeMethods.Xmsl_PixelFormat m_eOutPixelFormat;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bFullRgbYuvBt709;

            public static bool operator ==(Xmsl_DisplayParam value1, Xmsl_DisplayParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_DisplayParam value1, Xmsl_DisplayParam value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// All fields except m_bFullRgbYuvBt709 are always compared. That flag is compared only
            /// when the output pixel format is not Unknown.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;
                Xmsl_DisplayParam value = (Xmsl_DisplayParam)obj;
                var ret = this.m_oParamHdr == value.m_oParamHdr &&
	                this.m_uiPortIndex == value.m_uiPortIndex &&
	                this.m_bForceVideoParams == value.m_bForceVideoParams &&
	                this.m_oVideoParams == value.m_oVideoParams &&
	                this.m_eInPixelFormat == value.m_eInPixelFormat &&
                    this.m_eOutPixelFormat == value.m_eOutPixelFormat;

                // The condition only reads this instance's output format. It is still symmetric
                // because ret is already false if the two output formats differ.
                if (this.m_eOutPixelFormat != NativeMethods.Xmsl_PixelFormat.Unknown)
                {
                    ret = ret && this.m_bFullRgbYuvBt709 == value.m_bFullRgbYuvBt709;
                }

                return ret;
            }

            /// <summary>
            /// Hashing follows the same rule as Equals. For example, two values with an Unknown
            /// output format that differ only in m_bFullRgbYuvBt709 are equal and get the same
            /// hash.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCodeBuilder = new HashCodeBuilder(0);
                hashCodeBuilder.Add(this.m_oParamHdr);
                hashCodeBuilder.Add(this.m_uiPortIndex);
                hashCodeBuilder.Add(this.m_bForceVideoParams);
                hashCodeBuilder.Add(this.m_oVideoParams);
                hashCodeBuilder.Add(this.m_eInPixelFormat);
                hashCodeBuilder.Add(this.m_eOutPixelFormat);
                if (this.m_eOutPixelFormat != NativeMethods.Xmsl_PixelFormat.Unknown)
                {
                    hashCodeBuilder.Add(this.m_bFullRgbYuvBt709);
                }

                // The builder is returned where an int is required, so its conversion to int
                // produces the final hash.
                return hashCodeBuilder;
            }

            public override string ToString()
            {
                // These string.Format calls take no culture argument, so numbers use the current
                // culture, unlike most other ToString methods in this file.
                string ret = string.Format("Header = [{0}]", this.m_oParamHdr) +
                    string.Format(", Port index = '{0}'", this.m_uiPortIndex) +
                    string.Format(", Force video parameters = {0}", this.m_bForceVideoParams) +
                    string.Format(", Video parameters = {0}", this.m_oVideoParams) +
                    string.Format(", InPixelFormat = {0}", this.m_eInPixelFormat) +
                    string.Format(", OutPixelFormat = {0}", this.m_eOutPixelFormat) +
                    (this.m_eOutPixelFormat != NativeMethods.Xmsl_PixelFormat.Unknown ?
                    string.Format(", FullRgbYuvBt709 = {0}", this.m_bFullRgbYuvBt709) : string.Empty);

                return ret;
            }
        };

        /// <summary>
        /// Extended display settings. Each field is meaningful only when its bit is set in
        /// m_uiActiveParams.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_DisplayParamEx
        {
            /// <summary>
            /// The flag set acts as a presence mask for the fields below. Equality, hashing and the
            /// text all consult it.
            /// </summary>
            public NativeMethods.DisplayExActiveParams m_uiActiveParams;

            public NativeMethods.Xmsl_DisplayParamEx_ResyncDisplay m_oResyncDisplay;

            public UInt32 m_uiFixedLatencyUsec;
            public UInt32 m_uiVideoSyncGroupId;
            /// <summary>
            /// Embeds a 64-character buffer inline for the sync group address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szSyncGroupIpAddr;


            public static bool operator ==(Xmsl_DisplayParamEx value1, Xmsl_DisplayParamEx value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_DisplayParamEx value1, Xmsl_DisplayParamEx value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;

                Xmsl_DisplayParamEx value = (Xmsl_DisplayParamEx)obj;
                // Values with different active flag sets are never equal, even if the fields they
                // enable happen to match.
                bool ret = this.m_uiActiveParams == value.m_uiActiveParams;

                // Each step runs only while ret is still true, so the first mismatching active
                // field ends the comparison. Inactive fields are never compared, so stale values
                // in them are ignored.
                if (ret && this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bResyncDisplay))
                {
                    ret = this.m_oResyncDisplay == value.m_oResyncDisplay;
                }

                if (ret && this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bFixedLatency))
                {
                    ret = this.m_uiFixedLatencyUsec == value.m_uiFixedLatencyUsec;
                }

                if (ret && this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bVideoSyncGroupId))
                {
                    ret = this.m_uiVideoSyncGroupId == value.m_uiVideoSyncGroupId;
                }

                if (ret && this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bSyncGroupIpAddr))
                {
                    // String == is ordinal and null-safe, so a null address on both sides counts
                    // as equal.
                    ret = this.m_szSyncGroupIpAddr == value.m_szSyncGroupIpAddr;
                }


                return ret;
            }

            /// <summary>
            /// The hash starts from the flag set and folds in only the fields whose bits are set,
            /// matching what Equals compares.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = this.m_uiActiveParams.GetHashCode();

                if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bResyncDisplay))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_oResyncDisplay.GetHashCode();
                }

                if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bFixedLatency))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiFixedLatencyUsec.GetHashCode();
                }

                if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bVideoSyncGroupId))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiVideoSyncGroupId.GetHashCode();
                }

                if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bSyncGroupIpAddr))
                {
                    // This string is hashed without a null check, so m_szSyncGroupIpAddr must be
                    // non-null whenever its flag is set.
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_szSyncGroupIpAddr.GetHashCode();
                }

                return hashCode;
            }

            /// <summary>
            /// Only one setting is described, chosen by the first flag that is set in this order.
            /// For example, with both resync and fixed latency set, only the resync part appears.
            /// With no listed flag set, the result is an empty string.
            /// </summary>
            public override string ToString()
            {
                string ret = string.Empty;
                if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bResyncDisplay))
                {
                    ret = string.Format("Resync display = [{0}]", this.m_oResyncDisplay.ToString());
                }
                else if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bAutoResync))
                {
                    // The auto resync bit carries no field of its own, so only its presence is
                    // reported. Equals and GetHashCode see it only through the flag comparison.
                    ret = string.Format("Auto resync display");
                }
                else if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bFixedLatency))
                {
                    ret = string.Format("Fixed latency = [{0}]", this.m_uiFixedLatencyUsec.ToString());
                }
                else if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bVideoSyncGroupId))
                {
                    ret = string.Format("Video sync group Id = [{0}]", this.m_uiVideoSyncGroupId.ToString());
                }
                else if (this.m_uiActiveParams.HasFlag(DisplayExActiveParams.m_bSyncGroupIpAddr))
                {
                    ret = string.Format("Video sync group Ip Addr = [{0}]", this.m_szSyncGroupIpAddr);
                }

                return ret;
            }
        };

        /// <summary>
        /// Nested block used by the resync display option: a target latency in microseconds and a
        /// message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_DisplayParamEx_ResyncDisplay
        {
            public UInt32 m_uiTargetLatencyUsec;
            /// <summary>
            /// Embeds a 128-character message buffer inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szMessage;

            public static bool operator ==(Xmsl_DisplayParamEx_ResyncDisplay value1, Xmsl_DisplayParamEx_ResyncDisplay value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_DisplayParamEx_ResyncDisplay value1, Xmsl_DisplayParamEx_ResyncDisplay value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;
                Xmsl_DisplayParamEx_ResyncDisplay value = (Xmsl_DisplayParamEx_ResyncDisplay)obj;
                // The latency is compared first, and the message is compared only if the latencies
                // match.
                return this.m_uiTargetLatencyUsec == value.m_uiTargetLatencyUsec &&
                        this.m_szMessage == value.m_szMessage;
            }

            public override int GetHashCode()
            {
                int hashCode = this.m_uiTargetLatencyUsec.GetHashCode();
                // A null message makes the lifted sum null, and ?? then returns 0 as the hash,
                // whatever the latency was.
                hashCode = (((hashCode << 2) | (hashCode >> 30)) + this.m_szMessage?.GetHashCode()) ?? 0;

                return hashCode;
            }

            public override string ToString()
            {
                // A null message is shown as "(no message)". The latency is printed with a "us"
                // suffix, for example "Target latency = 5000us".
                return string.Format("Target latency = {0}us, Message = {1}", this.m_uiTargetLatencyUsec, this.m_szMessage ?? "(no message)");
            }
        };

        /// <summary>
        /// X window output parameters. The window rectangle is optional and governed by
        /// m_uiActiveParams.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_XWindowParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public UInt32 m_uiDisplayIndex;          /**<  Display index. */
            public UInt32 m_uiScreenIndex;           /**<  RandR screen (monitor) index. */
            public UInt32 m_uiZOrder;                /**<  Stacking order of the screen.  The lowest value (1) indicates the top, while the highest value indicates the screen at the bottom of the stack. */
            public NativeMethods.XWindowActiveParam m_uiActiveParams;        /**<  Active parameters. */
            public NativeMethods.Xmsl_Rect m_oWindowRect;            /**<  Window position and size.    */


            public static bool operator ==(Xmsl_XWindowParam value1, Xmsl_XWindowParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_XWindowParam value1, Xmsl_XWindowParam value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;
                Xmsl_XWindowParam value = (Xmsl_XWindowParam)obj;

                // The header, indices, Z order and the flag set itself are always compared.
                bool ret = this.m_oParamHdr == value.m_oParamHdr &&
                        this.m_uiDisplayIndex == value.m_uiDisplayIndex &&
                        this.m_uiScreenIndex == value.m_uiScreenIndex &&
                        this.m_uiZOrder == value.m_uiZOrder &&
                        this.m_uiActiveParams == value.m_uiActiveParams;
                // The rectangle is compared only when m_bWindowRect is set. Since the flag sets
                // already matched, this holds for both sides.
                if(ret && this.m_uiActiveParams.HasFlag(XWindowActiveParam.m_bWindowRect))
                {
                    ret = this.m_oWindowRect == value.m_oWindowRect;
                }
                return ret;
            }

            public override int GetHashCode()
            {
                int hashCode = this.m_oParamHdr.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiDisplayIndex.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiScreenIndex.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiZOrder.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_uiActiveParams.GetHashCode();
                // The hash includes the rectangle under the same flag, so values that Equals
                // treats as equal share a hash.
                if(this.m_uiActiveParams.HasFlag(XWindowActiveParam.m_bWindowRect))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_oWindowRect.GetHashCode();
                }
                return hashCode;
            }

            public override string ToString()
            {
                // The flag set itself is not printed. Only the rectangle it enables is appended
                // below.
                string ret = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Header = [{0}], Display Index = {1}, Screen Index = {2}, Z Order = {3}", this.m_oParamHdr, this.m_uiDisplayIndex, this.m_uiScreenIndex, this.m_uiZOrder);
                
                // Without the m_bWindowRect bit the rectangle is left out of the text, even if its
                // fields hold values.
                if( this.m_uiActiveParams.HasFlag(XWindowActiveParam.m_bWindowRect))
                {
                    ret += ", Window rect = [" + this.m_oWindowRect.ToString() + "]";
                }
                
                return ret;
            }
        };

        /// <summary>
        /// X display parameters: a header and the frame rate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public struct Xmsl_XDisplayParam
        {
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;
            public NativeMethods.Xmsl_FrameRate m_oFrameRate;

            public static bool operator ==(Xmsl_XDisplayParam value1, Xmsl_XDisplayParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_XDisplayParam value1, Xmsl_XDisplayParam value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Verify parameter is valid
                if (obj == null)
                    return false;

                // If they are the same type, check each field
                if (this.GetType() != obj.GetType())
                    return false;

                Xmsl_XDisplayParam value = (Xmsl_XDisplayParam)obj;
                // Both nested fields are compared with their own == operators.
                return this.m_oParamHdr == value.m_oParamHdr &&
                        this.m_oFrameRate == value.m_oFrameRate;
            }

            public override int GetHashCode()
            {
                // Same shift-and-add chain, over the header and then the frame rate.
                int hashCode = this.m_oParamHdr.GetHashCode();
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.m_oFrameRate.GetHashCode();

                return hashCode;
            }

            public override string ToString()
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Header = [{0}], Frame rate = {1}", this.m_oParamHdr, this.m_oFrameRate);
            }
        };

        [StructLayout(LayoutKind.Sequential)]
        [CLSCompliant(false)]
        public partial struct Xmsl_NetServerParam
        {
            /// <summary>
            /// Server-side streaming parameters. The field order and the MarshalAs sizes set the
            /// native layout, so reordering or resizing a field changes the marshaled block.
            /// </summary>
            public NativeMethods.Xmsl_ModuleParamHdr m_oParamHdr;            /**<  Parameters header.   */
            public NativeMethods.Xmsl_Size m_oFrameSize;                    /**<  Video frame size.   */
            public NativeMethods.Xmsl_PixelFormat m_oPixFmt;                    /**<  Pixel format.   */
            public NativeMethods.Xmsl_NetProtocol m_eProtocol;                   /**<  Type of protocol.   */
            public UInt16 m_uiBasePort;                /**<  Base port number.   */
            public UInt16 m_uiRtspPort;                /**<  RTSP port number in case of XmslProtocol_Rtp.   */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 92)]
            public string m_szPath;                    /**<  File name path (UTF-8 null terminated string). */
            /// <summary>
            /// Copied inline as exactly 4 bytes, holding the IPv4 multicast address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
	        public byte[] m_auiMcastAddr;                /**<  Multicast address. */
            public byte m_uiMcastTTL;                 /**<  Time to live (IPv4 only). */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szNetInterface;            /**<  Network interface (UTF-8 null terminated string).  Specifies the local network interface to bind the socket. */

	        [MarshalAs(UnmanagedType.Bool)]
	        public bool m_bEnableVideo;               /**<  Enable video. */
            [MarshalAs(UnmanagedType.Bool)]
	        public bool m_bEnableAudio;               /**<  Enable audio. */
            [MarshalAs(UnmanagedType.Bool)]
	        public bool m_bEnableRtmpPush;            /**<  Enable RTMP push. */
	        /// <summary>
	        /// Embeds a 256-character buffer inline for the push location.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string m_szRtmpPushLocation;              /**<  Location to push RTMP packets (ex. 'rtmp://localhost/live/stream'). */

	        [MarshalAs(UnmanagedType.Bool)]
	        public bool m_bEnableAuthentication;      /**<  Enable authentication. */
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string m_szUserName;              /**<  Username required if authentication is enabled (when supported). */
	        /// <summary>
	        /// Like the user name, this is copied inline into a fixed 256-character buffer when
	        /// marshaled.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string m_szPassword;              /**<  Password required if authentication is enabled (when supported). */
            public UInt16 m_uiNetChannelPort;         /**<  Net Channel port. */
            public NativeMethods.NetChannelServerOptions m_uiNetChannelOptions;    /**<  Net Channel active options. */
	        [MarshalAs(UnmanagedType.Bool)]
            public bool m_bEnableSrt;                 /**<  Enable SRT. */
            public UInt32 m_uiSrtLatencyMsec;          /**<  SRT latency in milliseconds.  Specifies the maximum accepted transmission latency. */
            public UInt32 m_uiSrtKeyLength;            /**<  SRT key length for encryption.  Can be set to 0 in which case encryption is not used.  Otherwise it can be set to 16, 24 or 32. */
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szSrtPassphrase;           /**<  SRT passphrase for encryption.  Only needed if the SRT key length is not 0. */

	        [MarshalAs(UnmanagedType.Bool)]
            public bool m_bUseIPv6;                   /**<  Use IPv6. */
            /// <summary>
            /// Eight 16-bit groups, marshaled inline as 16 bytes, make up the IPv6 multicast
            /// address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.U2)]
            public UInt16[] m_auiMcastAddrIPv6;        /**<  Multicast address (IPv6 only). */
	        /// <summary>
	        /// A 304-character inline buffer for paths that do not fit the 92-character m_szPath
	        /// field.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 304)]
            public string m_szLongPath;               /**<  File name path (UTF-8 null terminated string), used with option m_bLongPath. */
            public NativeMethods.Xmsl_SrtMode m_eSrtMode;                  /**<  SRT mode of operation.   */
            public NativeMethods.Xmsl_NetLibrary m_eNetLibrary;                /**<  Network library to use.   */

            /// <summary>
            /// Both operators forward to Equals, so their result is whatever Equals reports for
            /// this struct.
            /// </summary>
            public static bool operator ==(Xmsl_NetServerParam value1, Xmsl_NetServerParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_NetServerParam value1, Xmsl_NetServerParam value2)
            {
                return !(value1 == value2);
            }
        };

        #endregion
    }
}
