namespace ValvoRo.JalriTia
{
    /// <summary>
    /// An audio module whose port volume can be read, set and muted (see XVolumeControlExtensions).
    /// </summary>
    public interface IXVolumeControl : IXModule
    {
        uint PortIndex { get; }
    }
}
