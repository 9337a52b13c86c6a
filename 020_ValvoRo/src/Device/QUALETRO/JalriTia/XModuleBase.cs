using System;
using System.Reflection;
using System.Threading;
using log4net;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// Base of the JalriTia module classes: keeps the native handle, the module parameters (TParam,
    /// read by Xmsl_CreateModule) and the started and paused state. Derived classes create the
    /// native module in Create.
    /// </summary>
    internal abstract class XModuleBase<TParam> : IXModule, IXModuleBaseInternal where TParam : struct
    {
        #region Fields

        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        /// <summary>
        /// One implementation serves every module of the architecture.
        /// </summary>
        private static readonly INativeMethods NativeMethodsImplementation = new XNativeMethods();

        /// <summary>
        /// Set by Create, cleared by Destroy.
        /// </summary>
        protected IntPtr handle;

        private TParam parameters;

        #endregion

        #region -- Constructors --

        protected XModuleBase(IXSession session)
        {
            Session = session;
            ID = UniqueIDGenerator.NextID;
            IsSessionStubbed = (session as XSession)?.StubNativeMethodCalls ?? false;
        }

        #endregion

        #region -- Properties --

        public IntPtr Handle => handle;

        public int ID { get; }

        public string Name { get; set; }

        public IXSession Session { get; }

        /// <summary>
        /// A module of a stubbed session has no handle and counts as existing.
        /// </summary>
        public bool Exists => IsSessionStubbed || handle != IntPtr.Zero;

        public bool IsStarted => IsStartedInternal;

        public bool IsPaused => IsPausedInternal;

        /// <summary>
        /// The parameters are given by reference so Create can pass them to the native call and
        /// callers can change single fields.
        /// </summary>
        public ref TParam Parameters => ref parameters;

        public INativeMethods NativeMethodsInterface => NativeMethodsImplementation;

        public bool IsSessionStubbed { get; }

        public bool IsStartedInternal { get; set; }

        public bool IsPausedInternal { get; set; }

        #endregion

        #region -- Methods --

        public abstract void Create();

        /// <summary>
        /// Disconnects the module's links, then destroys the native module. Does nothing when the
        /// module has no handle.
        /// </summary>
        public void Destroy()
        {
            if (handle == IntPtr.Zero)
                return;

            Session.DisconnectFromAll(this);

            LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DestroyModule(handle);
            lowLevelRC.ThrowJalriTiaExceptionIfFailed($"[JalriTia] {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID}: " +
                                                      $"Xmsl_DestroyModule(h{handle}) failed with return code {lowLevelRC}");
            Log.Info($"[JalriTia] {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID}: Xmsl_DestroyModule(h{handle}) succeeded");

            handle = IntPtr.Zero;
            IsStartedInternal = false;
            IsPausedInternal = false;
        }

        /// <summary>
        /// Destroys the module and removes it from its session.
        /// </summary>
        public void Dispose()
        {
            Destroy();
            (Session as XSession)?.Remove(this);
        }

        public void ThrowIfModuleNotCreated(string callerName)
        {
            if (!Exists)
            {
                throw new JalriTiaException($"{callerName}: {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID} is not created.");
            }
        }

        public void WaitForData(CancellationToken cancelToken) => NativeMethodsInterface.WaitForStartableModuleData((IXStartable)this, cancelToken);

        public bool CheckForData() => NativeMethodsInterface.CheckForStartableModuleData((IXStartable)this);

        public void WaitForAudioData(CancellationToken cancelToken) => NativeMethodsInterface.WaitStartableModuleForAudioData((IXStartable)this, cancelToken);

        public bool CheckForAudioData() => NativeMethodsInterface.CheckForStartableModuleAudioData((IXStartable)this);

        /// <summary>
        /// Logs the return code of Xmsl_CreateModule: Info on success, Error otherwise.
        /// </summary>
        protected void LogOutcomeOfCreateModule(LowLevelReturnCode lowLevelRC)
        {
            if (lowLevelRC == LowLevelReturnCode.Ok)
            {
                Log.Info($"[JalriTia] {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID}: Xmsl_CreateModule succeeded, h{handle}");
            }
            else
            {
                Log.Error($"[JalriTia] {GetType().Name} {Name ?? XSession.DefaultModuleName} #{ID}: Xmsl_CreateModule failed with return code {lowLevelRC}");
            }
        }

        #endregion
    }
}
