using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RenvoNix.Utils
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Yields each native library name used by the type's DllImport methods that has no file
        /// beside the executing assembly. Only public methods are checked.
        /// </summary>
        public static IEnumerable<string> DLLImportUnresolvedLocally(this Type nativeMethodClass)
        {
            Dictionary<string, bool> importsFound = new Dictionary<string, bool>();
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var methods = nativeMethodClass.GetMethods();
            foreach (var method in methods)
            {
                foreach (var attr in method.GetCustomAttributes())
                {
                    // Each library name is checked and yielded at most once, even when many
                    // methods import it.
                    if (attr is DllImportAttribute dllImport && !importsFound.ContainsKey(dllImport.Value))
                    {
                        // Only this folder is checked, so a library found on the system search
                        // path is still reported as missing.
                        var path = Path.Combine(folder, dllImport.Value);
                        if (!File.Exists(path))
                        {
                            importsFound.Add(dllImport.Value, true);
                            yield return dllImport.Value;
                        }
                    }
                }
            }
        }
    }
}
