namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that can be paused and resumed (see XPausableExtensions).
    /// </summary>
    public interface IXPausable : IXModule
    {
    }
}
