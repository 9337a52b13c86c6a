/*
 * Gives the native module parameter structs value equality, hash codes and log text. Each ==
 * operator hands both values to Equals(object). Equals(object) returns false on null or on any
 * other runtime type before casting, so the comparison itself always sees two values of the same
 * struct. Several structs carry a flags field (m_uiActiveParams or m_uiNetChannelOptions) that is
 * compared first and then decides which optional fields take part in Equals, GetHashCode and
 * ToString, so a field whose flag is clear never affects the result. Hashes are built step by
 * step: the running value shifted left two bits is ORed with itself shifted right thirty bits, and
 * the next field's hash is added.
 */
using System;
using System.Linq;
using System.Globalization;

namespace ValvoRo.Device.QUALETRO.Native
{
    public partial class NativeMethods
    {
        public partial struct Xmsl_NetServerParam
        {
            //-------------------------------------------------------------------
            public override bool Equals(object obj)
            {
                // Null is rejected first and any other runtime type second, so the unboxing cast
                // below cannot throw.
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                var oValue = (Xmsl_NetServerParam)obj;

                // These fields are compared for every protocol. m_eProtocol, m_bUseIPv6, m_szPath
                // and m_uiNetChannelOptions are already equal when the conditional blocks below
                // run, so those blocks can test only this instance's values and still apply the
                // same rule to both sides.
                var bEqual = m_oParamHdr.Equals(oValue.m_oParamHdr) &&
                    m_uiBasePort.Equals(oValue.m_uiBasePort) &&
                    m_uiRtspPort.Equals(oValue.m_uiRtspPort) &&
                    m_uiMcastTTL.Equals(oValue.m_uiMcastTTL) &&
                    m_eProtocol.Equals(oValue.m_eProtocol) &&
                    m_oFrameSize.Equals(oValue.m_oFrameSize) &&
                    m_oPixFmt.Equals(oValue.m_oPixFmt) &&
                    m_szPath == oValue.m_szPath &&
                    m_szNetInterface == oValue.m_szNetInterface &&
                    m_bEnableAudio.Equals(oValue.m_bEnableAudio) &&
                    m_bEnableVideo.Equals(oValue.m_bEnableVideo) &&
                    m_bUseIPv6.Equals(oValue.m_bUseIPv6) &&
                    m_uiNetChannelOptions.Equals(oValue.m_uiNetChannelOptions);

                // Only the multicast array that matches the address family is compared. The other
                // array is ignored, so differing contents in the unused array do not make two
                // values differ.
                if (bEqual)
                {
                    if (m_bUseIPv6)
                    {
                        // Three-part test: both arrays are null or both are non-null, their
                        // lengths match (null counts as 0), then the elements match one by one
                        // through SequenceEqual. When this array is null, the ?? true leaves the
                        // decision to the first test. A non-null array against null fails the
                        // first test; two null arrays pass all three.
                        bEqual = (m_auiMcastAddrIPv6 == null) == (oValue.m_auiMcastAddrIPv6 == null) && (m_auiMcastAddrIPv6?.Length ?? 0) == (oValue.m_auiMcastAddrIPv6?.Length ?? 0) && (m_auiMcastAddrIPv6?.SequenceEqual(oValue.m_auiMcastAddrIPv6) ?? true);
                    }
                    else
                    {
                        // Same three-part test as the IPv6 branch, applied to the IPv4 array. For
                        // example, {239,1,1,1} against {239,1,1,2} passes the null and length
                        // tests and fails SequenceEqual.
                        bEqual = (m_auiMcastAddr == null) == (oValue.m_auiMcastAddr == null) && (m_auiMcastAddr?.Length ?? 0) == (oValue.m_auiMcastAddr?.Length ?? 0) && (m_auiMcastAddr?.SequenceEqual(oValue.m_auiMcastAddr) ?? true);
                    }
                }

                // The push location and the authentication switch count only when the protocol is
                // RTMP; for other protocols their contents are ignored.
                if (bEqual && m_eProtocol == Xmsl_NetProtocol.XmslProtocol_Rtmp)
                {
                    bEqual = m_szRtmpPushLocation == oValue.m_szRtmpPushLocation &&
                    m_bEnableAuthentication.Equals(oValue.m_bEnableAuthentication);
                }

                // Transport-stream settings nest three levels deep. The SRT switch always counts
                // for TS, latency and key length count only when SRT is on, and the passphrase
                // counts only when the key length is non-zero. Example: two TS values with SRT off
                // but different latencies are equal.
                if (bEqual && m_eProtocol == Xmsl_NetProtocol.XmslProtocol_Ts)
                {
                    bEqual = m_bEnableSrt.Equals(oValue.m_bEnableSrt);

                    if (bEqual && m_bEnableSrt)
                    {
                        bEqual = m_uiSrtLatencyMsec.Equals(oValue.m_uiSrtLatencyMsec) &&
                             m_uiSrtKeyLength.Equals(oValue.m_uiSrtKeyLength);

                        // A key length of 0 is what ToString reports as encryption off, and in
                        // that case the passphrase is not compared.
                        if (bEqual && (m_uiSrtKeyLength != 0))
                        {
                            bEqual = m_szSrtPassphrase == oValue.m_szSrtPassphrase;
                        }
                    }
                }

                // m_szLongPath stands in for m_szPath when the short path is null, empty or
                // whitespace, matching what ToString prints as Path. When m_szPath has text, the
                // long path is ignored.
                if (bEqual && string.IsNullOrWhiteSpace(m_szPath))
                {
                    bEqual = m_szLongPath == oValue.m_szLongPath;
                }

                // The SRT mode and network library enums count only when their flag is set. The
                // options were compared above, so both sides agree on these flags.
                if (bEqual && m_uiNetChannelOptions.HasFlag(NetChannelServerOptions.m_bSrtMode))
                {
                    bEqual = m_eSrtMode.Equals(oValue.m_eSrtMode);
                }

                if (bEqual && m_uiNetChannelOptions.HasFlag(NetChannelServerOptions.m_bNetLibrary))
                {
                    bEqual = m_eNetLibrary.Equals(oValue.m_eNetLibrary);
                }

                // True only when every check that applied matched.
                return bEqual;
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Mirrors Equals: the same fields are mixed in under the same conditions. Each
                // step combines iHash << 2 with iHash >> 30 and adds the next field's hash. For
                // iHash = 1 and a field hash of 3, that is (4 | 0) + 3 = 7.
                int iHash = m_oParamHdr.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiBasePort.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiRtspPort.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiMcastTTL.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_eProtocol.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFrameSize.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oPixFmt.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_szPath?.GetHashCode() ?? 0;

                // A null interface name contributes 0, so the step still runs.
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + (m_szNetInterface?.GetHashCode() ?? 0);

                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_bUseIPv6.GetHashCode();

                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiNetChannelOptions.GetHashCode();

                if (string.IsNullOrWhiteSpace(m_szPath))
                {
                    iHash = iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_szLongPath?.GetHashCode() ?? 0;
                }
                else
                {
                    // The bare shift adds nothing but gives this branch as many mixing steps as
                    // the long-path branch.
                    iHash = ((iHash << 2) | (iHash >> (32 - 2)));
                }

                // Only the multicast array selected by m_bUseIPv6 is hashed, with one step per
                // element; a null array adds no steps.
                if (m_bUseIPv6)
                {
                    if (m_auiMcastAddrIPv6 != null)
                    foreach (var uiValue in m_auiMcastAddrIPv6)
                    {
                        iHash = ((iHash << 2) | (iHash >> (32 - 2))) + uiValue.GetHashCode();
                    }
                }
                else
                {
                    if (m_auiMcastAddr != null)
                    foreach (var uiValue in m_auiMcastAddr)
                    {
                        iHash = ((iHash << 2) | (iHash >> (32 - 2))) + uiValue.GetHashCode();
                    }
                }


                // Audio and video are mixed in later here than in Equals. Consistency with Equals
                // needs only the same fields under the same conditions, not the same order.
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_bEnableAudio.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_bEnableVideo.GetHashCode();

                // RTMP adds two steps (push location and authentication). Other protocols apply a
                // single shift of 4, the same total shift as those two 2-bit steps, with nothing
                // added.
                if (m_eProtocol == Xmsl_NetProtocol.XmslProtocol_Rtmp)
                {
                    iHash = iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_szRtmpPushLocation?.GetHashCode() ?? 0;

                    iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_bEnableAuthentication.GetHashCode();
                }
                else
                {
                    iHash = ((iHash << 4) | (iHash >> (32 - 4)));
                }

                // For TS, the SRT switch is mixed in and then latency, key length and passphrase
                // follow the same nesting as Equals. When SRT is off, one shift of 6 stands in for
                // the three 2-bit steps of the SRT branch.
                if (m_eProtocol == Xmsl_NetProtocol.XmslProtocol_Ts)
                {
                    iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_bEnableSrt.GetHashCode();

                    if (m_bEnableSrt)
                    {
                        iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiSrtLatencyMsec.GetHashCode();
                        iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiSrtKeyLength.GetHashCode();

                        if (m_uiSrtKeyLength != 0)
                        {
                            iHash = iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_szSrtPassphrase?.GetHashCode() ?? 0;
                        }
                        else
                        {
                            // Key length 0 means no passphrase is hashed; the bare shift keeps the
                            // step count equal to the passphrase branch.
                            iHash = ((iHash << 2) | (iHash >> (32 - 2)));
                        }
                    }
                    else
                    {
                        iHash = ((iHash << 6) | (iHash >> (32 - 6)));
                    }
                }
                else
                {
                    // Non-TS protocols apply one plain 2-bit shift here.
                    iHash = ((iHash << 2) | (iHash >> (32 - 2)));
                }

                // The optional enums follow the m_uiNetChannelOptions flags, as in Equals.
                if (m_uiNetChannelOptions.HasFlag(NetChannelServerOptions.m_bSrtMode))
                {
                    iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_eSrtMode.GetHashCode();
                }

                if (m_uiNetChannelOptions.HasFlag(NetChannelServerOptions.m_bNetLibrary))
                {
                    iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_eNetLibrary.GetHashCode();
                }

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                // Builds the multicast address text from the array matching m_bUseIPv6; with a
                // null array the text stays empty.
                var szMcastAddr = string.Empty;

                if (m_bUseIPv6)
                {
                    if (m_auiMcastAddrIPv6 != null)
                    foreach (var uiValue in m_auiMcastAddrIPv6)
                    {
                        // A separator goes before every element except the first, which is
                        // detected by the text still being empty.
                        if (szMcastAddr.Length > 0)
                        {
                            szMcastAddr += ":";
                        }

                        // IPv6 elements are written in lowercase hex without padding, so elements
                        // {255, 1} give "ff:1".
                        szMcastAddr += uiValue.ToString("x");
                    }
                }
                else
                {
                    if (m_auiMcastAddr != null)
                    foreach (var uiValue in m_auiMcastAddr)
                    {
                        if (szMcastAddr.Length > 0)
                        {
                            szMcastAddr += ".";
                        }

                        szMcastAddr += uiValue.ToString("D");
                    }
                }


                // The common fields are formatted with the invariant culture. Path shows
                // m_szLongPath when m_szPath is blank, mirroring Equals. A null interface, push
                // location, user name or password prints as "none".
                var szStr = string.Format(CultureInfo.InvariantCulture, "Header = [{0}], Frame size = {1}, Pixel format = {2}, Protocol = {3}, Base port = {4}, RTSP Port = '{5}', Path = '{6}', Multicast address = {7}, Multicast TTL = {8}, Net interface = {9}, Enable audio = {10}, Enable video = {11}, RTMP push location = {12}, Enable authentication = {13}, Username = {14}, Password = {15}",
                    m_oParamHdr,
                    m_oFrameSize,
                    m_oPixFmt,
                    m_eProtocol,
                    m_uiBasePort,
                    m_uiRtspPort,
                    (string.IsNullOrWhiteSpace(m_szPath) ? m_szLongPath : m_szPath),
                    szMcastAddr,
                    m_uiMcastTTL,
                    m_szNetInterface ?? "none",
                    m_bEnableAudio,
                    m_bEnableVideo,
                    m_szRtmpPushLocation ?? "none",
                    m_bEnableAuthentication,
                    m_szUserName ?? "none",
                    m_szPassword ?? "none"
                );

                szStr += $"m_uiNetChannelOptions = {m_uiNetChannelOptions}";

                // SRT details appear only for TS, and the latency and key part only when SRT is
                // on. Key length 0 is reported as encryption off instead of showing a passphrase.
                if (m_eProtocol == Xmsl_NetProtocol.XmslProtocol_Ts)
                {
                    szStr += ", Enable SRT = " + m_bEnableSrt.ToString();

                    if (m_bEnableSrt)
                    {
                        szStr += string.Format($" [SRT latency max = {m_uiSrtLatencyMsec}");

                        if (m_uiSrtKeyLength == 0)
                        {
                            szStr += "encryption OFF]";
                        }
                        else
                        {
                            szStr += $"key length = {m_uiSrtKeyLength}, pass phrase = '{m_szSrtPassphrase}']";
                        }
                    }
                }

                // SRT mode and network library are printed only when their option flags are set,
                // matching Equals.
                if (m_uiNetChannelOptions.HasFlag(NetChannelServerOptions.m_bSrtMode))
                {
                    szStr += ", SrtMode =" + m_eSrtMode.ToString();
                }
                if (m_uiNetChannelOptions.HasFlag(NetChannelServerOptions.m_bNetLibrary))
                {
                    szStr += ", NetLibrary =" + m_eNetLibrary.ToString();
                }
                return szStr;
            }
        }

