using System;

namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A native module created by an IXSession. Dispose destroys the native module.
    /// </summary>
    public interface IXModule : IDisposable
    {
        /// <summary>
        /// Zero until the module is created and again once it is destroyed.
        /// </summary>
        IntPtr Handle { get; }

        int ID { get; }

        string Name { get; set; }

        IXSession Session { get; }

        bool Exists { get; }

        bool IsStarted { get; }

        bool IsPaused { get; }

        void Destroy();

        /// <summary>
        /// Throws when the module does not exist; callerName goes into the message.
        /// </summary>
        void ThrowIfModuleNotCreated(string callerName);
    }
}
