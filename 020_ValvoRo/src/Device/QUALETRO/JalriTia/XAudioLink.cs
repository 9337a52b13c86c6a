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
    /// An audio link of an XSession. Source, destination and parameters may change while it is
    /// disconnected; Connect hands them to Xmsl_ConnectModules.
    /// </summary>
    internal class XAudioLink : Interfaces.IXAudioLink
    {
        #region Fields

        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        private readonly XSession session;
        private NativeMethods.Xmsl_ModLinkAudioParam parameters;
        private IntPtr linkHandle;

        #endregion

        #region Constructors

        public XAudioLink(XSession session, NativeMethods.Xmsl_ModLinkAudioParam parameters)
        {
            this.session = session;
            this.parameters = parameters;
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public IXAudioModule Source { get; set; }

        public IXAudioModule Destination { get; set; }

        public uint DestinationPortIndex { get; set; }

        public ref NativeMethods.Xmsl_ModLinkAudioParam Parameters => ref this.parameters;

        public bool IsConnected { get; private set; }

        public IXModule SourceBase => this.Source;

        public IXModule DestinationBase => this.Destination;

        #endregion

        #region Methods

        public void Connect()
        {
            if (this.Source == null || this.Destination == null)
            {
                throw new InvalidOperationException($"[JalriTia] Audio link {this.Name}: source and destination must be set before connecting.");
            }

            if (!this.session.StubNativeMethodCalls)
            {
                LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_ConnectModules(this.Source.Handle, this.Destination.Handle, this.DestinationPortIndex, ref this.parameters, out this.linkHandle);
                lowLevelRC.ThrowJalriTiaExceptionIfFailed(
                    $"[JalriTia] Audio link {this.Name}: Xmsl_ConnectModules(h{this.Source.Handle}, h{this.Destination.Handle}, {this.DestinationPortIndex}) failed with return code {lowLevelRC}");
            }

            Log.Info($"[JalriTia] Audio link {this.Name}: {this.Source.Name} -> {this.Destination.Name}[{this.DestinationPortIndex}] connected");
            this.IsConnected = true;
        }

        public void Connect(IXAudioModule source, IXAudioModule destination, uint destinationPortIndex = 0)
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
                    $"[JalriTia] Audio link {this.Name}: Xmsl_DisconnectModules(h{this.linkHandle}) failed with return code {lowLevelRC}");
            }

            Log.Info($"[JalriTia] Audio link {this.Name}: disconnected");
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
