using Garvevik.LowLevel;
using static Garvevik.LowLevel.GarvevikTypes;
using System;

namespace Garvevik.Common.LowLevel
{
    /// <summary>
    /// Holds two handles: decoderHandle for decoder calls and BaseHandle for the shared device
    /// calls.
    /// </summary>
    public class LowLevelDecoder : LowLevelDevice
    {
        private IntPtr decoderHandle = IntPtr.Zero;
        // Using H.264 or MPEG-4 or H.264/MPEG-4 decoders
        public LowLevelDecoder(StateChangeCB onStateChanged)
        {
            // A local handle is filled first and stored only on success, so a failed create leaves
            // both fields zero.
            IntPtr decoderHandle = IntPtr.Zero;
            ReturnCode result = NativeMethods.FenrirelDec_Create(ref decoderHandle, onStateChanged, IntPtr.Zero);

            if (result == ReturnCode.Success)
            {
                this.decoderHandle = decoderHandle;
                BaseHandle = NativeMethods.FenrirelDec_GetBaseHandle(decoderHandle);
            }
            else
            {
                // After a failed create, every method returns Fail or default values instead of
                // throwing.
                this.decoderHandle = BaseHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Static check that needs no decoder; the result is false when the native call leaves it
        /// unset.
        /// </summary>
        public static Boolean MonitorRtspAddress(string address, ref DecodingParam decodingParam)
        {
            Boolean supported = false;
            NativeMethods.Fenrirel_MonitorRtspAddress(address, ref decodingParam, out supported);
            return supported;
        }

        public ReturnCode Destroy()
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.decoderHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelDec_Destroy(this.decoderHandle);
                // Both handles are cleared after destroy, so a second Destroy returns Fail without
                // calling the native side again.
                this.decoderHandle = IntPtr.Zero;
                BaseHandle = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// The user entry point in GarvevikDecode. Start() makes a device perform content decoding.
        /// </summary>
        /// <param name="streamId">Input stream identifier</param>
        /// <param name="streamAddress">Input URL to decode.
        /// URL is committed in a Base64 encoding, and it is shall compile with GarvevikMediaURL scheme.</param>
        /// <param name="waitCPUNotBusy">Specify TRUE wait idle CPU is required. Otherwise FALSE.</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Start(uint streamId, String streamAddress, Boolean waitCPUNotBusy)
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.decoderHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelDec_Start(this.decoderHandle, streamId, streamAddress, waitCPUNotBusy);
            }
            return result;
        }

        /// <summary>
        /// The user stop entry point in GarvevikDecode. Stop() makes a device stop content decoding.
        /// </summary>
        /// <param name="streamId">Input stream identifier</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Stop(uint streamId)
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.decoderHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelDec_Stop(this.decoderHandle, streamId);
            }
            return result;
        }

        /// <summary>
        /// Application can retrieve the current decoding session statistics.
        /// </summary>
        /// <param name="streamId">Input stream identifier</param>
        /// <param name="lowLevelStatistics">Input structure pointer to request decoding statistics</param>
        public void RetrieveStatistics(uint streamId, out DecodingStatistics lowLevelStatistics)
        {
            lowLevelStatistics = new DecodingStatistics();
            if (this.decoderHandle != IntPtr.Zero)
            {
                // A failed read falls back to zeroed statistics, so callers never see partial
                // data.
                if (ReturnCode.Success != NativeMethods.FenrirelDec_GetStatistics(this.decoderHandle, streamId, ref lowLevelStatistics))
                {
                    lowLevelStatistics = new DecodingStatistics();
                }
            }
        }
        #region DecoderParams

        /// <summary>
        /// Get decoding session settings
        /// </summary>
        /// <param name="streamIndex">Input stream index</param>
        /// <param name="decodingParam">Retrieved decoding param of the decoding session</param>
        /// <returns>FailBadPointer when a pointer is null.
        /// Fail when the decoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode GetDecodingParam(uint streamIndex, out DecodingParam decodingParam)
        {
            ReturnCode result = ReturnCode.Fail;
            decodingParam = new DecodingParam();
            if (BaseHandle != IntPtr.Zero)
            {
                // The stream index goes in the struct because the native call selects the session
                // from it.
                decodingParam.StreamIndex = streamIndex;
                result = NativeMethods.Fenrirel_GetVideoParam(BaseHandle, IntPtr.Zero, IntPtr.Zero, ref decodingParam, IntPtr.Zero, IntPtr.Zero);
            }
            return result;
        }
        /// <summary>
        /// Change decoding session settings
        /// </summary>
        /// <param name="decodingParam">Expected decoding param for the decoding session</param>
        /// <returns>FailBadPointer when a pointer is null.
        /// Fail when the decoding session is not alive.
        /// ReturnCode</returns>
        public ReturnCode SetDecodingParam(ref DecodingParam decodingParam)
        {
            ReturnCode result = ReturnCode.Fail;
            if (BaseHandle != IntPtr.Zero)
            {
                result = NativeMethods.Fenrirel_SetVideoParam(BaseHandle, IntPtr.Zero, IntPtr.Zero, ref decodingParam, IntPtr.Zero, IntPtr.Zero);
            }
            return result;
        }

        public ReturnCode GetStreamInfo(uint streamIndex, out StreamInfo decodeStreamInfo)
        {
            ReturnCode ret = ReturnCode.Fail;
            decodeStreamInfo = new StreamInfo();
            if (decoderHandle != IntPtr.Zero)
            {
                // Uses decoderHandle rather than BaseHandle, so it also depends on a live decoder.
                ret = NativeMethods.FenrirelDec_GetStreamInfo(decoderHandle, streamIndex, out decodeStreamInfo);
            }
            return ret;
        }
        #endregion
    }
}
