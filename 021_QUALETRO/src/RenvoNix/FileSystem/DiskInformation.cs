/*
 * Reports the size and free space of the drive whose DriveInfo name equals the internal memory
 * path; if no drive has that name, the result is null rather than zeros.
 */
using System;
using System.Linq;
using System.IO;

namespace RenvoNix.FileSystem
{
    public class DiskInformation : IDiskInformation
    {
        public (ulong Capacity, ulong AvaibleSpace)? DiskMemory
        {
            get
            {
                var drive = DriveInfo.GetDrives().FirstOrDefault(p => p.Name.Equals(Constants.InternalMemoryMountPoint));
                return drive == null 
                    ? ((ulong Capacity, ulong AvaibleSpace)?)null 
                    : ((ulong)drive.TotalSize, (ulong)drive.AvailableFreeSpace);
            }
        }
    }
}
