/*
 * Bundles a device's state into one serializable snapshot made of versioning marks, information,
 * settings, newly arrived logs and statistics. Equality and hashing cover all five parts, and
 * DeepClone copies each part separately so the clone shares no mutable state with the source.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Runtime.Serialization;
    using System.Linq;
    using ServiceStack;
    using QUALETRO.Types.Decoder.ContextDetails;
    using QUALETRO.Types.Extensions;

    /// <summary>
    /// Encoder/Decoder Context. 
    /// The originating client will receive the response with the context during which the request was issued.
    /// Other clients will be notified on the event bus with the context when state changes are notified.
    /// </summary>
    [DataContract]
    [Api(Description = "Device Context state.")]
    public class Context : IEquatable<Context>, IDeepCloneable
    {
        /// <summary>
        /// Context versioning information. 
        /// </summary> 
        [DataMember(IsRequired = true)]
        [ApiMember(Name = nameof(MarkMap), Description = "MarkMap representing the current context versioning state.", IsRequired = true)]
        public MarkMap MarkMap { get; set; }


        /// <summary>
        /// Device information.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Info), Description = "Device Context information.")]
        public Information Info { get; set; }

        /// <summary>
        /// Device settings.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Settings), Description = "Device Context settings.")]
        public Settings Settings { get; set; }

        /// <summary>
        /// Device logs.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(NewLogs), Description = "Device Context new logs.")]
        public LogMessage[] NewLogs { get; set; }

        /// <summary>
        /// Device statistics information.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Statistics), Description = "Device Context statistics.")]
        public Statistics Statistics { get; set; }

        #region Implementation of IEquatable<Context>

        /// <inheritdoc/>
        public static bool operator == (Context left, Context right)
        {
            // If left is null, the ?. yields null and ?? falls back to testing right against null,
            // so null == null is true and null == instance is false; the object cast keeps that
            // test from calling this operator again.
            return left?.Equals(right) ?? (object) right == null;
        }

        /// <inheritdoc/>
        public static bool operator != (Context left, Context right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public bool Equals(Context other)
        {
            // The object cast makes this a plain reference test, because the overloaded == would
            // call back into Equals.
            if ((object)other == null)
            {
                return false;
            }

            if ((object)this == other)
            {
                return true;
            }

            // MarkMap and NewLogs are compared element by element with SequenceEqual, so separate
            // collections holding equal entries match, and a null collection equals only another
            // null. Info, Settings and Statistics use their own types' == operators.
            return (MarkMap == null ? other.MarkMap == null : other.MarkMap != null && MarkMap.SequenceEqual(other.MarkMap)) && Info == other.Info &&
                   Settings == other.Settings &&
                   (NewLogs == null ? other.NewLogs == null : other.NewLogs != null && NewLogs.SequenceEqual(other.NewLogs)) &&
                   Statistics == other.Statistics;
        }

        #endregion

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // The as-cast turns any non-Context argument into null, which the typed Equals reports
            // as unequal.
            return Equals(obj as Context);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The builder starts from seed 0 and takes the members in a fixed order, the same five
            // that Equals compares.
            var hcb = new Utilities.HashCodeBuilder(0);
            
            hcb.Add(MarkMap);
            hcb.Add(Info);
            hcb.Add(Settings);
            hcb.Add(NewLogs);
            hcb.Add(Statistics);

            // The builder is returned where an int is expected, so its conversion to int supplies
            // the hash.
            return hcb;
        }

        #region Implementation of IDeepCloneable

        /// <inheritdoc/>
        public object DeepClone()
        {
            if ((object)this == null)
            {
                return null;
            }

            // Each part is cloned through null propagation, so missing parts stay null. NewLogs
            // becomes a new array whose entries are cloned one by one, and null entries stay null.
            var clone = new Context
                {
                    MarkMap = MarkMap?.DeepCloneInferred(),
                    Info = Info?.DeepCloneInferred(),
                    Settings = Settings?.DeepCloneInferred(),
                    NewLogs = NewLogs?.Select(p => p?.DeepCloneInferred()).ToArray(),
                    Statistics = Statistics?.DeepCloneInferred()
                };

            return clone;
        }
        #endregion
    }

}
