namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// A pipeline module whose output carries video (a Decoder or a TextLine).
    /// </summary>
    public interface IVideoSource : IModule
    {
    }
}
