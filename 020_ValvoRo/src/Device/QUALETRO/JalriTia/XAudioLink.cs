using System;
using System.Reflection;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// An audio link of an XSession. Source, destination and parameters may change while it is
    /// disconnected; Connect hands them to Xmsl_ConnectModules.
    /// </summary>
    internal class XAudioLink : XLink<IXAudioModule, NativeMethods.Xmsl_ModLinkAudioParam>, Interfaces.IXAudioLink
    {
        #region Fields

        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        #endregion

        #region Constructors

        public XAudioLink(XSession session, NativeMethods.Xmsl_ModLinkAudioParam parameters)
            : base(session, parameters, "Audio", Log)
        {
        }

        #endregion

        #region Properties

        public IXModule SourceBase => this.Source;

        public IXModule DestinationBase => this.Destination;

        #endregion

        #region Methods

        /// <summary>
        /// Disconnects the link and removes it from its session.
        /// </summary>
        public void Dispose()
        {
            this.Disconnect();
            this.session.Remove(this);
        }

        protected override LowLevelReturnCode ConnectModules(IntPtr sourceHandle, IntPtr destinationHandle, uint destinationPortIndex, ref NativeMethods.Xmsl_ModLinkAudioParam parameters, out IntPtr linkHandle)
        {
            return NativeMethods.Xmsl_ConnectModules(sourceHandle, destinationHandle, destinationPortIndex, ref parameters, out linkHandle);
        }

        #endregion
    }
}
