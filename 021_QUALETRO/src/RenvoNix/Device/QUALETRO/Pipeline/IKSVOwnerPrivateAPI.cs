/*
 * Declares a single call that frees a given KsvLink.
 */
namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IKSVOwnerPrivateAPI
    {
        void FreeKsvLink(KsvLink ksvLink);
    }
}
