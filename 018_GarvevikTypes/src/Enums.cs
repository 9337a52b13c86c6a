namespace Garvevik.Types
{
    /// <summary>
    /// Outcome of a device or web service call. Every success name is 0, so IsSuccess holds for
    /// each of them.
    /// </summary>
    public enum ResultValue
    {
        Success = 0,
        Ok = Success,
        DeviceNoError = Success,

        Failure = 1,
        Fail = Failure,
        Failed = Failure,
        General = Failure,

        LowLevelError = 2,
        ExceptionRaised = 3,

        DeviceErrorInternalBoardError = 4,
        ErrorInternalComponent = DeviceErrorInternalBoardError,

        ErrorInvalidParamReceived = 5,

        Busy = 6,
        ErrorBusy = Busy,

        NoData = 7,
        FailNoData = NoData,

        NotFound = 8,

        WebServiceNotReady = 9,
        ErrorNoService = WebServiceNotReady,
        RemotingError = WebServiceNotReady,

        RemotingServicesFailure = 10,
        ErrorNoRemoting = RemotingServicesFailure,
        RemotingTimeOut = RemotingServicesFailure,
    }

    /// <summary>
    /// The part of the device or web service a result comes from.
    /// </summary>
    public enum ResultSource
    {
        Uninitialized = 0,
        Device,
        Settings,
        Configuration,
        InternalState,
        ApiParameterValidation,
        AmxDuetApiHandling,
        VideoCapture,
        VideoCaptureEdid,
        AudioCapture,
        Capture,
        Encoding,
        EncodingRecording,
        EncoderVideoOut,
        VideoOutPassThroughMode,
        VideoDisplay,
        VideoDisplay2,
        DefaultBitmap,
        Multicast,
        Rtsp,
        NetworkPorts,
        SerialPort,
        StreamStart,
        StreamStop,
        Track,
        WebService,
        DECODERWEBSERVICE,
        GarvevikEncoderWebService,
        FILEUPLOAD,
    }

    /// <summary>
    /// Error of the board library, as LowLevelResult carries it. Every success name is 0.
    /// </summary>
    public enum LowLevelErrorCode
    {
        Success = 0,
        OK = Success,
        None = Success,

        Fail,
        FailBadParameter,
        FailNotSupported,
        FailMissingResource,
        FailInvalidOperation,
        FailNotImplemented,
        FailNotEnoughMemory,
        ConnectionImpossible,
        GStreamerErrorOccurred,
        FailAlreadyDecoding,
        FailInvalidCroppingParameters,
        FailOversizedVideoFrames,
        FailExceedMaxFrameRate,
        FailExceedMaxPixelRate,
        RecordingPathInvalid,
        RecordingNoWritePermissions,
        RecordingStorageFull,
        RecordNotEnoughSpaceAvailable,
        InvalidParamReceived,
    }

    public enum DeviceType
    {
        Unknown = 0,
        UnknownDevice = Unknown,
        Encoder = 1,
        ENC = Encoder,
        Decoder = 2,
        kDecoder = Decoder,
    }

    /// <summary>
    /// Boot partition, as the board's DevicePartition.
    /// </summary>
    public enum PartitionSelect
    {
        Normal = 0,
        FirmwareUpdate = 1,
    }

    /// <summary>
    /// Decoding stream. The numbers are the ones the settings model writes: 0 is no stream, the
    /// first stream is 1.
    /// </summary>
    public enum DecodeStreamId
    {
        DECODE_STREAM_NONE = 0,
        DECODE_STREAM_0 = 1,
        DECODE_STREAM_1 = 2,
        DECODE_STREAM_2 = 3,
        DECODE_STREAM_3 = 4,
        DECODE_STREAM_4 = 5,
        DECODE_STREAM_5 = 6,
        DECODE_STREAM_6 = 7,
        DECODE_STREAM_7 = 8,
        DECODE_STREAM_8 = 9,

        DecodeStream1 = DECODE_STREAM_0,
        DecodeStream2 = DECODE_STREAM_1,
        DecodeStream3 = DECODE_STREAM_2,
        DecodeStream4 = DECODE_STREAM_3,
        DecodeStream5 = DECODE_STREAM_4,
        DecodeStream6 = DECODE_STREAM_5,
        DecodeStream7 = DECODE_STREAM_6,
        DecodeStream8 = DECODE_STREAM_7,
        DecodeStream9 = DECODE_STREAM_8,

        Stream1 = DECODE_STREAM_0,
    }

    public enum StreamAction
    {
        StartStream = 0,
        Start = StartStream,
        STREAM_ACTION_START = StartStream,

        StopStream = 1,
        Stop = StopStream,
        STREAM_ACTION_STOP = StopStream,

        PauseStream = 2,
        STREAM_ACTION_PAUSE = PauseStream,
        Refresh = PauseStream,

        Unknown = -1,
    }

    public enum StreamingProtocol
    {
        Udp = 0,
        Multicast = Udp,
        Tcp = 1,
        Unicast = Tcp,
    }

    public enum DecoderState
    {
        Undefined = 0,
        Stopped,
        Starting,
        Connecting,
        Started,
        Decoding,
        Stopping,
    }

    public enum EncoderState
    {
        Closed = 0,
        Opened,
        Starting,
        Started,
        Running,
        Recording,
        Stopping,
    }

    public enum AudioInPort
    {
        AudioEmbedded = 0,
        Hdmi = AudioEmbedded,
        Line1 = AudioEmbedded,
        AudioAnalog = 1,
        Analog = AudioAnalog,
        Line2 = AudioAnalog,
        AudioAes = 2,
        None = -1,
    }

    public enum AudioBitrate
    {
        AudioBitrate64k = 0,
        Bitrate96 = AudioBitrate64k,
        Bitrate96K = AudioBitrate64k,
        AudioBitrate128k = 1,
        Bitrate128 = AudioBitrate128k,
        Bitrate128K = AudioBitrate128k,
        AudioBitrate192k = 2,
        Bitrate192 = AudioBitrate192k,
        Bitrate192K = AudioBitrate192k,
        AudioBitrate256k = 3,
        Bitrate256 = AudioBitrate256k,
        Bitrate256K = AudioBitrate256k,
    }

    public enum AudioSamplingRate
    {
        AudioSamplingRate32k = 0,
        SR32 = AudioSamplingRate32k,
        SamplingRate32000Hz = AudioSamplingRate32k,
        AudioSamplingRate44k = 1,
        SR44 = AudioSamplingRate44k,
        SamplingRate44100Hz = AudioSamplingRate44k,
        AudioSamplingRate48k = 2,
        SR48 = AudioSamplingRate48k,
        SamplingRate48000Hz = AudioSamplingRate48k,
    }

    /// <summary>
    /// Capture frame rate divider, by position: 0 keeps every frame.
    /// </summary>
    public enum CaptureFpsDivider
    {
        CaptureFpsDividerOff = 0,
        None = CaptureFpsDividerOff,
        Div1 = CaptureFpsDividerOff,
        CaptureFpsDivider1 = 1,
        Divider2 = CaptureFpsDivider1,
        Div2 = CaptureFpsDivider1,
        CaptureFpsDivider2 = 2,
        Divider3 = CaptureFpsDivider2,
        Div3 = CaptureFpsDivider2,
        CaptureFpsDivider3 = 3,
        Divider4 = CaptureFpsDivider3,
        Div5 = CaptureFpsDivider3,
        CaptureFpsDivider4 = 4,
        Divider5 = CaptureFpsDivider4,
        Div6 = CaptureFpsDivider4,
        CaptureFpsDivider5 = 5,
        Divider6 = CaptureFpsDivider5,
        Div10 = CaptureFpsDivider5,
        CaptureFpsDivider6 = 6,
        Divider7 = CaptureFpsDivider6,
        Div15 = CaptureFpsDivider6,
        CaptureFpsDivider7 = 7,
        Divider8 = CaptureFpsDivider7,
        Div30 = CaptureFpsDivider7,
    }

    public enum FrameSizeOrigin
    {
        FrameSizeNative = 0,
        Input = FrameSizeNative,
        Capture = FrameSizeNative,
        Same = FrameSizeNative,
        FrameSizeSelect = 1,
        Manual = FrameSizeSelect,
        UserDefined = FrameSizeSelect,
        Defined = FrameSizeSelect,
    }

    public enum EncodingPreset
    {
        AudioVideoGood = 0,
        LowLatency = AudioVideoGood,
        LowComplexity = AudioVideoGood,
        AudioVideoBest = 1,
        BetterQuality = AudioVideoBest,
        HighQuality = AudioVideoBest,
    }

    public enum HdmiSignalPath
    {
        Hdmi_Out1_Or_Out2 = 0,
        Primary = Hdmi_Out1_Or_Out2,
        Encoding = Hdmi_Out1_Or_Out2,
        Hdmi_In2_To_Out2 = 1,
        SecondaryLoopThrough = Hdmi_In2_To_Out2,
        PassThrough = Hdmi_In2_To_Out2,
    }

    public enum DisplayModeOrigin
    {
        FromEdid = 0,
        Undefined = FromEdid,
        Preferred = FromEdid,
        Custom = 1,
        Supported = Custom,
    }

    public enum DisplayScaling
    {
        KeepAspectRatio = 0,
        Undefined = KeepAspectRatio,
        Original = KeepAspectRatio,
        Stretch = 1,
        EdgeToEdge = Stretch,
        KeepAspectRatioCropToFit = 2,
        Centered = KeepAspectRatioCropToFit,
        Clip = KeepAspectRatioCropToFit,
    }

    public enum NetworkPort
    {
        Network1 = 0,
    }

    public enum NetworkDuplex
    {
        Unknown = 0,
        Half,
        Full,
    }

    public enum NetworkLinkConfiguration
    {
        Undefined = 0,
        Automatic = Undefined,
        Auto = Undefined,
        TenT = 1,
        Half = TenT,
        HundredT = 2,
        Full = HundredT,
    }

    /// <summary>
    /// Time zones in the order the settings model numbers them, 0 to 89.
    /// </summary>
    public enum DeviceTimeZone
    {
        ConferenceServer = 0,
        DateLineWest,
        Samoa,
        Hawaii,
        Alaska,
        Tijuana,
        Pacific,
        Arizona,
        Mountain,
        Chihuahua,
        CentralAmerica,
        Central,
        Mexico,
        Canada,
        SaskatchewanIndiana,
        Bogota,
        Montreal,
        Eastern,
        IndianaEast,
        Caracas,
        Georgetown,
        AtlanticTimeCanada,
        LaPaz,
        Santiago,
        Newfoundland,
        BrasiliaAmericas,
        BuenosAires,
        Greenland,
        MidAtlantic,
        AzoresIslands,
        CapeVerdeIslands,
        GreenwichMeanTime,
        Lisbon,
        London,
        Monrovia,
        ClNAmericasW,
        CRomeBerlin,
        Prague,
        Paris,
        Brussels,
        RomeParis,
        SarajevoSkopje,
        WestCentralAfrica,
        Amsterdam,
        Zurich,
        NAfricBeirut,
        Athens,
        Bucharest,
        W,
        CapeTown,
        Cairo,
        Helsinki,
        Vilnius,
        Riga,
        Odessa,
        Eastern_EST,
        Transbaikal,
        Tehran,
        MowscwStPetersburgVolgograd,
        Baku,
        Abu_Dhabi,
        Kabul,
        Karachi,
        IndiaSriLanka,
        Kathmandu,
        Dhaka,
        Yangon,
        Novosibirsk,
        Bangkok,
        NorthernChina,
        Singapore,
        Perth,
        KuaLumpur,
        Irkutsk,
        Seoul,
        Osaka_SapporoTokyo,
        Yakutsk,
        Brisbane,
        Vladivostok,
        GuamPortMoresby,
        Hobart_Canberra_Melbourne,
        Magadan,
        Solomon,
        Fiji_Marshall,
        Auckland,
        Wellington,
        Coordinated,
        Chatham,
        Kiritimati,
        Other,
    }

    public enum UserRole
    {
        Nobody = 0,
        Anonymous = Nobody,
        User = 1,
        Default = User,
        Operator = 2,
        Admin = 3,
        FactoryProgrammer = 4,
    }

    /// <summary>
    /// The value is the baud rate itself; it is passed to remote-serial as is.
    /// </summary>
    public enum RS232BaudRate
    {
        Undefined = 0,
        RS232_BAUD__INVALID = Undefined,
        b75 = 75,
        RS232_BAUD_75 = b75,
        b110 = 110,
        RS232_BAUD_110 = b110,
        b300 = 300,
        RS232_BAUD_300 = b300,
        b1200 = 1200,
        RS232_BAUD_1200 = b1200,
        b2400 = 2400,
        RS232_BAUD_2400 = b2400,
        b4800 = 4800,
        RS232_BAUD_4800 = b4800,
        b9600 = 9600,
        RS232_BAUD_9600 = b9600,
        b19200 = 19200,
        RS232_BAUD_19200 = b19200,
        b38400 = 38400,
        RS232_BAUD_38400 = b38400,
        b57600 = 57600,
        RS232_BAUD_57600 = b57600,
        b115200 = 115200,
        RS232_BAUD_115200 = b115200,
        Baud115200 = b115200,
    }

    public enum RS232ParityCheck
    {
        Undefined = 0,
        RS232_PCHK_INVALID = Undefined,
        UseNone = Undefined,
        Odd = 1,
        RS232_PCHK_ODD = Odd,
        Even = 2,
        RS232_PCHK_EVEN = Even,
    }

    /// <summary>
    /// The value is the number of data bits; it is passed to remote-serial as is.
    /// </summary>
    public enum RS232DataBitCount
    {
        Undefined = 0,
        RS232_DBIT_INVALID = Undefined,
        b5 = 5,
        RS232_DBIT_5 = b5,
        b6 = 6,
        RS232_DBIT_6 = b6,
        b7 = 7,
        RS232_DBIT_7 = b7,
        b8 = 8,
        RS232_DBIT_8 = b8,
        Use8 = b8,
    }

    /// <summary>
    /// The value is the number of stop bits; it is passed to remote-serial as is.
    /// </summary>
    public enum RS232StopBitCount
    {
        Undefined = 0,
        RS232_SBIT_INVALID = Undefined,
        b1 = 1,
        RS232_SBIT_1 = b1,
        Use1 = b1,
        b2 = 2,
        RS232_SBIT_2 = b2,
    }

    public enum RS232FlowControl
    {
        None = 0,
        RS232_FLCTL_INVALID = None,
        UseNone = None,
        Hardware = 1,
        RS232_FLCTL_RTSCTS = Hardware,
    }

    public enum RS232Mode
    {
        RS232_INVALID = 0,
        NotSpecified = RS232_INVALID,
        Unknown = RS232_INVALID,
        Port1 = RS232_INVALID,
        RS232_LOCAL = 1,
        Port2 = RS232_LOCAL,
        RS232_TCPIP = 2,
        Control = RS232_TCPIP,
        Custom = RS232_TCPIP,
    }

    public enum RS232TcpMode
    {
        RS232_TCP_MODE_INVALID = 0,
        NotSpecified = RS232_TCP_MODE_INVALID,
        Unknown = RS232_TCP_MODE_INVALID,
        RS232_TCP_MODE_CLIENT = 1,
        ClientOnly = RS232_TCP_MODE_CLIENT,
        RS232_TCP_MODE_SERVER = 2,
        ServerOnly = RS232_TCP_MODE_SERVER,
        Server = RS232_TCP_MODE_SERVER,
        Transparent = 3,
    }
}
