/*
 * Sets up a display source module for a session, with a default frame rate of 60 over 1, which is
 * 60 frames per second. Create stamps the module type into the parameter header, then asks the
 * native layer to create the module and store its handle. Stubbed sessions skip that call.
 */
using System.Diagnostics;
using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Utils;


namespace ValvoRo.Device.QUALETRO.JalriTia
{
    class XWindowSurface : XModuleBase<NativeMethods.Xmsl_XDisplayParam>, IXWindowSurface
    {
        public XWindowSurface(ValvoRo.JalriTia.IXSession session):base(session)
        {
            Parameters.m_oFrameRate = new NativeMethods.Xmsl_FrameRate
            {
                m_uiNumerator = 60,
                m_uiDenominator = 1
            };
        }

        static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
        public override void Create()
        {
            Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Src_XDisplay;

            Stopwatch timer = null;

            if (XSession.EnableTimingLogging)
            {
                timer = new Stopwatch();
                Log.Debug("[Timing] XWindowSurface.Create | Begins...");
                timer.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    var lResult = NativeMethods.Xmsl_CreateModule(Session.Handle, ref Parameters, out handle);
                    // The outcome is logged before the check, so failures are logged too; any code
                    // other than Ok then throws a ReturnCodeException.
                    LogOutcomeOfCreateModule(lResult);
                    lResult.ThrowJalriTiaExceptionIfFailed();
                }

            }
            finally
            {
                // This runs even when creation throws, so the elapsed time is logged either way.
                if (timer != null)
                {
                    timer.Stop();
                    Log.Debug($"[Timing] {nameof(XWindowSurface)}.{nameof(Create)} | Ends in {timer.ElapsedTicks / 10_000.0:N3}ms");
                }
            }
        }
    }
}
