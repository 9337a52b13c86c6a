/*
 * Sets up a window display output module for a session. The constructor seeds the window size from
 * the native screen size of display 0, screen 0, and Create registers the module natively with
 * those parameters. Size reads and writes the same stored rectangle, so a size set before Create
 * is the one passed at creation, and a later set also pushes the size to the native screen. When
 * the session is stubbed, no native call is made and only the stored parameters change.
 */
using System.Diagnostics;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    class XWindowDisplay : XModuleBase<NativeMethods.Xmsl_XWindowParam>, IXWindowDisplay
    {
        public XWindowDisplay(ValvoRo.JalriTia.IXSession session) : base(session)
        {
            // A stubbed session, or a nonzero result from the native size query, falls back to
            // 1920 by 1080.
            if (IsSessionStubbed 
                || NativeMethods.Xmsl_GetXWindowScreenSize(0, 0, out var defaultSize) != 0)
            {
                defaultSize.m_uiWidth = 1920;
                defaultSize.m_uiHeight = 1080;
            }

            // Only the window rectangle is flagged as active among the parameters.
            Parameters = new NativeMethods.Xmsl_XWindowParam
            {
                m_uiActiveParams = NativeMethods.XWindowActiveParam.m_bWindowRect,
                m_oWindowRect = new NativeMethods.Xmsl_Rect { m_oSize = defaultSize }
            };
        }

        public NativeMethods.Xmsl_Size Size
        {
            get => Parameters.m_oWindowRect.m_oSize;
            set
            {
                Parameters.m_oWindowRect.m_oSize = value;
                if (!IsSessionStubbed)
                {
                    NativeMethods.Xmsl_SetXWindowScreenSize(Parameters.m_uiDisplayIndex, Parameters.m_uiScreenIndex, ref Parameters.m_oWindowRect.m_oSize);
                }
            }
        }


        static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
        public override void Create()
        {
            // The header type must be set before the native create call, which reads Parameters by
            // reference and fills handle.
            Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Dst_XWindow;

            Stopwatch timer = null;

            if (XSession.EnableTimingLogging)
            {
                timer = new Stopwatch();
                Log.Debug("[Timing] XWindowDisplay.Create | Begins...");
                timer.Start();
            }
           
            try
            {
                if (!IsSessionStubbed)
                {
                    var lResult = NativeMethods.Xmsl_CreateModule(Session.Handle, ref Parameters, out handle);
                    LogOutcomeOfCreateModule(lResult);
                    lResult.ThrowJalriTiaExceptionIfFailed();
                }

            }
            finally
            {
                if (timer != null)
                {
                    timer.Stop();
                    Log.Debug($"[Timing] {nameof(XWindowDisplay)}.{nameof(Create)} | Ends in {timer.ElapsedTicks / 10_000.0:N3}ms");
                }
            }
        }
    }

}
