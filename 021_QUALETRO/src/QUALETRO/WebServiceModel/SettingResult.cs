/*
 * Outcome of applying a setting; zero is success, others name failures.
 */
namespace QUALETRO.WebServiceModel
{
    public enum SettingResult : int
    {
        Success = 0,
        CannotContactServer = 1,
        NotAdmin = 2,
        InvalidParameters = 3
    };
}
