using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// Description of one input port, the input-side counterpart of <see cref="OutputInformation"/>.
    /// </summary>
    [DataContract]
    public class InputInformation
    {
        [DataMember(IsRequired=false)]
        public string Label { get; set; }

        [DataMember]
        public int PortIndex { get; set; }

        [DataMember]
        public AVCombination AVSupport { get; set; }
    }
}
