/*
 * Wraps a native file-reading source module. Create tags Parameters as Src_ReadFile and stores the
 * native handle. GetContentInfo then asks native code, through that handle, for the video and
 * audio details of the content. Native return codes go to ThrowJalriTiaExceptionIfFailed, and
 * stubbed sessions skip the native calls.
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
    internal class XFileReader : XModuleBase<NativeMethods.Xmsl_ReadFileParam>, IXFileReader
    {
        #region Fields
            
        static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));

        #endregion

        #region -- Properties --

        /// <summary>
        /// Preset with type Src_ReadFile, the same tag that Create writes into Parameters, and
        /// replaceable through the setter.
        /// </summary>
        public NativeMethods.Xmsl_ReadFileParamExTyped ExtendedParameters { get; set; } = new NativeMethods.Xmsl_ReadFileParamExTyped()
        {
            m_eType = NativeMethods.Xmsl_ModuleType.Src_ReadFile
        };

        #endregion
            
        #region -- Constructors --

        public XFileReader(IXSession session) : base(session)
        {

        }

        #endregion
            
        #region -- Methods --

        public override void Create()
        {
            // The type tag is set right before creation, so Parameters fields the caller set
            // earlier are kept.
            Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Src_ReadFile;

            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XFileReader.Create | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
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
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XFileReader), "Create", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// Not timed. Both outputs are request-and-result structs passed to native code by ref.
        /// </summary>
        public void GetContentInfo(out NativeMethods.Xmsl_VideoContentInfo videoInformation, out NativeMethods.Xmsl_AudioContentInfo audioInformation)
        {
            // Request all content info parameters before making call out to native
            videoInformation = new NativeMethods.Xmsl_VideoContentInfo
            {
                m_uiActiveParams = NativeMethods.VideoContentInfoActiveParams.m_bAll
            };

            // With a stubbed session the caller gets these structs with only the m_bAll request
            // flags set and every other field at its default.
            audioInformation = new NativeMethods.Xmsl_AudioContentInfo
            {
                m_uiActiveParams = NativeMethods.AudioContentInfoActiveParams.m_bAll
            };

            if (!IsSessionStubbed)
            {
                // Native code receives the request flags and fills the results in the same
                // structs, through the module handle.
                LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_GetFileReadContentInfo(Handle, ref videoInformation, ref audioInformation);
                lowLevelRC.ThrowJalriTiaExceptionIfFailed();
            }

        } 
        #endregion
    }
}
