/*
 * Creates a network-client source module in the native layer. Create first stamps the source
 * module type into the parameter header. Unless the session is stubbed, it then passes the
 * parameters with the session handle to the native create call. That call stores the new handle in
 * the inherited handle field, and the result is logged before any exception is thrown. Extended
 * parameters default to the same module type.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;
using ValvoRo.Utils;
using ValvoRo.JalriTia;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <inheritdoc cref="IXNetClient" />
    internal class XNetClient : XModuleBase<Xmsl_NetClientParam>, IXNetClient
    {

        #region Consts, Statics and Fields.
        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));
        
        #endregion


        #region Properties
        /// <summary>
        /// The default value is already tagged with the network-client source type, matching the
        /// type Create writes into the main parameters.
        /// </summary>
        public Xmsl_NetClientParamExTyped ExtendedParameters { get; set; } = new Xmsl_NetClientParamExTyped
        {
                        m_eType = Xmsl_ModuleType.Src_NetClient
        };
        #endregion


        #region Constructor and Finalizer
        public XNetClient(IXSession session) : base(session) { }
        #endregion


        #region Methods
        public override void Create()
        {
            // Written before the native call, so the type sent is correct whatever the caller left
            // in Parameters.
            Parameters.m_oParamHdr.m_eType = Xmsl_ModuleType.Src_NetClient;

            Stopwatch stopwatch = null;
            if (XSession.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug("[Timing] XNetClient.Create | Begins...");
                stopwatch.Start();
            }

            try
            {
                // A stubbed session creates nothing natively and leaves the handle untouched.
                if (!IsSessionStubbed)
                {
                    // Parameters is passed by ref, and the handle comes back through the inherited
                    // field; logging comes before the throw, so failures also appear in the log.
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
                    Log.Debug($"[Timing] {nameof(XNetClient)}.{nameof(Create)} | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");

                }
            }
        }
        #endregion

    }
}
