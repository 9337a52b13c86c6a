namespace Matrox.Watchdog
{
    /// <summary>
    /// Index of the global request handles the main loop waits on.
    /// </summary>
    internal enum eIndex
    {
        Stop,
        Reset
    }
}
