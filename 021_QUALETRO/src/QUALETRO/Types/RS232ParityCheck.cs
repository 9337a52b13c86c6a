/*
 * Serial parity setting; the default zero value means no parity check.
 */
namespace QUALETRO.Types
{
    public enum RS232ParityCheck : int
    {
        UseNone = 0,
        UseOdd = 1,
        UseEven = 2
    }
}
