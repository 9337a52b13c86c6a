/*
 * Binds sd_notify from libsystemd and reports whether its library can be found. IsAvaillable is
 * false when any name from DLLImportUnresolvedLocally is absent from both /usr/lib/ and /lib/.
 */
using RenvoNix.Utils;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace RenvoNix.Device.QUALETRO.SystemD
{
    /// <summary>
    /// Adaptation en C# des API "sd_notify*"
    /// https://www.freedesktop.org/software/systemd/man/sd_notify.html#
    /// </summary>
    internal class NativeMethods
    {
        [DllImport("libsystemd.so.0", EntryPoint = "sd_notify")]
        public static extern int sd_notify(int unset_environment, string state);

        public static bool IsAvaillable =>
            !typeof(NativeMethods).DLLImportUnresolvedLocally()
                .Where(l =>
                    !(new string[] { @"/usr/lib/", @"/lib/" }.Any(path =>
                    {
                        // A name counts as found either as given or with .so appended.
                        return Directory.Exists(path) && (File.Exists($@"{path}/{l}") || File.Exists($@"{path}/{l}.so"));
                    })))
                .Any();
    }


}
