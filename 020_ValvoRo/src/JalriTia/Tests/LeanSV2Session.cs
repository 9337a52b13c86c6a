/*
 * Owns one native session on a device index: the constructor creates it and registers an event
 * callback, Handle exposes the raw pointer, and Dispose destroys it. Dispose zeroes the handle
 * after destroying the session, so repeat calls do nothing further, and neither does the
 * finaliser, which also calls Dispose.
 */
using System;
using System.Reflection;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Utils;

namespace ValvoRo.JalriTia.Tests
{
    class LeanSV2Session : IDisposable
    {
        #region Private Fields

        private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));
        private IntPtr sessionHandle;
        private NativeMethods.Xmsl_EventNotifyCb eventCallback;

        #endregion

        #region Public Constructors

        public LeanSV2Session(uint deviceIndex)
        {
            // The callback is passed as a delegate created from an instance method, tied to this
            // object; the field keeps it from being collected while the native session may call it.
            this.eventCallback = this.LowLevelEventCallback;
            LowLevelReturnCode ret = NativeMethods.Xmsl_CreateSession(out sessionHandle, deviceIndex, this.eventCallback, IntPtr.Zero);

            // Any code other than Ok aborts construction with the code in the message, and the
            // creation is not logged.
            if (ret != LowLevelReturnCode.Ok) throw new Exception($"Fail to create a session (return code {ret}).");

            Log.Debug($"Session created: {sessionHandle} on device index {deviceIndex}");
        }

        #endregion

        #region Finaliser

        /// <summary>
        /// Dispose does not suppress finalisation, so this also runs after an explicit Dispose; it
        /// then logs the already zeroed handle and skips the destroy call.
        /// </summary>
        ~LeanSV2Session()
        {
            Log.Debug($"Disposing of session {sessionHandle}");

            this.Dispose();
        }

        #endregion

        #region Public Properties

        public IntPtr Handle => this.sessionHandle;

        #endregion

        #region Public Methods

        public void Dispose()
        {
            if (this.sessionHandle != IntPtr.Zero)
            {
                NativeMethods.Xmsl_DestroySession(this.Handle);
                this.sessionHandle = IntPtr.Zero;
            }
        }

        #endregion

        #region Private Methods

        private void LowLevelEventCallback(IntPtr sessionHandle, NativeMethods.Xmsl_Event eventId, IntPtr eventData, IntPtr userData)
        {
            // Events raised for any other session handle are ignored.
            if (sessionHandle != this.sessionHandle) return;
        }

        #endregion
    }
}
