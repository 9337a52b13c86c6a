/*
 * Loads a vendor-name table once, in the static constructor, from a CSV file beside the executing
 * assembly, and serves lookups from it. Valid reports whether the load finished without an
 * exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EdidParserLite.EdidParser
{
    public class UEFIParserInformationDataBase : IParserInformationDataBase
    {
        private const string UEFIDatabaseFilename = "pnp_id_registry_content_.csv";
        private static readonly Dictionary<string, string> Database;

        static UEFIParserInformationDataBase()
        {
            Database = new Dictionary<string, string>();
            try
            {
                var contents = File.ReadAllLines(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + '/' + UEFIDatabaseFilename);
                // Skips the header row. Column 0 is the vendor name and column 1 the ID, and later
                // duplicate IDs overwrite earlier ones. Any failure, such as a missing file or a
                // row with fewer than two fields, lands in the catch, and rows stored before it
                // stay in Database.
                foreach (var lineParts in contents.Select(p => Splitter(p).ToArray()).Skip(1))
                {
                    var id = lineParts[1];
                    var vendor = lineParts[0];
                    Database[id] = vendor;
                }

                Valid = true;
            }
            catch
            {
                Valid = false;
            }
        }

        public static bool Valid { get; }

        public string GetManufacturerFromID(string manufacturerID)
        {
            return Database.TryGetValue(manufacturerID, out var value) ? value : null;
        }

        /// <summary>
        /// Splits one CSV line. A field that starts with a quote runs to the next quote, commas
        /// included, and cur then skips the closing quote and the following comma; other fields end
        /// at the next comma. For example, "Foo, Ltd",FOO yields Foo, Ltd and FOO, and an empty
        /// line yields nothing.
        /// </summary>
        internal static IEnumerable<string> Splitter(string line)
        {
            var cur = 0;
            var lineLen = line.Length;

            while (cur < lineLen)
            {
                if (line[cur] == '"')
                {
                    var remaining = line[++cur..];
                    var strLen = remaining.IndexOf('"');
                    if (strLen == -1)
                    {
                        strLen = remaining.Length;
                    }

                    yield return remaining[..strLen]; // Ends before a quote or eol

                    cur += 2 + strLen;
                }
                else
                {
                    var remaining = line[cur..];
                    var strLen = remaining.IndexOf(',');
                    if (strLen == -1)
                    {
                        strLen = remaining.Length;
                    }

                    yield return remaining[..strLen]; // Ends before a comma or eol

                    cur += 1 + strLen;
                }
            }
        }
    }
}
