/*
 * Declares the enums, flag sets, structs and callback delegates that carry values between managed
 * code and the native media library. Flag enums are combined with bitwise OR into masks, while
 * plain enums carry one choice. The structs and delegates fix the memory layout and calling
 * convention used across the interop boundary. PixelFormatExtensions switches on the
 * Xmsl_PixelFormat numbers, so renumbering or adding a member reaches beyond this file.
 */
namespace ValvoRo.Device.QUALETRO.Native
{
    public partial class NativeMethods
    {
        /// <summary>
        /// Getters and setters come in pairs, and each Set value is its Get value plus one; e.g.
        /// GetAutoRestartBehaviorState is 29 and SetAutoRestartBehaviorState is 30.
        /// </summary>
        public enum LBoardCustomCallID : int
        {
            GetWakeOnLanEnableState = 25,
            SetWakeOnLanEnableState = 26,
            GetPowerDownButtonEnableState = 27,
            SetPowerDownButtonEnableState = 28,
            GetAutoRestartBehaviorState = 29,
            SetAutoRestartBehaviorState = 30,
        }
        /// <summary>
        /// Twelve single-bit flags in a uint, from 1 (bit 0) to 2048 (bit 11); a value of 8 | 256 =
        /// 264 has bIsMemoryInitialized and bIsEncoderCapable set, and each bit is tested with
        /// HasFlag or a bitwise AND.
        /// </summary>
        [System.Flags()]
        public enum LBoardInfoFlags : uint
        {
            bIsSystemProcessorOnBoard = 1,
            bIsSystemProcessorOnPrimaryBus = 2,
            bIsExternalProcessorAvailable = 4,
            bIsMemoryInitialized = 8,
            bIsAllVPEEnabled = 16,
            bIsAllVPCEnabled = 32,
            bIsSubFieldEnabled = 64,
            bIsMemoryInterleaveDualMode = 128,
            bIsEncoderCapable = 256,
            bIsRgbYuvFullRangeConversion = 512,
            bIsHdcpEnabled = 1024,
            bIsHdcpCapable = 2048,
        }
        /// <summary>
        /// In the HDMI, DP, SDI, USB and SATA families, the family base has its low four bits clear
        /// and its versions count up from base + 1. Clearing those bits therefore maps a version to
        /// its family: HDMI_20 is 44, and 44 &amp; ~15 is 32, HDMI; USB_31 is 16388, which gives
        /// 16384, USB. NONE is 0 and OTHER is 65535.
        /// </summary>
        public enum LBoard_ConnectorType : int
        {
            NONE = 0,
            VGA = 1,
            DVI = 16,
            HDMI = 32,
            HDMI_10 = 33,
            HDMI_11 = 34,
            HDMI_12 = 35,
            HDMI_12A = 36,
            HDMI_13 = 37,
            HDMI_13A = 38,
            HDMI_13B = 39,
            HDMI_13B1 = 40,
            HDMI_13C = 41,
            HDMI_14 = 42,
            HDMI_14A = 43,
            HDMI_20 = 44,
            DP = 48,
            DP_11 = 49,
            DP_12 = 50,
            DP_13 = 51,
            SDI = 64,
            SDI_HD = 65,
            SDI_DUAL_HD = 66,
            SDI_3G = 67,
            SDI_6G = 68,
            SDI_12G = 69,
            TRS = 1024,
            RJ45 = 1536,
            USB = 16384,
            USB_1 = 16385,
            USB_2 = 16386,
            USB_3 = 16387,
            USB_31 = 16388,
            SATA = 20480,
            SATA_I = 20481,
            SATA_II = 20482,
            SATA_III = 20483,
            OTHER = 65535,
        }
        /// <summary>
        /// Structs use sequential layout by default, so the field order and widths here set the
        /// native offsets. Each ByValTStr name is a fixed 64-character inline buffer, ANSI by
        /// default for structs. A longer managed string is cut to 63 characters plus the terminator
        /// when it is copied to native memory.
        /// </summary>
        public struct LBoard_Info
        {
            public uint uiSize;
            public ushort ui16DevID;
            public ushort ui16VendorID;
            public uint uiSubSystemID;
            public uint uiAsicRev;
            public uint uiPcbRev;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szProductName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szSerialNumber;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szPcbNumber;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szFirmwareVersion;
            /// <summary>
            /// Backed by uint, so this field takes four bytes, like the uint fields around it.
            /// </summary>
            public LBoardInfoFlags boardInfoFlags;
            public uint uiLocalMemorySize;
            public uint uiSystemMemorySize;
            public uint uiMaxApertureSize;
            public ulong uiMemAddress;
            public ulong uiRegAddress;
            public uint uiBusNumber;
            public uint uiDeviceNumber;
            public uint uiFunctionNumber;
            public uint uiSlotNumber;
            public uint uiChipCount;
            public uint uiChipIndex;
            public LBoard_Date oPInSReleaseDate;
            /// <summary>
            /// Two ushort fields in a row; together they fill four bytes before the trailing uint
            /// limits.
            /// </summary>
            public ushort uiPCIeLinkWidth;
            public ushort uiPCIeLinkSpeed;
            public uint uiEncoderLimit;
            public uint uiDecoderLimit;
        }
        /// <summary>
        /// Zero is OK and both named failures are negative: INVALID_PARAM is -2 and FAIL is -1. Any
        /// other number the native side returns has no name here and prints as the bare number.
        /// </summary>
        public enum LStatus : int
        {
            INVALID_PARAM = -2,
            FAIL = -1,
            OK = 0,
        }
        /// <summary>
        /// Audio link parameter mask; its m_bSyncGroupId is 2, while the video mask uses 1024 for
        /// the same name, so a value cast from one enum to the other means different bits.
        /// </summary>
        [System.Flags()]
        public enum ModLinkAudioActiveParams : int
        {
            m_bEncodingParam = 1,
            m_bSyncGroupId = 2,
            m_bLowLatencyVout = 4,
            m_bBypassEncoding = 8,
            m_bChannelMap = 16,
            m_bDstActiveTracks = 32,
        }
        /// <summary>
        /// One bit per member, from 1 up to 262144 (bit 18). The named alias m_bDisplayFlags has
        /// the same value as m_bSyncGroupId, 1024, so testing either name tests the same bit.
        /// </summary>
        [System.Flags()]
        public enum ModLinkVideoActiveParams : int
        {
            m_bSrcRect = 1,
            m_bDstRect = 2,
            m_bClipRect = 4,
            m_bScaleType = 8,
            m_bFpsDivisor = 16,
            m_bTransparency = 32,
            m_bPivot = 64,
            m_bFlip = 128,
            m_bH264Encoding = 256,
            m_bZOrder = 512,
            m_bSyncGroupId = 1024,
            m_bProcAmp = 2048,
            m_bSrcTransparency = 4096,
            m_bColorKey = 8192,
            m_bLowLatency = 16384,
            m_bNoTransitOutOnDisconnect = 32768,
            m_bMaster = 65536,
            m_bTimeSource = 131072,
            /// <summary>
            /// The link leaves the sync group of its destination: its frames do not hold back the
            /// group.
            /// </summary>
            m_bStopSyncGroup = 262144,
            /// <summary>
            /// The parameters of a link into a display: its sync group.
            /// </summary>
            m_bDisplayFlags = m_bSyncGroupId,
        }
        /// <summary>
        /// The low three bits sit at 1, 2 and 4, and the rest run from 65536 (bit 16) up to 8388608
        /// (bit 23), so bits 3 to 15 are unused.
        /// </summary>
        [System.Flags()]
        public enum NetChannelClientOptions : int
        {
            m_bEnableMaQoS = 1,
            m_bGetLatencyStat = 2,
            m_bNoStreaming = 4,
            m_bSrtMode = 65536,
            m_bSourceFilter = 131072,
            m_bLongUrl = 262144,
            m_bParseTimeoutMsec = 524288,
            m_bNetLibrary = 1048576,
            m_bUseNetChannel = 2097152,
            m_bForceRtcpInterval = 4194304,
            /// <summary>
            /// The SRT connection is not configured again by the client (caller and rendezvous
            /// modes).
            /// </summary>
            m_bSrtSkipConfigure = 8388608,
        }
        /// <summary>
        /// Shares some names with the client options but not always their bits: m_bSrtMode is 65536
        /// in both, while m_bNetLibrary is 131072 here and 1048576 on the client. Each side's mask
        /// has to be built from its own enum.
        /// </summary>
        [System.Flags()]
        public enum NetChannelServerOptions : int
        {
            m_bEnableMaQoS = 1,
            m_bEnableSecureNetwork = 2,
            m_bNoStreaming = 4,
            m_bNoAvEncryption = 8,
            m_bSrtMode = 65536,
            m_bNetLibrary = 131072,
        }
        /// <summary>
        /// Four disable bits; 15 (1 | 2 | 4 | 8) sets all of them.
        /// </summary>
        [System.Flags()]
        public enum NetClientExActiveParams : int
        {
            m_bDisableAudioStream = 1,
            m_bDisableVideoStream = 2,
            m_bDisableAudioDecoding = 4,
            m_bDisableVideoDecoding = 8,
        }
        /// <summary>
        /// The four HLS entries occupy 8, 16, 32 and 64, so 120 selects all of them together.
        /// </summary>
        [System.Flags()]
        public enum NetServerExActiveParams : int
        {
            m_bGetLatencyStat = 1,
            m_bMulticastOnly = 2,
            m_bRtmpTimeout = 4,
            m_bHlsFolder = 8,
            m_bHlsDuration = 16,
            m_bHlsCount = 32,
            m_bHlsMaster = 64,
        }
        /// <summary>
        /// Three bits; m_bDisableAudio | m_bDisableVideo is 3.
        /// </summary>
        [System.Flags()]
        public enum ReadFileExActiveParams : int
        {
            m_bDisableAudio = 1,
            m_bDisableVideo = 2,
            m_bNotRealTime = 4,
        }
        /// <summary>
        /// Unlike the masks around it, this enum has no Flags attribute, but its values are
        /// distinct single bits and still combine with OR. m_bDisableVin | m_bDisableAin is 6, and
        /// its ToString gives "6" rather than the member names.
        /// </summary>
        public enum SessionActiveParams : int
        {
            m_bEventCallback = 1,
            m_bDisableVin = 2,
            m_bDisableAin = 4,
            m_bDisableVout = 8,
            m_bDisableAout = 16,
            m_bNoHdcpCheck = 32,
        }
        /// <summary>
        /// m_bAll is 31, the OR of the five bits 1 through 16; a bit added later is not part of
        /// m_bAll unless m_bAll is raised to match.
        /// </summary>
        [System.Flags()]
        public enum VideoContentInfoActiveParams : int
        {
            m_bVideoPresent = 1,
            m_bMode = 2,
            m_bPixelFormat = 4,
            m_bEncrypted = 8,
            m_bLowLatency = 16,
            m_bAll = 31,
        }
        /// <summary>
        /// Seventeen distinct bits, from 1 (bit 0) to 65536 (bit 16).
        /// </summary>
        [System.Flags()]
        public enum VideoEncodingActiveParams : int
        {
            m_bTargetBitRate = 1,
            m_bGop = 2,
            m_bRateCtl = 4,
            m_bProfile = 8,
            m_bLossless = 16,
            m_bCbr = 32,
            m_bMaxBitRate = 64,
            m_bDoubleSlices = 128,
            m_bForceSingleSlice = 256,
            m_bMaxLatency = 512,
            m_bUseAuxEncoder = 1024,
            m_bDisableForceIdr = 2048,
            m_bDisableAdaptativeScalingList = 4096,
            m_bForceCavlc = 8192,
            m_bMinimumLevel = 16384,
            m_bAvoidNetBlocking = 32768,
            m_bSynchronizeForceIdr = 65536,
        }
        /// <summary>
        /// Six single-bit flags; a write with both video and audio is m_bEnableVideo |
        /// m_bEnableAudio = 3.
        /// </summary>
        [System.Flags()]
        public enum WriteFileParamFlags : int
        {
            m_bEnableVideo = 1,
            m_bEnableAudio = 2,
            m_bFragmentedMP4 = 4,
            m_bFMP4EmptyMOOV = 8,
            m_bFMP4NonBlocking = 16,
            m_uiAtomsVersion = 32,
        }
        [System.Flags()]
        public enum XWindowActiveParam : int
        {
            m_bWindowRect = 1,
            m_bForceCtrlQOverflow = 2,
        }
        /// <summary>
        /// Named AAC choices start at 0 and -1 marks Unknown; the quality level and stream format
        /// enums below follow the same scheme.
        /// </summary>
        public enum Xmsl_AacProfile : int
        {
            XmslAacProfile_Lc = 0,
            XmslAacProfile_Hev1 = 1,
            XmslAacProfile_Hev2 = 2,
            XmslAacProfile_Unknown = -1,
        }
        public enum Xmsl_AacQualityLevel : int
        {
            XmslAacQualityLevel_0 = 0,
            XmslAacQualityLevel_1 = 1,
            XmslAacQualityLevel_2 = 2,
            XmslAacQualityLevel_Unknown = -1,
        }
        public enum Xmsl_AacStreamFormat : int
        {
            XmslAacStreamFormat_Raw = 0,
            XmslAacStreamFormat_Adts = 1,
            XmslAacStreamFormat_Unknown = -1,
        }
        /// <summary>
        /// None is 0, and each of the eleven formats is its own bit from 1 to 1024. A value such as
        /// 8 | 16 = 24 therefore lists 44100 Hz and 48000 Hz stereo together.
        /// </summary>
        [System.Flags()]
        public enum Xmsl_AudioFormat : int
        {
            XmslAudioFormat_None = 0,
            XmslAudioFormat_16BitStereo22050Hz = 1,
            XmslAudioFormat_16BitStereo24000Hz = 2,
            XmslAudioFormat_16BitStereo32000Hz = 4,
            XmslAudioFormat_16BitStereo44100Hz = 8,
            XmslAudioFormat_16BitStereo48000Hz = 16,
            XmslAudioFormat_16BitStereo88200Hz = 32,
            XmslAudioFormat_16BitStereo96000Hz = 64,
            XmslAudioFormat_16BitStereo176400Hz = 128,
            XmslAudioFormat_16BitStereo192000Hz = 256,
            XmslAudioFormat_16Bit8Ch48000Hz = 512,
            XmslAudioFormat_16Bit16Ch48000Hz = 1024,
        }
        public enum Xmsl_AudioGlitchType : int
        {
            XmslAudioGlitch_Xrun = 0,
            XmslAudioGlitch_SamplesDropped = 1,
        }
        public enum Xmsl_AudioIoType : int
        {
            XmslAudioIoType_Digital = 0,
            XmslAudioIoType_Analog = 1,
        }
        public enum Xmsl_Charmap : int
        {
            XmslCharmap_MicrosoftUnicode = 0,
            XmslCharmap_AppleUnicodeVer20 = 1,
        }
        public enum Xmsl_ColorKeyOperation : int
        {
            XmslColKeyOp_Normal = 0,
            XmslColKeyOp_Opaque = 1,
            XmslColKeyOp_Invisible = 2,
        }
        public enum Xmsl_ColorSpace : int
        {
            XmslColSpace_Bt709 = 0,
            XmslColSpace_Bt709FullRange = 1,
        }
        public enum Xmsl_DateFormat : int
        {
            XmslDateFmt_None = 0,
            XmslDateFmt_Base = 1,
            XmslDateFmt_CSharp = 2,
        }
        /// <summary>
        /// Each level's number is the level times 100: level 4.1 is 410 and 5.2 is 520, and 1b sits
        /// at 101, between 1 and 1.1. Ordering by number follows level order, and Invalid is -1,
        /// below them all.
        /// </summary>
        public enum Xmsl_EncodeLevel : int
        {
            XmslEncLevel_1 = 100,
            XmslEncLevel_1b = 101,
            XmslEncLevel_1_1 = 110,
            XmslEncLevel_1_2 = 120,
            XmslEncLevel_1_3 = 130,
            XmslEncLevel_2 = 200,
            XmslEncLevel_2_1 = 210,
            XmslEncLevel_2_2 = 220,
            XmslEncLevel_3 = 300,
            XmslEncLevel_3_1 = 310,
            XmslEncLevel_3_2 = 320,
            XmslEncLevel_4 = 400,
            XmslEncLevel_4_1 = 410,
            XmslEncLevel_4_2 = 420,
            XmslEncLevel_5 = 500,
            XmslEncLevel_5_1 = 510,
            XmslEncLevel_5_2 = 520,
            XmslEncLevel_Invalid = -1,
        }
        public enum Xmsl_EncodeMode : int
        {
            XmslEncMode_Manual = 0,
            XmslEncMode_RateCtlLowLatency = 1,
            XmslEncMode_RateCtlDesktop = 2,
            XmslEncMode_RateCtlHiQuality = 3,
        }
        public enum Xmsl_EncodeProfile : int
        {
            XmslEncProfile_Baseline = 0,
            XmslEncProfile_Main = 1,
            XmslEncProfile_High = 2,
            XmslEncProfile_High10 = 3,
            XmslEncProfile_High422 = 4,
            XmslEncProfile_High444 = 5,
            XmslEncProfile_Cavlc444Intra = 6,
        }
        /// <summary>
        /// Event identifiers run without gaps from 0 to 40; each one arrives as the eEventID
        /// argument of Xmsl_EventNotifyCb.
        /// </summary>
        public enum Xmsl_Event : int
        {
            XmslEvent_StoppedOnFailure = 0,
            XmslEvent_StoppedOnEos = 1,
            XmslEvent_NetServerReady = 2,
            XmslEvent_WrFileClosed = 3,
            XmslEvent_VideoInModeChanged = 4,
            XmslEvent_EndTransitIn = 5,
            XmslEvent_EndTransitOut = 6,
            XmslEvent_NetClientSkipFrame = 7,
            XmslEvent_AudioInModeChanged = 8,
            XmslEvent_LatencyStat = 9,
            XmslEvent_WrFileOpened = 10,
            XmslEvent_ButtonStateChanged = 11,
            XmslEvent_LcdScrollLooped = 12,
            XmslEvent_EncQpMaxSaturated = 13,
            XmslEvent_MonitorHotPlugDetected = 14,
            XmslEvent_NewContentKey = 15,
            XmslEvent_AudioGlitch = 16,
            XmslEvent_FrameSkipped = 17,
            XmslEvent_FileFragmentSkipped = 18,
            XmslEvent_NewContentKeyIPv6 = 19,
            XmslEvent_InvalidateContentKey = 20,
            XmslEvent_UserMessage = 21,
            XmslEvent_FirstFrameReady = 22,
            XmslEvent_SelectUsbFocus = 23,
            XmslEvent_ReceiveUsbHotkey = 24,
            XmslEvent_UsbHostConnected = 25,
            XmslEvent_VinCableDetected = 26,
            XmslEvent_AnalogAoutCableDetected = 27,
            XmslEvent_NetServerReadyLongUrl = 28,
            XmslEvent_NetClientInvalidConfig = 29,
            XmslEvent_CannotSyncWithGroup = 30,
            XmslEvent_CanSyncWithGroup = 31,
            XmslEvent_VoutBlanked = 32,
            XmslEvent_VoutUnblanked = 33,
            XmslEvent_UsbDigitizerTouched = 34,
            XmslEvent_FrameRateModeration = 35,
            XmslEvent_PassthroughMode = 36,
            XmslEvent_TooManyUsbDevices = 37,
            XmslEvent_NetClientConnected = 38,
            XmslEvent_NetClientConnectFailed = 39,
            XmslEvent_NetClientDisconnected = 40,
        }
        /// <summary>
        /// Native code calls this back with the cdecl convention. The managed delegate passed for
        /// it must stay referenced for as long as native code may call it. The garbage collector
        /// does not see native references, so it could otherwise collect the delegate and leave
        /// native code calling a freed thunk.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void Xmsl_EventNotifyCb(System.IntPtr hSession, Xmsl_Event eEventID, System.IntPtr poEventData, System.IntPtr pvUserData);
        /// <summary>
        /// Not a Flags enum, yet BothAxis is 3, exactly Horizontal 1 | Vertical 2.
        /// </summary>
        public enum Xmsl_Flip : int
        {
            XmslFlip_None = 0,
            XmslFlip_Horizontal = 1,
            XmslFlip_Vertical = 2,
            XmslFlip_BothAxis = 3,
        }
        /// <summary>
        /// BoldItalic is 3, the OR of Bold 1 and Italic 2.
        /// </summary>
        public enum Xmsl_FontStyle : int
        {
            XmslFontStyle_Regular = 0,
            XmslFontStyle_Bold = 1,
            XmslFontStyle_Italic = 2,
            XmslFontStyle_BoldItalic = 3,
        }
        public enum Xmsl_ImageFileFormat : int
        {
            XmslImgFmt_PNG = 0,
            XmslImgFmt_JPEG = 1,
            XmslImgFmt_Unknown = -1,
        }
        public enum Xmsl_IoInfoType : int
        {
            XmslIoInfoType_AudioIn = 0,
            XmslIoInfoType_AudioOut = 1,
        }
        public enum Xmsl_MediaType : int
        {
            XmslMediaType_Audio = 0,
            XmslMediaType_Video = 1,
        }
        /// <summary>
        /// Holds only the media type, marshaled as a four-byte int because Xmsl_MediaType is
        /// int-backed.
        /// </summary>
        public struct Xmsl_ModLinkParamHdr
        {
            public Xmsl_MediaType m_eType;
        }
        /// <summary>
        /// Source, destination and compositor kinds are interleaved in the numbering; e.g.
        /// Compositor 8 sits between Dst_External 7 and Src_External 9. A module's role therefore
        /// cannot be told from a numeric range.
        /// </summary>
        public enum Xmsl_ModuleType : int
        {
            Src_Capture = 0,
            Src_NetClient = 1,
            Src_ReadFile = 2,
            Src_Drawing = 3,
            Dst_Display = 4,
            Dst_NetServer = 5,
            Dst_WriteFile = 6,
            Dst_External = 7,
            Compositor = 8,
            Src_External = 9,
            Src_AudioCapture = 10,
            Dst_AudioPlayback = 11,
            Dst_XWindow = 12,
            Src_XDisplay = 13,
            Src_ExternalAudio = 14,
            Dst_ExternalAudio = 15,
        }
        public enum Xmsl_NetLibrary : int
        {
            XmslNetLib_Default = 0,
            XmslNetLib_Private = 1,
        }
        public enum Xmsl_NetProtocol : int
        {
            XmslProtocol_Rtsp = 0,
            XmslProtocol_Rtmp = 1,
            XmslProtocol_Rtp = 2,
            XmslProtocol_Ts = 3,
            XmslProtocol_RtspNetChannel = 4,
            XmslProtocol_RtpNetChannel = 5,
            XmslProtocol_Hls = 6,
            XmslProtocol_TsNetChannel = 7,
        }
        /// <summary>
        /// Also cdecl. UnmanagedType.Bool makes bEos cross as a four-byte Win32 BOOL, with zero for
        /// false. puiTsUsec arrives as a raw pointer, so the value behind it is read or written
        /// through Marshal or unsafe code.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate System.IntPtr Xmsl_NextBufferCb(System.IntPtr pvUserData, System.IntPtr hBuffer, System.IntPtr puiTsUsec, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool bEos);
        /// <summary>
        /// Each member's value equals its rotation in degrees; e.g. XmslPivot_270 is 270.
        /// </summary>
        public enum Xmsl_Pivot : int
        {
            XmslPivot_None = 0,
            XmslPivot_90 = 90,
            XmslPivot_180 = 180,
            XmslPivot_270 = 270,
        }
        /// <summary>
        /// Unknown and XmslPixFmt_Unknown are both -1, so they are one value under two names. The
        /// named formats run from 0 to 17 with no gaps, and PixelFormatExtensions throws for any
        /// number that has no name here.
        /// </summary>
        public enum Xmsl_PixelFormat : int
        {
            Unknown = -1,
            XmslPixFmt_YUV420_8 = 0,
            XmslPixFmt_YUV422_8 = 1,
            XmslPixFmt_YUV444_8 = 2,
            XmslPixFmt_YUV420_10 = 3,
            XmslPixFmt_YUV422_10 = 4,
            XmslPixFmt_YUV444_10 = 5,
            XmslPixFmt_ARGB_8 = 6,
            XmslPixFmt_ARGB_10 = 7,
            XmslPixFmt_YUV400_8 = 8,
            XmslPixFmt_YUV400_10 = 9,
            XmslPixFmt_YUV444_8_2_Planes = 10,
            XmslPixFmt_YUV444_10_2_Planes = 11,
            XmslPixFmt_YUV422_8_1_Plane = 12,
            XmslPixFmt_AYUV444_8_1_Plane = 13,
            XmslPixFmt_RGB_8_3_Planes = 14,
            XmslPixFmt_RGB_10_3_Planes = 15,
            XmslPixFmt_ABGR_8 = 16,
            XmslPixFmt_YUV422_10_Full = 17,
            XmslPixFmt_Unknown = -1,
        }
        public enum Xmsl_PowerState : int
        {
            XmslPowerState_On = 0,
            XmslPowerState_Blanked = 1,
            XmslPowerState_Standby = 2,
            XmslPowerState_Suspend = 3,
            XmslPowerState_Off = 4,
            XmslPowerState_Unknown = -1,
        }
        public enum Xmsl_ScaleType : int
        {
            XmslScType_NoScCorner = 0,
            XmslScType_NoScCenter = 1,
            XmslScType_Fit = 2,
            XmslScType_Fill = 3,
            XmslScType_LetterBox = 4,
            /// <summary>
            /// Keeps the aspect ratio and fills the whole destination, cropping what goes past it.
            /// </summary>
            XmslScType_CropAndFillMore = 5,
        }
        public enum Xmsl_SrtMode : int
        {
            XmslSrtMode_None = 0,
            XmslSrtMode_Listener = 1,
            XmslSrtMode_Caller = 2,
            XmslSrtMode_Rendezvous = 3,
        }
        public enum Xmsl_SubDeviceType : int
        {
            XmslSubDevType_Invalid = 0,
            XmslSubDevType_Sv2Chip = 1,
            XmslSubDevType_Fpga = 2,
            XmslSubDevType_Unknown = 3,
        }
        /// <summary>
        /// ANDing an id with XmslUserIoType_Mask (64512) gives its Xmsl_UserIoType, and the low
        /// bits give its index within that type. E.g. Button3 is 2051, and 2051 &amp; 64512 = 2048,
        /// Button, with remainder 3; ButtonBackLight is 1030, which gives 1024, Led.
        /// </summary>
        public enum Xmsl_UserIoId : int
        {
            XmslUserIoId_Undefined = 0,
            XmslUserIoId_ButtonLed0 = 1024,
            XmslUserIoId_ButtonLed1 = 1025,
            XmslUserIoId_ButtonLed2 = 1026,
            XmslUserIoId_ButtonLed3 = 1027,
            XmslUserIoId_ButtonLed4 = 1028,
            XmslUserIoId_ButtonLed5 = 1029,
            XmslUserIoId_ButtonBackLight = 1030,
            XmslUserIoId_Button0 = 2048,
            XmslUserIoId_Button1 = 2049,
            XmslUserIoId_Button2 = 2050,
            XmslUserIoId_Button3 = 2051,
            XmslUserIoId_Button4 = 2052,
            XmslUserIoId_Button5 = 2053,
            XmslUserIoId_Lcd0 = 3072,
        }
        /// <summary>
        /// The mask 64512 keeps bits 10 to 15, and Led 1024, Button 2048 and Lcd 3072 each lie
        /// within those bits.
        /// </summary>
        public enum Xmsl_UserIoType : int
        {
            XmslUserIoType_Undefined = 0,
            XmslUserIoType_Led = 1024,
            XmslUserIoType_Button = 2048,
            XmslUserIoType_Lcd = 3072,
            XmslUserIoType_Mask = 64512,
        }
        /// <summary>
        /// Pack = 1 fixes a four-byte layout with no padding: m_uiBuild at offsets 0 and 1,
        /// m_uiMinor at 2 and m_uiMajor at 3. Read as a little-endian uint, version 2.5 build 100
        /// is 0x02050064.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct Xmsl_Version
        {
            public ushort m_uiBuild;
            public byte m_uiMinor;
            public byte m_uiMajor;
        }
        /// <summary>
        /// Unknown is -1, outside the file formats, which start with RAW at 0.
        /// </summary>
        public enum Xmsl_VideoFileFormat : int
        {
            Unknown = -1,
            XmslVidFileFmt_RAW = 0,
            XmslVidFileFmt_MP4 = 1,
            XmslVidFileFmt_MOV = 2,
        }
        /// <summary>
        /// Effects are numbered 0 to 30 without gaps, with None at 0.
        /// </summary>
        public enum Xmsl_VideoTransitEffect : int
        {
            XmslVte_None = 0,
            XmslVte_Fade = 1,
            XmslVte_SlideRight = 2,
            XmslVte_SlideLeft = 3,
            XmslVte_SlideUp = 4,
            XmslVte_SlideDown = 5,
            XmslVte_SlideRightUp = 6,
            XmslVte_SlideRightDown = 7,
            XmslVte_SlideLeftUp = 8,
            XmslVte_SlideLeftDown = 9,
            XmslVte_WipeRight = 10,
            XmslVte_WipeLeft = 11,
            XmslVte_WipeUp = 12,
            XmslVte_WipeDown = 13,
            XmslVte_WipeRightUp = 14,
            XmslVte_WipeRightDown = 15,
            XmslVte_WipeLeftUp = 16,
            XmslVte_WipeLeftDown = 17,
            XmslVte_WipeCenterIn = 18,
            XmslVte_WipeCenterOut = 19,
            XmslVte_WipeSplitHorz = 20,
            XmslVte_WipeSplitVert = 21,
            XmslVte_WipeSplitCenter = 22,
            XmslVte_WipeMergeHorz = 23,
            XmslVte_WipeMergeVert = 24,
            XmslVte_WipeMergeCenter = 25,
            XmslVte_ZoomCenter = 26,
            XmslVte_ZoomRightUp = 27,
            XmslVte_ZoomRightDown = 28,
            XmslVte_ZoomLeftUp = 29,
            XmslVte_ZoomLeftDown = 30,
        }
        /// <summary>
        /// Extended effects 1 to 3, with None at 0.
        /// </summary>
        public enum Xmsl_VideoTransitEffectExt : int
        {
            XmslVteExt_None = 0,
            XmslVteExt_WipeMulti2 = 1,
            XmslVteExt_WipeMulti3 = 2,
            XmslVteExt_WipeMulti4 = 3,
        }
        public enum Xmsl_VoutType : int
        {
            XmslVoutType_Display = 0,
            XmslVoutType_VinPasstrough = 1,
            XmslVoutType_OnBoard = 2,
        }
    }
}
