namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// What the session and XNativeMethods reach inside a module and callers do not.
    /// </summary>
    internal interface IXModuleBaseInternal
    {
        INativeMethods NativeMethodsInterface { get; }

        /// <summary>
        /// True when the module's session stubs native calls: the module then makes none.
        /// </summary>
        bool IsSessionStubbed { get; }

        bool IsStartedInternal { get; set; }

        bool IsPausedInternal { get; set; }

        /// <summary>
        /// Creates the native module from the module's parameters.
        /// </summary>
        void Create();
    }
}
