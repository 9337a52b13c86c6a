/*
 * Gives a stream a display name and a URI that identifies it.
 */
namespace QUALETRO.Types.Decoder
{
    public interface IStreamIdentity
    {
        string FriendlyName { get; }
        System.Uri Uri { get; }

    }
}
