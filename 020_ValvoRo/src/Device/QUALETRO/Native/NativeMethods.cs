/*
 * Provides the managed side of the native XMSL binding: a startup probe that checks whether every
 * imported unmanaged entry point can be loaded, helpers that pack and unpack a pixel format and a
 * color space in one int, and value structs that mirror native records. The records cover board
 * dates, custom-call states, connector and monitor info, heap and H.264 usage counters, pixels,
 * positions, sizes and rectangles. IsAvailable reads the library version only after its probe
 * succeeds, so it belongs before other native calls. The structs share one equality pattern: ==
 * and != defer to Equals, which rejects null and other types and then compares fields. GetHashCode
 * folds the same fields with a shift-and-add mix, so equal values hash alike. Structs with a
 * uiSize field get it from Create, which sets it to the marshalled size of the layout.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using ValvoRo.Utils.Extensions;

// ReSharper disable InconsistentNaming

namespace ValvoRo.Device.QUALETRO.Native
{
    public partial class NativeMethods
    {
        /// <summary>
        /// Reports whether every unmanaged entry point declared on NativeMethods can be loaded. It
        /// takes the names the DLLImportUnresolvedLocally extension yields for this type, removes
        /// those that have a matching .so file in /usr/lib, and returns true only when no name is
        /// left. A version mismatch does not make the result false; it is only logged.
        /// </summary>
        public static bool IsAvailable()
        {
            // The logger is fetched on each call for the declaring type and is used only for the
            // version message below.
            var logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            //iterate over all the unmanaged methods exposed by NativeMethods
            //and see of they're all available locally
            var unresolvedMethods = typeof(NativeMethods).DLLImportUnresolvedLocally();

            // When /usr/lib exists, a name p counts as resolved if /usr/lib//p.so is present; the
            // doubled slash is treated as one by the file system. For example, a name foo is
            // dropped when /usr/lib//foo.so exists. Without that directory the extension's result
            // is used unfiltered.
            if (Directory.Exists("/usr/lib/"))
                unresolvedMethods = unresolvedMethods.Where(p => !File.Exists($"/usr/lib//{p}.so"));

            // Where is deferred, so the File.Exists checks run here, inside Any, and stop at the
            // first name that is still unresolved.
            var available = !unresolvedMethods.Any(); //if no unresolved methods now, we're good!

            //if we've resolved required dlls, it's possible we're communicating with a different XMSL version than expected
            if (available)
            {
                // The version call comes after the probe because calling an entry point that
                // cannot be loaded throws at call time instead of returning a value.
                var version = Xmsl_GetVersion();
                // Only major 1 with minor 101 passes silently; any other pair, such as 1.100 or
                // 2.101, logs an error but leaves available true.
                if ((version.m_uiMajor != 1 || version.m_uiMinor != 101))
                    logger.Error("Error: Unsupported XMSL version.");
            }

            return available;
        }

        //XmslPixelUtil

        public static int CombinePixelFormatAndColorSpace(Xmsl_PixelFormat pixelFormat, Xmsl_ColorSpace colorSpace)
        {
            // Pixel format goes in the low 16 bits and color space in the high 16 bits. Example:
            // pixel format 3 with color space 2 gives 0x00020003, which is 131075. Pixel format
            // bits above the low 16 are masked away.
            return (((int) pixelFormat) & 0xFFFF) | (((int) colorSpace) << 16);
        }

        /// <summary>
        /// Reverses CombinePixelFormatAndColorSpace: the low 16 bits become the pixel format and
        /// the value shifted right by 16 becomes the color space, so 0x00020003 yields 3 and 2. The
        /// shift on int is arithmetic, so a combined value with its top bit set yields a negative
        /// color space; color spaces 0 through 0x7FFF round-trip exactly.
        /// </summary>
        public static void ExtractPixelFormatAndColorSpaceFromCombined(int combined, out Xmsl_PixelFormat pixelFormat,
            out Xmsl_ColorSpace colorSpace)
        {
            pixelFormat = (Xmsl_PixelFormat) (combined & 0xFFFF);
            colorSpace = (Xmsl_ColorSpace) (combined >> 16);
        }

        #region Nested type: LBoard_Date

        /// <summary>
        /// Native date held in one 32-bit word: year in bits 16 to 31, month in bits 8 to 15, day
        /// in bits 0 to 7. For uiValue 0x00010203 the properties give Year 1, Month 2 and Day 3.
        /// Equality and hashing use only the raw word.
        /// </summary>
        public struct LBoard_Date
        {
            public uint uiValue;

            /// <summary>
            ///     Gets the year.
            /// </summary>
            /// <value>The year.</value>
            public int Year => (int) ((uiValue >> 16) & 0xFFFF);

            /// <summary>
            ///     Gets the month.
            /// </summary>
            /// <value>The month.</value>
            public int Month => (int) ((uiValue >> 8) & 0xFF);

            /// <summary>
            ///     Gets the day.
            /// </summary>
            /// <value>The day.</value>
            public int Day => (int) (uiValue & 0xFF);

            /// <summary>
            /// Explicit because the packed parts are never validated: the DateTime constructor
            /// throws ArgumentOutOfRangeException when year, month or day is out of range, for
            /// example when the whole word is zero.
            /// </summary>
            public static explicit operator DateTime(LBoard_Date date)
            {
                return new DateTime(date.Year, date.Month, date.Day);
            }

            public static bool operator ==(LBoard_Date left, LBoard_Date right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(LBoard_Date left, LBoard_Date right)
            {
                return !(left == right);
            }

            public override bool Equals(object obj)
            {
                return obj is LBoard_Date date && Equals(date);
            }

            public override int GetHashCode()
            {
                return uiValue.GetHashCode();
            }

            /// <summary>
            /// Equality rests on the packed word, and the three fields cover all 32 bits, so two
            /// dates are equal exactly when year, month and day all match.
            /// </summary>
            public bool Equals(LBoard_Date other)
            {
                // ReSharper disable once PossibleUnintendedReferenceComparison
                if ((object) this == (object) other)
                    return true;

                return uiValue == other.uiValue;
            }
        }

        #endregion

        #region Nested type: LBoard_CustomCall_WakeOnLanEnableState

        /// <summary>
        /// One-field record for the wake-on-LAN setting exchanged with native code; equality,
        /// hashing and text all come from that one flag.
        /// </summary>
        public struct LBoard_CustomCall_WakeOnLanEnableState
        {
            /// <summary>
            /// MarshalAs Bool marshals the flag as a 4-byte integer in which nonzero means true,
            /// not as a single byte.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)] public bool bWakeOnLanEnable;

            public static bool operator ==(LBoard_CustomCall_WakeOnLanEnableState value1,
                LBoard_CustomCall_WakeOnLanEnableState value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(LBoard_CustomCall_WakeOnLanEnableState value1,
                LBoard_CustomCall_WakeOnLanEnableState value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// The GetType check makes a boxed value of any other type unequal even when it holds
            /// the same flag, and it guarantees that the cast below succeeds.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (LBoard_CustomCall_WakeOnLanEnableState) obj;
                return bWakeOnLanEnable == right.bWakeOnLanEnable;
            }

            public override int GetHashCode()
            {
                return bWakeOnLanEnable.GetHashCode();
            }

            public override string ToString()
            {
                // Invariant culture keeps the text the same on every locale, for example "Enabled
                // = True".
                return string.Format(CultureInfo.InvariantCulture, "Enabled = {0}", bWakeOnLanEnable);
            }
        }

        #endregion

        #region Nested type: LBoard_CustomCall_PowerDownButtonEnableState

        /// <summary>
        /// One-field record for the power-down button setting, built like the wake-on-LAN state:
        /// the flag marshals as a 4-byte boolean and alone decides equality and hashing.
        /// </summary>
        public struct LBoard_CustomCall_PowerDownButtonEnableState
        {
            [MarshalAs(UnmanagedType.Bool)] public bool m_bPowerDownButtonEnable;

            public static bool operator ==(LBoard_CustomCall_PowerDownButtonEnableState value1,
                LBoard_CustomCall_PowerDownButtonEnableState value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(LBoard_CustomCall_PowerDownButtonEnableState value1,
                LBoard_CustomCall_PowerDownButtonEnableState value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (LBoard_CustomCall_PowerDownButtonEnableState) obj;
                return m_bPowerDownButtonEnable == right.m_bPowerDownButtonEnable;
            }

            public override int GetHashCode()
            {
                return m_bPowerDownButtonEnable.GetHashCode();
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "Enabled = {0}", m_bPowerDownButtonEnable);
            }
        }

        #endregion

        #region Nested type: LBoard_CustomCall_AutoRestartBehaviorState

        /// <summary>
        /// One-field record that carries an AutoRestartBehavior enum value; its underlying enum
        /// value decides equality and hashing.
        /// </summary>
        public struct LBoard_CustomCall_AutoRestartBehaviorState
        {
            public AutoRestartBehavior m_eAutoRestartBehavior;

            public static bool operator ==(LBoard_CustomCall_AutoRestartBehaviorState value1,
                LBoard_CustomCall_AutoRestartBehaviorState value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(LBoard_CustomCall_AutoRestartBehaviorState value1,
                LBoard_CustomCall_AutoRestartBehaviorState value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (LBoard_CustomCall_AutoRestartBehaviorState) obj;
                return m_eAutoRestartBehavior == right.m_eAutoRestartBehavior;
            }

            public override int GetHashCode()
            {
                return m_eAutoRestartBehavior.GetHashCode();
            }

            public override string ToString()
            {
                // The enum is printed by its member name when the value matches a named member,
                // and as its number otherwise.
                return string.Format(CultureInfo.InvariantCulture, "Auto restart behavior = {0}",
                    m_eAutoRestartBehavior);
            }
        }

        #endregion

        #region Nested type: LBoard_ConnectorInfo

        /// <summary>
        /// Native connector record. Sequential layout with Pack 4 keeps the declared field order
        /// with 4-byte alignment for marshalling. uiSize must hold the marshalled size, which
        /// Create supplies.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct LBoard_ConnectorInfo
        {
            public uint uiSize;
            public LBoard_ConnectorType eType;

            /// <summary>
            /// szName marshals as 64 bytes stored inline in the native record. Create allocates
            /// exactly 64, while a default instance leaves the array null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] szName;

            /// <summary>
            /// uiUsage is a bit mask read by the properties below: 0x1 video in, 0x2 video out, 0x4
            /// audio in, 0x8 audio out. Each bit says whether the matching index field that follows
            /// carries meaning.
            /// </summary>
            public uint uiUsage;
            public uint uiFeature;
            public uint uiVideoInIndex;
            public uint uiVideoOutIndex;
            public uint uiAudioInIndex;
            public uint uiAudioOutIndex;
            public uint uiFpgaPortIndex;

            /// <summary>
            /// Example: uiUsage 0x5 makes VideoInput and AudioInput true and the two output flags
            /// false.
            /// </summary>
            public bool VideoInput => (uiUsage & 0x1) != 0;
            public bool VideoOutput => (uiUsage & 0x2) != 0;
            public bool AudioInput => (uiUsage & 0x4) != 0;
            public bool AudioOutput => (uiUsage & 0x8) != 0;

            public static bool operator ==(LBoard_ConnectorInfo value1, LBoard_ConnectorInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(LBoard_ConnectorInfo value1, LBoard_ConnectorInfo value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Sets uiSize from Marshal.SizeOf of the struct layout and allocates the 64-byte name
            /// buffer. Equals and GetHashCode read szName, so instances need a non-null buffer,
            /// which comes from Create or from marshalling.
            /// </summary>
            public static LBoard_ConnectorInfo Create()
            {
                LBoard_ConnectorInfo value = new LBoard_ConnectorInfo
                {
                    uiSize = (uint) Marshal.SizeOf(default(LBoard_ConnectorInfo)),
                    szName = new byte[64]
                };
                return value;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (LBoard_ConnectorInfo) obj;
                // The fields that always matter are compared first. Because uiUsage must match,
                // both sides share the same usage bits, so the checks below need to test only this
                // instance's flags.
                var isEqual = uiSize == right.uiSize
                              && eType == right.eType
                              && szName.Length == right.szName.Length
                              && szName.SequenceEqual(right.szName)
                              && uiUsage == right.uiUsage
                              && uiFeature == right.uiFeature
                              && uiFpgaPortIndex == right.uiFpgaPortIndex;

                // Each index field is compared only when its usage bit is set. Example: with
                // uiUsage 0x1, two connectors that differ only in uiAudioOutIndex are equal.
                if (isEqual && VideoInput)
                    isEqual = uiVideoInIndex == right.uiVideoInIndex;

                if (isEqual && VideoOutput)
                    isEqual = uiVideoOutIndex == right.uiVideoOutIndex;

                if (isEqual && AudioInput)
                    isEqual = uiAudioInIndex == right.uiAudioInIndex;

                if (isEqual && AudioOutput)
                    isEqual = uiAudioOutIndex == right.uiAudioOutIndex;

                return isEqual;
            }

            public override int GetHashCode()
            {
                // Every field is folded in by shifting the running value left by 2, OR-ing in the
                // value shifted right by 30, and adding the field's hash. For a running value of 5
                // the mix gives 20 before the add. The index fields are included under the same
                // usage bits as in Equals, so equal connectors hash alike.
                var hash = uiSize.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += eType.GetHashCode();

                foreach (var aunChar in szName)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += aunChar.GetHashCode();
                }

                hash = (hash << 2) | (hash >> 0x1E);
                hash += uiUsage.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += uiFeature.GetHashCode();

                if (VideoInput)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += uiVideoInIndex.GetHashCode();
                }

                if (VideoOutput)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += uiVideoOutIndex.GetHashCode();
                }

                if (AudioInput)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += uiAudioInIndex.GetHashCode();
                }

                if (AudioOutput)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += uiAudioOutIndex.GetHashCode();
                }

                hash = (hash << 2) | (hash >> 0x1E);
                hash += uiFpgaPortIndex.GetHashCode();

                return hash;
            }

            /// <summary>
            /// Index entries appear only for set usage bits, and FpgaPortIndex is always last. For
            /// uiUsage 0x2 only VideoOutIndex is listed.
            /// </summary>
            public override string ToString()
            {
                var strValue =
                    $"Size={uiSize}, Type={eType}, Name={szName}, Usage={uiUsage}, Feature={uiFeature}";

                if (VideoInput)
                    strValue = strValue + $", VideoInIndex={uiVideoInIndex}";

                if (VideoOutput)
                    strValue = strValue + $", VideoOutIndex={uiVideoOutIndex}";

                if (AudioInput)
                    strValue = strValue + $", AudioInIndex={uiAudioInIndex}";

                if (AudioOutput)
                    strValue = strValue + $", AudioOutIndex={uiAudioOutIndex}";

                strValue = strValue + $", FpgaPortIndex={uiFpgaPortIndex}";

                return strValue;
            }
        }

        #endregion

        #region Nested type: LBoard_MonitorInfo

        /// <summary>
        /// Native monitor record with the same Sequential, Pack 4 layout as the connector record.
        /// Create fills uiSize with the marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct LBoard_MonitorInfo
        {
            public uint uiSize;
            /// <summary>
            /// Holds a combination of the nested Flags bits; Equals compares the whole mask at
            /// once.
            /// </summary>
            public Flags uiFlags;
            public uint uiMaxWidth;
            public uint uiMaxHeight;

            public static bool operator ==(LBoard_MonitorInfo value1, LBoard_MonitorInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(LBoard_MonitorInfo value1, LBoard_MonitorInfo value2)
            {
                return !(value1 == value2);
            }

            public static LBoard_MonitorInfo Create()
            {
                LBoard_MonitorInfo value = new LBoard_MonitorInfo
                {
                    uiSize = (uint) Marshal.SizeOf(default(LBoard_MonitorInfo))
                };
                return value;
            }

            /// <summary>
            /// All four fields take part, uiSize included, so a record whose size was never set
            /// does not equal one made by Create.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (LBoard_MonitorInfo) obj;

                return uiSize == right.uiSize
                       && uiFlags == right.uiFlags
                       && uiMaxWidth == right.uiMaxWidth
                       && uiMaxHeight == right.uiMaxHeight;
            }

            public override int GetHashCode()
            {
                var hash = uiSize.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += uiFlags.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += uiMaxWidth.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += uiMaxHeight.GetHashCode();
                return hash;
            }

            public override string ToString()
            {
                // FormattableString.Invariant formats the numbers and flag names with invariant
                // culture.
                return
                    FormattableString.Invariant(
                        $"uiSize = ¨{uiSize}, uiFlags={uiFlags}, uiMaxWidth={uiMaxWidth}, uiMaxHeight={uiMaxHeight}");
            }

            #region Nested type: Flags

            /// <summary>
            /// Each member is a single distinct bit from 0x1 to 0x40, so the members combine with
            /// OR. For example, 0x21 is bIsConnected together with bIsDigital.
            /// </summary>
            [Flags]
            public enum Flags
            {
                bIsConnected = 0x00000001,
                bIsEdidPresent = 0x00000002,
                bIsEdidPhysicalPresent = 0x00000004,
                bIsEdidOverridePresent = 0x00000008,
                bIsHpdAsserted = 0x00000010,
                bIsDigital = 0x00000020,
                bIsHdcp = 0x00000040
            }

            #endregion
        }

        #endregion

        #region Nested type: Liberatus_HeapUsage

        /// <summary>
        /// Usage counters for one heap, each a 64-bit unsigned value, so the struct holds only
        /// plain numbers.
        /// </summary>
        public struct Liberatus_HeapUsage
        {
            public ulong m_uiSize;
            public ulong m_uiAllocated;
            public ulong m_uiLargestFreeBlock;

            public static bool operator ==(Liberatus_HeapUsage value1, Liberatus_HeapUsage value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Liberatus_HeapUsage value1, Liberatus_HeapUsage value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (Liberatus_HeapUsage) obj;
                var isEqual = m_uiSize == right.m_uiSize
                              && m_uiAllocated == right.m_uiAllocated
                              && m_uiLargestFreeBlock == right.m_uiLargestFreeBlock;

                return isEqual;
            }

            public override int GetHashCode()
            {
                var hash = m_uiSize.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_uiAllocated.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_uiLargestFreeBlock.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // The parts are joined without spaces after the commas, for example "Size =
                // 10,Allocated = 4,LargestFreeBlock = 6".
                return $"Size = {m_uiSize},"
                       + $"Allocated = {m_uiAllocated},"
                       + $"LargestFreeBlock = {m_uiLargestFreeBlock}";
            }

            /// <summary>
            /// obj arrives as a copy because it is a struct, so only the returned value carries the
            /// copied fields. The caller's own variable is unchanged unless it is reassigned from
            /// the result.
            /// </summary>
            public Liberatus_HeapUsage DeepClone(Liberatus_HeapUsage obj)
            {
                obj.m_uiSize = m_uiSize;
                obj.m_uiAllocated = m_uiAllocated;
                obj.m_uiLargestFreeBlock = m_uiLargestFreeBlock;

                return obj;
            }

            public Liberatus_HeapUsage DeepClone()
            {
                // Starts from a zeroed instance and fills it, so the result equals this value
                // field for field.
                return DeepClone(new Liberatus_HeapUsage());
            }
        }

        #endregion

        #region Nested type: Liberatus_LocalMemoryInfo

        /// <summary>
        /// Groups four heap-usage records. Equals applies HeapUsage's == to each pair, and
        /// GetHashCode folds the four nested hashes in declaration order.
        /// </summary>
        public struct Liberatus_LocalMemoryInfo
        {
            public Liberatus_HeapUsage m_oLocalPhysicalReserved;
            public Liberatus_HeapUsage m_oLocalPhysicalLow;
            public Liberatus_HeapUsage m_oLocalPhysicalHigh;
            public Liberatus_HeapUsage m_oLocalVirtual;

            public static bool operator ==(Liberatus_LocalMemoryInfo value1, Liberatus_LocalMemoryInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Liberatus_LocalMemoryInfo value1, Liberatus_LocalMemoryInfo value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (Liberatus_LocalMemoryInfo) obj;
                var isEqual = m_oLocalPhysicalReserved == right.m_oLocalPhysicalReserved
                              && m_oLocalPhysicalLow == right.m_oLocalPhysicalLow
                              && m_oLocalPhysicalHigh == right.m_oLocalPhysicalHigh
                              && m_oLocalVirtual == right.m_oLocalVirtual;

                return isEqual;
            }

            public override int GetHashCode()
            {
                var hash = m_oLocalPhysicalReserved.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_oLocalPhysicalLow.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_oLocalPhysicalHigh.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_oLocalVirtual.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Each part comes from interpolation in the current culture, with the nested
                // HeapUsage text in brackets; the string.Format call then formats that finished
                // text once more.
                return string.Format($"LocalPhysicalReserved = [{m_oLocalPhysicalReserved}], ")
                       + string.Format($"LocalPhysicalLow = [{m_oLocalPhysicalLow}], ")
                       + string.Format($"LocalPhysicalHigh = [{m_oLocalPhysicalHigh}], ")
                       + string.Format($"LocalVirtual = [{m_oLocalVirtual}]");
            }

            /// <summary>
            /// Each member is copied through its own DeepClone; as in HeapUsage, the argument is a
            /// copy, so the result must be taken from the return value.
            /// </summary>
            public Liberatus_LocalMemoryInfo DeepClone(Liberatus_LocalMemoryInfo obj)
            {
                obj.m_oLocalPhysicalReserved = m_oLocalPhysicalReserved.DeepClone();
                obj.m_oLocalPhysicalLow = m_oLocalPhysicalLow.DeepClone();
                obj.m_oLocalPhysicalHigh = m_oLocalPhysicalHigh.DeepClone();
                obj.m_oLocalVirtual = m_oLocalVirtual.DeepClone();

                return obj;
            }

            public Liberatus_LocalMemoryInfo DeepClone()
            {
                return DeepClone(new Liberatus_LocalMemoryInfo());
            }
        }

        #endregion

        #region Nested type: Liberatus_H264GlobalInfo

        /// <summary>
        /// Counter snapshot whose arrays marshal inline with fixed lengths: 8, 2, 2 and 8 floats,
        /// then 128 unsigned counts. A default instance leaves all five arrays null.
        /// </summary>
        public struct Liberatus_H264GlobalInfo
        {
            public Int32 m_iType;
            public UInt32 m_uiActiveStreamCnt;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] m_fEEUsage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public float[] m_fTEDFUsage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public float[] m_fPEUsage;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] m_fProcUsage;

            public UInt32 m_uiWaitReleaseCnt;
            public UInt32 m_uiRedoCnt;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public UInt32[] m_auiStreamCnt;

            public static bool operator ==(Liberatus_H264GlobalInfo value1, Liberatus_H264GlobalInfo value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Liberatus_H264GlobalInfo value1, Liberatus_H264GlobalInfo value2)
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

                var right = (Liberatus_H264GlobalInfo)obj;
                // SequenceEqual throws ArgumentNullException when an array is null on either side,
                // so both values need all five arrays filled. Floats are compared with
                // float.Equals, under which NaN equals NaN.
                var isEqual = m_iType == right.m_iType
                    && m_uiActiveStreamCnt == right.m_uiActiveStreamCnt
                    && m_fEEUsage.SequenceEqual(right.m_fEEUsage)
                    && m_fTEDFUsage.SequenceEqual(right.m_fTEDFUsage)
                    && m_fPEUsage.SequenceEqual(right.m_fPEUsage)
                    && m_fProcUsage.SequenceEqual(right.m_fProcUsage)
                    && m_uiWaitReleaseCnt == right.m_uiWaitReleaseCnt
                    && m_uiRedoCnt == right.m_uiRedoCnt
                    && m_auiStreamCnt.SequenceEqual(right.m_auiStreamCnt);

                return isEqual;
            }

            public override int GetHashCode()
            {
                // Values are folded in the same order as the fields, using the same shift-and-add
                // mix as the other structs, with each array element mixed in one at a time.
                var hash = m_iType.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_uiActiveStreamCnt.GetHashCode();
                foreach (var eEUsage in m_fEEUsage)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += eEUsage.GetHashCode();
                }
                foreach (var fTEDFUsage in m_fTEDFUsage)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += fTEDFUsage.GetHashCode();
                }
                foreach (var fPEUsage in m_fPEUsage)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += fPEUsage.GetHashCode();
                }
                foreach (var fProcUsage in m_fProcUsage)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += fProcUsage.GetHashCode();
                }
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_uiWaitReleaseCnt.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_uiRedoCnt.GetHashCode();
                foreach (var uiStreamCnt in m_auiStreamCnt)
                {
                    hash = (hash << 2) | (hash >> 0x1E);
                    hash += uiStreamCnt.GetHashCode();
                }

                return hash;
            }

            public override string ToString()
            {
                // The float elements use ToString() in the current culture, so the decimal
                // separator depends on the locale, unlike the invariant text of other structs.
                return string.Format($"Type = [{m_iType}], ") +
                    string.Format($"ActiveStreamCnt = [{m_uiActiveStreamCnt}], ") +
                    "EEUsage = [" + string.Join(", ", m_fEEUsage.Select(p => p.ToString())) + "], " +
                    "TEDFUsage = [" + string.Join(", ", m_fTEDFUsage.Select(p => p.ToString())) + "], " +
                    "PEUsage = [" + string.Join(", ", m_fPEUsage.Select(p => p.ToString())) + "], " +
                    "ProcUsage = [" + string.Join(", ", m_fProcUsage.Select(p => p.ToString())) + "], " +
                    string.Format($"WaitReleaseCnt = [{m_uiWaitReleaseCnt}], ") +
                    string.Format($"RedoCnt = [{m_uiRedoCnt}], ") +
                    "StreamCnt = [" + string.Join(", ", m_auiStreamCnt.Select(p => p.ToString())) + "]";
            }
        }
        #endregion

        #region Nested type: Xmsl_ArgbPixel

        /// <summary>
        /// Explicit offsets place Blue at byte 0, Green at 1, Red at 2 and Alpha at 3. Read as a
        /// little-endian 32-bit word the pixel is 0xAARRGGBB, so Blue 0x10, Green 0x20, Red 0x30
        /// and Alpha 0xFF form 0xFF302010.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct Xmsl_ArgbPixel
        {
            [FieldOffset(0)] public byte Blue;

            [FieldOffset(1)] public byte Green;

            [FieldOffset(2)] public byte Red;

            [FieldOffset(3)] public byte Alpha;

            public static bool operator ==(Xmsl_ArgbPixel value1, Xmsl_ArgbPixel value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_ArgbPixel value1, Xmsl_ArgbPixel value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (Xmsl_ArgbPixel) obj;
                var isEqual = Blue == right.Blue
                              && Green == right.Green
                              && Red == right.Red
                              && Alpha == right.Alpha;

                return isEqual;
            }

            public override int GetHashCode()
            {
                var hash = Blue.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += Green.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += Red.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += Alpha.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                // Components are printed in alpha, red, green, blue order, the reverse of their
                // byte order in memory.
                return string.Format(CultureInfo.InvariantCulture, "ArgbPixel = [{0}, {1}, {2}, {3}]", Alpha, Red, Green,
                    Blue);
            }
        }

        #endregion
        
        #region Nested type: Xmsl_Pos

        /// <summary>
        /// Signed position; the operators below shift it by another position or by a size.
        /// </summary>
        public struct Xmsl_Pos
        {
            public int m_iX;
            public int m_iY;

            public Xmsl_Pos(int x, int y)
            {
                m_iX = x;
                m_iY = y;
            }

            public static bool operator ==(Xmsl_Pos value1, Xmsl_Pos value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_Pos value1, Xmsl_Pos value2)
            {
                return !(value1 == value2);
            }

            public static Xmsl_Pos operator +(Xmsl_Pos value1, Xmsl_Pos value2)
            {
                var value = new Xmsl_Pos(value1.m_iX + value2.m_iX, value1.m_iY + value2.m_iY);
                return value;
            }

            /// <summary>
            /// Width and height are cast to int before the add, and in the default unchecked
            /// context values above int.MaxValue become negative. Example: (10, 20) plus 5 x 3
            /// gives (15, 23).
            /// </summary>
            public static Xmsl_Pos operator +(Xmsl_Pos value1, Xmsl_Size value2)
            {
                var value = new Xmsl_Pos(value1.m_iX + (int) value2.m_uiWidth, value1.m_iY + (int) value2.m_uiHeight);
                return value;
            }

            public static Xmsl_Pos operator -(Xmsl_Pos value1, Xmsl_Pos value2)
            {
                var value = new Xmsl_Pos(value1.m_iX - value2.m_iX, value1.m_iY - value2.m_iY);
                return value;
            }

            public static Xmsl_Pos operator -(Xmsl_Pos value1, Xmsl_Size value2)
            {
                // Subtracts the size from the position the same way, so (10, 20) minus 5 x 3 gives
                // (5, 17).
                var value = new Xmsl_Pos(value1.m_iX - (int) value2.m_uiWidth, value1.m_iY - (int) value2.m_uiHeight);
                return value;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (Xmsl_Pos) obj;
                var isEqual = m_iX == right.m_iX && m_iY == right.m_iY;

                return isEqual;
            }

            public override int GetHashCode()
            {
                var hash = m_iX.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_iY.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", m_iX, m_iY);
            }
        }

        #endregion

        #region Nested type: Xmsl_Size

        /// <summary>
        /// Unsigned width and height, with equality on both dimensions and ordering by area.
        /// </summary>
        public struct Xmsl_Size
        {
            public uint m_uiWidth;
            public uint m_uiHeight;

            public Xmsl_Size(uint width, uint height)
            {
                m_uiWidth = width;
                m_uiHeight = height;
            }

            /// <summary>
            /// The area is the product of width and height, for example 12 for 4 x 3.
            /// </summary>
            public ulong PixelCount => m_uiWidth * m_uiHeight;

            public static bool operator ==(Xmsl_Size value1, Xmsl_Size value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_Size value1, Xmsl_Size value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// &lt; and &gt; compare only by area. Example: 2 x 6 and 3 x 4 both have 12 pixels, so
            /// neither is smaller or larger, yet != is true because the dimensions differ.
            /// </summary>
            public static bool operator <(Xmsl_Size value1, Xmsl_Size value2)
            {
                return value1.PixelCount < value2.PixelCount;
            }

            public static bool operator >(Xmsl_Size value1, Xmsl_Size value2)
            {
                return value1.PixelCount > value2.PixelCount;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (Xmsl_Size) obj;
                var isEqual = m_uiHeight == right.m_uiHeight && m_uiWidth == right.m_uiWidth;

                return isEqual;
            }

            public override int GetHashCode()
            {
                // Height is mixed in first and width second, the reverse of the field order, using
                // the same shift-and-add step.
                var hash = m_uiHeight.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_uiWidth.GetHashCode();

                return hash;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} x {1}", m_uiWidth, m_uiHeight);
            }
        }

        #endregion

        #region Nested type: Xmsl_Rect

        public partial struct Xmsl_Rect
        {
            /// <summary>
            /// A rectangle is a position plus a size. Equality applies each member's == operator,
            /// so two rectangles with the same area but different dimensions are still unequal.
            /// </summary>
            public Xmsl_Pos m_oPos;
            public Xmsl_Size m_oSize;

            public static bool operator ==(Xmsl_Rect value1, Xmsl_Rect value2)
            {
                return value1.Equals(value2);
            }

            public static bool operator !=(Xmsl_Rect value1, Xmsl_Rect value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (GetType() != obj.GetType())
                    return false;

                var right = (Xmsl_Rect) obj;
                var isEqual = m_oPos == right.m_oPos && m_oSize == right.m_oSize;

                return isEqual;
            }

            public override int GetHashCode()
            {
                // The position hash is mixed first and the size hash added after one shift-and-add
                // step, matching the order used in Equals.
                var hash = m_oPos.GetHashCode();
                hash = (hash << 2) | (hash >> 0x1E);
                hash += m_oSize.GetHashCode();

                return hash;
            }
        }

        #endregion
    }
}
