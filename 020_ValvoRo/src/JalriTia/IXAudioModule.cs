namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that takes part in audio links.
    /// </summary>
    public interface IXAudioModule : IXModule
    {
    }
}
