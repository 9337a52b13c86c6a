using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Modules;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// The SV2 session: creates modules and links over a native session handle it does not own,
    /// and keeps them so ModulesInterconnect can answer from them. Dispose releases the modules and
    /// links it still holds; the native session itself is destroyed by whoever created it.
    /// </summary>
    internal class XSession : IXSession
    {
        #region Fields

        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        /// <summary>
        /// The module class that implements each module interface.
        /// </summary>
        private static readonly Dictionary<Type, Type> ModuleClasses = new Dictionary<Type, Type>
        {
            { typeof(IXDrawing), typeof(XDrawing) },
            { typeof(IXNetClient), typeof(XNetClient) },
            { typeof(IXFileReader), typeof(XFileReader) },
            { typeof(IXExternal), typeof(XExternal) },
            { typeof(IXFileWriter), typeof(XFileWriter) },
            { typeof(IXNetServer), typeof(XNetServer) },
            { typeof(IXAudioCapture), typeof(XAudioCapture) },
            { typeof(IXAnalogAudioCapture), typeof(XAnalogAudioCapture) },
            { typeof(IXWindowDisplay), typeof(XWindowDisplay) },
            { typeof(IXWindowSurface), typeof(XWindowSurface) },
            { typeof(IXCompositor), typeof(XCompositor) },
            { typeof(IXDisplay), typeof(XDisplay) },
            { typeof(IXAudioPlayback), typeof(XAudioPlayback) },
        };

        private readonly List<IXModule> modules = new List<IXModule>();
        private readonly List<IXVideoLink> videoLinks = new List<IXVideoLink>();
        private readonly List<IXAudioLink> audioLinks = new List<IXAudioLink>();

        #endregion

        #region Constructors

        public XSession(IntPtr handle, bool stubNativeMethodCalls)
        {
            this.Handle = handle;
            this.StubNativeMethodCalls = stubNativeMethodCalls;
            this.ModulesInterconnect = new ModuleInterconnectHelper(this.modules, this.videoLinks, this.audioLinks);
        }

        #endregion

        #region Properties

        public static bool EnableTimingLogging => JalriTiaConfig.EnableTimingLogging;

        public static string DefaultModuleName => JalriTiaConfig.DefaultModuleName;

        public IntPtr Handle { get; }

        public IModuleInterconnectHelper ModulesInterconnect { get; }

        internal bool StubNativeMethodCalls { get; }

        #endregion

        #region Methods

        public TXModule Create<TXModule>(string moduleName = null, params object[] args) where TXModule : class, IXModule
        {
            return this.Create<TXModule, int>(null, moduleName, args);
        }

        /// <summary>
        /// Builds the module class of TXModule with this session and args, gives it moduleParams
        /// when set, then creates the native module.
        /// </summary>
        public TXModule Create<TXModule, TParam>(TParam? moduleParams, string moduleName = null, params object[] args) where TXModule : class, IXModule where TParam : struct
        {
            if (!ModuleClasses.TryGetValue(typeof(TXModule), out Type moduleClass))
            {
                throw new NotImplementedException($"Module {typeof(TXModule)} is not implemented.");
            }

            var constructorArgs = new object[] { this }.Concat(args ?? new object[0]).ToArray();
            var module = (IXModule)Activator.CreateInstance(moduleClass, constructorArgs);

            if (moduleParams.HasValue)
            {
                ((XModuleBase<TParam>)module).Parameters = moduleParams.Value;
            }

            module.Name = moduleName;
            ((IXModuleBaseInternal)module).Create();

            this.modules.Add(module);

            Log.Debug($"[JalriTia] {moduleClass.Name} {moduleName ?? DefaultModuleName} #{module.ID} created");
            return (TXModule)module;
        }

        public IXVideoLink CreateVideoLink(NativeMethods.Xmsl_ModLinkVideoParam linkParam, params object[] args)
        {
            var link = new XVideoLink(this, linkParam);
            this.videoLinks.Add(link);
            return link;
        }

        public IXAudioLink CreateAudioLink(NativeMethods.Xmsl_ModLinkAudioParam linkParam, params object[] args)
        {
            var link = new XAudioLink(this, linkParam);
            this.audioLinks.Add(link);
            return link;
        }

        /// <summary>
        /// Disconnect the module of its all connections.
        /// </summary>
        public void DisconnectFromAll(IXModule module)
        {
            foreach (var link in this.videoLinks.Where(p => p.IsConnected && (p.Source == module || p.Destination == module)).ToList())
            {
                link.Disconnect();
            }

            foreach (var link in this.audioLinks.Where(p => p.IsConnected && (p.Source == module || p.Destination == module)).ToList())
            {
                link.Disconnect();
            }
        }

        /// <summary>
        /// Disposes the links, then the modules, that were not disposed yet.
        /// </summary>
        public void Dispose()
        {
            foreach (var link in this.videoLinks.ToList())
            {
                link.Dispose();
            }

            foreach (var link in this.audioLinks.ToList())
            {
                link.Dispose();
            }

            foreach (var module in this.modules.ToList())
            {
                module.Dispose();
            }
        }

        internal void Remove(IXModule module)
        {
            this.modules.Remove(module);
        }

        internal void Remove(IXVideoLink link)
        {
            this.videoLinks.Remove(link);
        }

        internal void Remove(IXAudioLink link)
        {
            this.audioLinks.Remove(link);
        }

        #endregion
    }
}
