/*
 * Settings types for capture: audio input format, audio output level, a rectangle given by four
 * edges, and a capture block that holds the audio input settings. Each class follows one pattern.
 * Protobuf-net tags each property. The == and != operators hand off to the typed Equals after a
 * reference-null check. GetHashCode folds in the same fields that Equals compares, using a 17/23
 * multiply-add. DeepClone() makes a fresh instance and passes it to a protected DeepClone(obj),
 * which copies the fields into it. CaptureData reuses CaptureAudioData's equality, hashing, text
 * and cloning for its AudioIn member, so a change there carries through to the outer block.
 */
using System;
using System.Text;
using Matrox.Utilities;

namespace Garvevik.Types
{
   [Serializable]
   [ProtoBuf.ProtoContract]
   public class CaptureAudioData : IEquatable<CaptureAudioData>, IDeepCloneable
   {
      #region Constructors
      public CaptureAudioData()
      {
      }

      public CaptureAudioData(AudioInPort port, AudioBitrate bitRate, AudioSamplingRate samplingRate)
      {
         Port = port;
         Bitrate = bitRate;
         SamplingRate = samplingRate;
      }
      #endregion Constructors

      #region Public Properties
      /// <summary>
      /// Protobuf tags 1 to 3 identify these fields on the wire. Renumbering an existing tag stops
      /// data serialized earlier from mapping back onto the same property.
      /// </summary>
      [ProtoBuf.ProtoMember(1)]
      public AudioBitrate Bitrate { get; set; }

      [ProtoBuf.ProtoMember(2)]
      public AudioSamplingRate SamplingRate { get; set; }

      [ProtoBuf.ProtoMember(3)]
      public AudioInPort Port { get; set; }
      #endregion Public Properties

      #region Methods
      /// <summary>
      /// ReferenceEquals is used instead of == null because == on this type would call this
      /// operator again and recurse. Two nulls are equal, a null and a non-null are not, and
      /// otherwise the typed Equals decides.
      /// </summary>
      public static bool operator ==(CaptureAudioData left, CaptureAudioData right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(CaptureAudioData left, CaptureAudioData right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         // The as cast turns null, or any object that is not a CaptureAudioData, into null, and
         // the typed Equals answers that with false.
         return Equals(obj as CaptureAudioData);
      }

      public bool Equals(CaptureAudioData other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         // The types must match exactly, so an instance of a derived class never equals a base
         // instance even when Port, Bitrate and SamplingRate agree. This keeps a.Equals(b) and
         // b.Equals(a) giving the same answer.
         if (GetType() != other.GetType()) { return false; }

         return
            Port == other.Port &&
            Bitrate == other.Bitrate &&
            SamplingRate == other.SamplingRate;
      }

      public override int GetHashCode()
      {
         // Seed 17 and factor 23 mix the three fields in order. The arithmetic can overflow, and
         // in the default unchecked context it wraps instead of throwing. Any field added to
         // Equals must also be folded in here so that equal objects keep equal hashes.
         int result = 17;
         result = (result * 23) + Port.GetHashCode();
         result = (result * 23) + Bitrate.GetHashCode();
         result = (result * 23) + SamplingRate.GetHashCode();
         return result;
      }

      public override string ToString()
      {
         StringBuilder stringBuilder = new StringBuilder();
         // Each entry ends with a line break. CaptureData.ToString relies on this when it appends
         // this text without adding a break of its own.
         stringBuilder.Append("Port: ").AppendLine(Port.ToString());
         stringBuilder.Append("Bitrate: ").AppendLine(Bitrate.ToString());
         stringBuilder.Append("SamplingRate: ").AppendLine(SamplingRate.ToString());
         return stringBuilder.ToString();
      }

      public virtual object DeepClone()
      {
         // A fresh instance goes to the protected overload, which copies into whatever target it
         // is given. A derived class can override this method and pass an instance of its own type
         // to reuse that copying.
         return DeepClone(new CaptureAudioData());
      }

      protected CaptureAudioData DeepClone(CaptureAudioData obj)
      {
         // A null target gives back null instead of throwing.
         if (obj == null) { return null; }

         obj.Bitrate = Bitrate;
         obj.Port = Port;
         obj.SamplingRate = SamplingRate;

         return obj;
      }
      #endregion Methods
   }

