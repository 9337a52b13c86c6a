/*
 * Reports whether a module's network server is ready, along with its URL and a session protocol
 * string, all fixed at construction.
 */
namespace Device.QUALETRO
{
    public class XMSLNetServerEventArgs : XMSLModuleEventArgs
    {
        public XMSLNetServerEventArgs(ulong moduleHandle, bool isReady, string serverURL, string sessionProtocol)
            : base(moduleHandle)
        {
            this.IsReady = isReady;
            this.ServerURL = serverURL;
            this.SessionProtocol = sessionProtocol;
        }

        public bool IsReady { get; private set; }

        public string ServerURL { get; private set; }

        public string SessionProtocol { get; private set; }
    }
}
