/*
 * Lists the DLL names in DllImport attributes on a type's public methods that have no file of that
 * exact name beside the executing assembly, giving each name once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ValvoRo.Utils.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// This is an iterator, so nothing is scanned until the result is enumerated.
        /// </summary>
        public static IEnumerable<string> DLLImportUnresolvedLocally(this Type nativeMethodClass)
        {
            var knowledgeBase = new Dictionary<string, bool>();
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            foreach (var method in nativeMethodClass.GetMethods())
            {
                foreach (var attribute in method.GetCustomAttributes())
                {
                    if (attribute is DllImportAttribute dllImport)
                    {
                        // Names are combined as written, so an import without an extension is
                        // checked without one; found names are not recorded and are checked again.
                        if (!knowledgeBase.ContainsKey(dllImport.Value) && !File.Exists(Path.Combine(path, dllImport.Value)))
                        {
                            knowledgeBase.Add(dllImport.Value, true);
                            yield return dllImport.Value;
                        }
                    }
                }
            }
        }
    }
}
