using System;
using System.Runtime.Serialization;
using System.Text;

using ServiceStack;

namespace QUALETRO.Types
{
  ///<summary>
  /// This class has settings of RS232 port of the unit.
  ///</summary>
  [Serializable]
  [DataContract]
  [Api(Description="RS232 settings of the unit.")]
  public class Rs232Settings : IEquatable<Rs232Settings>, IDeepCloneable
  {
    /// <summary>
    /// This ctor creates a default instance of this class.
    /// </summary>
    public Rs232Settings()
    {
      // These defaults describe a disabled port set to 115200 baud, 8 data bits, no parity, 1 stop
      // bit and no flow control, in conduit mode as a TCP client on port 11999. An empty address
      // is used instead of null.
      Enable = false;
      TargetUnitAddress = string.Empty;
      BaudRate = RS232BaudRate.Baud115200;
      Parity = RS232ParityCheck.UseNone;
      DataBits = RS232DataBits.Use8;
      StopBits = RS232StopBits.Use1;
      FlowControl = RS232FlowControl.UseNone;
      Mode = RS232Mode.Conduit;
      TcpMode = RS232TcpMode.Client;
      TcpPort = 11999; // default port
    }

    /// <summary>
    /// This field indicates whether or not the RS232 transaction using TCP/IP is enabled.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Enable", Description="Boolean value indicating whether or not the RS232 virtualization is enabled.")]
    public bool Enable { get; set; }

    /// <summary>
    /// Gets or sets the RS232 baud rate.
    /// </summary>
    [DataMember]
    [ApiMember(Name="BaudRate", Description="RS232 communication speed.")]
    [ApiAllowableValues("BaudRate", typeof(RS232BaudRate))]
    public RS232BaudRate BaudRate { get; set; }

    /// <summary>
    /// Gets or sets the RS232 parity.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Parity", Description="RS232 parity.")]
    [ApiAllowableValues("Parity", typeof(RS232ParityCheck))]
    public RS232ParityCheck Parity { get; set; }

    /// <summary>
    /// Gets or sets the RS232 data bits.
    /// </summary>
    [DataMember]
    [ApiMember(Name="DataBits", Description="RS232 data bits to use for communication.")]
    [ApiAllowableValues("DataBits", typeof(RS232DataBits))]
    public RS232DataBits DataBits { get; set; }

    /// <summary>
    /// Gets or sets the RS232 stop bits.
    /// </summary>
    [DataMember]
    [ApiMember(Name="StopBits", Description="RS232 stop bits to use for communication.")]
    [ApiAllowableValues("StopBits", typeof(RS232StopBits))]
    public RS232StopBits StopBits { get; set; }

    /// <summary>
    /// Gets or sets the RS232 flow contrl.
    /// </summary>
    [DataMember]
    [ApiMember(Name="FlowControl", Description="RS232 flow control.")]
    [ApiAllowableValues("FlowControl", typeof(RS232FlowControl))]
    public RS232FlowControl FlowControl { get; set; }

    /// <summary>
    /// Gets or sets the target unit IP address.
    /// </summary>
    [DataMember]
    [ApiMember(Name="TargetUnitAddress", Description="IP address of the unit to establish communication.")]
    public string TargetUnitAddress { get; set; }

    /// <summary>
    /// Gets or sets the RS232 connection mode.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Mode", Description="RS232 connection mode.")]
    [ApiAllowableValues("Mode", typeof(RS232Mode))]
    public RS232Mode Mode { get; set; }

    /// <summary>
    /// Gets or sets the TCP mode.
    /// </summary>
    [DataMember]
    [ApiMember(Name="TcpMode", Description="TCP mode.")]
    [ApiAllowableValues("TcpMode", typeof(RS232TcpMode))]
    public RS232TcpMode TcpMode { get; set; }

    /// <summary>
    /// Gets or sets the TCP port.
    /// </summary>
    [DataMember]
    [ApiMember(Name="TcpPort", Description="TCP port.")]
    public int TcpPort { get; set; }

