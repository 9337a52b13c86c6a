/*
 * Holds two arrays of per-input and per-output runtime settings. Equality treats a null array and
 * an empty array as different and otherwise compares the elements in order. The hash folds every
 * element of both arrays together. DeepClone allocates new arrays and clones each element through
 * its own DeepClone.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class DynamicSettings : IDeepCloneable, IEquatable<DynamicSettings>
    {
        public DynamicSettings()
        {
            // Starting with empty arrays means that two freshly built instances are equal and both
            // hash to 0.
            InputsSettings = new InputDynamicSettings[0];
            OutputsSettings = new OutputDynamicSettings[0];
        }

        #region Properties
        [DataMember]
        public InputDynamicSettings[] InputsSettings { get; set; }

        [DataMember]
        public OutputDynamicSettings[] OutputsSettings { get; set; }
        #endregion

        #region Operators
        public static bool operator ==(DynamicSettings left, DynamicSettings right)
        {
            // reference as Object instead of DynamicSettings as DynamicSettings defines an overload of "=="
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

        public static bool operator !=(DynamicSettings left, DynamicSettings right)
        {
            return !(left == right);
        }
        #endregion

        #region IEquatable
        public override bool Equals(object obj)
        {
            return Equals(obj as DynamicSettings);
        }

        public bool Equals(DynamicSettings other)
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

            bool retVal = true;

            if (retVal)
            {
                // If exactly one side's array is null, the objects are unequal. As a result, null
                // and an empty array do not match.
                if ((InputsSettings == null) != (other.InputsSettings == null))
                {
                    retVal = false;
                }
                else if (InputsSettings != null)
                {
                    // SequenceEqual requires the same length and pairwise-equal elements in the
                    // same order, using the element type's default equality.
                    retVal = InputsSettings.SequenceEqual(other.InputsSettings);
                }
            }

            if (retVal)
            {
                if ((OutputsSettings == null) != (other.OutputsSettings == null))
                {
                    retVal = false;
                }
                else if (OutputsSettings != null)
                {
                    retVal = OutputsSettings.SequenceEqual(other.OutputsSettings);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Both arrays feed one running value, with a shift before each element, so element order
        /// matters. A null array, an empty array and a null entry all leave the value unchanged;
        /// with nothing added, the result is 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            if (InputsSettings != null)
            {
                foreach (InputDynamicSettings entry in InputsSettings)
                {
                    hash = (hash << 2) | (hash >> 30);
                    hash += entry?.GetHashCode() ?? 0;
                }
            }

            if (OutputsSettings != null)
            {
                foreach (OutputDynamicSettings entry in OutputsSettings)
                {
                    hash = (hash << 2) | (hash >> 30);
                    hash += entry?.GetHashCode() ?? 0;
                }
            }

            return hash;
        }
        #endregion

        #region IDeepCloneable
        /// <summary>
        /// The target must be non-null. New arrays of the same length are created, so the copy
        /// shares no array instance with the source.
        /// </summary>
        public DynamicSettings DeepClone(DynamicSettings obj)
        {
            if (InputsSettings != null)
            {
                obj.InputsSettings = new InputDynamicSettings[InputsSettings.Length];

                for (int i = 0; i < InputsSettings.Length; i++)
                {
                    obj.InputsSettings[i] = InputsSettings[i].DeepClone() as InputDynamicSettings;
                }
            }
            else
            {
                obj.InputsSettings = null;
            }

            if (OutputsSettings != null)
            {
                obj.OutputsSettings = new OutputDynamicSettings[OutputsSettings.Length];

                for (int i = 0; i < OutputsSettings.Length; i++)
                {
                    obj.OutputsSettings[i] = OutputsSettings[i].DeepClone() as OutputDynamicSettings;
                }
            }
            else
            {
                obj.OutputsSettings = null;
            }

            return obj;
        }

        /// <summary>
        /// Delegates to the overload above with a fresh instance, whose default empty arrays get
        /// replaced or set to null.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone(new DynamicSettings());
        }
        #endregion
    }
}
