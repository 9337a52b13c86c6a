using ValvoRo.Utils;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValvoRo.Device.QUALETRO.Native
{
    public partial class NativeMethods
    {

        /// <summary>
        /// <see cref="Xmsl_EngineLoadCb"/>
        /// </summary>
        public partial struct Xmsl_EngineLoad
        {
            #region Equals, GetHashCode & ToString
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                // The exact runtime type must match, so a boxed value of another struct with the
                // same fields never compares equal, and the cast below cannot throw.
                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_EngineLoad value = (Xmsl_EngineLoad)obj;

                // All five load fields take part, so two samples that differ in any one engine are
                // unequal.
                return m_uiVpe == value.m_uiVpe && m_uiVpc == value.m_uiVpc && m_uiVc == value.m_uiVc && m_uiCe == value.m_uiCe && m_uiGpu == value.m_uiGpu;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // Each step moves the running hash left by two bits, ORs in the bits from the
                // right shift by 30, and adds the next field's hash. For a non-negative hash below
                // 2^30 the right shift yields 0, so the step is h * 4 + next. For example, 5 then
                // 3 gives 5 * 4 + 3 = 23.
                int hashcode = m_uiVpe.GetHashCode();
                // Field order matters. Swapping the VPE and VPC values generally changes the hash,
                // so keep this order in step with Equals.
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiVpc.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiVc.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiCe.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiGpu.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                // The invariant culture keeps the text the same on every machine, so logged lines
                // can be compared across hosts.
                return string.Format(CultureInfo.InvariantCulture, "VPE = {0}, VPC = {1}, VC = {2}, CE = {3}, GPU = {4}", m_uiVpe, m_uiVpc, m_uiVc, m_uiCe, m_uiGpu);
            }

            #endregion

        } // Xmsl_EngineLoad

        /// <summary>
        /// <see cref="Xmsl_StoppedOnFailureEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_StoppedOnFailureEvent
        {
            /// <summary>
            /// Reference to the module being stopped
            /// </summary>
            public ulong m_hModule;
            /// <summary>
            /// Process-related error that caused the module to stop.
            /// </summary>
            public LowLevelReturnCode m_eErrorCode;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_StoppedOnFailureEvent value1, Xmsl_StoppedOnFailureEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_StoppedOnFailureEvent value1, Xmsl_StoppedOnFailureEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_StoppedOnFailureEvent value = (Xmsl_StoppedOnFailureEvent)obj;

                // A module handle and an error code together identify one stop. The same module
                // failing with a different code is a different event.
                return m_hModule == value.m_hModule && m_eErrorCode == value.m_eErrorCode;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // The ulong handle's hash folds its 64 bits into an int, so two handles can share
                // a hash while Equals still separates them.
                int hashcode = m_hModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_eErrorCode.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Module handle = {0}, Error code = {1}", m_hModule, m_eErrorCode);
            }
            #endregion

        } // Xmsl_StoppedOnFailureEvent

        /// <summary>
        /// <see cref="Xmsl_StoppedOnEosEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_StoppedOnEosEvent
        {
            /// <summary>
            /// Reference to the module being stopped
            /// </summary>
            public ulong m_hModule;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_StoppedOnEosEvent value1, Xmsl_StoppedOnEosEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_StoppedOnEosEvent value1, Xmsl_StoppedOnEosEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_StoppedOnEosEvent value = (Xmsl_StoppedOnEosEvent)obj;

                // Only the handle identifies an end-of-stream stop, because the event carries
                // nothing else.
                return m_hModule == value.m_hModule;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                return m_hModule.GetHashCode();
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Module handle = {0}", m_hModule);
            }
            #endregion

        } // Xmsl_StoppedOnEosEvent

        /// <summary>
        /// <see cref="Xmsl_NetServerReadyCb"/> and <see cref="Xmsl_NetClientModerateBitrateEvent"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_NetServerReadyEvent
        {
            /// <summary>
            /// Reference to the net server module exposing the URL and SDP above.
            /// </summary>
            public ulong m_hNetServerModule;
            /// <summary>
            /// Is net server ready to receive clients?
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bIsReady;
            /// <summary>
            /// Media URI - updated each time the player attempts to connect.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string m_szUrl;
            /// <summary>
            /// Media SDP - updated each time the player attempts to connect. Contains one video media of type <see cref="Xmsl_VideoParameters"/> with format fmt=920
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string m_szSdp;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_NetServerReadyEvent value1, Xmsl_NetServerReadyEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_NetServerReadyEvent value1, Xmsl_NetServerReadyEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_NetServerReadyEvent value = (Xmsl_NetServerReadyEvent)obj;

                // String fields compare by value with ordinal string equality, so case or trailing
                // characters in the URL or SDP make events unequal.
                return m_hNetServerModule == value.m_hNetServerModule && m_bIsReady == value.m_bIsReady && m_szUrl == value.m_szUrl && m_szSdp == value.m_szSdp;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // The hash uses the same four fields as Equals, in the same order, so equal events
                // always hash alike.
                int hashcode = m_hNetServerModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_bIsReady.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_szUrl.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_szSdp.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Net server module = {0}, IsReady = {1}. URL = {2}, SDP = {3}", m_hNetServerModule, m_bIsReady, m_szUrl, m_szSdp);
            }

            #endregion

        } // Xmsl_NetServerReadyEvent

        /// <summary>
        /// <see cref="Xmsl_NetServerReadyLongUrlCb"/> and <see cref="Xmsl_NetClientModerateBitrateLongUrlEvent"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_NetServerReadyLongUrlEvent
        {
            /// <summary>
            /// Reference to the net server module exposing the URL and SDP above.
            /// </summary>
            public ulong m_hNetServerModule;
            /// <summary>
            /// Is net server ready to receive clients?
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bIsReady;
            /// <summary>
            /// Media URI - updated each time the player attempts to connect.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string m_szLongUrl;
            /// <summary>
            /// Media SDP - updated each time the player attempts to connect. Contains one video media of type <see cref="Xmsl_VideoParameters"/> with format fmt=920
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string m_szSdp;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_NetServerReadyLongUrlEvent value1, Xmsl_NetServerReadyLongUrlEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_NetServerReadyLongUrlEvent value1, Xmsl_NetServerReadyLongUrlEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                // The exact-type test runs before unboxing. Passing null or any other boxed type
                // returns false instead of throwing.
                if (obj != null && obj.GetType() == typeof(Xmsl_NetServerReadyLongUrlEvent))
                {
                    // The unboxed copy binds to the Equals(in ...) overload below, which does the
                    // field comparison.
                    return Equals((Xmsl_NetServerReadyLongUrlEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_NetServerReadyLongUrlEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // The URL slot here holds up to 511 characters plus the terminator, against 127 in
                // Xmsl_NetServerReadyEvent. The two records are separate types and never compare
                // equal to each other.
                return m_hNetServerModule == other.m_hNetServerModule && m_bIsReady == other.m_bIsReady && m_szLongUrl == other.m_szLongUrl && m_szSdp == other.m_szSdp;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // The hash keeps the field order of Equals. A change to either must be made in
                // both.
                int hashcode = m_hNetServerModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_bIsReady.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_szLongUrl.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_szSdp.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Net server module = {0}, IsReady = {1}. URL = {2}, SDP = {3}", m_hNetServerModule, m_bIsReady, m_szLongUrl, m_szSdp);
            }
            #endregion

        } // Xmsl_NetServerReadyLongUrlEvent

        /// <summary>
        /// <see cref="Xmsl_NetClientInvalidConfigEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_NetClientInvalidConfigEvent
        {
            /// <summary>
            /// Reference to the net client module
            /// </summary>
            public ulong m_hNetClientModule;
            /// <summary>
            /// New media type for this client (should be used for the next Xmsl_RxCreate()).
            /// </summary>
            public Xmsl_MediaType m_eNewMediaType;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_NetClientInvalidConfigEvent value1, Xmsl_NetClientInvalidConfigEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_NetClientInvalidConfigEvent value1, Xmsl_NetClientInvalidConfigEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                // The exact-type test comes first, so the cast below cannot fail and null gives
                // false.
                if (obj != null && obj.GetType() == typeof(Xmsl_NetClientInvalidConfigEvent))
                {
                    return Equals((Xmsl_NetClientInvalidConfigEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_NetClientInvalidConfigEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // A new media type reported for the same client counts as a different event.
                return m_hNetClientModule == other.m_hNetClientModule && m_eNewMediaType == other.m_eNewMediaType;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_hNetClientModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_eNewMediaType.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Net client module = {0}, NewMediaType = {1}.", m_hNetClientModule, m_eNewMediaType);
            }
            #endregion

        } // Xmsl_NetClientInvalidConfigEvent

        /// <summary>
        /// <see cref="Xmsl_UsbDigitizerTouchedEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_UsbDigitizerTouchedEvent
        {
            /// <summary>
            /// Takeover happens on this bus ID.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string m_szBusId;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_UsbDigitizerTouchedEvent value1, Xmsl_UsbDigitizerTouchedEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_UsbDigitizerTouchedEvent value1, Xmsl_UsbDigitizerTouchedEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                // Only the exact struct type is accepted. A boxed Xmsl_TooManyUsbDevicesEvent with
                // the same bus ID is not equal.
                if (obj != null && obj.GetType() == typeof(Xmsl_UsbDigitizerTouchedEvent))
                {
                    return Equals((Xmsl_UsbDigitizerTouchedEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_UsbDigitizerTouchedEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // Bus IDs compare as whole strings. The marshalled value holds at most 31
                // characters.
                return m_szBusId == other.m_szBusId;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // The hash comes only from the bus ID, matching Equals.
                return m_szBusId.GetHashCode();
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                // An invariant interpolated string gives culture-independent output, like
                // string.Format with InvariantCulture elsewhere.
                return FormattableString.Invariant($"BusId = {m_szBusId}");
            }
            #endregion // ==, !=, Equals, GetHashCode & ToString

        } // Xmsl_UsbDigitizerTouchedEvent

        /// <summary>
        /// <see cref="Xmsl_TooManyUsbDevicesEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_TooManyUsbDevicesEvent
        {
            /// <summary>
            /// IP address of the module this event was sent from. In case of a primary TAx2, this will be an empty string, otherwise it will carry some valid IP address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szRxIpAddress;
            /// <summary>
            /// Unique ID of the USB host that tries to attach more devices, than supported (usually 1)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string m_szBusId;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_TooManyUsbDevicesEvent value1, Xmsl_TooManyUsbDevicesEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_TooManyUsbDevicesEvent value1, Xmsl_TooManyUsbDevicesEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(Xmsl_TooManyUsbDevicesEvent))
                {
                    return Equals((Xmsl_TooManyUsbDevicesEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_TooManyUsbDevicesEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // The field comment says the address is empty for a primary unit. An empty address
                // and a non-empty one on the same bus are therefore different events.
                return m_szRxIpAddress == other.m_szRxIpAddress && m_szBusId == other.m_szBusId;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // HashCodeBuilder is used here in place of the shift-and-add chain, so this hash
                // is not built the same way as the other records.
                HashCodeBuilder hashCodeBuilder = new HashCodeBuilder(0);

                hashCodeBuilder.Add(m_szRxIpAddress);
                hashCodeBuilder.Add(m_szBusId);

                // The explicit int conversion produces the final hash. It must keep the two Add
                // calls in the same order as the Equals fields.
                return (int)hashCodeBuilder;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return FormattableString.Invariant($"m_szRxIpAddress = {m_szRxIpAddress}, BusId = {m_szBusId}");
            }
            #endregion // ==, !=, Equals, GetHashCode & ToString

        }; // Xmsl_TooManyUsbDevicesEvent

        /// <summary>
        /// <see cref="Xmsl_SyncWithGroupEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_SyncWithGroupEvent
        {
            /// <summary>
            /// Reffers to a valid component module
            /// </summary>
            public ulong m_hModule;
            /// <summary>
            /// Valid value is 0 to (max.input number -1)
            /// </summary>
            public uint m_uiInputIndex;
            /// <summary>
            /// SyncGroupId produced by the aggregator that has produced the sync signal
            /// </summary>
            public uint m_uiSyncGroupId;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_SyncWithGroupEvent value1, Xmsl_SyncWithGroupEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_SyncWithGroupEvent value1, Xmsl_SyncWithGroupEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(Xmsl_SyncWithGroupEvent))
                {
                    return Equals((Xmsl_SyncWithGroupEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_SyncWithGroupEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // Module, input index and sync group must all match. The same input rejoining
                // another group is a new event.
                return m_hModule == other.m_hModule && m_uiInputIndex == other.m_uiInputIndex && m_uiSyncGroupId == other.m_uiSyncGroupId;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // The input index is meant to range from 0 to the input count minus 1. For an
                // index of 1 and group 7 with a zero module hash, the chain gives (0 * 4 + 1) * 4
                // + 7 = 11.
                int hashcode = m_hModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiInputIndex.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiSyncGroupId.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                // The interpolated string is filled in before string.Format sees it, so the
                // culture argument does not affect the numbers here.
                return string.Format(CultureInfo.InvariantCulture, $"module handle = {m_hModule}, Input index = {m_uiInputIndex}, SyncGroup Id = {m_uiSyncGroupId}.");
            }
            #endregion // ==, !=, Equals, GetHashCode & ToString

        }; // Xmsl_SyncWithGroupEvent

        /// <summary>
        /// <see cref="Xmsl_VoutBlankUnblankEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_VoutBlankUnblankEvent
        {
            /// <summary>
            /// Reference to the vout module providing this event
            /// </summary>
            public ulong m_hModule;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_VoutBlankUnblankEvent value1, Xmsl_VoutBlankUnblankEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_VoutBlankUnblankEvent value1, Xmsl_VoutBlankUnblankEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(Xmsl_VoutBlankUnblankEvent))
                {
                    return Equals((Xmsl_VoutBlankUnblankEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_VoutBlankUnblankEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // Blank and unblank events carry only the module handle, so two events from one
                // module are always equal whichever way they switched.
                return m_hModule == other.m_hModule;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                return m_hModule.GetHashCode();
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return FormattableString.Invariant($"module handle = {m_hModule}.");
            }

            #endregion

        } // Xmsl_VoutBlankUnblankEvent

        /// <summary>
        /// <see cref="Xmsl_FrameRateModerationEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_FrameRateModerationEvent
        {
            /// <summary>
            /// Reference to the VPE filter providing the event
            /// </summary>
            public ulong m_hModule;

            /// <summary>
            /// FPS divisor - this reflects the fact only every Nth frame is allowed to pass forward in the pipeline. N is equal to FPS divisor.
            /// </summary>
            public uint m_uiFpsDivisor;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_FrameRateModerationEvent value1, Xmsl_FrameRateModerationEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_FrameRateModerationEvent value1, Xmsl_FrameRateModerationEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(Xmsl_FrameRateModerationEvent))
                {
                    return Equals((Xmsl_FrameRateModerationEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_FrameRateModerationEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // A divisor of N lets every Nth frame through. A divisor of 3 from 60 fps input
                // passes 20 fps, and a different divisor is a different event.
                return m_hModule == other.m_hModule && m_uiFpsDivisor == other.m_uiFpsDivisor;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_hModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiFpsDivisor.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return FormattableString.Invariant($"module handle = {m_hModule}, Fps divisor = {m_uiFpsDivisor}.");
            }

            #endregion

        } // Xmsl_FrameRateModerationEvent

        /// <summary>
        /// <see cref="Xmsl_PassthroughModeEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_PassthroughModeEvent
        {
            /// <summary>
            /// Reference to the fbc component providing this event
            /// </summary>
            public ulong m_hModule;
            /// <summary>
            /// The input index from 0 to two (active) inputs.
            /// </summary>
            public uint m_uiInputIndex;
            /// <summary>
            /// If true, the fbc enters Passthrough mode, if false - leavs it.
            /// </summary>
            public bool m_bEnter;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_PassthroughModeEvent value1, Xmsl_PassthroughModeEvent value2) => value1.Equals(in value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_PassthroughModeEvent value1, Xmsl_PassthroughModeEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj != null && obj.GetType() == typeof(Xmsl_PassthroughModeEvent))
                {
                    return Equals((Xmsl_PassthroughModeEvent)obj);
                }

                return false;
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public bool Equals(in Xmsl_PassthroughModeEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                // Entering and leaving passthrough on the same input are distinct events because
                // m_bEnter is compared.
                return m_hModule == other.m_hModule && m_uiInputIndex == other.m_uiInputIndex && m_bEnter == other.m_bEnter;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_hModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiInputIndex.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_bEnter.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                // The flag is printed as a phrase rather than True or False to make logs read
                // directly.
                string modeText = m_bEnter ? "Enter Passthrough Mode" : "Exit Passthrough Mode";
                return FormattableString.Invariant($"module handle = {m_hModule}, InputIndex={m_uiInputIndex}, {modeText}.");
            }
            #endregion // ==, !=, Equals, GetHashCode & ToString

        } // Xmsl_PassthroughModeEvent

        /// <summary>
        /// <see cref="Xmsl_WrFileOpenCloseCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_WrFileOpenCloseEvent
        {
            /// <summary>
            /// Reference to the file writer module
            /// </summary>
            public ulong m_hWrFileModule;
            /// <summary>
            /// File path
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string m_szFilePath;
            /// <summary>
            /// File duration in milliseconds (-1 if indefinite). This value is identical to the value set in command.
            /// </summary>
            public uint m_uiFileDurationMsec;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_WrFileOpenCloseEvent value1, Xmsl_WrFileOpenCloseEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_WrFileOpenCloseEvent value1, Xmsl_WrFileOpenCloseEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_WrFileOpenCloseEvent value = (Xmsl_WrFileOpenCloseEvent)obj;

                // File path and duration both take part, so reopening the same path with another
                // duration is a new event.
                return m_hWrFileModule == value.m_hWrFileModule && m_szFilePath == value.m_szFilePath && m_uiFileDurationMsec == value.m_uiFileDurationMsec;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_hWrFileModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_szFilePath.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiFileDurationMsec.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                // An indefinite duration given as -1 arrives in this unsigned field as 4294967295
                // and is printed as that number of ms.
                return string.Format(CultureInfo.InvariantCulture, "File writer module = {0}, File path = {1}, File duration = {2} ms", m_hWrFileModule, m_szFilePath, m_uiFileDurationMsec);
            }
            #endregion

        } // Xmsl_WrFileOpenCloseEvent

        /// <summary>
        /// <see cref="Xmsl_VideoInModeChangedCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_VideoInModeChangedEvent
        {
            /// <summary>
            /// Must be 0 for HDMI input (SV-2).
            /// </summary>
            public uint m_uiPortIndex;
            /// <summary>
            /// True if a valid input signal is detected and it is in the supported modes.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bValidSignal;
            /// <summary>
            /// The video parameters are only meaningful while m_bValidSignal is true. Equals and
            /// GetHashCode ignore them otherwise.
            /// </summary>
            public Xmsl_VideoParameters m_oVideoParams;
            /// <summary>
            /// A value identifying a pair of events typically, but not always an 'invalid' event followed by a 'valid' event. It is given to allow to create a LUT if desired (register ID, event index). 
            /// </summary>
            public uint m_uiEventPairUid;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_VideoInModeChangedEvent value1, Xmsl_VideoInModeChangedEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_VideoInModeChangedEvent value1, Xmsl_VideoInModeChangedEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_VideoInModeChangedEvent value = (Xmsl_VideoInModeChangedEvent)obj;

                bool equals = m_uiPortIndex == value.m_uiPortIndex && m_bValidSignal == value.m_bValidSignal && m_uiEventPairUid == value.m_uiEventPairUid;

                // Parameters are compared only when both events report a valid signal, since the
                // flag was already found equal. Two invalid-signal events with the same port and
                // pair ID are equal whatever their parameters hold.
                if (equals && m_bValidSignal)
                {
                    // This relies on the == operator defined for Xmsl_VideoParameters.
                    equals = m_oVideoParams == value.m_oVideoParams;
                }

                return equals;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_uiPortIndex.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_bValidSignal.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiEventPairUid.GetHashCode();
                // The hash adds the parameters under the same condition as Equals. Hashing them on
                // an invalid signal would give equal events different hashes.
                if (m_bValidSignal)
                {
                    hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_oVideoParams.GetHashCode();
                }

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                // The parameters are printed even when the signal is invalid, through their own
                // ToString.
                return string.Format(CultureInfo.InvariantCulture, "Port index = {0}, Valid signal = {1}, Pair ID = {2}, Video parameters = {3}", m_uiPortIndex, m_bValidSignal, m_uiEventPairUid, m_oVideoParams);
            }

            #endregion

        } // Xmsl_VideoInModeChangedEvent

        /// <summary>
        /// <see cref="Xmsl_AudioInModeChangedCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_AudioInModeChangedEvent
        {
            /// <summary>
            /// Must be 0 for HDMI input (SV-2).
            /// </summary>
            public uint m_uiPortIndex;
            /// <summary>
            /// Since the audio signal is part of the HDMI input signal, this value is always true.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bValidSignal;
            /// <summary>
            /// The audio parameters are only part of equality and hashing when m_bValidSignal is
            /// true, the same rule as for video.
            /// </summary>
            public Xmsl_AudioParameters m_oAudioParams;
            /// <summary>
            /// A value identifying a pair of events typically, but not always an 'invalid' event followed by a 'valid' event. It is given to allow to create a LUT if desired (register ID, event index). 
            /// </summary>
            public uint m_uiEventPairUid;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_AudioInModeChangedEvent value1, Xmsl_AudioInModeChangedEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_AudioInModeChangedEvent value1, Xmsl_AudioInModeChangedEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_AudioInModeChangedEvent value = (Xmsl_AudioInModeChangedEvent)obj;

                bool equals = m_uiPortIndex == value.m_uiPortIndex && m_bValidSignal == value.m_bValidSignal && m_uiEventPairUid == value.m_uiEventPairUid;

                // Only a valid-signal pair compares its audio parameters. Otherwise port, flag and
                // pair ID alone decide.
                if (equals && m_bValidSignal)
                {
                    equals = m_oAudioParams == value.m_oAudioParams;
                }

                return equals;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_uiPortIndex.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_bValidSignal.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiEventPairUid.GetHashCode();
                if (m_bValidSignal)
                {
                    // This mirrors the condition in Equals so that equal events always produce the
                    // same hash.
                    hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_oAudioParams.GetHashCode();
                }

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Port index = {0}, Valid signal = {1}, Pair ID = {2}, Audio parameters = {3}", m_uiPortIndex, m_bValidSignal, m_uiEventPairUid, m_oAudioParams);
            }

            #endregion

        } // Xmsl_AudioInModeChangedEvent

        /// <summary>
        /// <see cref="Xmsl_EndTransitEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_EndTransitEvent
        {
            /// <summary>
            /// Reference to the VPE component - either Input Layout or Fbc
            /// </summary>
            public ulong m_hCompModule;
            /// <summary>
            /// Valid value is 0 to (max.input number -1)
            /// </summary>
            public uint m_uiInputIndex;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_EndTransitEvent value1, Xmsl_EndTransitEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_EndTransitEvent value1, Xmsl_EndTransitEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_EndTransitEvent value = (Xmsl_EndTransitEvent)obj;

                // The component handle and input index together identify the end of a transition.
                return m_hCompModule == value.m_hCompModule && m_uiInputIndex == value.m_uiInputIndex;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_hCompModule.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiInputIndex.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Handle = {0}, input index = {1}", m_hCompModule, m_uiInputIndex);
            }

            #endregion

        } // Xmsl_EndTransitEvent

        /// <summary>
        /// <see cref="Xmsl_NetClientSkipFrameEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_NetClientSkipFrameEvent
        {
            /// <summary>
            /// The net client module handle is the only data of a skip-frame event and alone
            /// decides equality and the hash.
            /// </summary>
            public ulong m_hNetClientModule;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_NetClientSkipFrameEvent value1, Xmsl_NetClientSkipFrameEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_NetClientSkipFrameEvent value1, Xmsl_NetClientSkipFrameEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_NetClientSkipFrameEvent value = (Xmsl_NetClientSkipFrameEvent)obj;

                return m_hNetClientModule == value.m_hNetClientModule;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                return m_hNetClientModule.GetHashCode();
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Handle = {0}", m_hNetClientModule);
            }

            #endregion

        } // Xmsl_NetClientSkipFrameEvent

        /// <summary>
        /// <see cref="Xmsl_LatencyStatEventCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Xmsl_LatencyStatEvent
        {
            /// <summary>
            /// The module handle, latency and pipeline flag together make up one latency sample.
            /// </summary>
            public ulong m_hModule;

            /// <summary>
            /// The latency is in microseconds. A value of 2500 is printed as 2500 us, that is 2.5
            /// ms.
            /// </summary>
            public uint m_uiLatencyUsec;
            // [BOOL]
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bOptimalPipeline;


            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_LatencyStatEvent value1, Xmsl_LatencyStatEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_LatencyStatEvent value1, Xmsl_LatencyStatEvent value2) => !(value1 == value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public override bool Equals(object obj)
            {


                if (obj == null)
                {
                    return false;
                }

                if (GetType() != obj.GetType())
                {
                    return false;
                }

                Xmsl_LatencyStatEvent value = (Xmsl_LatencyStatEvent)obj;

                // Every field must match, so a repeated reading with the same latency but a
                // changed pipeline flag is a new event.
                return m_hModule == value.m_hModule
                    && m_uiLatencyUsec == value.m_uiLatencyUsec
                    && m_bOptimalPipeline == value.m_bOptimalPipeline;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = m_hModule.GetHashCode();
                // The shift-and-add chain follows Equals' field order. For latency 10 and flag
                // false with a zero module hash, it gives (0 * 4 + 10) * 4 + 0 = 40.
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_uiLatencyUsec.GetHashCode();
                hashcode = ((hashcode << 2) | (hashcode >> 30)) + m_bOptimalPipeline.GetHashCode();

                return hashcode;
            }

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Module handle = {0}, Latency = {1} us, Optimal Pipeline = {2}", m_hModule, m_uiLatencyUsec, m_bOptimalPipeline);
            }

            #endregion

        }; // Xmsl_LatencyStatEvent

        /// <summary>
        /// <see cref="Xmsl_ButtonStateChangedCb"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public partial struct Xmsl_ButtonStateChangedEvent
        {
            /// <summary>
            /// <see cref="Xmsl_UserIoId"/>
            /// </summary>
            public Xmsl_UserIoId m_eUserIoId;
            /// <summary>
            /// [BOOL]
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bNewState;
            /// <summary>
            /// Time in ms since a previous, different state
            /// </summary>
            public ulong m_uiOldStateTimeMsec;

            #region ==, !=, Equals, GetHashCode & ToString

            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator ==(Xmsl_ButtonStateChangedEvent value1, Xmsl_ButtonStateChangedEvent value2) => value1.Equals(value2);
            /// <summary>
            /// <see cref="object.Equals(object)"/>
            /// </summary>
            public static bool operator !=(Xmsl_ButtonStateChangedEvent value1, Xmsl_ButtonStateChangedEvent value2) => !(value1 == value2);
            #endregion

        };

    }
}
