using Garvevik.LowLevel;
using static Garvevik.LowLevel.GarvevikTypes;
using System;
using System.Text;

namespace Garvevik.Common.LowLevel
{
    /// <summary>
    /// Single-channel encoder: every call passes EncodeServerID.SingleChannel or
    /// EncodeChannelID.None.
    /// </summary>
    public class LowLevelEncoder : LowLevelDevice
    {
        private IntPtr encoderHandle = IntPtr.Zero;

        public LowLevelEncoder(StateChangeCB onStateChanged)
        {
            // Stored only after a successful create, as in the decoder.
            IntPtr encoderHandle = IntPtr.Zero;
            ReturnCode result = NativeMethods.FenrirelEnc_Create(ref encoderHandle, onStateChanged, IntPtr.Zero, EncodeServerID.SingleChannel);

            if (result == ReturnCode.Success)
            {
                this.encoderHandle = encoderHandle;
                BaseHandle = NativeMethods.FenrirelEnc_GetBaseHandle(encoderHandle);
            }
            else
            {
                this.encoderHandle = BaseHandle = IntPtr.Zero;
            }
        }

        public ReturnCode Destroy()
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.encoderHandle != IntPtr.Zero)
            {
                // Destroy must pass the same server ID used at create.
                result = NativeMethods.FenrirelEnc_Destroy(this.encoderHandle, EncodeServerID.SingleChannel);
                this.encoderHandle = IntPtr.Zero;
                BaseHandle = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// The user entry point in GarvevikEncode. Start() makes a device perform content encoding.
        /// </summary>
        /// <param name="waitCPUNotBusy">Specify TRUE wait idle CPU is required. Otherwise FALSE.</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Start(Boolean waitCPUNotBusy)
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.encoderHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelEnc_Start(this.encoderHandle, IntPtr.Zero, EncodeChannelID.None, waitCPUNotBusy);
            }
            return result;
        }

        /// <summary>
        /// The user entry point in GarvevikEncode. Start() makes a device perform content encoding.
        /// Format the output image to the specified resolution.
        /// Outputted image is composed of the defined resolution plus an input image. So total size of display is HDMI signal resolution.
        /// </summary>
        /// <param name="pixMap">Pixmap rectangle to compose an input video on HDMI output display</param>
        /// <param name="waitCPUNotBusy">Specify TRUE wait idle CPU is required. Otherwise FALSE.</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Start(ref Pixmap pixMap, Boolean waitCPUNotBusy)
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.encoderHandle != IntPtr.Zero)
            {
                // The pixmap is passed by value here although it is taken by ref.
                result = NativeMethods.FenrirelEnc_Start(this.encoderHandle, pixMap, EncodeChannelID.None, waitCPUNotBusy);
            }
            return result;
        }

        /// <summary>
        /// The user stop entry point in GarvevikEncode. Stop() makes a device stop content encoding.
        /// </summary>
        /// <param name="recordingLastFileMinDuration">Recording last file minimum duration</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Stop(Int32 recordingLastFileMinDuration = 0)
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.encoderHandle != IntPtr.Zero)
            {
                // A negative duration wraps to a large unsigned value in this cast, e.g. -1
                // becomes 4294967295.
                result = NativeMethods.FenrirelEnc_Stop(this.encoderHandle, EncodeChannelID.None, (uint)recordingLastFileMinDuration);
            }
            return result;
        }

        /// <summary>
        /// Application can retrieve the current encoding session statistics.
        /// </summary>
        /// <param name="lowLevelStatistics">Input structure pointer to request encoding statistics</param>
        public void RetrieveStatistics(out EncodingStatistics lowLevelStatistics)
        {
            lowLevelStatistics = new EncodingStatistics();
            if (this.encoderHandle != IntPtr.Zero)
            {
                // A failed read resets to zeroed statistics.
                if(ReturnCode.Success != NativeMethods.FenrirelEnc_GetStatistics(this.encoderHandle, ref lowLevelStatistics, EncodeChannelID.None))
                {
                    lowLevelStatistics = new EncodingStatistics();
                }
            }
        }

        // -------------------------------------------------
        // Video Capture


        public ReturnCode GetVideoParam(out CaptureParam captureParam, out EncodingParam encodingParam, out DisplayParam[] displayParams)
        {
            ReturnCode ret = ReturnCode.Fail;

            captureParam = new CaptureParam();
            encodingParam = new EncodingParam();
            // Display slots are pre-set to Nil as in the base class.
            displayParams = new DisplayParam[(uint)GarvevikTypes.VideoOutPort._VIDEO_OUT_PORT_COUNT];
            //pDisplayParams.port" is not constant, hence we must reset
            for (int index = 0; index < displayParams.Length; index++)
            {
                displayParams[index].Port = VideoOutPort.Nil;
            }
            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_GetVideoParam(BaseHandle, ref captureParam, ref encodingParam, IntPtr.Zero, displayParams, IntPtr.Zero);
            }
            return ret;
        }

        /// <summary>
        /// This function sets encoding parameters. The parameters may be changed when the input signal is changed.
        /// </summary>
        /// <param name="encodingParam">Encoding parameters for an encoding session</param>
        /// <returns>FailBadParameter, when the pointer is null.
        /// Fail, when the encoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode SetEncodingParam(ref EncodingParam encodingParam)
        {
            ReturnCode ret = ReturnCode.Fail;
            if (BaseHandle != IntPtr.Zero)
            {
                // Only the encoding slot is set; the other blocks are passed as zero.
                ret = NativeMethods.Fenrirel_SetVideoParam(BaseHandle, IntPtr.Zero, ref encodingParam, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            return ret;
        }

        /// <summary>
        /// This function sets video capture parameters.
        /// </summary>
        /// <param name="videoCaptureParam">capturing parameter for a port specified within videoCaptureParam</param>
        /// <returns>FailBadParameter, when the pointer is null.
        /// Fail, when the encoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode SetVideoCaptureParam(ref CaptureParam videoCaptureParam)
        {
            ReturnCode ret = ReturnCode.Fail;
            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetVideoParam(BaseHandle, ref videoCaptureParam, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            return ret;
        }

        public ReturnCode GetInputEdid(out byte[] edidBuffer)
        {
            ReturnCode ret = ReturnCode.Fail;

            // Starts empty so a zero handle or failed size query returns an empty array.
            edidBuffer = new byte[0];
            if (encoderHandle != IntPtr.Zero)
            {
                uint edidSize = 0;
                // First call with zero length asks only for the needed size in edidSize.
                ret = NativeMethods.FenrirelEnc_GetInputEdid(encoderHandle, VideoInPort.Hdmi, 0, edidBuffer, out edidSize);
                if (ReturnCode.Success == ret)
                {
                    uint dummy;
                    edidBuffer = new byte[edidSize];
                    ret = NativeMethods.FenrirelEnc_GetInputEdid(encoderHandle, VideoInPort.Hdmi, edidSize, edidBuffer, out dummy);
                    // A size that differs from the one the first query reported is treated as a
                    // failure.
                    if (dummy != edidSize)
                    {
                        ret = ReturnCode.Fail;
                    }
                }
            }
            return ret;
        }

        public ReturnCode SetInputEdid(byte[] edid)
        {
            ReturnCode result = ReturnCode.FailBadParameter;

            // A null array returns FailBadParameter before the handle check.
            if (edid == null) //sanity check
                return ReturnCode.FailBadParameter;

            result = ReturnCode.Fail;
            if (encoderHandle != IntPtr.Zero)
            {
                // The whole array length is sent as the EDID size.
                result = NativeMethods.FenrirelEnc_SetInputEdid(encoderHandle, VideoInPort.Hdmi, (uint)edid.Length, edid);
            }
            return result;
        }

        #region Audio Capture

        public ReturnCode SetAudioCaptureParam(ref AudioCaptureParam audioCaptureParam)
        {
            ReturnCode ret = ReturnCode.Fail;
            if (BaseHandle != IntPtr.Zero)
            {
                ret = NativeMethods.Fenrirel_SetAudioParam(BaseHandle, ref audioCaptureParam, IntPtr.Zero);
            }
            return ret;
        }

        #endregion

        // -------------------------------------------------
        // Pass-through

        public Boolean IsPassThrougEnabled()
        {
            Boolean enabled = false;
            if (encoderHandle != IntPtr.Zero)
            {
                // The return code is ignored; on failure the result stays false.
                NativeMethods.FenrirelEnc_GetPassThroughMode(encoderHandle, out enabled);
            }
            return enabled;
        }

        public ReturnCode SetPassThroughMode(Boolean enabled)
        {
            ReturnCode result = ReturnCode.Fail;
            if (encoderHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelEnc_SetPassThroughMode(encoderHandle, enabled);
            }
            return result;
        }

        public ReturnCode GetCaptureSignalInfos(out Boolean videoSignalPresent, out VideoMode videoMode, out Boolean audioSignalPresent, out AudioCaptureParam audioCaptureParam)
        {
            ReturnCode result = ReturnCode.Fail;

            // Defaults hold when there is no handle; when the call is made, the out values come
            // from native code.
            videoSignalPresent = false;
            audioSignalPresent = false;

            videoMode = new VideoMode();
            audioCaptureParam = new AudioCaptureParam();


            if (encoderHandle != IntPtr.Zero)
            {
                // Signal info always comes from the HDMI input port.
                result = NativeMethods.FenrirelEnc_GetCapturedSignalInfos(encoderHandle, VideoInPort.Hdmi, out videoSignalPresent, ref videoMode, out audioSignalPresent, ref audioCaptureParam);
            }
            return result;
        }
        // -------------------------------------------------
    }
}
