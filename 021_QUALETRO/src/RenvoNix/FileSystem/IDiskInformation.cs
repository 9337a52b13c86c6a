/*
 * Reports disk capacity and available space as a nullable pair.
 */
namespace RenvoNix.FileSystem
{
    public interface IDiskInformation
    {
        (ulong Capacity, ulong AvaibleSpace)? DiskMemory { get; }
    }
}
