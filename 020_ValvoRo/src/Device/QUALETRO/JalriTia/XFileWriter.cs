/*
 * Wraps a native file-writing destination module. Its only operation, Create, writes the
 * Dst_WriteFile type tag into Parameters, creates the module against the session's native handle
 * and stores the result in handle. The outcome is logged and then checked through
 * ThrowJalriTiaExceptionIfFailed, and a stubbed session skips the native call. When
 * XSession.EnableTimingLogging is on, begin and end lines go to the debug log; the end line comes
 * from a finally block, so it is written even if creation throws.
 */
using System.Diagnostics;

using log4net;

using ValvoRo.Utils;
using ValvoRo.JalriTia;

using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    internal class XFileWriter : XModuleBase<NativeMethods.Xmsl_WriteFileParam>, IXFileWriter
    {
        #region Fields
            
        static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));

        #endregion

        #region -- Constructors --

        public XFileWriter(IXSession session) : base(session)
        {

        }

        #endregion

        #region -- Methods --

        public override void Create()
        {
            Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Dst_WriteFile;

            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XFileWriter.Create | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    // Any Parameters fields set by the caller before Create are sent here along
                    // with the type tag.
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
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XFileWriter), "Create", watch.ElapsedTicks / 10000d));
                }
            }
        } 
        #endregion
    }
}