   [Serializable]
   [ProtoBuf.ProtoContract]
   public class AudioOutData : IEquatable<AudioOutData>, IDeepCloneable
   {
      #region Constructors
      public AudioOutData()
      {
      }

      public AudioOutData(bool enable, int volume, bool mute)
      {
         Enable = enable;
         Volume = volume;
         Mute = mute;
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public bool Enable { get; set; }

      [ProtoBuf.ProtoMember(2)]
      public bool Mute { get; set; }

      [ProtoBuf.ProtoMember(3)]
      public int Volume { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(AudioOutData left, AudioOutData right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(AudioOutData left, AudioOutData right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as AudioOutData);
      }

      public bool Equals(AudioOutData other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         if (GetType() != other.GetType()) { return false; }

         return
            Enable == other.Enable &&
            Volume == other.Volume &&
            Mute == other.Mute;
      }

      public override int GetHashCode()
      {
         // Worked example: Enable true, Volume 50 and Mute false give 17*23+1 = 392, then
         // 392*23+50 = 9066, then 9066*23+0 = 208518. A bool hashes to 1 for true and 0 for false,
         // and an int hashes to its own value.
         int result = 17;
         result = (result * 23) + Enable.GetHashCode();
         result = (result * 23) + Volume.GetHashCode();
         result = (result * 23) + Mute.GetHashCode();
         return result;
      }

      public override string ToString()
      {
         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.Append("Enable: ").AppendLine(Enable.ToString());
         stringBuilder.Append("Volume: ").AppendLine(Volume.ToString());
         stringBuilder.Append("Mute: ").AppendLine(Mute.ToString());
         return stringBuilder.ToString();
      }

      public virtual object DeepClone()
      {
         return DeepClone(new AudioOutData());
      }

      protected AudioOutData DeepClone(AudioOutData obj)
      {
         if (obj == null) { return null; }

         obj.Enable = Enable;
         obj.Volume = Volume;
         obj.Mute = Mute;

         return obj;
      }
      #endregion Methods
   }

   [Serializable]
   [ProtoBuf.ProtoContract]
   public class Bounds : IEquatable<Bounds>, IDeepCloneable
   {
      #region Constructors
      public Bounds()
      {
      }

      public Bounds(int left, int top, int right, int bottom)
      {
         Left = left;
         Top = top;
         Right = right;
         Bottom = bottom;
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public int Left { get; set; }

      [ProtoBuf.ProtoMember(2)]
      public int Top { get; set; }

      [ProtoBuf.ProtoMember(3)]
      public int Right { get; set; }

      [ProtoBuf.ProtoMember(4)]
      public int Bottom { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(Bounds left, Bounds right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(Bounds left, Bounds right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         // The is test sends anything that is not a Bounds straight to false, so the as cast after
         // it never yields null for a non-null argument.
         return (obj is Bounds) && Equals(obj as Bounds);
      }

      public bool Equals(Bounds other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         if (GetType() != other.GetType()) { return false; }

         return
            Left == other.Left &&
            Top == other.Top &&
            Right == other.Right &&
            Bottom == other.Bottom;
      }

      public override int GetHashCode()
      {
         // Worked example: Bounds(1, 2, 3, 4) goes 392, 9018, 207417 and ends at 4770595. Each
         // step multiplies by 23 and adds the next edge, in Left, Top, Right, Bottom order.
         int result = 17;
         result = (result * 23) + Left.GetHashCode();
         result = (result * 23) + Top.GetHashCode();
         result = (result * 23) + Right.GetHashCode();
         result = (result * 23) + Bottom.GetHashCode();
         return result;
      }

      public override string ToString()
      {
         return string.Format("Left: {0}, Top: {1}, Right: {2}, Bottom: {3}", Left, Top, Right, Bottom);
      }

      public virtual object DeepClone()
      {
         return DeepClone(new Bounds());
      }

      protected Bounds DeepClone(Bounds obj)
      {
         if (obj == null) { return null; }

         obj.Left = Left;
         obj.Top = Top;
         obj.Right = Right;
         obj.Bottom = Bottom;

         return obj;
      }
      #endregion Methods
   }

   [Serializable]
   [ProtoBuf.ProtoContract]
   public class CaptureData : IEquatable<CaptureData>, IDeepCloneable
   {
      #region Constructors
      public CaptureData()
      {
         // The default constructor fills AudioIn so a new block has audio settings to compare,
         // hash and clone. The setter still accepts null, and the members below handle that case.
         AudioIn = new CaptureAudioData();
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public CaptureAudioData AudioIn { get; set; }

      [ProtoBuf.ProtoMember(2)]
      public CaptureFpsDivider HdmiVideoInFpsDivider { get; set; }

      [ProtoBuf.ProtoMember(3)]
      public int NoSignalDelay { get; set; }

      [ProtoBuf.ProtoMember(4)]
      public bool StopCaptureOnInputSignalLoss { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(CaptureData left, CaptureData right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(CaptureData left, CaptureData right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as CaptureData);
      }

      public bool Equals(CaptureData other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         if (GetType() != other.GetType()) { return false; }

         // AudioIn is compared with CaptureAudioData's == operator. Two null audio blocks count as
         // equal; otherwise their Port, Bitrate and SamplingRate decide.
         return
            HdmiVideoInFpsDivider == other.HdmiVideoInFpsDivider &&
            AudioIn == other.AudioIn &&
            StopCaptureOnInputSignalLoss == other.StopCaptureOnInputSignalLoss &&
            NoSignalDelay == other.NoSignalDelay;
      }

      public override int GetHashCode()
      {
         int result = 17;
         result = (result * 23) + HdmiVideoInFpsDivider.GetHashCode();
         result = (result * 23) + StopCaptureOnInputSignalLoss.GetHashCode();
         // A null AudioIn adds nothing to the hash. This agrees with Equals, where null equals
         // only null.
         if (AudioIn != null) { result = (result * 23) + AudioIn.GetHashCode(); }
         result = (result * 23) + NoSignalDelay.GetHashCode();
         return result;
      }

      public override string ToString()
      {
         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.AppendLine("AudioIn:");
         // Append is used here instead of AppendLine because the nested ToString already ends each
         // of its entries with a line break.
         stringBuilder.Append(AudioIn != null ? AudioIn.ToString() : "null");
         stringBuilder.Append("HdmiVideoInFpsDivider: ").AppendLine(HdmiVideoInFpsDivider.ToString());
         stringBuilder.Append("StopCaptureOnInputSignalLoss: ").AppendLine(StopCaptureOnInputSignalLoss.ToString());
         stringBuilder.Append("NoSignalDelay: ").AppendLine(NoSignalDelay.ToString());

         return stringBuilder.ToString();
      }

      public virtual object DeepClone()
      {
         // new CaptureData() creates its own AudioIn, which the copy step then replaces.
         return DeepClone(new CaptureData());
      }

      protected CaptureData DeepClone(CaptureData obj)
      {
         if (obj == null) { return null; }

         obj.HdmiVideoInFpsDivider = this.HdmiVideoInFpsDivider;
         // AudioIn is cloned through its own DeepClone, so the copy and the original never share
         // one audio block. A null AudioIn stays null.
         obj.AudioIn = this.AudioIn != null ? this.AudioIn.DeepClone() as CaptureAudioData : null;
         obj.StopCaptureOnInputSignalLoss = this.StopCaptureOnInputSignalLoss;
         obj.NoSignalDelay = this.NoSignalDelay;
         return obj;
      }
      #endregion Methods
   }
}