    #region Deep Clone and Hashcode
    /// <summary>
    /// Implement the == operator.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator ==(Rs232Settings left, Rs232Settings right)
    {
      // Both null, or the same instance, count as equal. The object casts below keep the check
      // from recursing into this operator.
      if (ReferenceEquals(left, right))
        return true;

      if ((object)left == null || (object)right == null)
        return false;

      return left.Equals(right);
    }

    /// <summary>
    /// Implement the != operator.
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator !=(Rs232Settings left, Rs232Settings right)
    {
      return !(left == right);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Rs232Settings);
    }

    /// <summary>
    /// Equality method for the class.
    /// Checks reference equality and object type, then compares each member.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(Rs232Settings other)
    {
      // Uses the overloaded == operator, which handles a null other before any member is read.
      if (other == null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      // Requires the exact same runtime type, so subclasses never compare equal to this base type.
      if (GetType() != other.GetType())
        return false;

      // TargetUnitAddress uses ordinal string equality, so addresses that differ only in case or
      // spacing are not equal.
      bool equal =
        Enable == other.Enable &&
        TargetUnitAddress == other.TargetUnitAddress &&
        BaudRate == other.BaudRate &&
        Parity == other.Parity &&
        DataBits == other.DataBits &&
        StopBits == other.StopBits &&
        FlowControl == other.FlowControl &&
        Mode == other.Mode &&
        TcpMode == other.TcpMode &&
        TcpPort == other.TcpPort;

      return equal;
    }

    /// <summary>
    /// Gets the hash code for the current object.
    /// Called when adding objects to ConcurrentBags, ConcurrentDictionaries, etc.
    /// This creates the hash code of an object by combining the
    /// hash code of each of its key variables with a rotating shift.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Rotate-and-add over every compared member, in the same set that Equals uses. If a member
      // is added to Equals, it must also be added here, or equal instances could hash differently.
      int hash = Enable.GetHashCode();
      // A null address adds 0, so the hash does not throw even though the constructor never leaves
      // the address null.
      hash = ((hash << 2) | (hash >> 30)) + (TargetUnitAddress?.GetHashCode() ?? 0);
      hash = ((hash << 2) | (hash >> 30)) + BaudRate.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + Parity.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + DataBits.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + StopBits.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + FlowControl.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + Mode.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + TcpMode.GetHashCode();
      hash = ((hash << 2) | (hash >> 30)) + TcpPort.GetHashCode();

      return hash;
    }

    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append("Enable: ").AppendLine(this.Enable.ToString());
      // Prints "null" for a null address so the output keeps one line per field.
      sb.Append("Target IP: ").AppendLine(this.TargetUnitAddress ?? "null");
      sb.Append("Baud: ").AppendLine(this.BaudRate.ToString());
      sb.Append("Parity: ").AppendLine(this.Parity.ToString());
      sb.Append("Data Bits: ").AppendLine(this.DataBits.ToString());
      sb.Append("Stop Bits: ").AppendLine(this.StopBits.ToString());
      sb.Append("Flow Control: ").AppendLine(this.FlowControl.ToString());
      sb.Append("Mode: ").AppendLine(this.Mode.ToString());
      sb.Append("TCP Mode: ").AppendLine(this.TcpMode.ToString());
      sb.Append("TCP Port: ").AppendLine(this.TcpPort.ToString());
      return sb.ToString();
    }

    /// <summary>
    /// Creates a deep clone of the given instance.
    /// </summary>
    /// <returns></returns>
    public virtual object DeepClone()
    {
      return DeepClone(new Rs232Settings());
    }

    /// <summary>
    /// Fills the instance given by the caller, which lets a subclass pass its own type. A null
    /// target gives null instead of throwing. All members are value types or immutable strings, so
    /// the copy is fully independent.
    /// </summary>
    protected Rs232Settings DeepClone(Rs232Settings obj)
    {
      if (obj == null)
        return null;

      obj.Enable = Enable;
      obj.TargetUnitAddress = TargetUnitAddress;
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
    #endregion Deep clone and hashcode 
  }
}
