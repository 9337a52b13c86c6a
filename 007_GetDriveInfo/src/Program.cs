/*
 * Passes the first command-line argument as an ANSI string to a native cdecl function, which fills
 * three unsigned 64-bit counters by reference. A zero return prints the counters, space-separated,
 * to standard output. Any other return value is printed to standard error instead, as is a missing
 * argument or a library that fails to load.
 */
using System;
using System.Runtime.InteropServices;

namespace GetDriveInfo {
    class Program {
        // Declare to Mono we're using a shared library called "libGetDriveInfo.so".
        [DllImport("libGetDriveInfo.so", EntryPoint = "GetDriveInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetDriveInfo([MarshalAs(UnmanagedType.LPStr)] string path, ref ulong totalSpace, ref ulong totalAvailableFreeSpace, ref ulong totalFreeSpace);

        public static void Main(string[] args) {
            // Without this guard, reading args[0] below would throw IndexOutOfRangeException.
            if ( args == null || args.Length == 0 ) {
                Console.Error.WriteLine("FAIL: No path given.");
                return;
            }

            // Initialize.
            ulong totalSpace = 0;
            ulong totalAvailableFreeSpace = 0;
            ulong totalFreeSpace = 0;

            // Only DllNotFoundException is caught, so a library that loads but lacks the export
            // still throws.
            try {
                // Ask our own library.
                int err = GetDriveInfo(args[0], ref totalSpace, ref totalAvailableFreeSpace, ref totalFreeSpace);

                // Process results.
                if ( err == 0 )
                    Console.WriteLine("{0} {1} {2}", totalSpace, totalAvailableFreeSpace, totalFreeSpace);
                else
                    Console.Error.WriteLine("FAIL: errno {0}", err);
            }
            catch ( DllNotFoundException ) {
                Console.Error.WriteLine("FAIL: Library \"libGetDriveInfo.so\" no found.");
            }
        }
    }
}
