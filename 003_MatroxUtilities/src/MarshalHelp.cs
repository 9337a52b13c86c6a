using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Permissions;
using System.Management;

namespace Matrox.Utilities
{
    /// <summary>
    /// Copies structs to and from raw byte images, using the marshaled layout that Marshal.SizeOf
    /// reports.
    /// </summary>
    public static class MarshalHelp
    {
        public static byte[] FromManaged<T>(T theObject)
        {
            IntPtr pObj = IntPtr.Zero;
            try
            {
                // allocate some memory to hold the image of theObject
                int objSize = Marshal.SizeOf(theObject);
                // The buffer is freshly allocated and holds no earlier structure, so
                // StructureToPtr is told not to free one.
                pObj = Marshal.AllocHGlobal(objSize);

                // copy the C# object into that mem and retrive the image
                Marshal.StructureToPtr(theObject, pObj, false);
                byte[] objBuffer = new byte[objSize];
                Marshal.Copy(pObj, objBuffer, 0, objBuffer.Length);
                return objBuffer;
            }
            finally
            {
                // The finally block releases the memory even when StructureToPtr or Copy throws.
                if (pObj != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pObj); // release unmanaged memory
                    pObj = IntPtr.Zero;
                }
            }
        }

        public static T ToManaged<T>(byte[] objBuffer)
        {
            // copy the C# version of the structure into unmanaged memory
            IntPtr pObj = IntPtr.Zero;
            try
            {
                // get size of unmanaged data needed for structure
                int objSize = Marshal.SizeOf(typeof(T));
                // allocate unmanaged memory
                pObj = Marshal.AllocHGlobal(objSize);

                // The buffer length must equal the marshaled size exactly; for example, a type of
                // SizeOf 8 needs an 8-byte array.
                if (objSize == objBuffer.Length)
                {
                    // do the copy thing.
                    Marshal.Copy(objBuffer, 0, pObj, objSize);
                }
                else
                {
                    throw new ArgumentException("Buffer length does not match the size of the structure.", "objBuffer");
                }

                // now unpack it into the C# structure
                return (T)Marshal.PtrToStructure(pObj, typeof(T));
            }
            finally
            {
                if (pObj != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pObj); // release unmanaged memory
                    pObj = IntPtr.Zero;
                }
            }
        }
    }
}
