/*
 * Selects a module's input or output side; None is -1, outside both.
 */
namespace QUALETRO.Types
{
    public enum ModuleEndpoint : int
    {
        In = 0,
        Out = 1,
        None = -1
    }
}
