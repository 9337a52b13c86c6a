using System.Linq;
using System.Text;
using Garvevik.Device;
using Garvevik.Device.Types;
using Utilities.Device;

/// \file
///\brief Encoder process - remote server.

namespace Garvevik.Encoder
{
    /// <summary>
    /// Encoder remote server.
    /// </summary>
    public class RemoteEncoderServer : RemoteDeviceServer, IRemoteEncoderServer 
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public RemoteEncoderServer()
        {
            
        }
        /// <summary>
        /// Override.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // never expire
            return null;
        }

        /// <summary>
        /// Attach to the client.
        /// </summary>
        internal void Attach()
        {
            // Attach and Detach only forward to the base class, making its methods reachable as
            // internal members of this type.
            base.Attach();
        }

        /// <summary>
        /// Detach from the client.
        /// </summary>
        internal void Detach()
        {
            // Called from Program.OnCleanup when the process is told to stop.
            base.Detach();
        }
  }
}
