/*
 * Kind of storage medium; a default-initialized value reads as Unknown.
 */
namespace QUALETRO.Types
{
    public enum StorageType : int
    {
        Unknown = 0,
        Removable = 1,
        Fixed = 2,
        Network = 3
    }
}
