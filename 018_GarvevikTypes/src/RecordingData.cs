/*
 * Recording settings: on/off, a base file name and folder, a maximum file duration, and an
 * optional delayed start with its own time and duration, serialized through protobuf-net.
 * Equality, hashing, text and cloning all cover the same seven fields. DelayedStartTime is the
 * only reference member copied with its own DeepClone; the strings are shared.
 */
using System;
using System.Linq;
using System.Text;

using Matrox.Utilities;

namespace Garvevik.Types
{
   [Serializable]
   [ProtoBuf.ProtoContract]
   public class RecordingData : IEquatable<RecordingData>, IDeepCloneable
   {
      #region Constructors
      public RecordingData()
      {
         // The strings start empty instead of null, and DelayedDuration starts at 60.
         // DelayedStartTime stays null until it is set, and the members below treat null as having
         // no delayed time.
         BaseName = string.Empty;
         Path = string.Empty;
         DelayedDuration = 60;
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public bool Enable { get; set; }

      [ProtoBuf.ProtoMember(2)]
      public string BaseName { get; set; }

      [ProtoBuf.ProtoMember(3)]
      public string Path { get; set; }

      [ProtoBuf.ProtoMember(4)]
      public bool IsDelayed { get; set; }

      [ProtoBuf.ProtoMember(5)]
      public SystemTime DelayedStartTime { get; set; }

      [ProtoBuf.ProtoMember(6)]
      public int DelayedDuration { get; set; }

      [ProtoBuf.ProtoMember(7)]
      public int MaxFileDuration { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(RecordingData left, RecordingData right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(RecordingData left, RecordingData right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as RecordingData);
      }

      public bool Equals(RecordingData other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         if (GetType() != other.GetType()) { return false; }
         // DelayedStartTime is compared with SystemTime's own == operator, so that type's idea of
         // sameness applies. The strings compare by ordinal value.
         return
            Enable == other.Enable &&
            BaseName == other.BaseName &&
            MaxFileDuration == other.MaxFileDuration &&
            Path == other.Path &&
            IsDelayed == other.IsDelayed &&
            DelayedStartTime == other.DelayedStartTime &&
            DelayedDuration == other.DelayedDuration;
      }

      public override int GetHashCode()
      {
         int result = 17;
         result = (result * 23) + Enable.GetHashCode();
         // Null reference fields are skipped in the hash, while the value fields are always folded
         // in. Equal objects still hash alike because null equals only null.
         if (BaseName != null) { result = (result * 23) + BaseName.GetHashCode(); }
         result = (result * 23) + MaxFileDuration.GetHashCode();
         if (Path != null) { result = (result * 23) + Path.GetHashCode(); }
         result = (result * 23) + IsDelayed.GetHashCode();
         if (DelayedStartTime != null) { result = (result * 23) + DelayedStartTime.GetHashCode(); }
         result = (result * 23) + DelayedDuration.GetHashCode();
         return result;
      }

      public override string ToString()
      {
         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.Append("Enable: ").AppendLine(Enable.ToString());
         // AppendLine with a null string writes only the line break, so a null BaseName or Path
         // shows as a blank value.
         stringBuilder.Append("BaseName: ").AppendLine(BaseName);
         stringBuilder.Append("MaxFileDuration: ").AppendLine(MaxFileDuration.ToString());
         stringBuilder.Append("Path: ").AppendLine(Path);
         stringBuilder.Append("Delayed: ").AppendLine(IsDelayed.ToString());
         // A missing start time prints as None.
         stringBuilder.Append("DelayedStartTime: ").AppendLine(DelayedStartTime != null ? DelayedStartTime.ToString() : "None");
         stringBuilder.Append("DelayedDuration: ").AppendLine(DelayedDuration.ToString());
         return stringBuilder.ToString();
      }

      public virtual object DeepClone()
      {
         return DeepClone(new RecordingData());
      }

      protected RecordingData DeepClone(RecordingData obj)
      {
         if (obj == null) { return null; }

         obj.Enable = Enable;
         obj.BaseName = BaseName;
         obj.MaxFileDuration = MaxFileDuration;
         obj.Path = Path;
         obj.IsDelayed = IsDelayed;
         // The start time is cloned so that changing the copy's time leaves the original
         // untouched.
         obj.DelayedStartTime = DelayedStartTime != null ? (DelayedStartTime.DeepClone() as SystemTime) : null;
         obj.DelayedDuration = DelayedDuration;

         return obj;
      }
      #endregion Methods
   }
}
