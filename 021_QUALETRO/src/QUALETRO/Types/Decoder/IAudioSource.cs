namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// A pipeline module whose output carries audio (a Decoder).
    /// </summary>
    public interface IAudioSource : IModule
    {
    }
}
