namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// A pipeline module that supplies a stream to a Decoder: a stream content, a PlayList or a
    /// StreamScheduler.
    /// </summary>
    public interface IStream : IModule
    {
    }
}
