using System;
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
    /// <inheritdoc cref="IXCompositor" />
    internal class XCompositor : XModuleBase<Xmsl_CompositorParam>, IXCompositor
    {

        #region Consts, Statics and Fields.
        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));
        
        #endregion


        #region Properties
        /// <summary>
        /// Preset with the compositor type so the extended parameters match the module type that
        /// Create sends.
        /// </summary>
        public Xmsl_CompositorParamExTyped ExtendedParameters { get; set; } = new Xmsl_CompositorParamExTyped
        {
                        m_eType = Xmsl_ModuleType.Compositor
        };
        #endregion


        #region Constructor and Finalizer
        public XCompositor(IXSession session) : base(session) { }
        #endregion


        #region Methods
        public override void Create()
        {
            Parameters.m_oParamHdr.m_eType = Xmsl_ModuleType.Compositor;

            Stopwatch stopwatch = null;
            if (XSession.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug("[Timing] XCompositor.Create | Begins...");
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
                    Log.Debug($"[Timing] {nameof(XCompositor)}.{nameof(Create)} | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");

                }
            }
        }
        #endregion

    }
}