        /// <summary>
        /// Audio-capture extension parameters made of a single flags field; equality and hash are
        /// those of the flags value alone.
        /// </summary>
        public struct Xmsl_AudioCaptureParamEx
        {
            public AudioCaptureExActiveParams m_uiActiveParams;

            /// <summary>
            /// Both copies go to Equals(object), which boxes the right operand, and != is the
            /// negation of ==, so the two operators never disagree. The same pair is repeated in
            /// the structs below.
            /// </summary>
            public static bool operator ==(Xmsl_AudioCaptureParamEx value1, Xmsl_AudioCaptureParamEx value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_AudioCaptureParamEx value1, Xmsl_AudioCaptureParamEx value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                // GetType() on a struct returns its exact type, so a boxed value of any other type
                // is rejected before the cast.
                if (GetType() != obj.GetType())
                {
                    return false;
                }

                var oValue = (Xmsl_AudioCaptureParamEx)obj;

                var bEqual = m_uiActiveParams.Equals(oValue.m_uiActiveParams);

                return bEqual;
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                var iHash = m_uiActiveParams.GetHashCode();

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture,
                    $"Active Params = {m_uiActiveParams}");
            }
        }

        /// <summary>
        /// Extended network-server settings in which m_uiActiveParams marks which optional fields
        /// are in use. A field whose flag is clear is left out of Equals, GetHashCode and ToString.
        /// </summary>
        public struct Xmsl_NetServerParamEx
        {
            /// <summary>
            /// Flag set that selects the active optional fields below; Equals compares it before
            /// any of them.
            /// </summary>
            public NetServerExActiveParams m_uiActiveParams;
            public uint m_uiRtmpTimeout;
            /// <summary>
            /// Marshaled as a fixed inline buffer of 120 character elements inside the native
            /// struct; the marshaler truncates strings that do not fit.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 120)]
            public string m_szHlsFolder;
            public uint m_uiHlsDuration;
            public uint m_uiHlsCount;
            /// <summary>
            /// Same fixed inline buffer scheme as m_szHlsFolder, with 92 elements for the master
            /// playlist name.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 92)]
            public string m_szHlsMaster;

