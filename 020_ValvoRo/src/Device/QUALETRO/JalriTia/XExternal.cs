/*
 * Wraps a native external destination module that writes frames out as PNG files. Create sets the
 * Dst_External type and stores the native handle. WritePng then checks that the module was
 * created, can wait for a buffered frame through WaitForData, and asks native code to write the
 * next frame. Unlike Create, WritePng does not check the native code: it logs success or failure
 * and returns the code to the caller. Stubbed sessions skip all native calls, so WritePng returns
 * Ok and WaitForData returns at once.
 */
using System.Diagnostics;
using System.Threading;

using log4net;

using ValvoRo.Utils;
using ValvoRo.JalriTia;

using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.Native;

using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    internal class XExternal : XModuleBase<NativeMethods.Xmsl_ExternalParam>, IXExternal
    {
        #region Fields

        static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));

        #endregion
            
        #region -- Constructors --

        /// <summary>
        /// Leaves Parameters as the base class supplies it; only the type tag is set, and that
        /// happens in Create.
        /// </summary>
        public XExternal(IXSession session) : base(session)
        {

        }

        #endregion

        #region -- Methods --

        public override void Create()
        {
            // The type tag is set just before creation, so any Parameters fields the caller set
            // earlier are kept.
            Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Dst_External;

            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XExternal.Create | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    // Fills handle, which WritePng and WaitForData pass to native code.
                    LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_CreateModule(Session.Handle, ref Parameters, out handle);
                    LogOutcomeOfCreateModule(lowLevelRC);
                    lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XExternal), "Create", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// Writes the next frame to a file.
        /// </summary>
        /// <param name="filePath">The file path for the file to write.</param>
        /// <param name="waitForData">Whether to idle and wait for data to become available if the module does not have any.</param>
        /// <param name="cancelToken">Cancellation token</param>
        public LowLevelReturnCode WritePng(string filePath, bool waitForData = false, CancellationToken cancelToken = default(CancellationToken))
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XExternal.WritePng | Begins...");
                watch.Start();
            }

            try
            {
                // Starts at Ok, so a stubbed session returns Ok without writing any file.
                LowLevelReturnCode lowLevelRC = LowLevelReturnCode.Ok;
                if (!IsSessionStubbed)
                {
                    // Checked before any waiting or writing, and only for sessions that are not
                    // stubbed.
                    ThrowIfModuleNotCreated("WritePng");

                    // The managed wait runs only when the caller asks to wait and also passes a
                    // token that can be canceled. In every case waitForData is still passed as the
                    // last argument of the native call.
                    if (waitForData && cancelToken.CanBeCanceled)
                    {
                        WaitForData(cancelToken);
                    }
                    lowLevelRC = NativeMethods.Xmsl_WriteNextFrameToImageFile(
                        handle, filePath, NativeMethods.Xmsl_ImageFileFormat.XmslImgFmt_PNG, waitForData);

                    // Compared as uint. The result is logged but not thrown, so the caller must
                    // inspect the returned code.
                    if ((uint)lowLevelRC == (uint)LowLevelReturnCode.Ok)
                    {
                        Log.Info($"[JalriTia] {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID}: " +
                                 $"Xmsl_WriteNextFrameToPngFile(h{handle}) succeeded");
                    }
                    else
                    {
                        Log.Error($"[JalriTia] {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID}: " +
                                  $"Xmsl_WriteNextFrameToPngFile(h{handle}) failed with return code {lowLevelRC}");
                    }
                }
                return lowLevelRC;
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XExternal), "WritePng", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// Polls the module stats until the module holds at least one buffer or the stats call
        /// fails, pausing up to 2 ms between polls.
        /// </summary>
        public void WaitForData(CancellationToken cancelToken)
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XExternal.WaitForData | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    while (true)
                    {
                        LowLevelReturnCode lowLevelRC =
                            NativeMethods.Xmsl_GetModuleStats(handle, out NativeMethods.Xmsl_ModuleStats moduleStats);

                        // A failed stats call ends the wait with no exception, and its code is
                        // neither returned nor thrown.
                        if ((uint) lowLevelRC != (uint) LowLevelReturnCode.Ok ||
                            moduleStats.m_uiBufferCount > 0)
                        {
                            // Quit waiting, Since either an error occurred, or data has become available.
                            break;
                        }

                        // WaitOne(2) returns true as soon as the token is canceled, and false
                        // after 2 ms otherwise. On cancel, ThrowIfCancellationRequested raises
                        // OperationCanceledException out of this method and out of WritePng; the
                        // timing block in finally still logs.
                        if (cancelToken.WaitHandle.WaitOne(2))
                        {
                            // The system wants this thread to stop waiting, so quit waiting.
                            cancelToken.ThrowIfCancellationRequested();
                        }

                        // Otherwise, keep waiting
                    }
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XExternal), "WaitForData", watch.ElapsedTicks / 10000d));
                }
            }
        } 
        #endregion
    }
}
