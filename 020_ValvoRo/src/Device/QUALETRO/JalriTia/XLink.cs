using System;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// Base of the links of an XSession. Source, destination and parameters (TParameters, read by
    /// Xmsl_ConnectModules) may change while it is disconnected; Connect hands them to
    /// Xmsl_ConnectModules through ConnectModules.
    /// </summary>
    internal abstract class XLink<TModule, TParameters> where TModule : class, IXModule where TParameters : struct
    {
        #region Fields

        private readonly Log4NetExt log;

        /// <summary>
        /// "Audio" or "Video": names the link kind in the log and exception messages.
        /// </summary>
        private readonly string kind;

        protected readonly XSession session;
        private TParameters parameters;
        private IntPtr linkHandle;

        #endregion

        #region Constructors

        protected XLink(XSession session, TParameters parameters, string kind, Log4NetExt log)
        {
            this.session = session;
            this.parameters = parameters;
            this.kind = kind;
            this.log = log;
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public TModule Source { get; set; }

        public TModule Destination { get; set; }

        public uint DestinationPortIndex { get; set; }

        public ref TParameters Parameters => ref this.parameters;

        public bool IsConnected { get; private set; }

        #endregion

        #region Methods

        public void Connect()
        {
            if (this.Source == null || this.Destination == null)
            {
                throw new InvalidOperationException($"[JalriTia] {this.kind} link {this.Name}: source and destination must be set before connecting.");
            }

            if (!this.session.StubNativeMethodCalls)
            {
                LowLevelReturnCode lowLevelRC = this.ConnectModules(this.Source.Handle, this.Destination.Handle, this.DestinationPortIndex, ref this.parameters, out this.linkHandle);
                lowLevelRC.ThrowJalriTiaExceptionIfFailed(
                    $"[JalriTia] {this.kind} link {this.Name}: Xmsl_ConnectModules(h{this.Source.Handle}, h{this.Destination.Handle}, {this.DestinationPortIndex}) failed with return code {lowLevelRC}");
            }

            this.log.Info($"[JalriTia] {this.kind} link {this.Name}: {this.Source.Name} -> {this.Destination.Name}[{this.DestinationPortIndex}] connected");
            this.IsConnected = true;
        }

        public void Connect(TModule source, TModule destination, uint destinationPortIndex = 0)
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
                    $"[JalriTia] {this.kind} link {this.Name}: Xmsl_DisconnectModules(h{this.linkHandle}) failed with return code {lowLevelRC}");
            }

            this.log.Info($"[JalriTia] {this.kind} link {this.Name}: disconnected");
            this.linkHandle = IntPtr.Zero;
            this.IsConnected = false;
        }

        /// <summary>
        /// Calls the Xmsl_ConnectModules overload for TParameters.
        /// </summary>
        protected abstract LowLevelReturnCode ConnectModules(IntPtr sourceHandle, IntPtr destinationHandle, uint destinationPortIndex, ref TParameters parameters, out IntPtr linkHandle);

        #endregion
    }
}
