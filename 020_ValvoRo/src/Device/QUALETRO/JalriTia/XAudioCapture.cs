/*
 * Sets up an audio capture source module. Create marks the inherited parameter block as an
 * audio-capture module, then asks the native layer to create it under the session handle and
 * stores the returned handle, unless the session is stubbed. The native result is logged first and
 * then turned into an exception if it failed. Creation is timed and logged only when session
 * timing logging is on.
 */
namespace ValvoRo.Device.QUALETRO.JalriTia
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using ValvoRo.Device.QUALETRO.Native;
    using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
    using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
    using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;
    using ValvoRo.Utils;
    using ValvoRo.JalriTia;

    internal class XAudioCapture : XModuleBase<Xmsl_AudioCaptureParam>, IXAudioCapture
    {
        private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        public XAudioCapture(IXSession session)
            : base(session)
        {
        }

        public uint PortIndex => Parameters.m_uiPortIndex;

        public Xmsl_AudioCaptureParamExTyped ExtendedParameters { get; set; }

        public override void Create()
        {
            // The type tag must be set before the native call, which reads this parameter block by
            // reference.
            this.Parameters.m_oParamHdr.m_eType = Xmsl_ModuleType.Src_AudioCapture;

            Stopwatch stopwatch = null;
            if (XSession.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug("[Timing] XAudioCapture.Create | Begins...");
                stopwatch.Start();
            }

            try
            {
                if (!this.IsSessionStubbed)
                {
                    LowLevelReturnCode result = NativeMethods.Xmsl_CreateModule(this.Session.Handle, ref this.Parameters, out this.handle);

                    this.LogOutcomeOfCreateModule(result);

                    // Logging comes before the throw so failed results are still recorded.
                    result.ThrowJalriTiaExceptionIfFailed();
                }
            }
            finally
            {
                // Stopwatch is null when timing logging is off; inside finally, the end time is
                // logged even when creation throws.
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XAudioCapture), nameof(Create), (double)stopwatch.ElapsedTicks / TimeSpan.TicksPerMillisecond));
                }
            }
        }
    }
}
