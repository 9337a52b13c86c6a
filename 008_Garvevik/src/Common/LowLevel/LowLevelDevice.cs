using Garvevik.LowLevel;
using static Garvevik.LowLevel.GarvevikTypes;
using System;

namespace Garvevik.Common.LowLevel
{
    /// <summary>
    /// Base for the decoder, encoder and player wrappers; each subclass creates its own native
    /// handle and derives BaseHandle from it, so shared calls work on any device kind.
    /// </summary>
    public abstract class LowLevelDevice
    {
        /// <summary>
        /// IntPtr.Zero means no live device; every instance method then skips the native call and
        /// returns Fail.
        /// </summary>
        protected IntPtr BaseHandle { get; set; }
        /// <summary>
        /// This optional function enables to redirect debug outputs to a text file.
        /// </summary>
        /// <param name="debugLevelGarvevikLib">Specify a minimum debug level for debug outputs of GarvevikLib. Zero means no debug for GarvevikLib</param>
        /// <param name="logToFile">Enable debug redirection to file stored at GarvevikLib destop folder (=> "%UserProfile%/Desktop/GarvevikLibDebugYYYY_MM_DD_HH_MM_SS.txt")</param>
        /// <param name="debugLevelVideoProcessingSubSystem">Specify a minimum debug level for debug outputs of VPS (DSP side). Zero means no debug for VPS</param>
        /// <param name="debugLevelVideoImageCoProcessor">Specify a minimum debug level for debug outputs of VICP (FPGA side). Zero means no debug for VICP.</param>
        /// <param name="debugLevelDsp">Specify a minimum debug level for debug outputs of DSP TI side</param>
        public static void ConfigDebugOutput(uint debugLevelGarvevikLib, Boolean logToFile, uint debugLevelVideoProcessingSubSystem, uint debugLevelVideoImageCoProcessor, uint debugLevelDsp)
        {
            // Static and handle-free, so it can be called before any device is created.
            NativeMethods.Fenrirel_ConfigDebugOutput(debugLevelGarvevikLib, logToFile, debugLevelVideoProcessingSubSystem, debugLevelVideoImageCoProcessor, debugLevelDsp);
        }

        // -------------------------------------------------
        // Audio Playback
        #region Audio Playback

        public ReturnCode GetAudioOutParam(out AudioPlaybackParam[] allAudioPlaybackParams)
        {
            // Fail is also what callers get when BaseHandle is zero, since the native call is then
            // skipped.
            ReturnCode ret = ReturnCode.Fail;

            // The array is always sized to the full port count, even when fewer ports are used,
            // because the native side reads it as one array of that length.
            allAudioPlaybackParams = new AudioPlaybackParam[(uint)GarvevikTypes.AudioOutPort._AUDIO_OUT_PORT_COUNT];
            //pAllAudioPlaybackParams->audioPlaybackParam*[].port" is not constant, hence we must reset
            for (int index = 0; index < allAudioPlaybackParams.Length; index++)
            {
                // Every slot starts as Nil so that slots the native call leaves alone still read
                // as unused ports.
                allAudioPlaybackParams[index].Port = GarvevikTypes.AudioOutPort.Nil;
            }
            if (BaseHandle != IntPtr.Zero)
            {
                // IntPtr.Zero in the capture slot asks only for playback parameters.
                ret = NativeMethods.Fenrirel_GetAudioParam(BaseHandle, IntPtr.Zero, allAudioPlaybackParams);
            }
            return ret;
        }

        /// <summary>
        /// Only the HDMI and analog slots are filled; any further slots keep Port Nil, so the
        /// native side skips them.
        /// </summary>
        public ReturnCode SetAudioOutParam(ref AudioPlaybackParam hdmiAudioPlayBackParam, ref AudioPlaybackParam analogAudioPlayBackParam)
        {
            ReturnCode ret = ReturnCode.Fail;
            AudioPlaybackParam[] allAudioPlaybackParams = new AudioPlaybackParam[(uint)GarvevikTypes.AudioOutPort._AUDIO_OUT_PORT_COUNT];

            //pAllAudioPlaybackParams->audioPlaybackParam*[].port" is not constant, hence we must reset
            for (int index = 0; index < allAudioPlaybackParams.Length; index++)
            {
                allAudioPlaybackParams[index].Port = GarvevikTypes.AudioOutPort.Nil;
            }

            // Order matters: slot 0 takes the HDMI parameters and slot 1 the analog ones.
            allAudioPlaybackParams[0] = hdmiAudioPlayBackParam;
            allAudioPlaybackParams[1] = analogAudioPlayBackParam;

            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetAudioParam(BaseHandle, IntPtr.Zero, allAudioPlaybackParams);
            }
            return ret;
        }

