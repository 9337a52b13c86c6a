/*
 * Defines value-type mirrors of the device library's event payloads, module statistics and
 * parameter blocks, each with value equality, a combined hash and a readable text form. Where the
 * operators are declared, == forwards to an Equals method and != is its negation, so the null and
 * runtime-type checks in Equals decide both operators. Most hashes use the same step: shift left
 * by two, OR in the value shifted right by 30, then add the next field's hash. The MarshalAs
 * attributes make strings, arrays and booleans inline fixed-size fields when marshaled. Structs
 * default to sequential layout, so reordering fields changes what crosses to native memory.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

#pragma warning disable 1591

namespace ValvoRo.Device.QUALETRO.Native
{
    public partial class NativeMethods
    {
        // Button State
        public partial struct Xmsl_ButtonStateChangedEvent
        {
            /// <summary>
            /// The runtime-type check runs before the unboxing cast, so a boxed value of another
            /// struct returns false instead of throwing InvalidCastException. After that, the user
            /// I/O id, the new state and the old-state duration must all match.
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

                Xmsl_ButtonStateChangedEvent toCompare = (Xmsl_ButtonStateChangedEvent)obj;
                return m_eUserIoId == toCompare.m_eUserIoId && m_bNewState == toCompare.m_bNewState &&
                       m_uiOldStateTimeMsec == toCompare.m_uiOldStateTimeMsec;
            }

            /// <summary>
            /// Mixes the three fields in the same order Equals reads them. Example: id hash 3, new
            /// state true (hash 1) and duration 250 give 3, then 12 + 1 = 13, then 52 + 250 = 302.
            /// The additions wrap silently in the default unchecked context.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = m_eUserIoId.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_bNewState.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiOldStateTimeMsec.GetHashCode();

                return hash;
            }

            /// <summary>
            /// The invariant culture keeps the output independent of the thread's culture. The
            /// state prints as True or False and the duration as raw milliseconds.
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture,
                                     "Button user I/O ID = {0}, Pressed = {1}, Old state duration = {2} msec",
                                     m_eUserIoId, m_bNewState, m_uiOldStateTimeMsec);
            }
        }

        // Device's LCD user interface wrap, for events: TSentINEvent::kLcdScrollLooped
        public struct Xmsl_LcdScrollLoopedEvent
        {
            public Xmsl_UserIoId m_eUserIoId;
            public uint m_uiLinePos;

            /// <summary>
            /// Boxes value2 and passes it to Equals(object). != is defined as the negation of ==,
            /// so the two can never disagree.
            /// </summary>
            public static bool operator ==(Xmsl_LcdScrollLoopedEvent value1, Xmsl_LcdScrollLoopedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_LcdScrollLoopedEvent value1, Xmsl_LcdScrollLoopedEvent value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Both the user I/O id and the line position must match. Null or any other runtime
            /// type returns false before the cast.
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

                Xmsl_LcdScrollLoopedEvent toCompare = (Xmsl_LcdScrollLoopedEvent)obj;
                return m_eUserIoId == toCompare.m_eUserIoId && m_uiLinePos == toCompare.m_uiLinePos;
            }

            public override int GetHashCode()
            {
                // Example: id hash 2 and line position 7 give 2 << 2 = 8, then 8 + 7 = 15. A
                // uint's hash is its own value reinterpreted as int.
                int hash = m_eUserIoId.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiLinePos.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Prints the id by its enum name or number and the line position as an
                // invariant-culture integer.
                return string.Format(CultureInfo.InvariantCulture,
                                     "LCD user I/O ID = {0}, Line position = {1}",
                                     m_eUserIoId, m_uiLinePos);
            }
        }

        // Encoder QP max saturated, for events: TSentINEvent::kEncQpMaxSaturated.
        public struct Xmsl_EncQpMaxSaturatedEvent
        {
            /// <summary>
            /// A 64-bit handle value. Its GetHashCode XORs the upper and lower 32 bits, so distinct
            /// handles can share a hash while still comparing unequal.
            /// </summary>
            public ulong m_hModule;
            public uint m_uiNaluCount;

            public static bool operator ==(Xmsl_EncQpMaxSaturatedEvent value1, Xmsl_EncQpMaxSaturatedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_EncQpMaxSaturatedEvent value1, Xmsl_EncQpMaxSaturatedEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_EncQpMaxSaturatedEvent toCompare = (Xmsl_EncQpMaxSaturatedEvent)obj;
                // Equality needs the same module handle and the same NALU count. The count is not
                // normalized or bucketed.
                return m_hModule == toCompare.m_hModule && m_uiNaluCount == toCompare.m_uiNaluCount;
            }

            public override int GetHashCode()
            {
                // Example: handle 0x1_0000_0002 hashes to 1 XOR 2 = 3, and a NALU count of 5 then
                // gives 12 + 5 = 17.
                int hash = m_hModule.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiNaluCount.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // The label describes the count as covering the last second. The struct itself
                // stores only the number.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Module handle = {0}, NALU count in last second = {1}",
                                     m_hModule, m_uiNaluCount);
            }
        }

        // Frame skipped.
        public struct Xmsl_FrameSkippedEvent
        {
            public ulong m_hModule;
            /// <summary>
            /// Compared and hashed together with the module handle, so equal skip counts from
            /// different modules are distinct events.
            /// </summary>
            public uint m_uiSkipCount;

            public static bool operator ==(Xmsl_FrameSkippedEvent value1, Xmsl_FrameSkippedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_FrameSkippedEvent value1, Xmsl_FrameSkippedEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_FrameSkippedEvent toCompare = (Xmsl_FrameSkippedEvent)obj;
                // Both fields must match. Null or a boxed value of another type returns false
                // before the cast.
                return m_hModule == toCompare.m_hModule && m_uiSkipCount == toCompare.m_uiSkipCount;
            }

            public override int GetHashCode()
            {
                int hash = m_hModule.GetHashCode();
                // Same shift-and-add mix as the other module events: the handle hash first, then
                // the skip count.
                hash = ((hash << 2) | (hash >> 30)) + m_uiSkipCount.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture,
                                     "Module handle = {0}, Frames skipped in last second = {1}",
                                     m_hModule, m_uiSkipCount);
            }
        }

        // Multi-File playback buffer underflow or overflow.
        public struct Xmsl_FileFragmentSkippedEvent
        {
            /// <summary>
            /// The handle, a time in milliseconds and a frame count all take part in equality and
            /// hashing.
            /// </summary>
            public ulong m_hModule;
            public uint m_uiTimeMsec;
            public uint m_uiFrameCount;

            public static bool operator ==(Xmsl_FileFragmentSkippedEvent value1, Xmsl_FileFragmentSkippedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_FileFragmentSkippedEvent value1, Xmsl_FileFragmentSkippedEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_FileFragmentSkippedEvent toCompare = (Xmsl_FileFragmentSkippedEvent)obj;
                // All three fields must match, so two reports of the same module at different
                // times are unequal even with equal frame counts.
                return m_hModule == toCompare.m_hModule && m_uiTimeMsec == toCompare.m_uiTimeMsec &&
                       m_uiFrameCount == toCompare.m_uiFrameCount;
            }

            public override int GetHashCode()
            {
                int hash = m_hModule.GetHashCode();
                // The hash order is handle, time, frame count, which is the order Equals checks
                // them.
                hash = ((hash << 2) | (hash >> 30)) + m_uiTimeMsec.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiFrameCount.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // The text shows the frame count before the time, unlike the declaration order.
                // The numbered placeholders keep each value beside its own label.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Module handle = {0}, Frames skipped = {1}, Time = {2} msec",
                                     m_hModule, m_uiFrameCount, m_uiTimeMsec);
            }
        }

        // Device's Video output module, for events: TSentINEvent::kMonitorHotPlug
        public struct Xmsl_MonitorHotPlugDetectedEvent
        {
            public Xmsl_VoutId m_oVoutId;
            /// <summary>
            /// UnmanagedType.Bool marshals the flag as a four-byte Win32 BOOL, so any nonzero
            /// native value reads back as true.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bPlugged;

            public static bool operator ==(Xmsl_MonitorHotPlugDetectedEvent value1, Xmsl_MonitorHotPlugDetectedEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_MonitorHotPlugDetectedEvent value1, Xmsl_MonitorHotPlugDetectedEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_MonitorHotPlugDetectedEvent toCompare = (Xmsl_MonitorHotPlugDetectedEvent)obj;
                // The output id is compared with the == operator that Xmsl_VoutId defines, then
                // the plugged flag must match.
                return m_oVoutId == toCompare.m_oVoutId && m_bPlugged == toCompare.m_bPlugged;
            }

            public override int GetHashCode()
            {
                int hash = m_oVoutId.GetHashCode();
                // A bool hash is 1 for true and 0 for false, so plugging only adds 1 after the id
                // hash is shifted.
                hash = ((hash << 2) | (hash >> 30)) + m_bPlugged.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // The id is printed in brackets through its own ToString. The flag chooses one of
                // two fixed words.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Video out Id = [{0}], Monitor was {1}", m_oVoutId, m_bPlugged ? "Attached" : "detached");
            }
        }

        // HDCP encryption. New key received. Receiver access is now authorized.

        // For Transmitter number 0 (HDMI):
        // Reduced content stream is the encrypted frames received by device over gigabit link.
        // Key serves as decryption key to decrypt that content stream.
        // Must forward content stream + decryption key together to receiver.
        public struct Xmsl_NewContentKeyEvent
        {
            /// <summary>
            /// An IPv4 address packed into a uint. ToString prints its lowest byte first.
            /// </summary>
            public uint m_uiIpAddress;
            /// <summary>
            /// Marshaled as an inline array of 104 bytes rather than a pointer, so an array filled
            /// from native memory has that length. An instance built in managed code can hold null
            /// or any length, and Equals and GetHashCode allow for both.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 104)]
            public byte[] m_auiContentKey;

            public static bool operator ==(Xmsl_NewContentKeyEvent value1, Xmsl_NewContentKeyEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_NewContentKeyEvent value1, Xmsl_NewContentKeyEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_NewContentKeyEvent toCompare = (Xmsl_NewContentKeyEvent)obj;
                // A null array's length is treated as -1, so null matches null but not an empty
                // array (-1 against 0). Arrays of different lengths fail here before any byte is
                // read.
                bool toRet = m_uiIpAddress == toCompare.m_uiIpAddress &&
                             (m_auiContentKey?.Length ?? -1) == (toCompare.m_auiContentKey?.Length ?? -1);
                if (toRet)
                {
                    // Contents are compared only after the lengths matched. A positive length here
                    // therefore means the other array is non-null and the same size, and
                    // SequenceEqual never receives null.
                    bool hasKey = (m_auiContentKey?.Length ?? -1) > 0;
                    if (hasKey)
                    {
                        toRet = m_auiContentKey.SequenceEqual(toCompare.m_auiContentKey);
                    }
                }

                return toRet;
            }

            public override int GetHashCode()
            {
                // Starts from the address value and mixes in every key byte in order. Example:
                // address 5 and key bytes 1, 2 give 20 + 1 = 21, then 84 + 2 = 86. A null or empty
                // key leaves only the address hash.
                int hash = m_uiIpAddress.GetHashCode();

                bool hasKey = (m_auiContentKey?.Length ?? -1) > 0;
                if (hasKey)
                {
                    foreach (byte key in m_auiContentKey)
                    {
                        hash = ((hash << 2) | (hash >> 30)) + key.GetHashCode();
                    }
                }

                return hash;
            }

            public override string ToString()
            {
                var uiIpAddress = m_uiIpAddress;

                StringBuilder results = new StringBuilder("IP Address = "
                                                          + (uiIpAddress & 0xff) + "." + ((uiIpAddress >> 8) & 0xff) + "."
                                                          + ((uiIpAddress >> 16) & 0xff) + "." + ((uiIpAddress >> 24) & 0xff)
                                                          + ", "
                                                          + "Content Key Length = "
                                                          + (m_auiContentKey?.Length.ToString() ?? "(null)"));
                
                bool hasKey = (m_auiContentKey?.Length ?? -1) > 0;
                
                // Prints at most the first four key bytes, each followed by a space, then "..." if
                // more remain. A 104-byte key shows four bytes and "..."; a 3-byte key shows three
                // bytes and no ellipsis.
                if (hasKey)
                {
                    results.Append(", Content Key = ");
                    for (int i = 0; i < 4; i++)
                    {
                        if (m_auiContentKey.Length > i)
                        {
                            results.Append(string.Format("{0} ", m_auiContentKey[i]));
                        }
                    }
                    if (m_auiContentKey.Length > 4)
                    {
                        results.Append("...");
                    }
                }

                return results.ToString();
            }
        }

        // Content key discovered via IPv6
        public struct Xmsl_NewContentKeyIPv6Event
        {
            /// <summary>
            /// An inline 64-character buffer. When marshaling to native memory, a longer string is
            /// truncated to fit together with its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szIPv6Addr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 104)]
            public byte[] m_auiContentKey;

            public static bool operator ==(Xmsl_NewContentKeyIPv6Event value1, Xmsl_NewContentKeyIPv6Event value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_NewContentKeyIPv6Event value1, Xmsl_NewContentKeyIPv6Event value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_NewContentKeyIPv6Event toCompare = (Xmsl_NewContentKeyIPv6Event)obj;
                // The address strings compare ordinally, so two spellings of the same IPv6 address
                // that differ in case or zero compression are unequal. The key arrays follow the
                // same null/length/content rules as the IPv4 event.
                bool toRet = m_szIPv6Addr == toCompare.m_szIPv6Addr &&
                             (m_auiContentKey?.Length ?? -1) == (toCompare.m_auiContentKey?.Length ?? -1);
                if (toRet)
                {
                    bool hasKey = (m_auiContentKey?.Length ?? -1) > 0;
                    if (hasKey)
                    {
                        toRet = m_auiContentKey.SequenceEqual(toCompare.m_auiContentKey);
                    }
                }

                return toRet;
            }

            public override int GetHashCode()
            {
                // A null address hashes as 0, matching the null-safe string == in Equals. Key
                // bytes are then mixed in the same way as in the IPv4 event.
                int hash = m_szIPv6Addr?.GetHashCode() ?? 0;

                bool hasKey = (m_auiContentKey?.Length ?? -1) > 0;

                if (hasKey)
                {
                    foreach (byte key in m_auiContentKey)
                    {
                        hash = ((hash << 2) | (hash >> 30)) + key.GetHashCode();
                    }
                }

                return hash;
            }

            public override string ToString()
            {
                // A null, empty or whitespace-only address prints as "(empty)". The key length and
                // the first bytes follow the same layout as the IPv4 event.
                StringBuilder results = new StringBuilder("IPv6 Address = "
                                                          + (string.IsNullOrWhiteSpace(m_szIPv6Addr) ? "(empty)" : m_szIPv6Addr)
                                                          + ", "
                                                          + "Content Key Length = "
                                                          + (m_auiContentKey?.Length.ToString() ?? "(null)"));
                bool hasKey = (m_auiContentKey?.Length ?? -1) > 0;
                
                if (hasKey)
                {
                    results.Append(", Content Key = ");
                    for (int i = 0; i < 4; i++)
                    {
                        if (m_auiContentKey.Length > i)
                        {
                            results.Append(string.Format("{0} ", m_auiContentKey[i]));
                        }
                    }
                    if (m_auiContentKey.Length > 4)
                    {
                        results.Append("...");
                    }
                }

                return results.ToString();
            }
        }

        // Invalidate content key from specified module IP/IPv6
        public struct Xmsl_InvalidateContentKeyEvent
        {
            /// <summary>
            /// The address is the only field, held in the same 64-character inline buffer, so
            /// equality and hashing depend on this string alone.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szIpAddress;

            public static bool operator ==(Xmsl_InvalidateContentKeyEvent value1, Xmsl_InvalidateContentKeyEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_InvalidateContentKeyEvent value1, Xmsl_InvalidateContentKeyEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_InvalidateContentKeyEvent toCompare = (Xmsl_InvalidateContentKeyEvent)obj;
                // An ordinal string comparison where null equals null and null differs from an
                // empty string.
                return m_szIpAddress == toCompare.m_szIpAddress;
            }

            public override int GetHashCode()
            {
                int hash = m_szIpAddress?.GetHashCode() ?? 0;

                return hash;
            }

            public override string ToString()
            {
                // A blank address prints as "(empty)". The label and the trailing sentence are
                // fixed text, whatever form the address takes.
                return "IPv6 Address = "
                       + (string.IsNullOrWhiteSpace(m_szIpAddress) ? "(empty)" : m_szIpAddress)
                       + ", " + "Last content key is now invalid.";
            }
        }

        // Unicast receiver received a user message packet from the designated module
        public struct Xmsl_UserMessageEvent
        {
            public ulong m_hModule;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szIpAddress;
            /// <summary>
            /// The declared size is carried apart from the array. Equals checks both the size field
            /// and the array length, and does not assume the two agree.
            /// </summary>
            public uint m_uiMessageSizeBytes;
            /// <summary>
            /// Has no MarshalAs attribute, unlike the other arrays in this file, so it is not
            /// declared as an inline fixed-size buffer.
            /// </summary>
            public byte[] m_puiMessage;

            public static bool operator ==(Xmsl_UserMessageEvent value1, Xmsl_UserMessageEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_UserMessageEvent value1, Xmsl_UserMessageEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_UserMessageEvent toCompare = (Xmsl_UserMessageEvent)obj;
                // Handle, address, declared size and array length (null counted as -1) must all
                // match before any content is read.
                bool toRet = m_hModule == toCompare.m_hModule && m_szIpAddress == toCompare.m_szIpAddress &&
                             m_uiMessageSizeBytes == toCompare.m_uiMessageSizeBytes &&
                             (m_puiMessage?.Length ?? -1) == (toCompare.m_puiMessage?.Length ?? -1);
                if (toRet)
                {
                    // Bytes are compared only when the size field is nonzero and the array is
                    // non-empty. With a zero size, two events whose arrays have the same length
                    // are equal whatever the bytes hold.
                    bool hasMessage = m_uiMessageSizeBytes > 0 && (m_puiMessage?.Length ?? -1) > 0;
                    if (hasMessage)
                    {
                        toRet = m_puiMessage.SequenceEqual(toCompare.m_puiMessage);
                    }
                }

                return toRet;
            }

            public override int GetHashCode()
            {
                int hash = m_hModule.GetHashCode();
                hash = (((hash << 2) | (hash >> 30)) + m_szIpAddress?.GetHashCode()) ?? 0;
                hash = ((hash << 2) | (hash >> 30)) + m_uiMessageSizeBytes.GetHashCode();

                // Message bytes enter the hash only when the size is nonzero and the array exists.
                // That is the only case in which Equals can compare contents, so equal events
                // still hash alike.
                bool hasMessage = m_uiMessageSizeBytes > 0 && m_puiMessage != null;

                if (hasMessage)
                {
                    foreach (byte messageByte in m_puiMessage)
                    {
                        hash = ((hash << 2) | (hash >> 30)) + messageByte.GetHashCode();
                    }
                }

                return hash;
            }

            public override string ToString()
            {
                // The message bytes are left out of the text; only the handle, the address and the
                // declared size appear. It formats with the current culture, unlike most structs
                // here.
                return string.Format("Module ID = {0}, " +
                                     "m_szIpAddress = {1}, ",
                                     m_hModule, m_szIpAddress) +
                       string.Format("Message Size = {0}",
                                     m_uiMessageSizeBytes);
            }
        }

        // Device's Input first frame ready, for events: TSentINEvent::kFirstFrameReady
        public struct Xmsl_FirstFrameReadyEvent
        {
            public ulong m_hModule;
            public uint m_uiInputIndex;
            /// <summary>
            /// A 64-bit microsecond timestamp, labelled monotonic in the text form. Its hash XORs
            /// its two 32-bit halves.
            /// </summary>
            public ulong m_uiTimestampUsec;

            public static bool operator ==(Xmsl_FirstFrameReadyEvent value1, Xmsl_FirstFrameReadyEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_FirstFrameReadyEvent value1, Xmsl_FirstFrameReadyEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_FirstFrameReadyEvent toCompare = (Xmsl_FirstFrameReadyEvent)obj;
                // Handle, input index and timestamp must all match. Two first-frame events for the
                // same input at different times are unequal.
                return m_hModule == toCompare.m_hModule && m_uiInputIndex == toCompare.m_uiInputIndex
                                                        && m_uiTimestampUsec == toCompare.m_uiTimestampUsec;
            }

            public override int GetHashCode()
            {
                int hash = m_hModule.GetHashCode();
                // Mixes the input index and then the timestamp onto the handle hash, in the order
                // Equals compares them.
                hash = ((hash << 2) | (hash >> 30)) + m_uiInputIndex.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiTimestampUsec.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format("Module ID = {0}, " +
                                     "Input Index = {1}, " +
                                     "Monotonic microsecond Timestamp = {2}",
                                     m_hModule, m_uiInputIndex, m_uiTimestampUsec);
            }
        }

        // Device Interface audio path glitch, for events: TSentINEvent::kAudioGlitch
        public struct Xmsl_AudioGlitchEvent
        {
            public ulong m_hModule;
            public Xmsl_AudioGlitchType m_eType;
            public uint m_uiNbSamplesDropped;

            public static bool operator ==(Xmsl_AudioGlitchEvent value1, Xmsl_AudioGlitchEvent value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_AudioGlitchEvent value1, Xmsl_AudioGlitchEvent value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_AudioGlitchEvent toCompare = (Xmsl_AudioGlitchEvent)obj;
                bool toRet = m_hModule == toCompare.m_hModule && m_eType == toCompare.m_eType;
                // The dropped-sample count matters only for the SamplesDropped type. For any other
                // type it is ignored, so events that differ only in that count compare equal.
                if (toRet && m_eType == Xmsl_AudioGlitchType.XmslAudioGlitch_SamplesDropped)
                {
                    toRet = m_uiNbSamplesDropped == toCompare.m_uiNbSamplesDropped;
                }
                return toRet;
            }

            public override int GetHashCode()
            {
                int hash = m_hModule.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_eType.GetHashCode();
                // Mirrors Equals by mixing in the count only for SamplesDropped, which keeps the
                // hashes of equal events equal.
                if (m_eType == Xmsl_AudioGlitchType.XmslAudioGlitch_SamplesDropped)
                {
                    hash = ((hash << 2) | (hash >> 30)) + m_uiNbSamplesDropped.GetHashCode();
                }

                return hash;
            }

            public override string ToString()
            {
                // Appends the dropped count only for SamplesDropped. Other glitch types print just
                // the handle and the type.
                return string.Format("Module ID = {0}, Glitch Type = {1}", m_hModule, m_eType)
                       + (m_eType == Xmsl_AudioGlitchType.XmslAudioGlitch_SamplesDropped ?
                          string.Format(", Sample Dropped = {0}", m_uiNbSamplesDropped) : string.Empty);
            }
        }

        // Network server, for events: TSentINEvent::kNetClientConnection
        public struct Xmsl_NetClientConnectionEvent
        {
            public ulong m_hNetServerModule;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string m_szClientIpAddress;

            public static bool operator ==(Xmsl_NetClientConnectionEvent value1, Xmsl_NetClientConnectionEvent value2)
            {
                // Calls the in-parameter overload directly. Unlike the other structs' operators,
                // this avoids boxing value2.
                return value1.Equals(in value2);
            }

            public static bool operator !=(Xmsl_NetClientConnectionEvent value1, Xmsl_NetClientConnectionEvent value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                // Only an exact Xmsl_NetClientConnectionEvent is unboxed and passed to the typed
                // overload. Any other runtime type gives false.
                return obj.GetType() == typeof(Xmsl_NetClientConnectionEvent) ? Equals((Xmsl_NetClientConnectionEvent)obj) : false;
            }

            /// <summary>
            /// Takes the other event by readonly reference. The server module handle and the client
            /// address (compared ordinally) must both match.
            /// </summary>
            public bool Equals(in Xmsl_NetClientConnectionEvent other)
            {
                if (GetType() != other.GetType())
                {
                    return false;
                }

                return m_hNetServerModule == other.m_hNetServerModule && m_szClientIpAddress == other.m_szClientIpAddress;
            }

            public override int GetHashCode()
            {
                // Seeds the builder with 0, adds the handle converted to double and then the
                // address string, and the explicit conversion to int produces the result. A double
                // holds 53 bits of mantissa, so very large handles can feed the same value; that
                // only affects hash spread, not Equals.
                var hash = new Utils.HashCodeBuilder(0);
                hash.Add((double)m_hNetServerModule);
                hash.Add(m_szClientIpAddress);
                return (int)hash; 
            }

            public override string ToString()
            {
                // Uses the invariant culture, like most of the formatted strings here, and prints
                // the raw field names as labels.
                return FormattableString.Invariant($"m_hNetServerModule = {m_hNetServerModule}, m_szClientIpAddress = {m_szClientIpAddress}");
            }
        }

        // Module statistics.
        public struct Xmsl_ModuleStats
        {
            /// <summary>
            /// Three 64-bit counters. Equals and the hash read them in buffer, byte, time order
            /// rather than declaration order, but cover the same fields.
            /// </summary>
            public ulong m_uiTimeUsec;
            public ulong m_uiBufferCount;
            public ulong m_uiByteCount;

            public static bool operator ==(Xmsl_ModuleStats value1, Xmsl_ModuleStats value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_ModuleStats value1, Xmsl_ModuleStats value2)
            {
                return !(value1 == value2);
            }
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

                Xmsl_ModuleStats toCompare = (Xmsl_ModuleStats)obj;
                return m_uiBufferCount == toCompare.m_uiBufferCount && m_uiByteCount == toCompare.m_uiByteCount
                                                                    && m_uiTimeUsec == toCompare.m_uiTimeUsec;
            }

            public override int GetHashCode()
            {
                // Example: buffer count 2, byte count 3 and time 4 give 2, then 8 + 3 = 11, then
                // 44 + 4 = 48. Each ulong hash first XORs its two 32-bit halves.
                int hash = m_uiBufferCount.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiByteCount.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiTimeUsec.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Invariant culture, with the time given a "us" suffix.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Buffer count = {0}, Byte count = {1}, Time = {2}us",
                                     m_uiBufferCount, m_uiByteCount, m_uiTimeUsec);
            }
        }

        // Module statistics, version 2, microsecond version.
        public struct Xmsl_ModuleStatsEx
        {
            /// <summary>
            /// Same fields and logic as Xmsl_ModuleStats, but it is a separate type. The
            /// runtime-type check in Equals returns false when a boxed value of one is compared
            /// with the other.
            /// </summary>
            public ulong m_uiTimeUsec;
            public ulong m_uiBufferCount;
            public ulong m_uiByteCount;

            public static bool operator ==(Xmsl_ModuleStatsEx value1, Xmsl_ModuleStatsEx value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_ModuleStatsEx value1, Xmsl_ModuleStatsEx value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_ModuleStatsEx toCompare = (Xmsl_ModuleStatsEx)obj;
                return m_uiBufferCount == toCompare.m_uiBufferCount && m_uiByteCount == toCompare.m_uiByteCount
                                                                    && m_uiTimeUsec == toCompare.m_uiTimeUsec;
            }

            public override int GetHashCode()
            {
                int hash = m_uiBufferCount.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiByteCount.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiTimeUsec.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Lists time first, then bytes, then buffers, which is a different order from
                // Xmsl_ModuleStats' text.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Time since start = {0} us, Byte count = {1}, Buffer count = {2}",
                                     m_uiTimeUsec, m_uiByteCount, m_uiBufferCount);
            }
        }

        // Video transit effect timing parameters
        // All APIs refrencing seemlessly handle reception of extended parameters as being equivalent to legacy parameters:
        // eStartVte == eStartVteExt = XmslVTE_Extended in received parameters indicates use of non-extended mode
        // eStopVte == eStopVteExt = XmslVTE_Extended in received parameters indicates use of non-extended mode
        // eStartVte != XmslVTE_Extended = using extended parameters, setter will truncate value as set via eStartVte (parameter setter APIs)
        // eStopVte != XmslVTE_Extended = using extended parameters, setter will truncate value as set via eStopVte (parameter setter APIs)
        public struct Xmsl_TransitionParam
        {
            /// <summary>
            /// The legacy and extended effect values for start and stop are stored side by side,
            /// followed by a single duration in milliseconds.
            /// </summary>
            public Xmsl_VideoTransitEffect m_eStartVte;
            public Xmsl_VideoTransitEffectExt m_eStartVteExt;
            public Xmsl_VideoTransitEffect m_eStopVte;
            public Xmsl_VideoTransitEffectExt m_eStopVteExt;
            public uint m_uiVteDurationMsec;

            public static bool operator ==(Xmsl_TransitionParam value1, Xmsl_TransitionParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_TransitionParam value1, Xmsl_TransitionParam value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_TransitionParam toCompare = (Xmsl_TransitionParam)obj;
                // Compares all five raw fields. No translation between legacy and extended effect
                // values is applied here.
                return m_eStartVte == toCompare.m_eStartVte && m_eStartVteExt == toCompare.m_eStartVteExt &&
                       m_eStopVte == toCompare.m_eStopVte && m_eStopVteExt == toCompare.m_eStopVteExt &&
                       m_uiVteDurationMsec == toCompare.m_uiVteDurationMsec;
            }

            public override int GetHashCode()
            {
                // The hash mixes the five fields in declaration order, the same set that Equals
                // compares.
                int hash = m_eStartVte.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_eStartVteExt.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_eStopVte.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_eStopVteExt.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_uiVteDurationMsec.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Each legacy effect is printed next to its extended counterpart, then the
                // duration in milliseconds.
                return string.Format(CultureInfo.InvariantCulture,
                                     "Start effect = {0} (Extended = {1}), Stop effect = {2} (Extended = {3}), Duration = {4}ms",
                                     m_eStartVte, m_eStartVteExt, m_eStopVte, m_eStopVteExt, m_uiVteDurationMsec);
            }
        }

        // Video font face description.
        public struct Xmsl_FontFace
        {
            public Xmsl_FontStyle m_eStyle;  // Font style of face.
            public Xmsl_Charmap m_eCharmap;  // Char map of fonts.
            /// <summary>
            /// Marshaled as a four-byte Win32 BOOL.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bFixedWidth;  // Fixed with font face.
            /// <summary>
            /// The name sits in an inline 80-character buffer. When marshaling to native memory, a
            /// longer name is truncated to fit together with its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string m_szName;    // UTF16LE font name used to be registered.

            public static bool operator ==(Xmsl_FontFace value1, Xmsl_FontFace value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_FontFace value1, Xmsl_FontFace value2)
            {
                return !(value1 == value2);
            }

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

                Xmsl_FontFace toCompare = (Xmsl_FontFace)obj;
                // Style, charmap, fixed-width flag and name must all match. Names compare
                // ordinally, so a difference in case makes two faces unequal.
                return m_eStyle == toCompare.m_eStyle && m_eCharmap == toCompare.m_eCharmap
                                                      && m_bFixedWidth == toCompare.m_bFixedWidth && m_szName == toCompare.m_szName;
            }

            public override int GetHashCode()
            {
                // A null name hashes as 0. The mixing order is name, charmap, style, fixed width,
                // which differs from the Equals order but covers the same four fields.
                int hash = m_szName?.GetHashCode() ?? 0;
                hash = ((hash << 2) | (hash >> 30)) + m_eCharmap.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_eStyle.GetHashCode();
                hash = ((hash << 2) | (hash >> 30)) + m_bFixedWidth.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Produces the name, a space, the style, an optional " (fixed width)" directly
                // after the style, then the charmap in parentheses. A null name leaves a leading
                // space.
                return string.Format(CultureInfo.InvariantCulture,
                                     "{0} {1}{2} ({3})",
                                     m_szName, m_eStyle, m_bFixedWidth ? " (fixed width)" : string.Empty, m_eCharmap);
            }
        }

        public partial struct Xmsl_SessionParam
        {
            /// <summary>
            /// The active-parameter value, stored first in this struct.
            /// </summary>
            public SessionActiveParams m_uiActiveParams;
            /// <summary>
            /// If native code keeps this callback after the call returns, managed code must keep
            /// the delegate object alive. A marshaled function pointer does not root the delegate
            /// it came from.
            /// </summary>
            public Xmsl_EventNotifyCb m_pfnEventNotifyCallback;
            /// <summary>
            /// An opaque pointer carried as a raw value. Nothing in this struct dereferences or
            /// frees it.
            /// </summary>
            public IntPtr m_pvUserData;

            /// <summary>
            /// Forwards to Equals(object), so whichever Equals applies to this partial struct
            /// decides both operators.
            /// </summary>
            public static bool operator ==(Xmsl_SessionParam value1, Xmsl_SessionParam value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_SessionParam value1, Xmsl_SessionParam value2)
            {
                return !(value1 == value2);
            }
        }
    }
}
