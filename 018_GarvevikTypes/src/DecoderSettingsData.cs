/*
 * Extends the device settings with per-stream decode data, per-stream actions, a video-out block
 * and fail-safe options, all serialized by protobuf-net. The constructor creates both
 * dictionaries, which have private setters, so DeepClone clears and refills the target's
 * dictionaries instead of replacing them. Equality checks the base part, the video-out block and
 * the fail-safe switch first, then walks both dictionaries. It compares FailsafeDelay only when
 * fail-safe is on, and GetHashCode follows the same rule so equal objects hash alike.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class DecoderSettingsData : DeviceSettingsData, IEquatable<DecoderSettingsData>
    {
        /// <summary>
        /// Keyed by stream id. The setter is private, so outside code changes the dictionary's
        /// contents, not the dictionary itself.
        /// </summary>
        [ProtoMember(1)]
        public Dictionary<DecodeStreamId, DecodeStreamData> StreamDataByStreamId { get; private set; }

        [ProtoMember(2)]
        public DecoderVideoOutData DecoderVideoOut { get; set; }
        
        [ProtoMember(3)]
        public Dictionary<DecodeStreamId, StreamAction> ActionByStreamId { get; private set; }

        [ProtoMember(4)]
        public bool EnableFailsafe { get; set; }

        /// <summary>
        /// ToString labels this value in milliseconds; Equals and GetHashCode ignore it while
        /// EnableFailsafe is false.
        /// </summary>
        [ProtoMember(5)]
        public int FailsafeDelay { get; set; }

        public DecoderSettingsData() : base()
        {
            StreamDataByStreamId = new Dictionary<DecodeStreamId, DecodeStreamData>();
            DecoderVideoOut = new DecoderVideoOutData();
            ActionByStreamId = new Dictionary<DecodeStreamId, StreamAction>();
        }

        #region Operators, Equality and HashCode
        public static bool operator ==(DecoderSettingsData left, DecoderSettingsData right)
        {
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(DecoderSettingsData left, DecoderSettingsData right)
        {
            return !(left == right);
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as DecoderSettingsData);
        }

        public bool Equals(DecoderSettingsData other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // The cheap checks run before the dictionary walks, so a mismatch here skips those
            // walks.
            bool equal = base.Equals(other)
                && DecoderVideoOut == other.DecoderVideoOut
                && EnableFailsafe == other.EnableFailsafe;

            if (equal)
            {
                // SequenceEqual compares key/value pairs in enumeration order. Both dictionaries
                // must enumerate their entries in the same order to count as equal.
                equal = StreamDataByStreamId.SequenceEqual(other.StreamDataByStreamId);
            }

            if (equal)
            {
                equal = ActionByStreamId.SequenceEqual(other.ActionByStreamId);
            }

            // Only verify FailsafeDelay if failsafe is enabled
            if (equal && EnableFailsafe)
            {
                // Reached only when both sides have fail-safe enabled, since EnableFailsafe was
                // already found equal. With fail-safe off, delays of 0 and 500 compare equal.
                equal = FailsafeDelay == other.FailsafeDelay;
            }
            return equal;
        }
        
        public override int GetHashCode()
        {
            // Starts from the base hash instead of 17, so the inherited settings feed into the
            // result.
            int hashCode = base.GetHashCode();

            if (DecoderVideoOut != null)
            {
                hashCode = hashCode * 23 + DecoderVideoOut.GetHashCode();
            }

            // Only the entry counts are mixed in. This stays consistent with Equals, because equal
            // dictionaries have equal counts, while different contents of the same size simply
            // share a hash.
            hashCode = hashCode * 23 + StreamDataByStreamId.Count;
            hashCode = hashCode * 23 + ActionByStreamId.Count;

            hashCode = hashCode * 23 + EnableFailsafe.GetHashCode();
            // Only use when failsafe is enabled
            if (EnableFailsafe)
            {
                // Skipped when fail-safe is off, matching Equals, so two instances that differ
                // only in FailsafeDelay still hash alike.
                hashCode = hashCode * 23 + FailsafeDelay.GetHashCode();
            }

            return hashCode;
        }
        #endregion

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(base.ToString());

            builder.Append("Canvas size: ");
            if (DecoderVideoOut != null && DecoderVideoOut.CanvasSize != null)
            {
                builder.Append(DecoderVideoOut.CanvasSize.ToString());
            }
            else
            {
                builder.Append("null");
            }

            foreach (var pair in StreamDataByStreamId)
            {
                builder.Append("Stream id: ").AppendLine(pair.Key.ToString());
                builder.Append(pair.Value != null ? pair.Value.ToString() : "null ");
            }

            foreach (var pair in ActionByStreamId)
            {
                builder.Append("Stream id: ").AppendLine();
                builder.Append(pair.Key.ToString()).Append(": ").AppendLine(pair.Value.ToString());
            }

            builder.Append("Enable Fail-safe: ").AppendLine(EnableFailsafe.ToString());
            builder.Append("Fail-safe delay: ").Append(FailsafeDelay.ToString()).AppendLine(" ms");
            return builder.ToString();
        }
        
        public override object DeepClone()
        {
            return DeepClone(new DecoderSettingsData());
        }

        /// <summary>
        /// Runs the base fill first so the inherited members are copied, then copies this class's
        /// members into obj.
        /// </summary>
        protected DecoderSettingsData DeepClone(DecoderSettingsData obj)
        {
            if (obj == null)
            {
                return null;
            }
            base.DeepClone(obj);

            // Clears first because obj already holds dictionaries from its constructor and may
            // hold entries, and Add throws on a key that is already present.
            obj.StreamDataByStreamId.Clear();
            foreach (var item in StreamDataByStreamId)
            {
                obj.StreamDataByStreamId.Add(item.Key, item.Value != null ? item.Value.DeepClone() as DecodeStreamData : null);
            }

            obj.ActionByStreamId.Clear();
            foreach (var item in ActionByStreamId)
            {
                // Action values are assigned as they are, without cloning.
                obj.ActionByStreamId.Add(item.Key, item.Value);
            }

            obj.DecoderVideoOut = DecoderVideoOut != null ? DecoderVideoOut.DeepClone() as DecoderVideoOutData : null;
            obj.EnableFailsafe = EnableFailsafe;
            obj.FailsafeDelay = FailsafeDelay;

            return obj;
        }
    }
}
