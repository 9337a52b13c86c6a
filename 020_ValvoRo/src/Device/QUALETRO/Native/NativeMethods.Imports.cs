using System;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming

namespace ValvoRo.Device.QUALETRO.Native
{
    /// <summary>
    /// Entry points of the JalriTia board SDK. Xmsl_* calls return a LowLevelReturnCode; the
    /// Liberatus layer calls (Liberatus_*, LBoard_*, LDeviceMemory_*, LH264_*) return an LStatus.
    /// </summary>
    public partial class NativeMethods
    {
        /// <summary>
        /// The SDK library file, looked up beside this assembly (see IsAvailable).
        /// </summary>
        private const string JalriTiaLibrary = "libJalriTia.so";

        #region Library, devices and sessions

        [DllImport(JalriTiaLibrary)]
        public static extern Xmsl_Version Xmsl_GetVersion();

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_SetMsgLogOptions(uint uiLogLevel, bool bLogToConsole);

        [DllImport(JalriTiaLibrary)]
        public static extern ulong Xmsl_GetMonotonicTimeUsec();

        [DllImport(JalriTiaLibrary)]
        public static extern uint Xmsl_GetDeviceCount();

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetDeviceInfo(uint uiDeviceIndex, ref Xmsl_DeviceInfo poDeviceInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetDeviceTemperature(uint uiDeviceIndex, uint uiThermometerId, out uint puiTemperature);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateSession(out IntPtr phSession, uint uiDeviceIndex, Xmsl_EventNotifyCb pfnEventNotifyCb, IntPtr pvUserData);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DestroySession(IntPtr hSession);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetRunningEngineLoad(IntPtr hSession, ref Xmsl_EngineLoad poEngineLoad);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetIoInfo(IntPtr hSession, uint uiPortIndex, ref Xmsl_IoInfo poIoInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetVinPassthroughInfo(IntPtr hSession, uint uiIndex, ref Xmsl_VinPassthroughInfo poPassthroughInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetMonitorInfoEx(IntPtr hSession, ref Xmsl_VoutId poVoutId, out Xmsl_MonitorInfoEx poMonitorInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetMonitorEdid(IntPtr hSession, ref Xmsl_VoutId poVoutId, bool bEdidOverride, uint uiEdidSize, byte[] pbyEdid);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetAudioVolume(IntPtr hSession, bool bInput, uint uiPortIndex, out Xmsl_AudioVolumeInfo poVolumeInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_SetAudioVolume(IntPtr hSession, bool bInput, uint uiPortIndex, uint uiVolume);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_MuteAudio(IntPtr hSession, bool bInput, uint uiPortIndex, bool bMute);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetXWindowScreenSize(uint uiDisplayIndex, uint uiScreenIndex, out Xmsl_Size poSize);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_SetXWindowScreenSize(uint uiDisplayIndex, uint uiScreenIndex, ref Xmsl_Size poSize);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetPictureFileSize(string szFilePath, out Xmsl_Size poSize);

        #endregion

        #region Modules

        // Xmsl_CreateModule reads the module type from the parameter header every parameter
        // structure starts with.

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_DrawingParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_NetClientParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_ReadFileParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_ExternalParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_WriteFileParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_NetServerParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_AudioCaptureParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_XWindowParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_XDisplayParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_CompositorParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_DisplayParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_CreateModule(IntPtr hSession, ref Xmsl_AudioPlaybackParam poParam, out IntPtr phModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DestroyModule(IntPtr hModule);

        /// <summary>
        /// poParamEx points to one of the Xmsl_*ParamExTyped structures; its module type must match
        /// the module's.
        /// </summary>
        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_SetModuleParamEx(IntPtr hModule, IntPtr poParamEx);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_StartSource(IntPtr hModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_StopSource(IntPtr hModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_PauseModule(IntPtr hModule, bool bPause);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetModuleStats(IntPtr hModule, out Xmsl_ModuleStats poStats);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetModuleStatsEx(IntPtr hModule, out Xmsl_ModuleStatsEx poVideoStats, out Xmsl_ModuleStatsEx poAudioStats);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetVideoFrameInfo(IntPtr hModule, out Xmsl_Size poFrameSize, out Xmsl_FrameRate poFrameRate, out Xmsl_PixelFormat pePixelFormat);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetDisplayVideoParameters(IntPtr hModule, out Xmsl_VideoParameters poVideoParameters);

        /// <summary>
        /// Gives the uiIndex-th video parameters the display can drive; FailEnumerationEnded past
        /// the last one.
        /// </summary>
        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_EnumDisplayVideoParameters(IntPtr hModule, uint uiIndex, out Xmsl_VideoParameters poVideoParameters);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetAudioParameters(IntPtr hModule, out Xmsl_AudioParameters poAudioParameters);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetAudioDecoderHistogram(IntPtr hModule, byte[] pbyAudioData);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetNetClientContentInfo(IntPtr hModule, ref Xmsl_VideoContentInfo poVideoInfo, ref Xmsl_AudioContentInfo poAudioInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetFileReadContentInfo(IntPtr hModule, ref Xmsl_VideoContentInfo poVideoInfo, ref Xmsl_AudioContentInfo poAudioInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_WriteNextFrameToImageFile(IntPtr hModule, string szFilePath, Xmsl_ImageFileFormat eFormat, bool bWaitForData);

        #endregion

        #region Links

        // Xmsl_ConnectModules reads the media type from the link parameter header.

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_ConnectModules(IntPtr hSrcModule, IntPtr hDstModule, uint uiDstPortIndex, ref Xmsl_ModLinkVideoParam poLinkParam, out IntPtr phLink);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_ConnectModules(IntPtr hSrcModule, IntPtr hDstModule, uint uiDstPortIndex, ref Xmsl_ModLinkAudioParam poLinkParam, out IntPtr phLink);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DisconnectModules(IntPtr hLink);

        #endregion

        #region Drawing

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DrawPictureFile(IntPtr hModule, string szFilePath, ref Xmsl_Rect poSrcRect, ref Xmsl_Rect poDstRect, ref Xmsl_Rect poClipRect, Xmsl_ScaleType eScaleType, bool bUseSrcTransparency);

        /// <summary>
        /// poSrcRect IntPtr.Zero takes the whole picture.
        /// </summary>
        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DrawPictureFile(IntPtr hModule, string szFilePath, IntPtr poSrcRect, ref Xmsl_Rect poDstRect, ref Xmsl_Rect poClipRect, Xmsl_ScaleType eScaleType, bool bUseSrcTransparency);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DrawSolidRectangle(IntPtr hModule, ref Xmsl_Rect poRect, in Xmsl_ArgbPixel poColor);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DrawText(IntPtr hModule, string szText, uint uiFontHeight, ref Xmsl_Pos poPos, ref Xmsl_ArgbPixel poColor, ref Xmsl_Rect poClipRect, bool bTransparency);

        /// <summary>
        /// poClipRect IntPtr.Zero clips to the frame.
        /// </summary>
        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DrawText(IntPtr hModule, string szText, uint uiFontHeight, ref Xmsl_Pos poPos, ref Xmsl_ArgbPixel poColor, IntPtr poClipRect, bool bTransparency);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_DrawRegionCopy(IntPtr hModule, ref Xmsl_Rect poSrcRect, ref Xmsl_Pos poDstPos);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_FlushDrawing(IntPtr hModule);

        [DllImport(JalriTiaLibrary)]
        public static extern LowLevelReturnCode Xmsl_GetTextSize(IntPtr hModule, string szText, uint uiFontHeight, out Xmsl_Size poSize, out Xmsl_Pos poOrigin, out Xmsl_Pos poAdvance);

        #endregion

        #region Liberatus board layer

        [DllImport(JalriTiaLibrary)]
        public static extern LStatus Liberatus_Load();

        /// <summary>
        /// IntPtr.Zero when there is no device at uiDeviceIndex.
        /// </summary>
        [DllImport(JalriTiaLibrary)]
        public static extern IntPtr Liberatus_GetDevice(uint uiDeviceIndex);

        [DllImport(JalriTiaLibrary)]
        public static extern LStatus LBoard_GetBoardInformation(IntPtr hDevice, ref LBoard_Info poInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LStatus LBoard_GetConnectorCount(IntPtr hDevice, out uint puiCount);

        [DllImport(JalriTiaLibrary)]
        public static extern LStatus LBoard_GetConnectorInfo(IntPtr hDevice, uint uiConnectorIndex, ref LBoard_ConnectorInfo poInfo);

        // The board custom calls all go through LBoard_CustomCall: an input block for the Set
        // calls, an output block for the Get calls.

        [DllImport(JalriTiaLibrary, EntryPoint = "LBoard_CustomCall")]
        public static extern LStatus LBoard_CustomCall_SetWakeOnLanEnableState(IntPtr hDevice, LBoardCustomCallID eCallId, ref LBoard_CustomCall_WakeOnLanEnableState poIn, uint uiInSize, IntPtr poOut, uint uiOutSize);

        [DllImport(JalriTiaLibrary, EntryPoint = "LBoard_CustomCall")]
        public static extern LStatus LBoard_CustomCall_GetWakeOnLanEnableState(IntPtr hDevice, LBoardCustomCallID eCallId, IntPtr poIn, uint uiInSize, ref LBoard_CustomCall_WakeOnLanEnableState poOut, uint uiOutSize);

        [DllImport(JalriTiaLibrary, EntryPoint = "LBoard_CustomCall")]
        public static extern LStatus LBoard_CustomCall_SetPowerDownButtonEnableState(IntPtr hDevice, LBoardCustomCallID eCallId, ref LBoard_CustomCall_PowerDownButtonEnableState poIn, uint uiInSize, IntPtr poOut, uint uiOutSize);

        [DllImport(JalriTiaLibrary, EntryPoint = "LBoard_CustomCall")]
        public static extern LStatus LBoard_CustomCall_GetPowerDownButtonEnableState(IntPtr hDevice, LBoardCustomCallID eCallId, IntPtr poIn, uint uiInSize, ref LBoard_CustomCall_PowerDownButtonEnableState poOut, uint uiOutSize);

        [DllImport(JalriTiaLibrary, EntryPoint = "LBoard_CustomCall")]
        public static extern LStatus LBoard_CustomCall_SetAutoRestartBehaviorState(IntPtr hDevice, LBoardCustomCallID eCallId, ref LBoard_CustomCall_AutoRestartBehaviorState poIn, uint uiInSize, IntPtr poOut, uint uiOutSize);

        [DllImport(JalriTiaLibrary, EntryPoint = "LBoard_CustomCall")]
        public static extern LStatus LBoard_CustomCall_GetAutoRestartBehaviorState(IntPtr hDevice, LBoardCustomCallID eCallId, IntPtr poIn, uint uiInSize, ref LBoard_CustomCall_AutoRestartBehaviorState poOut, uint uiOutSize);

        [DllImport(JalriTiaLibrary)]
        public static extern LStatus LDeviceMemory_GetLocalMemoryInfo(IntPtr hDevice, out Liberatus_LocalMemoryInfo poInfo);

        [DllImport(JalriTiaLibrary)]
        public static extern LStatus LH264_GetGlobalInfo(IntPtr hDevice, out Liberatus_H264GlobalInfo poInfo);

        #endregion
    }
}
