/*
 * Up or down state; a default-initialized value reads as Unknown.
 */
namespace QUALETRO.Types
{
    public enum OperationalStatus : int
    {
        Unknown = 0,
        Up = 1,
        Down = 2
    }
}
