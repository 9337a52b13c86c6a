namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ServiceStack;
    using QUALETRO.Types.Extensions;
    using QUALETRO.Types.Decoder.Extensions;

    /// <summary>
    /// The "Pipeline" defines the device routing through busses and modules.
    /// </summary>
    [DataContract]
    [Api(Description = "Device Audio/Video processing pipeline configuration. See the Garvevik 6100 Series documentation (Garvevik 6100 Series.html), sections \"Audio/video processing pipeline\" and \"Garvevik 6100 Series decoder devices pipeline\" for more information.")]
    public class Pipeline : PipelineBase, IDeepCloneable
    {
        /// <inheritdoc/>
        public object DeepClone()
        {
           // The shared base DeepClone fills the new instance from this one.
           var p = new Pipeline();
           DeepClone(this, p);
           return p;
        }

    }

    /// <summary>
    /// See <see cref="IEqualityComparer{T}"/>
    /// </summary>
    public class PipelineEqualityComparer : IEqualityComparer<Pipeline>
    {
        /// <summary>
        /// This action may be set to this comparer. The action will be applied on a copy of the compared pipelines, before the comparison is performed.
        /// </summary>
        public Action<Pipeline> PreComparisonAction { get; set; }

        /// <summary>
        /// Perform the action
        /// </summary>
        public Pipeline PrepareForComparison(Pipeline src)
        {
            var dst = src;

            // With no action set, the input itself is returned, so comparison uses it unchanged; a
            // null input also passes through as null.
            if (PreComparisonAction != null && src != null)
            {
                // The action runs on a copy so the caller's pipeline is never modified by the
                // comparison.
                dst = src?.DeepCloneInferred();
                PreComparisonAction(dst);

                //Prune all modules on the compared pipelines to avoid device dependent GUIDs to be compared.
                dst?.Prune();
            }

            return dst;
        }
        
        #region Implementation of IEqualityComparer<in Pipeline>
 
        /// <summary>
        /// A comparer that compares only the module connections.
        /// </summary> 
        public bool Equals(Pipeline x, Pipeline y)
        {
            // With x non-null, a null y reaches Equals as null and compares unequal; two nulls
            // compare equal.
            return x != null ? PrepareForComparison(x).Equals(PrepareForComparison(y)) : y == null;
        }

        /// <summary>
        /// See <see cref="IEqualityComparer{T}"/>
        /// </summary> 
        public int GetHashCode(Pipeline obj)
        {
            // The hash is taken on the prepared copy so it agrees with Equals, which also compares
            // prepared copies; null hashes to 0.
            var p = PrepareForComparison(obj);
            return p?.GetHashCode() ?? 0;

        }
        #endregion
    } 
}
