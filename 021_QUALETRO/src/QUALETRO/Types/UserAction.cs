/*
 * Start or stop request; the default zero value means Stop.
 */
namespace QUALETRO.Types
{
    public enum UserAction : int
    {
        Stop = 0,
        Start = 1
    }
}
