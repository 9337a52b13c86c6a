/*
 * Statistics snapshots and decoder output settings, exchanged as protobuf messages.
 * DeviceStatistics holds a mark and two usage figures and is the protobuf-net base for decoder and
 * encoder statistics. Its ProtoInclude tags route deserialization to the right subclass.
 * DecoderStatistics adds a per-stream dictionary and builds its equality, hashing and cloning on
 * top of the base versions, calling the base members non-virtually for the shared fields. Both
 * statistics classes can also serve as their own IEqualityComparer, wrapping the instance Equals
 * and GetHashCode with null handling. DecoderVideoOutData wraps a single canvas size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrox.Utilities;

namespace Garvevik.Types
{
   [Serializable]
   [ProtoBuf.ProtoContract]
   [ProtoBuf.ProtoInclude(1, typeof(DecoderStatistics))]
   [ProtoBuf.ProtoInclude(2, typeof(EncoderStatistics))]
   public class DeviceStatistics : IEqualityComparer<DeviceStatistics>, IEquatable<DeviceStatistics>, IDeepCloneable
   {
      #region Public Properties
      /// <summary>
      /// Member tags start at 3 because tags 1 and 2 are used by the ProtoInclude entries, and both
      /// share this contract's tag numbers.
      /// </summary>
      [ProtoBuf.ProtoMember(3)]
      public long Mark { get; set; }

      //@devnote
      //here we dont expect to receive NaN, if it happens the comparison will fail
      [ProtoBuf.ProtoMember(4)]
      public float CpuUsage { get; set; }

      [ProtoBuf.ProtoMember(5)]
      public float ProcessUsage { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(DeviceStatistics left, DeviceStatistics right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(DeviceStatistics left, DeviceStatistics right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as DeviceStatistics);
      }

      /// <summary>
      /// This is virtual so that DecoderStatistics can send comparisons made through a
      /// DeviceStatistics reference to its own typed Equals.
      /// </summary>
      public virtual bool Equals(DeviceStatistics other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         // The exact type check means a DecoderStatistics never equals a plain DeviceStatistics or
         // an EncoderStatistics with the same three values.
         if (this.GetType() != other.GetType()) { return false; }

         return
            Mark == other.Mark &&
            CpuUsage == other.CpuUsage &&
            ProcessUsage == other.ProcessUsage;
      }

      public override int GetHashCode()
      {
         int result = 17;
         result = (result * 23) + Mark.GetHashCode();
         result = (result * 23) + CpuUsage.GetHashCode();
         result = (result * 23) + ProcessUsage.GetHashCode();
         return result;
      }

      /// <summary>
      /// In comparer form, a null first argument equals only a null second one; otherwise the
      /// instance Equals decides. The instance this is called on plays no part in the result.
      /// </summary>
      public bool Equals(DeviceStatistics deviceStatistics1, DeviceStatistics deviceStatistics2)
      {
         if (deviceStatistics1 != null)
         {
            return deviceStatistics1.Equals(deviceStatistics2);
         }
         else
         {
            return deviceStatistics2 == null;
         }
      }

      public int GetHashCode(DeviceStatistics deviceStatistics)
      {
         if (deviceStatistics != null)
         {
            return deviceStatistics.GetHashCode();
         }
         else
         {
            // Null hashes to 0, in line with the comparer rule that null equals only null.
            return 0;
         }
      }

      public virtual object DeepClone()
      {
         return DeepClone(new DeviceStatistics());
      }

      protected DeviceStatistics DeepClone(DeviceStatistics obj)
      {
         if (obj == null) { return null; }

         obj.Mark = Mark;
         obj.CpuUsage = CpuUsage;
         obj.ProcessUsage = ProcessUsage;

         return obj;
      }
      #endregion Methods
   }

   [Serializable]
   [ProtoBuf.ProtoContract]
   public class DecoderStatistics : DeviceStatistics, IEqualityComparer<DecoderStatistics>, IEquatable<DecoderStatistics>
   {
      #region Constructors
      public DecoderStatistics()
      {
         // The dictionary is created here because its setter is private, and the clone code clears
         // and refills the target's own instance.
         StatisticsByStreamId = new Dictionary<DecodeStreamId, DecodingStreamStatistics>();
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public Dictionary<DecodeStreamId, DecodingStreamStatistics> StatisticsByStreamId { get; private set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(DecoderStatistics left, DecoderStatistics right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(DecoderStatistics left, DecoderStatistics right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as DecoderStatistics);
      }

      public override bool Equals(DeviceStatistics other)
      {
         // Comparisons made through a base reference land here. The as cast turns any argument
         // that is not a DecoderStatistics into null, so the result is false.
         return Equals(other as DecoderStatistics);
      }

      public bool Equals(DecoderStatistics other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         if (GetType() != other.GetType()) { return false; }

         // base.Equals is a non-virtual call to DeviceStatistics.Equals(DeviceStatistics). It
         // checks Mark, CpuUsage and ProcessUsage without looping back into the override above.
         var equals = base.Equals(other);

         if (equals)
         {
            // This runs only when the base fields match. SequenceEqual walks both dictionaries
            // pair by pair and compares each key/value pair with its default equality.
            equals = this.StatisticsByStreamId.SequenceEqual(other.StatisticsByStreamId);
         }

         return equals;
      }

      public override int GetHashCode()
      {
         int result = base.GetHashCode();
         // The dictionary adds an order-independent hash of its entries, so instances with equal
         // contents hash the same.
         int entries = 0;
         foreach (var kv in StatisticsByStreamId)
         {
            // Each entry adds its key hash XOR its value hash, with a null value counting as 0.
            // The int sum may wrap.
            entries += kv.Key.GetHashCode() ^ (kv.Value != null ? kv.Value.GetHashCode() : 0);
         }
         result = (result * 23) + entries;

         return result;
      }

      public bool Equals(DecoderStatistics decoderStatistics1, DecoderStatistics decoderStatistics2)
      {
         if (decoderStatistics1 != null)
         {
            return decoderStatistics1.Equals(decoderStatistics2);
         }
         else
         {
            return decoderStatistics2 == null;
         }
      }

      public int GetHashCode(DecoderStatistics decoderStatistics)
      {
         if (decoderStatistics != null)
         {
            return decoderStatistics.GetHashCode();
         }
         else
         {
            return 0;
         }
      }

      public override object DeepClone()
      {
         return DeepClone(new DecoderStatistics());
      }

      protected DecoderStatistics DeepClone(DecoderStatistics obj)
      {
         if (obj == null) { return null; }

         // The base overload copies Mark, CpuUsage and ProcessUsage into the same target before
         // the dictionary is rebuilt.
         base.DeepClone(obj);

         // Clearing first means the target ends up with exactly this instance's entries, even if
         // it already held some.
         obj.StatisticsByStreamId.Clear();
         foreach (var kv in StatisticsByStreamId)
         {
            // Values are cloned through their own DeepClone, and null values stay null. Keys are
            // reused as they are.
            obj.StatisticsByStreamId.Add(kv.Key, (kv.Value != null ? kv.Value.DeepClone() as DecodingStreamStatistics : null));
         }

         return obj;
      }
      #endregion Methods
   }

   [Serializable]
   [ProtoBuf.ProtoContract]
   public class DecoderVideoOutData : IEquatable<DecoderVideoOutData>, IDeepCloneable
   {
      #region Constructors
      /// <summary>
      /// The default constructor chains to the sized one with a new Size, so CanvasSize starts out
      /// non-null.
      /// </summary>
      public DecoderVideoOutData()
         : this(new Size())
      {
      }

      public DecoderVideoOutData(Size canvasSize)
      {
         CanvasSize = canvasSize;
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public Size CanvasSize { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(DecoderVideoOutData left, DecoderVideoOutData right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(DecoderVideoOutData left, DecoderVideoOutData right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as DecoderVideoOutData);
      }

      public bool Equals(DecoderVideoOutData other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         if (GetType() != other.GetType()) { return false; }

         return
            CanvasSize == other.CanvasSize;
      }

      public override int GetHashCode()
      {
         int result = 17;
         // A null CanvasSize leaves the hash at 17.
         if (CanvasSize != null) { result = (result * 23) + CanvasSize.GetHashCode(); }
         return result;
      }

      /// <summary>
      /// Unlike the other types here, this is not virtual and has no protected overload. It builds
      /// the copy directly and clones CanvasSize so the copy does not share it.
      /// </summary>
      public object DeepClone()
      {
         DecoderVideoOutData obj = new DecoderVideoOutData();
         obj.CanvasSize = CanvasSize != null ? CanvasSize.DeepClone() as Size : null;
         return obj;
      }
      #endregion Methods
   }
}
