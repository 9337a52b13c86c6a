/*
 * Chooses what the unit does when power returns; zero means Unknown.
 */
namespace QUALETRO.Types
{
    public enum PowerRecoveryPolicy : int
    {
        Unknown = 0,
        NoBoot = 1,
        AutoBoot = 2,
        LastState = 3
    }
}
