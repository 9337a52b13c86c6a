/*
 * Serial-port settings (line format, flow control and mode) plus a TCP mode, TCP port and target
 * address, carried as a protobuf message. The constructor gives every field a value. Equality,
 * hashing, text output and cloning all walk the same ten fields, so a field added to one of them
 * must be added to the other three and given a new ProtoMember tag.
 */
using System;
using System.Text;
using Matrox.Utilities;

namespace Garvevik.Types
{
   [Serializable]
   [ProtoBuf.ProtoContract]
   public class RS232Data : IEquatable<RS232Data>, IDeepCloneable
   {
      #region Constructors
      public RS232Data()
      {
         // Every field is set here, so two default-built instances compare equal and hash alike.
         // The defaults describe a disabled link at 115200 baud with 8 data bits, no parity, 1
         // stop bit and no flow control.
         Enable = false;
         TargetDeviceAddress = string.Empty;
         BaudRate = RS232BaudRate.Baud115200;
         Parity = RS232ParityCheck.UseNone;
         DataBits = RS232DataBitCount.Use8;
         StopBits = RS232StopBitCount.Use1;
         FlowControl = RS232FlowControl.UseNone;
         Mode = RS232Mode.NotSpecified;
         TcpMode = RS232TcpMode.NotSpecified;
         TcpPort = 11999;
      }
      #endregion Constructors

      #region Public Properties
      [ProtoBuf.ProtoMember(1)]
      public bool Enable { get; set; }

      [ProtoBuf.ProtoMember(2)]
      public RS232BaudRate BaudRate { get; set; }

      [ProtoBuf.ProtoMember(3)]
      public RS232ParityCheck Parity { get; set; }

      [ProtoBuf.ProtoMember(4)]
      public RS232DataBitCount DataBits { get; set; }

      [ProtoBuf.ProtoMember(5)]
      public RS232StopBitCount StopBits { get; set; }

      [ProtoBuf.ProtoMember(6)]
      public RS232FlowControl FlowControl { get; set; }

      [ProtoBuf.ProtoMember(7)]
      public string TargetDeviceAddress { get; set; }

      [ProtoBuf.ProtoMember(8)]
      public RS232Mode Mode { get; set; }

      [ProtoBuf.ProtoMember(9)]
      public RS232TcpMode TcpMode { get; set; }

      [ProtoBuf.ProtoMember(10)]
      public int TcpPort { get; set; }
      #endregion Public Properties

      #region Methods
      public static bool operator ==(RS232Data left, RS232Data right)
      {
         if (object.ReferenceEquals(left, null))
         {
            return object.ReferenceEquals(right, null);
         }

         return left.Equals(right);
      }

      public static bool operator !=(RS232Data left, RS232Data right)
      {
         return !(left == right);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as RS232Data);
      }

      public bool Equals(RS232Data other)
      {
         if (object.ReferenceEquals(other, null)) { return false; }
         if (object.ReferenceEquals(this, other)) { return true; }
         // The types must match exactly, so a subclass instance with identical settings is still
         // unequal.
         if (this.GetType() != other.GetType()) { return false; }

         // The address strings compare by ordinal value, and two null addresses are equal. The
         // other fields are compared with their own == operators.
         return
            Enable == other.Enable &&
            TargetDeviceAddress == other.TargetDeviceAddress &&
            BaudRate == other.BaudRate &&
            Parity == other.Parity &&
            DataBits == other.DataBits &&
            StopBits == other.StopBits &&
            FlowControl == other.FlowControl &&
            Mode == other.Mode &&
            TcpMode == other.TcpMode &&
            TcpPort == other.TcpPort;
      }

      public override int GetHashCode()
      {
         int result = 17;
         result = (result * 23) + Enable.GetHashCode();
         // A null address is skipped so the hash never calls a method on null.
         if (TargetDeviceAddress != null) { result = (result * 23) + TargetDeviceAddress.GetHashCode(); }
         result = (result * 23) + BaudRate.GetHashCode();
         result = (result * 23) + Parity.GetHashCode();
         result = (result * 23) + DataBits.GetHashCode();
         result = (result * 23) + StopBits.GetHashCode();
         result = (result * 23) + FlowControl.GetHashCode();
         result = (result * 23) + Mode.GetHashCode();
         result = (result * 23) + TcpMode.GetHashCode();
         result = (result * 23) + TcpPort.GetHashCode();

         return result;
      }

      public override string ToString()
      {
         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.Append("Enable: ").AppendLine(Enable.ToString());
         // A null address prints as the text null instead of an empty line.
         stringBuilder.Append("Target IP: ").AppendLine(TargetDeviceAddress != null ? TargetDeviceAddress : "null");
         stringBuilder.Append("Baud: ").AppendLine(BaudRate.ToString());
         stringBuilder.Append("Parity: ").AppendLine(Parity.ToString());
         stringBuilder.Append("Data Bits: ").AppendLine(DataBits.ToString());
         stringBuilder.Append("Stop Bits: ").AppendLine(StopBits.ToString());
         stringBuilder.Append("Flow Control: ").AppendLine(FlowControl.ToString());
         stringBuilder.Append("Mode: ").AppendLine(Mode.ToString());
         stringBuilder.Append("TCP Mode: ").AppendLine(TcpMode.ToString());
         stringBuilder.Append("TCP Port: ").AppendLine(TcpPort.ToString());

         return stringBuilder.ToString();
      }

      public virtual object DeepClone()
      {
         // Cloning starts from a default-built instance and then overwrites all ten fields, so no
         // constructor default survives into the copy.
         return DeepClone(new RS232Data());
      }

      protected RS232Data DeepClone(RS232Data obj)
      {
         if (obj == null) { return null; }

         obj.Enable = Enable;
         // The address string is shared, not copied. Strings are immutable, so the clone cannot
         // change the original's value through it.
         obj.TargetDeviceAddress = TargetDeviceAddress;
         obj.BaudRate = BaudRate;
         obj.Parity = Parity;
         obj.DataBits = DataBits;
         obj.StopBits = StopBits;
         obj.FlowControl = FlowControl;
         obj.Mode = Mode;
         obj.TcpMode = TcpMode;
         obj.TcpPort = TcpPort;

         return obj;
      }
      #endregion Methods
   }
}
