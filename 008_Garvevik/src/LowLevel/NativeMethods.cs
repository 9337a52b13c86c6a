/*
 * Declares the managed entry points into two native shared libraries: libGarvevik.so for capture,
 * encoding, decoding, playback and output control, and libGarvevikNativeNetworkInfo.so for
 * interface address lookup. The signatures set a call order: a Create call fills a handle through
 * its ref IntPtr, the matching Get*BaseHandle turns it into the base handle that the shared
 * Fenrirel_* calls take, and the matching Destroy takes the original handle. Results come back as
 * GarvevikTypes.ReturnCode, except for the handle getters, the debug setup and the two network
 * lookups. The [In], [In, Out], ref and out marks decide which structs and arrays the marshaler
 * copies back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvevik.LowLevel
{
    /// <summary>
    /// Holds no fields and no managed logic. Every member is an extern binding, so checking
    /// handles, buffer sizes and return codes is left to callers.
    /// </summary>
    public static class NativeMethods
    {
        #region External functions

        /// <summary>
        /// The Get*BaseHandle functions turn an encoder, decoder or player handle into the base
        /// handle that the shared Fenrirel_* functions take.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_GetBaseHandle", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FenrirelEnc_GetBaseHandle(IntPtr hEncodeServer);

        /// <summary>
        /// The returned value is a separate IntPtr. The FenrirelDec_* imports below still take the
        /// original client handle, so a caller keeps both handles.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_GetBaseHandle", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FenrirelDec_GetBaseHandle(IntPtr hDecodeClient);

        /// <summary>
        /// FenrirelPlayer_Start, Pause, Resume, Stop and GetStatistics take the original player
        /// handle. Shared calls such as Fenrirel_GetAudioVolume take the value returned here.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_GetBaseHandle", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FenrirelPlayer_GetBaseHandle(IntPtr hLocalPlayer);

        /// <summary>
        /// Takes no handle, so no Create call is needed before it can be called. UnmanagedType.Bool
        /// sends bLogToFile as a 4-byte integer, 1 for true and 0 for false, not as a single byte.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_ConfigDebugOutput", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Fenrirel_ConfigDebugOutput(
            [MarshalAs(UnmanagedType.U4)] UInt32 uiFenrirelLibDbgLvl,
            [MarshalAs(UnmanagedType.Bool)] bool bLogToFile,
            [MarshalAs(UnmanagedType.U4)] UInt32 flHdVpssDbgLvl,
            [MarshalAs(UnmanagedType.U4)] UInt32 flHdVicpDbgLvl,
            [MarshalAs(UnmanagedType.U4)] UInt32 flDspDbgLvl);

        /// <summary>
        /// edidBuffer crosses as a pointer to its first byte with no length attached, so bufferSize
        /// is the only bound the native side sees. For example, with a 256-byte array a caller
        /// passes 256. [In, Out] makes the native writes visible in edidBuffer after the call, and
        /// outBufferSize carries back the count the native side reports.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetMonitorEdid", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetMonitorEdid(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, [MarshalAs(UnmanagedType.U4)] UInt32 bufferSize,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] edidBuffer, [MarshalAs(UnmanagedType.U4)] out UInt32 outBufferSize);

        #region Fenrirel_GetVideoParam
        /// <summary>
        /// The seven overloads in this region all bind one native Fenrirel_GetVideoParam with the
        /// same six-slot shape and differ only in which slots are typed. An IntPtr slot is passed
        /// unchanged as whatever raw pointer the caller supplies. ref structs are copied in and
        /// back out. This overload reads decoding and display parameters.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, IntPtr encodingParam, ref GarvevikTypes.DecodingParam decodingParam,
            [In, Out]GarvevikTypes.DisplayParam[] displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Decoding only. The display slot is a plain IntPtr here, so no DisplayParam array is
        /// marshaled.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, IntPtr encodingParam, ref GarvevikTypes.DecodingParam decodingParam,
            IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Reads capture, encoding and display together. Because the display array is [In, Out],
        /// the entries the native side fills are copied back into the caller's elements.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, ref GarvevikTypes.CaptureParam captureParam, ref GarvevikTypes.EncodingParam encodingParam,
            IntPtr decodingParam, [In, Out]GarvevikTypes.DisplayParam[] displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Capture only. The other four data slots are raw pointers chosen by the caller.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, ref GarvevikTypes.CaptureParam captureParam, IntPtr encodingParam, IntPtr decodingParam,
            IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Encoding only. The EncodingParam passed by ref is updated in place when the call
        /// returns.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, ref GarvevikTypes.EncodingParam encodingParam,
            IntPtr decodingParam, IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Reads capture and encoding in one call, with display left as a raw pointer.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, ref GarvevikTypes.CaptureParam captureParam, ref GarvevikTypes.EncodingParam encodingParam,
            IntPtr decodingParam, IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Display only. No element count travels with displayParam, so the native side gets only
        /// the address of the first element.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, IntPtr encodingParam, IntPtr decodingParam,
            [In, Out]GarvevikTypes.DisplayParam[] displayParam, IntPtr mcEncodingParam);
        #endregion

        #region Fenrirel_SetVideoParam
        /// <summary>
        /// Same pattern as Fenrirel_GetVideoParam: one native entry point, with an overload for each set
        /// of parameters given. Display arrays are marked [In] only, so changes the native side
        /// makes are not copied back.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, ref GarvevikTypes.CaptureParam captureParam, ref GarvevikTypes.EncodingParam encodingParam,
            IntPtr decodingParam, [In]GarvevikTypes.DisplayParam[] displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Even in these setters, ref structs are marshaled in and out, so any change the native
        /// side makes to decodingParam shows up in the caller's variable. Only the [In] display
        /// array is one-way.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, IntPtr encodingParam, ref GarvevikTypes.DecodingParam decodingParam,
            [In]GarvevikTypes.DisplayParam[] displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Sets decoding parameters alone. The display slot is a raw pointer here rather than an
        /// array.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, IntPtr encodingParam, ref GarvevikTypes.DecodingParam decodingParam,
            IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Sets display parameters alone. The array is copied to native memory and nothing is
        /// copied back.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, IntPtr encodingParam, IntPtr decodingParam,
            [In]GarvevikTypes.DisplayParam[] displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Sets encoding parameters alone, with every other slot left as a raw pointer.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, IntPtr captureParam, ref GarvevikTypes.EncodingParam encodingParam,
            IntPtr decodingParam, IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Sets capture parameters alone.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, ref GarvevikTypes.CaptureParam captureParam, IntPtr encodingParam,
            IntPtr decodingParam, IntPtr displayParam, IntPtr mcEncodingParam);

        /// <summary>
        /// Sets capture and encoding together without touching the display slot.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetVideoParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetVideoParam(
            IntPtr baseHandle, ref GarvevikTypes.CaptureParam captureParam, ref GarvevikTypes.EncodingParam encodingParam,
            IntPtr decodingParam, IntPtr displayParam, IntPtr mcEncodingParam);
        #endregion

        #region Fenrirel_GetAudioParam
        /// <summary>
        /// Reads capture and playback audio parameters together. Nothing gives the playback array a
        /// count, so its length is whatever the caller allocated.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetAudioParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetAudioParam(
            IntPtr baseHandle, ref GarvevikTypes.AudioCaptureParam audioCaptureParameter,
            [In, Out]GarvevikTypes.AudioPlaybackParam[] audioPlaybackParameters);

        /// <summary>
        /// Playback only. The capture slot becomes a raw pointer the caller supplies.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetAudioParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetAudioParam(
            IntPtr baseHandle, IntPtr audioCaptureParameter,
            [In, Out]GarvevikTypes.AudioPlaybackParam[] audioPlaybackParameters);

        /// <summary>
        /// Capture only. The playback slot becomes a raw pointer.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetAudioParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetAudioParam(
            IntPtr baseHandle, ref GarvevikTypes.AudioCaptureParam audioCaptureParameter, IntPtr audioPlaybackParameters);
        #endregion

        #region Fenrirel_SetAudioParam
        /// <summary>
        /// Writes both groups. The playback array is [In] only, so native changes to it are not
        /// copied back, while the ref capture struct is still copied back.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetAudioParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetAudioParam(
            IntPtr baseHandle, ref GarvevikTypes.AudioCaptureParam audioCaptureParameter,
            [In]GarvevikTypes.AudioPlaybackParam[] audioPlaybackParameters);

        /// <summary>
        /// Writes capture audio settings alone.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetAudioParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetAudioParam(
            IntPtr baseHandle, ref GarvevikTypes.AudioCaptureParam audioCaptureParameter, IntPtr audioPlaybackParameters);

        /// <summary>
        /// Writes playback audio settings alone. The capture slot is a raw pointer.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetAudioParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetAudioParam(
            IntPtr baseHandle, IntPtr audioCaptureParameter, [In]GarvevikTypes.AudioPlaybackParam[] audioPlaybackParameters);
        #endregion

        /// <summary>
        /// Reads the picture adjustment of one output port. The ref struct is copied in before the
        /// call and back out after it.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetProcAmp", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetProcAmp(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, ref GarvevikTypes.Procamp procamp);

        /// <summary>
        /// Because procAmp is ref rather than [In], whatever the native side leaves in the struct
        /// replaces the caller's copy.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetProcAmp", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetProcAmp(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, ref GarvevikTypes.Procamp procAmp);

        /// <summary>
        /// volume is out, so the marshaler passes a pointer to a 32-bit slot and does not send the
        /// current value in.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetAudioVolume", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetAudioVolume(
            IntPtr baseHandle, GarvevikTypes.AudioOutPort port, [MarshalAs(UnmanagedType.U4)] out UInt32 volume);

        /// <summary>
        /// Sends the volume as an unsigned 32-bit value. No range check happens on the managed
        /// side.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetAudioVolume", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetAudioVolume(
            IntPtr baseHandle, GarvevikTypes.AudioOutPort port, [MarshalAs(UnmanagedType.U4)] UInt32 volume);

        /// <summary>
        /// enable goes across as a 4-byte BOOL. The port picks which output is switched.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_EnableVideoOut", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_EnableVideoOut(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, [MarshalAs(UnmanagedType.Bool)] bool enable);

        /// <summary>
        /// nbOverlayPort is the only element count the native side receives. With a four-element
        /// overlayPort array, a caller passes 4.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetOverlayPortList", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetOverlayPortList(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, [MarshalAs(UnmanagedType.U4)] UInt32 nbOverlayPort,
            [In, Out]GarvevikTypes.OverlayPort[] overlayPort);

        /// <summary>
        /// Same count rule as the getter. The list is copied one way into native memory.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetOverlayPortList", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetOverlayPortList(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, [MarshalAs(UnmanagedType.U4)] UInt32 nbOverlayPort,
            [In]GarvevikTypes.OverlayPort[] overlayPortList);

        /// <summary>
        /// nbOverlay is out only, so the native side is never told how long overlay is. The caller
        /// sizes the array beforehand, and nbOverlay holds the count the native side returns.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetOverlayLayout", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetOverlayLayout(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, [MarshalAs(UnmanagedType.U4)] out UInt32 nbOverlay,
            [In, Out]GarvevikTypes.Overlay[] overlay);

        /// <summary>
        /// nbOverlay is passed in here and is the only length the native side has for the overlay
        /// array.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_SetOverlayLayout", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_SetOverlayLayout(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, [MarshalAs(UnmanagedType.U4)] UInt32 nbOverlay,
            [In]GarvevikTypes.Overlay[] overlay);

        /// <summary>
        /// Returns the figure through a pointer to a 32-bit slot. The managed side applies no units
        /// or scaling.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetBufferMemSizeAvail", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetBufferMemSizeAvail(
            IntPtr baseHandle, [MarshalAs(UnmanagedType.U4)] out UInt32 bufferMemSizeAvail);

        /// <summary>
        /// One call fills both the ref VideoParameters and the 4-byte BOOL enabled flag for the
        /// given port.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetCurrentVideoOutParameters", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetCurrentVideoOutParameters(
            IntPtr baseHandle, GarvevikTypes.VideoOutPort port, ref GarvevikTypes.VideoParameters videoParam,
            [MarshalAs(UnmanagedType.Bool)] out bool enabled);

        /// <summary>
        /// Takes no handle. Unlike FenrirelDec_Start, it sets neither BestFitMapping nor
        /// ThrowOnUnmappableChar, so marshaler defaults decide how characters outside the ANSI code
        /// page are converted in address.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_MonitorRtspAddress", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_MonitorRtspAddress(
            [MarshalAs(UnmanagedType.LPStr)] string address, ref GarvevikTypes.DecodingParam decodingParam,
            [MarshalAs(UnmanagedType.Bool)] out bool responding);

        /// <summary>
        /// sAddress is marshaled as an in/out ANSI buffer bounded by its Capacity, and the native
        /// text is copied back up to its first null. With BestFitMapping off and no
        /// ThrowOnUnmappableChar, unmappable characters in sInterfaceName are replaced rather than
        /// raising an exception.
        /// </summary>
        [DllImport("libGarvevikNativeNetworkInfo.so", EntryPoint = "GetIPv6Address", CharSet = CharSet.Ansi, BestFitMapping = false)]
        public static extern bool GetIPv6Address([MarshalAs(UnmanagedType.LPStr)] string sInterfaceName, StringBuilder sAddress);

        /// <summary>
        /// All three StringBuilders need enough capacity before the call, because no buffer lengths
        /// are passed. No CallingConvention is set here, so the platform default applies, unlike
        /// the Cdecl imports from libGarvevik.so.
        /// </summary>
        [DllImport("libGarvevikNativeNetworkInfo.so", EntryPoint = "GetIPv4NetworkInfo", CharSet = CharSet.Ansi, BestFitMapping = false)]
        public static extern bool GetIPv4NetworkInfo([MarshalAs(UnmanagedType.LPStr)] string sInterfaceName,
            StringBuilder sAddress, StringBuilder sBroadcastAddress, StringBuilder sSubnetMask);

        /// <summary>
        /// No count is passed with networkStatus, so the length the caller allocates is the only
        /// bound. [In, Out] copies the filled elements back.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetNetworkStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetNetworkStatus(
            IntPtr baseHandle, [In, Out]GarvevikTypes.NetworkStatus[] networkStatus);

        /// <summary>
        /// The delegate passed here is marshaled to a native function pointer, but the marshaler
        /// does not keep the delegate alive. If the native side keeps and calls the pointer later,
        /// the caller must hold a reference to the delegate until FenrirelDec_Destroy returns, or the
        /// garbage collector may collect it.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_Create(
            ref IntPtr decodeClientHandle, GarvevikTypes.StateChangeCB stateChangeCallback, IntPtr callbackData);

        /// <summary>
        /// Takes the handle written by FenrirelDec_Create, not the base handle from
        /// FenrirelDec_GetBaseHandle.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_Destroy", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_Destroy(IntPtr decodeClientHandle);

        /// <summary>
        /// out means StreamInfo is not copied in, only back. The DllImport CharSet applies to
        /// string parameters, and this import has none, so any text fields follow StreamInfo's own
        /// layout.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_GetStreamInfo", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false,
            ThrowOnUnmappableChar = true)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_GetStreamInfo(IntPtr decodeClientHandle, UInt32 streamIndex, out GarvevikTypes.StreamInfo streamInfo);

        /// <summary>
        /// With BestFitMapping off and ThrowOnUnmappableChar on, an address containing a character
        /// that has no ANSI mapping raises an exception before the native call, instead of arriving
        /// altered.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_Start", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false,
            ThrowOnUnmappableChar = true)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_Start(IntPtr decodeClientHandle, UInt32 streamIndex, [MarshalAs(UnmanagedType.LPStr)] string address, [MarshalAs(UnmanagedType.Bool)] bool waitCPUNotBusy);

        /// <summary>
        /// streamIndex selects the same stream that was passed to FenrirelDec_Start.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_Stop(IntPtr decodeClientHandle, UInt32 streamIndex);

        /// <summary>
        /// The ref struct is copied in and back, so fields the native side leaves untouched keep
        /// the caller's values.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_GetStatistics", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_GetStatistics(IntPtr decodeServerHandle, UInt32 streamIndex, 
            ref GarvevikTypes.DecodingStatistics decodingStats);

        /// <summary>
        /// The position struct is ref, so any native adjustment to it shows in the caller's copy.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelDec_SetWindowPos", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelDec_SetWindowPos(IntPtr decodeServerHandle, UInt32 streamIndex, 
            ref GarvevikTypes.DecodingWindowPos position);

        /// <summary>
        /// serverID is sent at creation. FenrirelEnc_Destroy below takes an EncodeServerID as well.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_Create(
            ref IntPtr encodeServerHandle, GarvevikTypes.StateChangeCB stateChangeCallback, IntPtr callbackData,
            GarvevikTypes.EncodeServerID serverID);

        /// <summary>
        /// The default is applied at the call site, so a caller that omits serverID sends
        /// SingleChannel whatever ID was used in FenrirelEnc_Create.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_Destroy", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_Destroy(
            IntPtr encodeServerHandle, GarvevikTypes.EncodeServerID serverID = GarvevikTypes.EncodeServerID.SingleChannel);

        /// <summary>
        /// This overload passes defaultPixmap as a raw pointer the caller supplies.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_Start", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_Start(IntPtr encodeServerHandle, IntPtr defaultPixmap, GarvevikTypes.EncodeChannelID channelID,
            [MarshalAs(UnmanagedType.Bool)] bool waitCPUNotBusy);

        /// <summary>
        /// Same entry point as the previous overload, but here the Pixmap struct is copied by value
        /// into the argument rather than referenced through a pointer.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_Start", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_Start(IntPtr encodeServerHandle, GarvevikTypes.Pixmap defaultPixmap, GarvevikTypes.EncodeChannelID channelID,
            [MarshalAs(UnmanagedType.Bool)] bool waitCPUNotBusy);

        /// <summary>
        /// minFileDuration goes across as an unsigned 32-bit value for the given channel. No unit
        /// is fixed on the managed side.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_Stop(IntPtr encodeServerHandle, GarvevikTypes.EncodeChannelID channelID,
            [MarshalAs(UnmanagedType.U4)] UInt32 minFileDuration);

        /// <summary>
        /// One call returns four results: two 4-byte BOOL presence flags through out pointers, and
        /// the video mode and audio parameters through ref structs copied in and back.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_GetCapturedSignalInfos", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_GetCapturedSignalInfos(IntPtr encodeServerHandle, GarvevikTypes.VideoInPort port,
            [MarshalAs(UnmanagedType.Bool)] out bool videoSignalPresent, ref GarvevikTypes.VideoMode videoMode,
			[MarshalAs(UnmanagedType.Bool)] out bool audioSignalPresent, ref GarvevikTypes.AudioCaptureParam audioParam);

        /// <summary>
        /// Same buffer contract as Fenrirel_GetMonitorEdid. bufferSize must be no larger than
        /// edidBuffer.Length, and outBufferSize holds the count written.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_GetInputEdid", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_GetInputEdid(IntPtr encodeServerHandle, GarvevikTypes.VideoInPort port,
            [MarshalAs(UnmanagedType.U4)] UInt32 bufferSize, [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] edidBuffer, 
            [MarshalAs(UnmanagedType.U4)] out UInt32 outBufferSize);

        /// <summary>
        /// bufferSize is the length the native side reads from edidBuffer, since the array crosses
        /// as a bare pointer. Although this sets data, the array is marked [In, Out], so native
        /// writes would also reach the caller.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_SetInputEdid", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_SetInputEdid(IntPtr encodeServerHandle, GarvevikTypes.VideoInPort port,
            [MarshalAs(UnmanagedType.U4)] UInt32 bufferSize, [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] edidBuffer);

        /// <summary>
        /// The default is applied at the call site, so omitting channelID sends
        /// EncodeChannelID.None.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_GetStatistics", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_GetStatistics(IntPtr encodeServerHandle,
            ref GarvevikTypes.EncodingStatistics encodingStats, GarvevikTypes.EncodeChannelID channelID = GarvevikTypes.EncodeChannelID.None);

        /// <summary>
        /// enable goes across as a 4-byte BOOL.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_SetPassThroughMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_SetPassThroughMode(IntPtr encodeServerHandle, [MarshalAs(UnmanagedType.Bool)] bool enable);

        /// <summary>
        /// The flag comes back through an out 4-byte BOOL, so its value before the call is never
        /// sent.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelEnc_GetPassThroughMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelEnc_GetPassThroughMode(IntPtr encodeServerHandle, [MarshalAs(UnmanagedType.Bool)] out bool enable);


        /// <summary>
        /// Both delegates must stay referenced by the caller until FenrirelPlayer_Destroy returns. The
        /// native library keeps only raw function pointers, which the garbage collector does not
        /// track.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_Create(ref IntPtr localPlayerHandle,
            GarvevikTypes.StateChangeCB stateChangeCallback, IntPtr stateCallbackData,
            GarvevikTypes.TrackEosCB trackEosCallback, IntPtr trackEosCallbackData);

        /// <summary>
        /// Takes the handle from FenrirelPlayer_Create, not the base handle derived from it.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_Destroy", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_Destroy(IntPtr localPlayerHandle);

        /// <summary>
        /// playerTrack is passed by reference and copied back. skipCurrent and flushQueue are
        /// separate 4-byte BOOLs, so all four true and false combinations can be sent.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_Start", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false,
            ThrowOnUnmappableChar = true)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_Start(IntPtr localPlayerHandle, ref GarvevikTypes.PlayerTrack playerTrack,
            [MarshalAs(UnmanagedType.Bool)] bool skipCurrent, [MarshalAs(UnmanagedType.Bool)] bool flushQueue);

        /// <summary>
        /// Acts on the player handle alone. Pause, Resume and Stop take no other arguments.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_Pause", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_Pause(IntPtr localPlayerHandle);

        /// <summary>
        /// Takes the same original player handle as FenrirelPlayer_Pause.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_Resume", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_Resume(IntPtr localPlayerHandle);

        /// <summary>
        /// Takes the original player handle, not the base handle.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_Stop(IntPtr localPlayerHandle);

        /// <summary>
        /// The ref struct is copied in and back, so the caller's initial field values reach the
        /// native side.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "FenrirelPlayer_GetStatistics", CallingConvention = CallingConvention.Cdecl)]
        public static extern GarvevikTypes.ReturnCode FenrirelPlayer_GetStatistics(IntPtr localPlayerHandle,
            ref GarvevikTypes.PlayerStatistics localPlayerStats);

        /// <summary>
        /// Takes no handle, so it can be called before any player exists. filePath follows the same
        /// ANSI rules as FenrirelDec_Start, and supportedFormats is out, so it is only copied back.
        /// </summary>
        [DllImport("libGarvevik.so", EntryPoint = "Fenrirel_GetFileFormatInfos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false,
            ThrowOnUnmappableChar = true)]
        public static extern GarvevikTypes.ReturnCode Fenrirel_GetFileFormatInfos([MarshalAs(UnmanagedType.LPStr)] string filePath, out GarvevikTypes.PlayerTrackType supportedFormats);

        #endregion
    }
}
