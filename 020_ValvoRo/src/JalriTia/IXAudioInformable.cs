namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that reports its audio parameters.
    /// </summary>
    public interface IXAudioInformable : IXModule
    {
    }
}
