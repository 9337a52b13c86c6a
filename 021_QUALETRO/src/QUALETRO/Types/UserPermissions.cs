/*
 * Plain numbered permissions, not bit flags: OR-ing CanApply (1) and CanEditUserTable (2) gives
 * CanReboot (3).
 */
namespace QUALETRO.Types
{
    public enum UserPermissions : int
    {
        Uninitialized = 0,
        CanApply = 1,
        CanEditUserTable = 2,
        CanReboot = 3
    }
}
