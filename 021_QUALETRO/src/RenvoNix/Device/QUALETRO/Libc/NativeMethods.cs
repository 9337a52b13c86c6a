using RenvoNix.Utils;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace RenvoNix.Device.QUALETRO.Libc
{
    /// <summary>
    /// Native methods used on the Fenrirel200.
    /// </summary>
    internal class NativeMethods
    {
        /// <summary>
        /// Mirrors the native sysinfo structure field by field. The order and the packing of 1 must
        /// match the native layout, or the fields that follow will read the wrong bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SysInfo
        {
            /// <summary>
            /// Seconds since boot
            /// </summary>
            public long uptime;             // Seconds since boot

            /// <summary>
            /// Load Average, [0] 1 Min, [1] 5 Min, [2] 15 Min
            /// </summary>

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public ulong[] loads;  // 1, 5, and 15 minute load averages

            public ulong totalram;  // Total usable main memory size
            public ulong freeram;   // Available memory size
            public ulong sharedram; // Amount of shared memory
            public ulong bufferram; // Memory used by buffers
            public ulong totalswap; // Total swap space size
            public ulong freeswap;  // swap space still available
            public ushort procs;    // Number of current processes
            /// <summary>
            /// The two padding fields keep the 64-bit offsets of totalhigh and the later fields
            /// aligned.
            /// </summary>
            public ushort pad;      // Padding needed on64 bits 
            public uint gccPad;
            public ulong totalhigh; // Total high memory size
            public ulong freehigh;  // Available high memory size
            /// <summary>
            /// The memory fields count units of this size, so multiply by it to get bytes.
            /// </summary>
            public uint mem_unit;   // Memory unit size in bytes
        }

        /// <summary>
        /// Returns the native result; the struct is only meaningful when that result reports
        /// success.
        /// </summary>
        [DllImport("libc.so.6", EntryPoint = "sysinfo")]
        public static extern int sysinfo(out SysInfo sysinfo);

        /// <summary>
        /// True only when every imported library not resolved locally exists in /usr/lib or /lib,
        /// under its name or its name plus ".so".
        /// </summary>
        public static bool IsAvaillable =>
            !typeof(NativeMethods).DLLImportUnresolvedLocally()
                .Where(l =>
                    !(new string[] { @"/usr/lib/", @"/lib/" }.Any(path =>
                    {
                        return Directory.Exists(path) && (File.Exists($@"{path}/{l}") || File.Exists($@"{path}/{l}.so"));
                    })))
                .Any();
    }
}
