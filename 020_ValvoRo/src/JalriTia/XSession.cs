/*
 * Wraps an architecture-specific session chosen from the type argument, of which only
 * ISV2Architecture is handled, and forwards module and link creation, disconnection and disposal
 * to it. After Dispose the inner session is null: Handle reads as zero, ModulesInterconnect reads
 * as null, and Dispose and DisconnectFromAll do nothing.
 */
using System;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia.Extensions;

namespace ValvoRo.JalriTia
{
    public class XSession<TArchitecture> : IXSession
        where TArchitecture : class, IArchitecture
    {
        #region Private Fields

        private IXSession implementation;

        #endregion

        #region Public Constructors

        public XSession(IntPtr handle = default(IntPtr), bool stubNativeMethodCalls = false)
        {
            this.StubNativeMethodCalls = stubNativeMethodCalls;

            // A zero handle is accepted only when native calls are stubbed; this check runs before
            // the architecture is examined.
            if (!this.StubNativeMethodCalls && handle == IntPtr.Zero)
            {
                throw new InvalidOperationException("An Xsession must have an handle is native methods aren't stubbed.");
            }

            // This is an exact type match: only XSession<ISV2Architecture> works, not a type that
            // implements ISV2Architecture.
            if (typeof(TArchitecture) == typeof(ISV2Architecture))
            {
                this.implementation = new ValvoRo.Device.QUALETRO.JalriTia.XSession(handle, stubNativeMethodCalls);
            }
            else
            {
                throw new NotImplementedException($"Architecture {typeof(TArchitecture)} is not implemented.");
            }
        }

        #endregion

        #region Finaliser

        ~XSession()
        {
            this.Dispose();
        }
        #endregion

        #region Public Properties

        public IntPtr Handle => this.implementation?.Handle ?? IntPtr.Zero;
        public IModuleInterconnectHelper ModulesInterconnect => this.implementation?.ModulesInterconnect;
        internal bool StubNativeMethodCalls { get; }

        #endregion

        #region Public Methods

        public TXModule Create<TXModule>(string moduleName = null, params object[] args) where TXModule : class, IXModule
        {
            // Forwards with TParam fixed to int and a null moduleParams.
            return this.Create<TXModule, int>(null, moduleName, args);
        }

        public TXModule Create<TXModule, TParam>(TParam? moduleParams, string moduleName = null, params object[] args) where TXModule : class, IXModule where TParam : struct
        {
            // implementation is dereferenced without a null check, so modules and links must be
            // created before Dispose.
            return this.implementation.Create<TXModule, TParam>(moduleParams, moduleName, args);
        }

        public IXVideoLink CreateVideoLink(NativeMethods.Xmsl_ModLinkVideoParam linkParam, params object[] args)
        {
            return this.implementation.CreateVideoLink(linkParam, args);
        }

        public IXAudioLink CreateAudioLink(NativeMethods.Xmsl_ModLinkAudioParam linkParam, params object[] args)
        {
            return this.implementation.CreateAudioLink(linkParam, args);
        }

        /// <summary>
        /// Clearing the field makes a second Dispose, including the finaliser's, do nothing.
        /// </summary>
        public void Dispose()
        {
            this.implementation?.Dispose();
            this.implementation = null;
        }

        /// <summary>
        /// Disconnect the module of its all connections.
        /// </summary>
        public void DisconnectFromAll(IXModule module)
        {
            this.implementation?.DisconnectFromAll(module);
        }

        #endregion
    }
}
