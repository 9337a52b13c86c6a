using System;
using System.Reflection;
using log4net;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// A video link of an XSession. Source, destination and parameters may change while it is
    /// disconnected; Connect hands them to Xmsl_ConnectModules.
    /// </summary>
    internal class XVideoLink : IXVideoLink
    {
        #region Fields

        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        private readonly XSession session;
        private NativeMethods.Xmsl_ModLinkVideoParam parameters;
        private IntPtr linkHandle;

        #endregion

        #region Constructors

        public XVideoLink(XSession session, NativeMethods.Xmsl_ModLinkVideoParam parameters)
        {
            this.session = session;
            this.parameters = parameters;
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public IXModule Source { get; set; }

        public IXModule Destination { get; set; }

        public uint DestinationPortIndex { get; set; }

        public ref NativeMethods.Xmsl_ModLinkVideoParam Parameters => ref this.parameters;

        public bool IsConnected { get; private set; }

        #endregion

        #region Methods

        public void Connect()
        {
            if (this.Source == null || this.Destination == null)
            {
                throw new InvalidOperationException($"[JalriTia] Video link {this.Name}: source and destination must be set before connecting.");
            }

            if (!this.session.StubNativeMethodCalls)
            {
                LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_ConnectModules(this.Source.Handle, this.Destination.Handle, this.DestinationPortIndex, ref this.parameters, out this.linkHandle);
                lowLevelRC.ThrowJalriTiaExceptionIfFailed(
                    $"[JalriTia] Video link {this.Name}: Xmsl_ConnectModules(h{this.Source.Handle}, h{this.Destination.Handle}, {this.DestinationPortIndex}) failed with return code {lowLevelRC}");
            }

            Log.Info($"[JalriTia] Video link {this.Name}: {this.Source.Name} -> {this.Destination.Name}[{this.DestinationPortIndex}] connected");
            this.IsConnected = true;
        }

        public void Connect(IXModule source, IXModule destination, uint destinationPortIndex = 0)
        {
            this.Source = source;
            this.Destination = destination;
            this.DestinationPortIndex = destinationPortIndex;
            this.Connect();
        }

        public void Disconnect()
        {
            if (!this.IsConnected)
                return;

            if (!this.session.StubNativeMethodCalls)
            {
                LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DisconnectModules(this.linkHandle);
                lowLevelRC.ThrowJalriTiaExceptionIfFailed(
                    $"[JalriTia] Video link {this.Name}: Xmsl_DisconnectModules(h{this.linkHandle}) failed with return code {lowLevelRC}");
            }

            Log.Info($"[JalriTia] Video link {this.Name}: disconnected");
            this.linkHandle = IntPtr.Zero;
            this.IsConnected = false;
        }

        /// <summary>
        /// Disconnects the link and removes it from its session.
        /// </summary>
        public void Dispose()
        {
            this.Disconnect();
            this.session.Remove(this);
        }

        #endregion
    }
}
