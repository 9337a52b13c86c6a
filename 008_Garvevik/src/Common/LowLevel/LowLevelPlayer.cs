/*
 * Wraps a native playback player. The constructor creates the player with the state-change and
 * track end-of-stream callbacks, then keeps both the player handle and the base handle that the
 * inherited device methods use. Start, Stop and RetrieveStatistics call native code only while the
 * player handle is nonzero. Destroy zeroes both handles, so later calls return Fail or default
 * statistics. IsFileSupported is static and needs no player.
 */
using Garvevik.LowLevel;
using static Garvevik.LowLevel.GarvevikTypes;
using System;

namespace Garvevik.Common.LowLevel
{
    public class LowLevelPlayer : LowLevelDevice
    {
        public LowLevelPlayer(StateChangeCB onStateChanged, TrackEosCB onTrackEosCB)
        {
            IntPtr playerHandle = IntPtr.Zero;
            // The native call fills the local handle by ref, and it is copied to the field only on
            // success.
            ReturnCode result = NativeMethods.FenrirelPlayer_Create(ref playerHandle, onStateChanged, IntPtr.Zero, onTrackEosCB, IntPtr.Zero);

            if (result == ReturnCode.Success)
            {
                this.playerHandle = playerHandle;
                BaseHandle = NativeMethods.FenrirelPlayer_GetBaseHandle(playerHandle);
            }
            else
            {
                // On failure both handles stay zero, so every member and every inherited device
                // call returns Fail without reaching native code.
                this.playerHandle = BaseHandle = IntPtr.Zero;
            }
        }

        // -------------------------------------------------

        public static Boolean IsFileSupported(String filePath)
        {
            PlayerTrackType format;
            ReturnCode result = NativeMethods.Fenrirel_GetFileFormatInfos(filePath, out format);
            // A successful probe that reports PlayerTrackType.None still yields false; both
            // conditions must hold.
            return (ReturnCode.Success == result && format != PlayerTrackType.None);
        }

        public ReturnCode Destroy()
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.playerHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelPlayer_Destroy(this.playerHandle);
                // Both handles are cleared even if the native destroy fails, so a second Destroy
                // returns Fail without calling destroy again.
                this.playerHandle = IntPtr.Zero;
                BaseHandle = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// The user entry point in GarvevikPlayback. Start() makes a device perform content playback.
        /// </summary>
        /// <returns>ReturnCode</returns>     
        public ReturnCode Start(ref PlayerTrack track, Boolean skipCurrent, Boolean flushQueue)
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.playerHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelPlayer_Start(this.playerHandle, ref track, skipCurrent, flushQueue);
            }
            return result;
        }

        /// <summary>
        /// The user stop entry point in GarvevikPlayback. Stop() makes a device stop content playback.
        /// </summary>
        /// <returns>ReturnCode</returns>
        public ReturnCode Stop()
        {
            ReturnCode result = ReturnCode.Fail;
            if (this.playerHandle != IntPtr.Zero)
            {
                result = NativeMethods.FenrirelPlayer_Stop(this.playerHandle);
            }
            return result;
        }

        /// <summary>
        /// Application can retrieve the current playback session statistics.
        /// </summary>
        /// <param name="lowLevelStatistics">Input structure pointer to request playback statistics</param>
        public void RetrieveStatistics(out PlayerStatistics lowLevelStatistics)
        {
            lowLevelStatistics = new PlayerStatistics();
            if (this.playerHandle != IntPtr.Zero)
            {
                if (ReturnCode.Success != NativeMethods.FenrirelPlayer_GetStatistics(this.playerHandle, ref lowLevelStatistics))
                {
                    // A failed query resets the output to a fresh default, so callers never see
                    // partly filled values.
                    lowLevelStatistics = new PlayerStatistics();
                }
            }
        }
        private IntPtr playerHandle = IntPtr.Zero;
    }
}
