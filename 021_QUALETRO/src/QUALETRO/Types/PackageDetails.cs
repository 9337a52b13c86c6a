/*
 * Serializable record of a package entry: a log type string, a Result, a file path and a 64-bit
 * size.
 */
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class PackageDetails
    {
        [DataMember]
        public string LogType { get; set; }
        [DataMember]
        public Result Result { get; set; }
        [DataMember]
        public string FilePath { get; set; }
        [DataMember]
        public long Size { get; set; }
    }
}
