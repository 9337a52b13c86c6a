/*
 * Extends LocalSyslogConfiguration with a host URI and port, both serialized as data contract
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
  [Serializable]
  [DataContract]
  public class RemoteSyslogConfiguration : LocalSyslogConfiguration
  {
    [DataMember]
    public Uri Host { get; set; }

    [DataMember]
    public int Port { get; set; }
  }
}
