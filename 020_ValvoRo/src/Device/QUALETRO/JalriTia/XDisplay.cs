using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Utils;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Modules;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <inheritdoc cref="IXDisplay" />
    internal class XDisplay : XModuleBase<Xmsl_DisplayParam>, IXDisplay
    {

        #region Consts, Statics and Fields.
        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));
        
        #endregion


        #region Constructor and Finalizer
        /// <summary>
        /// The port index is preset from portIndex; parameters given to the session's Create
        /// replace it.
        /// </summary>
        public XDisplay(IXSession session, int portIndex) : base(session)
        {
            Parameters.m_uiPortIndex = (uint)portIndex;
        }
        #endregion


        #region Methods
        public override void Create()
        {
            Parameters.m_oParamHdr.m_eType = Xmsl_ModuleType.Dst_Display;

            Stopwatch stopwatch = null;
            if (XSession.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug("[Timing] XDisplay.Create | Begins...");
                stopwatch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    LowLevelReturnCode ret = Xmsl_CreateModule(Session.Handle, ref Parameters, out handle);
                    LogOutcomeOfCreateModule(ret);
                    ret.ThrowJalriTiaExceptionIfFailed();
                }
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(XDisplay)}.{nameof(Create)} | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");

                }
            }
        }

        /// <summary>
        /// Enumerates the video parameters of the display's port until the native side reports
        /// the end. A stubbed session has none.
        /// </summary>
        public IEnumerable<Xmsl_VideoParameters> GetSupportedVideoParams()
        {
            var supportedVideoParams = new List<Xmsl_VideoParameters>();

            if (!IsSessionStubbed)
            {
                for (uint index = 0; ; index++)
                {
                    LowLevelReturnCode ret = Xmsl_EnumDisplayVideoParameters(handle, index, out var videoParameters);
                    if (ret == LowLevelReturnCode.FailEnumerationEnded)
                        break;

                    ret.ThrowJalriTiaExceptionIfFailed();
                    supportedVideoParams.Add(videoParameters);
                }
            }

            return supportedVideoParams;
        }
        #endregion

    }
}