            public static bool operator ==(Xmsl_NetServerParamEx value1, Xmsl_NetServerParamEx value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_NetServerParamEx value1, Xmsl_NetServerParamEx value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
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

                var oValue = (Xmsl_NetServerParamEx)obj;

                // The flags are compared first, so the checks below need read only this instance's
                // flags. Example: two values with only m_bHlsCount set and counts of 5 and 5 are
                // equal even when their m_szHlsFolder differs.
                var bEqual = m_uiActiveParams.Equals(oValue.m_uiActiveParams);

                if (bEqual && m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bRtmpTimeout))
                {
                    bEqual = m_uiRtmpTimeout.Equals(oValue.m_uiRtmpTimeout);
                }
                if (bEqual && m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsFolder))
                {
                    bEqual = m_szHlsFolder == oValue.m_szHlsFolder;
                }
                if (bEqual && m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsDuration))
                {
                    bEqual = m_uiHlsDuration.Equals(oValue.m_uiHlsDuration);
                }
                if (bEqual && m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsCount))
                {
                    bEqual = m_uiHlsCount.Equals(oValue.m_uiHlsCount);
                }
                if (bEqual && m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsMaster))
                {
                    bEqual = m_szHlsMaster == oValue.m_szHlsMaster;
                }


                return bEqual;
            }
            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Hashes the flags, then only the flagged fields, in the same order and under the
                // same conditions as Equals, using the same shift-and-add step.
                int iHash = m_uiActiveParams.GetHashCode();

                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bRtmpTimeout))
                {
                    iHash = (iHash << 2 | iHash >> (32 - 2)) + m_uiRtmpTimeout.GetHashCode();
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsFolder))
                {
                    iHash = (iHash << 2 | iHash >> (32 - 2)) + m_szHlsFolder?.GetHashCode() ?? 0;
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsDuration))
                {
                    iHash = (iHash << 2 | iHash >> (32 - 2)) + m_uiHlsDuration.GetHashCode();
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsCount))
                {
                    iHash = (iHash << 2 | iHash >> (32 - 2)) + m_uiHlsCount.GetHashCode();
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsMaster))
                {
                    iHash = (iHash << 2 | iHash >> (32 - 2)) + m_szHlsMaster?.GetHashCode() ?? 0;
                }

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                // Appends one labelled part per set flag; with no flags set, only the flags value
                // is shown.
                var szStr = string.Format($"Active Params = {m_uiActiveParams}");

                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bRtmpTimeout))
                {
                    szStr += $", RTMP timeout = {m_uiRtmpTimeout}";
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsFolder))
                {
                    szStr += ", HLS folder = " + m_szHlsFolder;
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsDuration))
                {
                    szStr += $", HLS duration = {m_uiHlsDuration}";
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsCount))
                {
                    szStr += $", HLS count = {m_uiHlsCount}";
                }
                if (m_uiActiveParams.HasFlag(NetServerExActiveParams.m_bHlsMaster))
                {
                    szStr += ", HLS master playlist name = " + m_szHlsMaster;
                }

                return szStr;
            }
        }

        /// <summary>
        /// Parameters for the file-writing module: output directory, base name, date format, file
        /// format, maximum time and flags, all compared and hashed without conditions.
        /// </summary>
        public struct Xmsl_WriteFileParam
        {
            public Xmsl_ModuleParamHdr m_oParamHdr;
            public Xmsl_Size m_oFrameSize;
            public Xmsl_PixelFormat m_oPixFmt;
            /// <summary>
            /// Directory marshaled as a fixed 120-element inline buffer; longer strings are
            /// truncated.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 120)]
            public string m_szDir;
            /// <summary>
            /// Base name marshaled as a fixed 20-element inline buffer; longer strings are
            /// truncated.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 20)]
            public string m_szBaseName;
            public Xmsl_DateFormat m_eDateFormat;
            public Xmsl_VideoFileFormat m_eFileFormat;
            /// <summary>
            /// Maximum time in seconds, which ToString prints with an "s" suffix.
            /// </summary>
            public uint m_uiMaxTimeSecs;
            public WriteFileParamFlags m_oFlags;

            public static bool operator ==(Xmsl_WriteFileParam value1, Xmsl_WriteFileParam value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_WriteFileParam value1, Xmsl_WriteFileParam value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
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

                var oValue = (Xmsl_WriteFileParam)obj;

                // Every field takes part, each through its own Equals or string ==; the && chain
                // stops at the first mismatch.
                return m_oParamHdr.Equals(oValue.m_oParamHdr) &&
                    m_oFrameSize.Equals(oValue.m_oFrameSize) &&
                    m_oPixFmt.Equals(oValue.m_oPixFmt) &&
                    m_szDir == oValue.m_szDir &&
                    m_szBaseName == oValue.m_szBaseName &&
                    m_eDateFormat.Equals(oValue.m_eDateFormat) &&
                    m_eFileFormat.Equals(oValue.m_eFileFormat) &&
                    m_uiMaxTimeSecs.Equals(oValue.m_uiMaxTimeSecs) &&
                    m_oFlags.Equals(oValue.m_oFlags);
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // The same nine fields are hashed in declaration order, each added after a
                // shift-and-OR step.
                var iHash = m_oParamHdr.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFrameSize.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oPixFmt.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_szDir.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_szBaseName.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_eDateFormat.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_eFileFormat.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiMaxTimeSecs.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFlags.GetHashCode();

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                var szStr = string.Format(CultureInfo.InvariantCulture,
                    "Header = [{0}], Frame size = {1}, Pixel format = {2}, File directory = '{3}', Base name = '{4}', Date format = {5}, File format = {6}, Max time = {7}s, Flags= {8}",
                    m_oParamHdr, m_oFrameSize, m_oPixFmt, m_szDir, m_szBaseName, m_eDateFormat, m_eFileFormat, m_uiMaxTimeSecs, m_oFlags);

                return szStr;
            }
        }

        /// <summary>
        /// Parameters for an external video source: header, frame size, a packed pixel-format and
        /// color-space int, frame rate, and a next-buffer callback with its user-data pointer.
        /// </summary>
        public struct Xmsl_ExternalParam
        {
            public Xmsl_ModuleParamHdr m_oParamHdr;
            public Xmsl_Size m_oFrameSize;
            /// <summary>
            /// Pixel format and color space packed into one int; ToString splits it with
            /// ExtractPixelFormatAndColorSpaceFromCombined.
            /// </summary>
            public int m_oPixelFormatAndColorSpace;
            public Xmsl_FrameRate m_oFrameRate;
            /// <summary>
            /// Equals and GetHashCode leave this callback field out, so two values that differ only
            /// in their callbacks compare equal.
            /// </summary>
            public Xmsl_NextBufferCb m_pfnNextBufferCb;
            /// <summary>
            /// Compared by address in Equals and left out of GetHashCode.
            /// </summary>
            public IntPtr m_pvUserDataCb;

            //-------------------------------------------------------------------
            public static bool operator ==(Xmsl_ExternalParam value1, Xmsl_ExternalParam value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_ExternalParam value1, Xmsl_ExternalParam value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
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

                var oValue = (Xmsl_ExternalParam)obj;

                // Equality uses the header, the packed format int, size, rate and the user-data
                // pointer.
                return m_oParamHdr.Equals(oValue.m_oParamHdr) &&
                    m_oPixelFormatAndColorSpace.Equals(oValue.m_oPixelFormatAndColorSpace) &&
                    m_oFrameSize.Equals(oValue.m_oFrameSize) &&
                    m_oFrameRate.Equals(oValue.m_oFrameRate) &&
                    m_pvUserDataCb.Equals(oValue.m_pvUserDataCb);
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Hashes four of the fields Equals compares; hashing a subset still keeps equal
                // values hashing alike.
                int iHash = m_oParamHdr.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFrameSize.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oPixelFormatAndColorSpace.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFrameRate.GetHashCode();

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                // Unpacks the combined int so the log shows pixel format and color space
                // separately; the out variables have member-style names but are plain locals.
                ExtractPixelFormatAndColorSpaceFromCombined(m_oPixelFormatAndColorSpace, out Xmsl_PixelFormat m_oPixelFormat, out Xmsl_ColorSpace m_oColorSpace);
                
                var szStr = string.Format(CultureInfo.InvariantCulture,
                    $"Header = [{m_oParamHdr}], Frame size = {m_oFrameSize}, Pixel format = {m_oPixelFormat}, Color Space = {m_oColorSpace}, Frame rate = {m_oFrameRate}");

                return szStr;
            }
        }

        /// <summary>
        /// Extension flags for the external source. Equals and the hash use the whole flags value,
        /// while ToString reports only m_bDirectAccess.
        /// </summary>
        public struct Xmsl_ExternalParamEx
        {
            public ExternalParamExActiveParams m_uiActiveParams;

            public static bool operator ==(Xmsl_ExternalParamEx value1, Xmsl_ExternalParamEx value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_ExternalParamEx value1, Xmsl_ExternalParamEx value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
            public override bool Equals(object obj)
            {
                // Accepts only a boxed Xmsl_ExternalParamEx and forwards it to the typed overload.
                return obj != null && 
                       obj.GetType() == typeof(Xmsl_ExternalParamEx) &&
                       Equals((Xmsl_ExternalParamEx)obj);
            }

            /// <summary>
            /// Typed overload, compares the flag values with the enum == operator and needs no
            /// boxing.
            /// </summary>
            public bool Equals(Xmsl_ExternalParamEx other)
            {
                return this.m_uiActiveParams == other.m_uiActiveParams;
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                int iHash = m_uiActiveParams.GetHashCode();
                
                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                // Shows whether m_bDirectAccess is set; other flags are not shown.
                var szStr =
                    $"m_bDirectAccess={m_uiActiveParams.HasFlag(ExternalParamExActiveParams.m_bDirectAccess)}";

                return szStr;
            }
        }

        /// <summary>
        /// Describes a frame buffer for direct access: a user-data pointer, the buffer address, the
        /// frame size and the buffer pitch in bytes.
        /// </summary>
        public struct Xmsl_BufferDirectAccess
        {
            public IntPtr m_pvUserData;
            public IntPtr m_puiFrameBuffer;
            public Xmsl_Size m_oFrameSize;
            public uint m_uiBufferPitchBytes;

            //-------------------------------------------------------------------
            public static bool operator ==(Xmsl_BufferDirectAccess value1, Xmsl_BufferDirectAccess value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_BufferDirectAccess value1, Xmsl_BufferDirectAccess value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
            public override bool Equals(object obj)
            {
                // Same null and exact-type guard as the other structs, followed by the typed
                // overload.
                return obj != null &&
                       obj.GetType() == GetType() &&
                       Equals((Xmsl_BufferDirectAccess)obj);
            }

            public bool Equals(Xmsl_BufferDirectAccess other)
            {
                // Pointers compare by address, so two descriptors of the same buffer with
                // different user data are not equal; the frame size uses the Xmsl_Size ==
                // operator.
                return m_pvUserData.Equals(other.m_pvUserData) && 
                       m_puiFrameBuffer.Equals(other.m_puiFrameBuffer) && 
                       m_oFrameSize == other.m_oFrameSize && 
                       m_uiBufferPitchBytes == other.m_uiBufferPitchBytes;
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Feeds the four fields into Utils.HashCodeBuilder, seeded with 0, in the order
                // Equals compares them; the builder converts to int on return.
                var hashCodeBuilder = new Utils.HashCodeBuilder(0);

                hashCodeBuilder.Add(m_pvUserData);
                hashCodeBuilder.Add(m_puiFrameBuffer);
                hashCodeBuilder.Add(m_oFrameSize);
                hashCodeBuilder.Add(m_uiBufferPitchBytes);

                return hashCodeBuilder;
            }

            public override string ToString()
            {
                // Labels match the field names; IntPtr values print as decimal numbers.
                var szStr = 
                    $"m_pvUserData = {m_pvUserData}, " +
                    $"m_puiFrameBuffer={m_puiFrameBuffer}, " +
                    $"m_oFrameSize={m_oFrameSize}, " +
                    $"m_uiBufferPitchBytes={m_uiBufferPitchBytes}";

                return szStr;
            }
        }

        /// <summary>
        /// Parameters for an external audio source: header, audio format, samples per buffer, and a
        /// next-buffer callback with its user-data pointer.
        /// </summary>
        public struct Xmsl_ExternalAudioParam
        {
            public Xmsl_ModuleParamHdr m_oParamHdr;
            public Xmsl_AudioFormat m_eAudioFormat;
            public uint m_uiSamplesPerBuffer;
            public Xmsl_NextBufferCb m_pfnNextBufferCb;
            public IntPtr m_pvUserDataCb;

            public static bool operator ==(Xmsl_ExternalAudioParam value1, Xmsl_ExternalAudioParam value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_ExternalAudioParam value1, Xmsl_ExternalAudioParam value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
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

                var oValue = (Xmsl_ExternalAudioParam)obj;

                // Unlike Xmsl_ExternalParam, the callback field takes part here, compared with ==,
                // together with the user-data pointer.
                return m_oParamHdr.Equals(oValue.m_oParamHdr) &&
                    m_eAudioFormat.Equals(oValue.m_eAudioFormat) &&
                    m_uiSamplesPerBuffer.Equals(oValue.m_uiSamplesPerBuffer) &&
                    m_pfnNextBufferCb == oValue.m_pfnNextBufferCb &&
                    m_pvUserDataCb.Equals(oValue.m_pvUserDataCb);
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Hashes all five fields that Equals compares.
                int iHash = m_oParamHdr.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_eAudioFormat.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_uiSamplesPerBuffer.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_pfnNextBufferCb.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_pvUserDataCb.GetHashCode();

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                // The callback and the user-data pointer are left out of the log text.
                var szStr = string.Format(CultureInfo.InvariantCulture,
                    $"Header = [{m_oParamHdr}], Audio Format = {m_eAudioFormat}, Sample Per Buffer = {m_uiSamplesPerBuffer}");

                return szStr;
            }
        }
        
        /// <summary>
        /// Compositor settings: header, output frame size, pixel format, frame rate and background
        /// color.
        /// </summary>
        public struct Xmsl_CompositorParam
        {
            public Xmsl_ModuleParamHdr m_oParamHdr;
            public Xmsl_Size m_oFrameSize;
            public Xmsl_PixelFormat m_oPixFmt;
            public Xmsl_FrameRate m_oFrameRate;
            public Xmsl_ArgbPixel m_oBkColor;

            //-------------------------------------------------------------------
            public static bool operator ==(Xmsl_CompositorParam value1, Xmsl_CompositorParam value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_CompositorParam value1, Xmsl_CompositorParam value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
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

                var oValue = (Xmsl_CompositorParam)obj;

                // All five fields take part; comparing them out of declaration order does not
                // change the result.
                return m_oParamHdr.Equals(oValue.m_oParamHdr) &&
                    m_oBkColor.Equals(oValue.m_oBkColor) &&
                    m_oPixFmt.Equals(oValue.m_oPixFmt) &&
                    m_oFrameRate.Equals(oValue.m_oFrameRate) &&
                    m_oFrameSize.Equals(oValue.m_oFrameSize);
            }

            //---------------------------------------------------------------------
            public override int GetHashCode()
            {
                // Hashes the same five fields in the order Equals compares them.
                int iHash = m_oParamHdr.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oBkColor.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oPixFmt.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFrameRate.GetHashCode();
                iHash = ((iHash << 2) | (iHash >> (32 - 2))) + m_oFrameSize.GetHashCode();

                return iHash;
            }

            //---------------------------------------------------------------------
            public override string ToString()
            {
                var szStr = string.Format(CultureInfo.InvariantCulture,
                    $"Header = [{m_oParamHdr}], Frame size = {m_oFrameSize}, Pixel format = {m_oPixFmt}, Frame rate = {m_oFrameRate}, Background color = {m_oBkColor}");

                return szStr;
            }
        }

        public partial struct Xmsl_CompositorExLowLatency
        {
            /// <summary>
            /// Number of slices; Equals compares this field alone.
            /// </summary>
            public uint m_uiSliceCount;

            //-------------------------------------------------------------------
            public static bool operator ==(Xmsl_CompositorExLowLatency value1, Xmsl_CompositorExLowLatency value2)
            {
                return value1.Equals(value2);
            }
            //-------------------------------------------------------------------
            public static bool operator !=(Xmsl_CompositorExLowLatency value1, Xmsl_CompositorExLowLatency value2)
            {
                return !(value1 == value2);
            }
            //-------------------------------------------------------------------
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

                var oValue = (Xmsl_CompositorExLowLatency)obj;

                return m_uiSliceCount.Equals(oValue.m_uiSliceCount);
            }
        }
    }
}
