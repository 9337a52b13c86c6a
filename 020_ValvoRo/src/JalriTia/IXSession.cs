using System;
using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A native session: creates the modules and the links between them and keeps track of both.
    /// </summary>
    public interface IXSession : IDisposable
    {
        IntPtr Handle { get; }

        IModuleInterconnectHelper ModulesInterconnect { get; }

        TXModule Create<TXModule>(string moduleName = null, params object[] args) where TXModule : class, IXModule;

        /// <summary>
        /// With moduleParams null the module keeps the parameters its constructor sets; args go to
        /// the module's constructor after the session.
        /// </summary>
        TXModule Create<TXModule, TParam>(TParam? moduleParams, string moduleName = null, params object[] args) where TXModule : class, IXModule where TParam : struct;

        IXVideoLink CreateVideoLink(NativeMethods.Xmsl_ModLinkVideoParam linkParam, params object[] args);

        IXAudioLink CreateAudioLink(NativeMethods.Xmsl_ModLinkAudioParam linkParam, params object[] args);

        /// <summary>
        /// Disconnect the module of its all connections.
        /// </summary>
        void DisconnectFromAll(IXModule module);
    }
}
