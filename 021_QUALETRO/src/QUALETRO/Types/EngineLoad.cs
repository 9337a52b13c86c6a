/*
 * Carries five per-engine load percentages as a serializable data contract with value equality,
 * hashing, a short text form and a copy. Equals requires all five values to match, and GetHashCode
 * folds the same five values through RotateLeft(2) additions, so equal loads hash equal.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// Object containing CPU/GPU engine load information.
    /// </summary>
    [DataContract]
    public class EngineLoad : IEquatable<EngineLoad>, IDeepCloneable
    {
        /// <summary>
        /// Video Processing engine load in %.
        /// </summary>
        [DataMember]
        public int VideoProcessingEngine { get; set; }

        /// <summary>
        /// Video Processing Compositor engine load in %.
        /// </summary>
        [DataMember]
        public int VideoProcessingCompositor { get; set; }

        /// <summary>
        /// Copy engine load in %.
        /// </summary>
        [DataMember]
        public int CopyEngine { get; set; }

        /// <summary>
        /// Video codec engine load in %.
        /// </summary>
        [DataMember]
        public int VideoCodec { get; set; }

        /// <summary>
        /// 3D engine load in %.
        /// </summary>
        [DataMember]
        public int GraphicsEngine { get; set; }

        /// <inheritdoc />
        public static bool operator ==(EngineLoad left, EngineLoad right)
        {
            if (ReferenceEquals(left, right))
                return true;

            // Exactly one null side gives false, so Equals runs only on a non-null left operand.
            if (left is null || right is null)
                return false;

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(EngineLoad left, EngineLoad right) => !(left == right);

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as EngineLoad);

        /// <inheritdoc />
        public bool Equals(EngineLoad other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The exact runtime type must match, so a derived instance never equals a base
            // instance.
            if (GetType() != other.GetType())
                return false;

            // Values must match exactly, with no tolerance, so loads of 50 and 51 are different.
            return VideoProcessingEngine == other.VideoProcessingEngine &&
                VideoProcessingCompositor == other.VideoProcessingCompositor &&
                CopyEngine == other.CopyEngine &&
                VideoCodec == other.VideoCodec &&
                GraphicsEngine == other.GraphicsEngine;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var result = VideoProcessingEngine.GetHashCode();
            result = result.RotateLeft(2) + VideoProcessingCompositor.GetHashCode();
            result = result.RotateLeft(2) + CopyEngine.GetHashCode();
            result = result.RotateLeft(2) + VideoCodec.GetHashCode();
            result = result.RotateLeft(2) + GraphicsEngine.GetHashCode();

            return result;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // VideoCodec is printed before CopyEngine, matching the label order VC then CE. For
            // example, VideoCodec 10 and CopyEngine 3 give "VC = 10, CE = 3".
            return string.Format(CultureInfo.InvariantCulture, 
                "VPE = {0}, VPC = {1}, VC = {2}, CE = {3}, GPU = {4}",
                VideoProcessingEngine,
                VideoProcessingCompositor, 
                VideoCodec,
                CopyEngine, GraphicsEngine);
        }

        /// <inheritdoc />
        public object DeepClone()
        {
            // Every member is an int, so this member-wise copy already shares nothing with the
            // original.
            return new EngineLoad
            {
                VideoProcessingEngine = VideoProcessingEngine,
                VideoProcessingCompositor = VideoProcessingCompositor,
                VideoCodec = VideoCodec,
                CopyEngine = CopyEngine,
                GraphicsEngine = GraphicsEngine
            };
        }
    }
}
