namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// A single stream read by the device itself (a NetReceiver or a FileReader), as opposed to the
    /// PlayList and StreamScheduler that sequence such items.
    /// </summary>
    public interface IStreamContent : IStreamItem
    {
    }
}
