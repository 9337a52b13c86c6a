using System;
using Garvevik.Device.Types;

namespace Garvevik.Decoder
{
    /// <summary>
    /// When the client connects to the server, the server does not return an array containing hte
    /// method sets available. It returns a single object reference instead. So you need to define
    /// a server-side factory which is registered (at the server) with the channel and for each connexion
    /// consecutive to a specific channel, an object type (the factory) is instantiated and used to
    /// share the servercontext. The recourrent pattern is each connexion shares the server Factory itself. 
    /// It's up to you (via singletons) to make sure all those share the 1 and only server context.
    /// </summary>
    /// <remarks>
    /// Each observer must implement its own version of this class.
    /// </remarks>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "That's because of the backend mechanism.")]
    public class RemoteDecoderServerFactory : MarshalByRefObject, IRemoteDecoderServerFactory
    {

        #region Constructor
        /// <summary>
        /// Remoting creates this type once as a Singleton well-known object. Clients then get the
        /// shared server through Instance.
        /// </summary>
        public RemoteDecoderServerFactory()
        {
        }
        #endregion //Constructor

        #region IRemoteDecoderServerFactory
        /// <summary>
        ///  Your channel must have the same name as well with its well known object references (ie.: IPC names...)  
        ///  So the client knows to cast into that object when it is unmarshaled at conenexion (WellKnownStateMode.Singleton).
        /// </summary>
        public static string ServerChannelName
        {
            get
            {
                // Client and server must both use this exact channel name.
                return "MatroxRemoteDecoderServerIpc"; //Must be conststant between client and server
            }
        }

        public static string RemoteObjectIdentifier
        {
            get
            {
                // This identifier is the object URI registered in Main. It must also match on the
                // client side.
                return "MatroxRemoteDecoderServer.rem"; //Must be conststant between client and server
            }
        }

        /// <summary>
        /// This is the public address (URL) of your channel with its channel.URI
        /// Needed by the server as well as regsitration data...
        /// </summary>
        public static string ServerAddress
        {
            get
            {
                return "ipc://" + ServerChannelName + "/" + RemoteObjectIdentifier;
            }
        }

        public IRemoteDecoderServer Instance
        {
            get
            {
                // Every client gets the one server object from Program. It is null until Main has
                // created it.
                return Program.RemoteDecoder;
            }
        }
        #endregion

        /// <summary>
        /// Gives this object an infinite lifetime.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Infrastructure = true)]
        public override object InitializeLifetimeService()
        {
            return null; // Null for an infinite lease
        }
    }
}