        /// <summary>
        /// Only the port and volume are sent; other fields of audioPlaybackParam are ignored here.
        /// </summary>
        public ReturnCode UpdateAudioOutParam(ref AudioPlaybackParam audioPlaybackParam)
        {
            ReturnCode ret = ReturnCode.Fail;

            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetAudioVolume(BaseHandle, audioPlaybackParam.Port, audioPlaybackParam.Volume);
            }
            return ret;
        }

        #endregion

        // -------------------------------------------------
        // Video Playback
        #region Video Playback

        public ReturnCode GetVideoOutParam(out DisplayParam[] displayParams)
        {
            ReturnCode ret = ReturnCode.Fail;

            // The array is sized to every output port, with unused slots marked Nil.
            displayParams = new DisplayParam[(uint)GarvevikTypes.VideoOutPort._VIDEO_OUT_PORT_COUNT];
            //pDisplayParams.port" is not constant, hence we must reset
            for (int index = 0; index < displayParams.Length; index++)
            {
                displayParams[index].Port = VideoOutPort.Nil;
            }

            if (BaseHandle != IntPtr.Zero)
            {
                // Only the display slot is filled; zero pointers leave capture, encoding, decoding
                // and the last block untouched.
                ret = NativeMethods.Fenrirel_GetVideoParam(BaseHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, displayParams, IntPtr.Zero);
            }
            return ret;
        }
        /// <summary>
        /// This function sets display parameters for the first output port.
        /// A specified port location changes when the input stream is encoded with display switching parameters.
        /// </summary>
        /// <param name="displayParam">Specify new display parameters for HDMI output port</param>
        /// <returns>FailBadParameter, when the pointer is null.
        /// Fail, when the encoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode SetVideoOutParam(ref DisplayParam displayParam)
        {
            ReturnCode ret = ReturnCode.Fail;
            // Slots beyond index 0 keep Port Nil, so only the first port is changed.
            DisplayParam[] displayParams = new DisplayParam[(uint)GarvevikTypes.VideoOutPort._VIDEO_OUT_PORT_COUNT];
            //pDisplayParams.port" is not constant, hence we must reset
            for (int index = 0; index < displayParams.Length; index++)
            {
                displayParams[index].Port = GarvevikTypes.VideoOutPort.Nil;
            }

            displayParams[0] = displayParam;

            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetVideoParam(BaseHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, displayParams, IntPtr.Zero);
            }
            return ret;
        }
        /// <summary>
        /// This function sets display parameters for both HDMI output and Analog output port.
        /// A specified port location changes when the input stream is encoded with display switching parameters.
        /// </summary>
        /// <param name="hdmiDisplayParam">Specify new display parameters for HDMI output port</param>
        /// <param name="vgaDisplayParam">Specify new display parameters for analog output port</param>
        /// <returns>FailBadParameter, when the pointer is null.
        /// Fail, when the encoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode SetVideoOutParam(ref DisplayParam hdmiDisplayParam, ref DisplayParam vgaDisplayParam)
        {
            ReturnCode ret = ReturnCode.Fail;
            DisplayParam[] displayParams = new DisplayParam[(uint)GarvevikTypes.VideoOutPort._VIDEO_OUT_PORT_COUNT];
            //pDisplayParams.port" is not constant, hence we must reset
            for (int index = 0; index < displayParams.Length; index++)
            {
                displayParams[index].Port = GarvevikTypes.VideoOutPort.Nil;
            }

            // Slot 0 is HDMI and slot 1 is analog, matching the parameter names.
            displayParams[0] = hdmiDisplayParam;
            displayParams[1] = vgaDisplayParam;

            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetVideoParam(BaseHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, displayParams, IntPtr.Zero);
            }
            return ret;
        }

        /// <summary>
        /// Application can enable/disable a specified video output to send synchronization (sync) signals only through the video output port.
        /// </summary>
        /// <param name="videoOutDataEnable">Input video out data param</param>
        /// <param name="hdmiVideoOut">TRUE for the HDMI output port, FALSE for the analog output port</param>
        /// <returns>FailBadParameter, when the pointer is null.
        /// Fail, when the encoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode UpdateEnabledVideoOut(bool videoOutDataEnable, bool hdmiVideoOut)
        {
            ReturnCode ret = ReturnCode.Fail;
            // A false hdmiVideoOut selects the analog port; no other port can be reached from
            // here.
            VideoOutPort videoOutPort = hdmiVideoOut == true ? VideoOutPort.Hdmi : VideoOutPort.Analog;
            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_EnableVideoOut(BaseHandle, videoOutPort, videoOutDataEnable);
            }
            return ret;
        }

        /// <summary>
        /// The out values stay as passed in unless the native call succeeds.
        /// </summary>
        public ReturnCode GetProcAmp(VideoOutPort port, ref uint brightnessLevel, ref uint contrastLevel, ref uint saturationLevel, ref int hueLevel)
        {
            ReturnCode ret = ReturnCode.Fail;

            if (BaseHandle != IntPtr.Zero)
            {
                Procamp procamps = new Procamp();
                ret = NativeMethods.Fenrirel_GetProcAmp(BaseHandle, port, ref procamps);
                if (ret == ReturnCode.Success)
                {
                    brightnessLevel = procamps.Brightness;
                    contrastLevel = procamps.Contrast;
                    saturationLevel = procamps.Saturation;
                    // Hue comes back unsigned from the struct and is cast to int, so callers
                    // receive a signed level.
                    hueLevel = (int)procamps.Hue;
                }
            }
            return ret;
        }
        public ReturnCode UpdateProcAmps(ref Procamp procamps, bool hdmiVideoOut)
        {
            ReturnCode ret = ReturnCode.Fail;
            // Same HDMI or analog choice as UpdateEnabledVideoOut.
            VideoOutPort videoOutPort = hdmiVideoOut == true ? VideoOutPort.Hdmi : VideoOutPort.Analog;
            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetProcAmp(BaseHandle, videoOutPort, ref procamps);
            }
            return ret;
        }

        /// <summary>
        /// Always reads the EDID of the HDMI output monitor.
        /// </summary>
        public ReturnCode GetEdid(out byte[] edidBuffer)
        {
            ReturnCode ret = ReturnCode.Fail;

            // First try two EDID blocks; larger EDIDs are handled by the retry below.
            uint mallocSize = Constants.EDID_BLOCK_SIZE * 2;
            uint returnSize = 0;
            // The buffer is returned even if the first call fails without asking for more room, so
            // callers must check the return code.
            edidBuffer = new byte[mallocSize]; //init to a default size
            if (BaseHandle != IntPtr.Zero)
            {
                //start with default size and if garvevik requires mor, pick new size with a sanity check
                ret = NativeMethods.Fenrirel_GetMonitorEdid(BaseHandle, VideoOutPort.Hdmi, mallocSize, edidBuffer, out returnSize);
                // A retry happens only when the call failed and reported a bigger size; any other
                // failure returns at once.
                if (ret != ReturnCode.Success && returnSize > mallocSize)
                {
                    mallocSize = returnSize;
                    returnSize = 0;
                    edidBuffer = new byte[mallocSize]; //init with the new size
                    ret = NativeMethods.Fenrirel_GetMonitorEdid(BaseHandle, VideoOutPort.Hdmi, mallocSize, edidBuffer, out returnSize);
                    if (ret != ReturnCode.Success)
                    {
                        // An empty array after a failed retry keeps callers away from partly
                        // filled data.
                        edidBuffer = new byte[0]; //init to zero if getedid has failed
                    }
                }
            }
            return ret;
        }
        #endregion
        // -------------------------------------------------
        // Network

        public ReturnCode GetNetworkStatus(ref NetworkStatus[] networkStatus)
        {
            ReturnCode result = ReturnCode.Fail;
            if (BaseHandle != IntPtr.Zero)
            {
                // The caller owns and sizes the networkStatus array; it is passed on unchanged.
                result = NativeMethods.Fenrirel_GetNetworkStatus(BaseHandle, networkStatus);
            }
            return result;
        }
        // -------------------------------------------------
    }
}
