using System;
using Garvevik.Device.Types;

namespace Garvevik.Encoder
{
    /// <summary>
    /// The Factory of the Remote<see cref="IRemoteEncoderServer"/> object.
    /// </summary>
    public class RemoteEncoderServerFactory : MarshalByRefObject, IRemoteEncoderServerFactory
    {
        /// <summary>
        /// Gets the name of the IPC server channel.
        /// </summary>
        public static string ServerChannelName
        {
            // The server and its clients must use exactly this name for the IPC channel to be
            // found.
            get { return "MatroxRemoteEncoderServerIpc"; }
        }

        /// <summary>
        /// Gets the remote object identifier.
        /// </summary>
        public static string RemoteObjectIdentifier
        {
            get { return "MatroxRemoteEncoderServer.rem"; }
        }

        /// <summary>
        /// Gets the server address.
        /// </summary>
        public static string ServerAddress
        {
            // Composed IPC URL that clients connect to; it changes whenever either of the parts
            // above changes.
            get { return "ipc://" + ServerChannelName + "/" + RemoteObjectIdentifier; }
        }

        /// <summary>
        /// Gets the instance of the Remote<see cref="IRemoteEncoderServer"/> object.
        /// </summary>
        public IRemoteEncoderServer Instance
        {
            // Always hands out the single process-wide encoder object, so every client shares one
            // instance.
            get { return Program.RemoteEncoder; }
        }

        /// <summary>
        /// Stops the lease of the object.
        /// </summary>
        /// <returns>Null, so that the object never expires.</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means remoting never collects this object while the process is running.
            return null;
        }
    }
}
