/*
 * Holds the display identifiers for up to four HDMI inputs and four analog audio inputs, and maps
 * a numeric port index to one of them. The mapping depends on whether the device is a dual
 * encoder: ports 2 and 3 then point at analog inputs instead of HDMI 3 and 4, and the microphone
 * moves from port 8 to port 4. GetIdentifierForPort and SetIdentifierForPort share this port
 * layout and must be changed together. Equality, hashing, cloning and ToString all cover the same
 * eight string properties.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class ConnectorIdentifiers : IDeepCloneable, IEquatable<ConnectorIdentifiers>
    {
        /// <summary>
        /// These backing fields start as empty strings, and their setters turn null into an empty
        /// string. The analog getters therefore return an empty string where the HDMI
        /// auto-properties can return null.
        /// </summary>
        private string analogAudioInput1 = String.Empty;
        private string analogAudioInput2 = String.Empty;
        private string analogAudioInput3 = String.Empty;
        private string analogAudioInput4 = String.Empty;

        public ConnectorIdentifiers()
        {
            // The chained assignment runs right to left, so the analog values pass through their
            // null-guarding setters and the HDMI properties start empty rather than null.
            InputHDMI1 = InputHDMI2 = InputHDMI3 = InputHDMI4 = AnalogAudioInput1 = AnalogAudioInput2 = AnalogAudioInput3 = AnalogAudioInput4 = String.Empty;
        }

        #region Properties
        [DataMember]
        public string InputHDMI1 { get; set; }

        [DataMember]
        public string InputHDMI2 { get; set; }

        [DataMember]
        public string InputHDMI3 { get; set; }

        [DataMember]
        public string InputHDMI4 { get; set; }

        [DataMember(IsRequired = false)]
        public string AnalogAudioInput1
        {
            get
            {
                return analogAudioInput1;
            }

            set
            {
                // A null assigned through this setter, for example by SetIdentifierForPort, is
                // stored as an empty string.
                analogAudioInput1 = value ?? String.Empty;
            }
        }

        [DataMember(IsRequired = false)]
        public string AnalogAudioInput2
        {
            get
            {
                return analogAudioInput2;
            }

            set
            {
                analogAudioInput2 = value ?? String.Empty;
            }
        }

        [DataMember(IsRequired = false)]
        public string AnalogAudioInput3
        {
            get
            {
                return analogAudioInput3;
            }

            set
            {
                analogAudioInput3 = value ?? String.Empty;
            }
        }

        [DataMember(IsRequired = false)]
        public string AnalogAudioInput4
        {
            get
            {
                return analogAudioInput4;
            }

            set
            {
                analogAudioInput4 = value ?? String.Empty;
            }
        }
        #endregion

        #region Operators
        /// <summary>
        /// The ReferenceEquals check returns true both for the same instance and for two nulls, so
        /// the null test below only catches the case where exactly one side is null.
        /// </summary>
        public static bool operator ==(ConnectorIdentifiers left, ConnectorIdentifiers right)
        {
            // reference as Object instead of ConnectorIdentifiers as ConnectorIdentifiers defines an overload of "=="
            // Leads to a stack overflow.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(ConnectorIdentifiers left, ConnectorIdentifiers right)
        {
            return !(left == right);
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// Non-dual layout: ports 0–3 are HDMI1–4, ports 4–7 are analog inputs 1–4 and port 8 is
        /// the microphone. Dual layout: ports 0–1 are HDMI1–2, ports 2–3 are analog inputs 1–2 and
        /// port 4 is the microphone. For example, port 2 with isDualEncoder true returns
        /// AnalogAudioInput1.
        /// </summary>
        public string GetIdentifierForPort(int portIndex, bool isDualEncoder)
        {
            switch (portIndex)
            {
                case 0:
                    return InputHDMI1;

                case 1:
                    return InputHDMI2;

                case 2:
                    // Analog Audio Input 1 if we are a dual encoder
                    return isDualEncoder ? AnalogAudioInput1 : InputHDMI3;

                case 3:
                    // Analog Audio Input 2 if we are a dual encoder
                    return isDualEncoder ? AnalogAudioInput2 : InputHDMI4;

                // The microphone label is a fixed literal rather than a stored property, so
                // SetIdentifierForPort cannot change it.
                case 4:
                    // The microphone if we are a dual encoder
                    return isDualEncoder ? "Microphone" : AnalogAudioInput1;

                // In the dual layout, ports 5 to 8 have no connector and yield an empty string.
                case 5:
                    return isDualEncoder ? "" : AnalogAudioInput2;

                case 6:
                    return isDualEncoder ? "" : AnalogAudioInput3;

                case 7:
                    return isDualEncoder ? "" : AnalogAudioInput4;

                case 8:
                    return isDualEncoder ? "" : "Microphone";

                // Negative indices and indices above 8 fall through to here.
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Writes follow the same port layout as GetIdentifierForPort, but only for stored
        /// properties. Microphone ports, the empty dual ports 5–7 and any index outside 0–7
        /// (including 8) change nothing.
        /// </summary>
        public void SetIdentifierForPort(int portIndex, string identifier, bool isDualEncoder)
        {
            switch (portIndex)
            {
                case 0:
                    InputHDMI1 = identifier;
                    break;

                case 1:
                    InputHDMI2 = identifier;
                    break;

                case 2:
                    // Analog Audio Input 1 if we are a dual encoder
                    if (isDualEncoder)
                    {
                        AnalogAudioInput1 = identifier;
                    }
                    else
                    {
                        InputHDMI3 = identifier;
                    }
                    break;

                case 3:
                    // Analog Audio Input 2 if we are a dual encoder
                    if (isDualEncoder)
                    {
                        AnalogAudioInput2 = identifier;
                    }
                    else
                    {
                        InputHDMI4 = identifier;
                    }
                    break;

                // In the dual layout, port 4 is the fixed microphone label, so nothing is stored.
                case 4:
                    // The microphone if we are a dual encoder
                    if (!isDualEncoder)
                    {
                        AnalogAudioInput1 = identifier;
                    }
                    break;
                case 5:
                    if (!isDualEncoder)
                    {
                        AnalogAudioInput2 = identifier;
                    }
                    break;
                case 6:
                    if (!isDualEncoder)
                    {
                        AnalogAudioInput3 = identifier;
                    }
                    break;
                case 7:
                    if (!isDualEncoder)
                    {
                        AnalogAudioInput4 = identifier;
                    }
                    break;
            }
        }
        #endregion

        #region IDeepCloneable
        /// <summary>
        /// Fills a fresh instance through the overload below. All the copied values are immutable
        /// strings, so sharing them gives an independent copy.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone(new ConnectorIdentifiers());
        }

        /// <summary>
        /// This overload is protected so that a derived class can pass in its own instance. A null
        /// target yields null.
        /// </summary>
        protected ConnectorIdentifiers DeepClone(ConnectorIdentifiers obj)
        {
            if (obj is null)
            {
                return null;
            }
            obj.InputHDMI1 = InputHDMI1;
            obj.InputHDMI2 = InputHDMI2;
            obj.InputHDMI3 = InputHDMI3;
            obj.InputHDMI4 = InputHDMI4;
            obj.AnalogAudioInput1 = AnalogAudioInput1;
            obj.AnalogAudioInput2 = AnalogAudioInput2;
            obj.AnalogAudioInput3 = AnalogAudioInput3;
            obj.AnalogAudioInput4 = AnalogAudioInput4;
            return obj;
        }
        #endregion

        #region IEquatable
        public override bool Equals(object obj)
        {
            return Equals(obj as ConnectorIdentifiers);
        }

        /// <summary>
        /// The exact runtime types must match, so a derived instance never equals a base instance.
        /// Strings are compared with ordinal, case-sensitive ==, and a null HDMI identifier does
        /// not equal an empty one.
        /// </summary>
        public bool Equals(ConnectorIdentifiers other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            return (InputHDMI1 == other.InputHDMI1 &&
                    InputHDMI2 == other.InputHDMI2 &&
                    InputHDMI3 == other.InputHDMI3 &&
                    InputHDMI4 == other.InputHDMI4 &&
                    AnalogAudioInput1 == other.AnalogAudioInput1 &&
                    AnalogAudioInput2 == other.AnalogAudioInput2 &&
                    AnalogAudioInput3 == other.AnalogAudioInput3 &&
                    AnalogAudioInput4 == other.AnalogAudioInput4);
        }

        /// <summary>
        /// Before each next property is added, the running value is shifted left by two bits and
        /// combined with its high bits, so property order matters. For example, a running value of
        /// 1 becomes (1&lt;&lt;2)|(1&gt;&gt;30) = 4.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = InputHDMI1?.GetHashCode() ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + InputHDMI2?.GetHashCode()) ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + InputHDMI3?.GetHashCode()) ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + InputHDMI4?.GetHashCode()) ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + AnalogAudioInput1?.GetHashCode()) ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + AnalogAudioInput2?.GetHashCode()) ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + AnalogAudioInput3?.GetHashCode()) ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash = (hash + AnalogAudioInput4?.GetHashCode()) ?? 0;
            return hash;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Invariant culture keeps the output independent of the machine's locale.
        /// </summary>
        public override string ToString()
        {
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "InputHDMI1 = '{0}', InputHDMI2 = '{1}', InputHDMI3 = '{2}', InputHDMI4 = '{3}', " +
                                 "AnalogAudioInput1 = '{4}', AnalogAudioInput2 = '{5}', AnalogAudioInput3 = '{6}', AnalogAudioInput4 = '{7}'",
                                 InputHDMI1, InputHDMI2, InputHDMI3, InputHDMI4, AnalogAudioInput1, AnalogAudioInput2, AnalogAudioInput3, AnalogAudioInput4);
        }
        #endregion
    }
}
