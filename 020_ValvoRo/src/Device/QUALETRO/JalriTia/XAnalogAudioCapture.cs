/*
 * Creates the analog audio capture module in the native session from the capture parameters held
 * by the base class, and exposes the port index taken from those parameters.
 */
using System.Reflection;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;
using ValvoRo.Utils;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    class XAnalogAudioCapture : XModuleBase<NativeMethods.Xmsl_AudioCaptureParam>, Interfaces.IXAnalogAudioCapture
    {
        #region Private Fields

        private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));

        #endregion

        #region Constructors

        public XAnalogAudioCapture(IXSession session) : base(session)
        {
        }

        #endregion

        #region Public Properties

        public uint PortIndex => this.Parameters.m_uiPortIndex;

        /// <summary>
        /// Updatable extended settings as .NET value type.
        /// </summary>
        public NativeMethods.Xmsl_AudioCaptureParamExTyped ExtendedParameters { get; set; }

        #endregion

        #region Public Methods

        public override void Create()
        {
            // The header type is written just before creation so that the native call, which reads
            // Parameters by reference, builds a capture source.
            this.Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Src_AudioCapture;

            // With a stubbed session no native module is created and the handle keeps its previous
            // value.
            if (!this.IsSessionStubbed)
            {
                var result = NativeMethods.Xmsl_CreateModule(this.Session.Handle, ref this.Parameters, out this.handle);
                // The result is logged before the throw check, so failing calls are logged too.
                this.LogOutcomeOfCreateModule(result);
                result.ThrowJalriTiaExceptionIfFailed();
            }
        }

        #endregion
    }
}
