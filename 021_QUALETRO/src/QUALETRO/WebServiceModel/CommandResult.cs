/*
 * Command outcome; zero is success, the rest say why it was refused or failed.
 */
namespace QUALETRO.WebServiceModel
{
    public enum CommandResult : int
    {
        Success = 0,
        NotAdmin= 1,
        LockedByOtherUpdater = 2,
        UpdateInProgress = 3,
        InvalidSessionID = 4,
        Failure = 5
    }
}
