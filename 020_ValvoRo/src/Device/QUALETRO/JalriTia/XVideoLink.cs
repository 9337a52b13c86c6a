using System;
using System.Reflection;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// A video link of an XSession. Source, destination and parameters may change while it is
    /// disconnected; Connect hands them to Xmsl_ConnectModules.
    /// </summary>
    internal class XVideoLink : XLink<IXModule, NativeMethods.Xmsl_ModLinkVideoParam>, IXVideoLink
    {
        #region Fields

        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        #endregion

        #region Constructors

        public XVideoLink(XSession session, NativeMethods.Xmsl_ModLinkVideoParam parameters)
            : base(session, parameters, "Video", Log)
        {
        }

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

        protected override LowLevelReturnCode ConnectModules(IntPtr sourceHandle, IntPtr destinationHandle, uint destinationPortIndex, ref NativeMethods.Xmsl_ModLinkVideoParam parameters, out IntPtr linkHandle)
        {
            return NativeMethods.Xmsl_ConnectModules(sourceHandle, destinationHandle, destinationPortIndex, ref parameters, out linkHandle);
        }

        #endregion
    }
}
