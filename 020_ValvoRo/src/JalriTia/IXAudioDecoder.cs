namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that decodes audio and gives its histogram.
    /// </summary>
    public interface IXAudioDecoder : IXModule
    {
    }
}
