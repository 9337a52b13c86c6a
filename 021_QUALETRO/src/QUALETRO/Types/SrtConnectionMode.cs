/*
 * SRT connection role: listener, caller or rendezvous, with zero as Default.
 */
namespace QUALETRO.Types
{
    public enum SrtConnectionMode : int
    {
        Default = 0,
        Listener = 1,
        Caller = 2,
        RendezVous = 3
    }
}
