/*
 * A cloneable stream with its identity, plus the URI of its encoder.
 */
namespace QUALETRO.Types.Decoder
{
    public interface IStreamItem : IStream, IDeepCloneable, IStreamIdentity
    {
        System.Uri EncoderUri { get; }

    }
}
