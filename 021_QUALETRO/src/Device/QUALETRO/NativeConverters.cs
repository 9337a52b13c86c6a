/*
 * Extension methods that convert values between the native device structs and enums and the
 * managed QUALETRO types, in both directions. Enum pairs are cast by number, and structs are
 * copied field by field, with unsigned native fields cast to and from int. Composite converters
 * such as the video mode, video parameters and rectangle converters build on the smaller ones.
 * Native and managed audio formats hold bit flags, so they get a single-bit check or are split
 * into separate flags. Power recovery values use an explicit mapping, and dotted IPv4 strings are
 * turned into a reversed four-byte array and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using nm = ValvoRo.Device.QUALETRO.Native.NativeMethods;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
using QUALETRO.Types;
using Decoder = QUALETRO.Types.Decoder;

namespace Device.QUALETRO
{
    /// <summary>
    /// Converts between the device's native structs and enums and the managed QUALETRO types, in both
    /// directions.
    /// </summary>
    internal static class NativeConverters
    {
        /// <summary>
        /// These one-line conversions cast the value as it is: each pair of enums shares its
        /// numbers.
        /// </summary>
        public static Decoder.PixelFormat ToManaged(this nm.Xmsl_PixelFormat other) => (Decoder.PixelFormat)other;
        public static nm.Xmsl_PixelFormat ToNative(this Decoder.PixelFormat other) => (nm.Xmsl_PixelFormat)other;

        public static ScalingType ToManaged(this nm.Xmsl_ScaleType other) => (ScalingType)other;
        public static nm.Xmsl_ScaleType ToNative(this ScalingType other) => (nm.Xmsl_ScaleType)other;

        public static Pivot ToManaged(this nm.Xmsl_Pivot other) => (Pivot)other;
        public static nm.Xmsl_Pivot ToNative(this Pivot other) => (nm.Xmsl_Pivot)other;

        public static Flip ToManaged(this nm.Xmsl_Flip other) => (Flip)other;
        public static nm.Xmsl_Flip ToNative(this Flip other) => (nm.Xmsl_Flip)other;

        public static StreamingProtocol ToManaged(this nm.Xmsl_NetProtocol other) => (StreamingProtocol)other;
        public static nm.Xmsl_NetProtocol ToNative(this StreamingProtocol other) => (nm.Xmsl_NetProtocol)other;

        public static SubDeviceType ToManaged(this nm.Xmsl_SubDeviceType other) => (SubDeviceType)other;
        public static nm.Xmsl_SubDeviceType ToNative(this SubDeviceType other) => (nm.Xmsl_SubDeviceType)other;

        public static nm.Xmsl_AacProfile ToNative(this AACProfile other) => (nm.Xmsl_AacProfile)other;
        public static AACProfile ToManaged(this nm.Xmsl_AacProfile other) => (AACProfile)other;

        public static nm.Xmsl_AudioFormat ToNative(this AudioSamplingFormat other) => (nm.Xmsl_AudioFormat)other;
        /// <summary>
        /// Counts set bits in the low positions and throws once a second one is found, so only a
        /// single format (or none) is cast across. The number of positions checked equals the
        /// number of values the native enum defines; for example, with five values, bits 0 to 4 are
        /// checked, and a value with bits 0 and 2 set throws. A zero value passes and is cast as 0.
        /// </summary>
        public static AudioSamplingFormat ToManaged(this nm.Xmsl_AudioFormat other)
        {
            int bitsSet = 0;
            var enumValues = Enum.GetValues(typeof(nm.Xmsl_AudioFormat)).Length;
            for(int i=0;i<enumValues; i++)
            {
                var mask = (nm.Xmsl_AudioFormat)(1 << i);
                if (other.HasFlag(mask))
                {
                    // The pre-increment makes the second set bit trip the throw, while the first
                    // one is only counted.
                    if (++bitsSet > 1)
                    {
                        throw new InvalidOperationException(
                            $"Unable to convert XMSL audio format {other} to managed AudioSamplingFormat: more than 1 bit is set");
                    }
                }
            }
            return (AudioSamplingFormat)other;
        }
        /// <summary>
        /// Splits a flag combination into its separate formats by testing all 32 bit positions,
        /// lowest first. For example, bits 0 and 2 set give the managed values 1 and 4, in that
        /// order; a zero value gives an empty array.
        /// </summary>
        public static AudioSamplingFormat[] ToManagedArray(this nm.Xmsl_AudioFormat other)
        {
            var res = new List<AudioSamplingFormat>();
            for (int i = 0; i < 32; i++)
            {
                // At i = 31 the shift gives the sign bit, and the cast into the enum still carries
                // that bit unchanged.
                var mask = (nm.Xmsl_AudioFormat)(1 << i);
                if (other.HasFlag(mask))
                {
                    res.Add((AudioSamplingFormat)mask);
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Maps each policy to its native restart behaviour by name rather than by number. Any
        /// value not listed, including PowerRecoveryPolicy.Unknown, throws.
        /// </summary>
        public static AutoRestartBehavior ToNative(this PowerRecoveryPolicy other)
        {
            switch (other)
            {
                case PowerRecoveryPolicy.NoBoot:
                    return AutoRestartBehavior.StayInS5;
                case PowerRecoveryPolicy.AutoBoot:
                    return AutoRestartBehavior.GoToS0;
                case PowerRecoveryPolicy.LastState:
                    return AutoRestartBehavior.GoToLastRecordedState;
                default:
                    throw new ArgumentException($"Unkown value {other}");
            }
        }
        /// <summary>
        /// Unlike the other direction, a native value that matches no case becomes Unknown instead
        /// of throwing. Passing that result back through ToNative then throws.
        /// </summary>
        public static PowerRecoveryPolicy ToManaged(this AutoRestartBehavior other)
        {
            switch (other)
            {
                case AutoRestartBehavior.StayInS5:
                    return PowerRecoveryPolicy.NoBoot;
                case AutoRestartBehavior.GoToS0:
                    return PowerRecoveryPolicy.AutoBoot;
                case AutoRestartBehavior.GoToLastRecordedState:
                    return PowerRecoveryPolicy.LastState;
                default:
                    return PowerRecoveryPolicy.Unknown;
            }
        }

        public static Position ToManaged(this nm.Xmsl_Pos other) => new Position()
        {
            X = other.m_iX, Y = other.m_iY
        };
        public static nm.Xmsl_Pos ToNative(this Position other) => new nm.Xmsl_Pos()
        {
            m_iX = other.X, m_iY = other.Y
        };

        /// <summary>
        /// Each unsigned native dimension is cast straight to int, and the reverse casts int to
        /// uint, with no range check in either direction.
        /// </summary>
        public static Size ToManaged(this nm.Xmsl_Size other) => new Size()
        {
            Width = (int)other.m_uiWidth,
            Height = (int)other.m_uiHeight
        };
        public static nm.Xmsl_Size ToNative(this Size other) => new nm.Xmsl_Size()
        {
            m_uiWidth = (uint)other.Width,
            m_uiHeight = (uint)other.Height
        };

        /// <summary>
        /// The native rectangle is an origin plus a size, while the managed one stores edges, so
        /// Right and Bottom are derived. For example, position (10, 20) and size (100, 50) give
        /// Left 10, Top 20, Right 110 and Bottom 70.
        /// </summary>
        public static Rectangle ToManaged(this nm.Xmsl_Rect other) 
        {
            var pos = ToManaged(other.m_oPos);
            var size = ToManaged(other.m_oSize);

            return new Rectangle()
            {
                Left = pos.X,
                Top = pos.Y,
                Right = pos.X + size.Width,
                Bottom = pos.Y + size.Height
            };
        }
        /// <summary>
        /// This is the reverse of the edge layout above: the native origin and size come from the
        /// rectangle's top-left point and size, through the Position and Size converters.
        /// </summary>
        public static nm.Xmsl_Rect ToNative(this Rectangle other) => new nm.Xmsl_Rect()
        {
            m_oPos = other.GetTopLeft().ToNative(),
            m_oSize = other.GetSize().ToNative()
        };

        /// <summary>
        /// The rate is kept as a fraction rather than reduced to one number, so a rate such as
        /// 30000/1001 crosses without rounding.
        /// </summary>
        public static FrameRate ToManaged(this nm.Xmsl_FrameRate other) => new FrameRate()
        {
            Numerator = (int)other.m_uiNumerator,
            Denominator = (int)other.m_uiDenominator
        };
        public static nm.Xmsl_FrameRate ToNative(this FrameRate other) => new nm.Xmsl_FrameRate()
        {
            m_uiNumerator = (uint)other.Numerator,
            m_uiDenominator = (uint)other.Denominator
        };

        /// <summary>
        /// Composes the Size and FrameRate converters; ToNative below mirrors it field for field.
        /// </summary>
        public static VideoMode ToManaged(this nm.Xmsl_VideoMode other) => new VideoMode()
        {
            FrameSize = other.m_oFrameSize.ToManaged(),
            FrameRate = other.m_oFrameRate.ToManaged(),
            IsInterlaced = other.m_bInterlaced
        };
        public static nm.Xmsl_VideoMode ToNative (this VideoMode other) => new nm.Xmsl_VideoMode()
        {
            m_oFrameSize = other.FrameSize.ToNative(),
            m_oFrameRate = other.FrameRate.ToNative(),
            m_bInterlaced = other.IsInterlaced
        };

        /// <summary>
        /// Converts the nested mode through the VideoMode converter and copies each timing field
        /// with a uint/int cast. The sync polarity flags are copied as booleans.
        /// </summary>
        public static VideoParameters ToManaged(this nm.Xmsl_VideoParameters other) => new VideoParameters()
        {
            Mode = other.m_oMode.ToManaged(),
            PixelClock = (int)other.m_uiPixelClock,
            HorizontalFrontPorch = (int)other.m_uiHorzFrontPorch,
            HorizontalBackPorch = (int)other.m_uiHorzBackPorch,
            HorizontalSync = (int)other.m_uiHorzSync,
            VerticalFrontPorch = (int)other.m_uiVertFrontPorch,
            VerticalBackPorch = (int)other.m_uiVertBackPorch,
            VerticalSync = (int)other.m_uiVertSync,
            HorizontalSyncPolarity = other.m_bHorzSyncPolarity,
            VerticalSyncPolarity = other.m_bVertSyncPolarity
        };
        public static nm.Xmsl_VideoParameters ToNative(this VideoParameters other) => new nm.Xmsl_VideoParameters()
        {
            m_oMode = other.Mode.ToNative(),
            m_uiPixelClock = (uint)other.PixelClock,
            m_uiHorzFrontPorch = (uint)other.HorizontalFrontPorch,
            m_uiHorzBackPorch = (uint)other.HorizontalBackPorch,
            m_uiHorzSync = (uint)other.HorizontalSync,
            m_uiVertFrontPorch = (uint)other.VerticalFrontPorch,
            m_uiVertBackPorch = (uint)other.VerticalBackPorch,
            m_uiVertSync = (uint)other.VerticalSync,
            m_bHorzSyncPolarity = other.HorizontalSyncPolarity,
            m_bVertSyncPolarity = other.VerticalSyncPolarity
        };

        public static AudioParameters ToManaged(this nm.Xmsl_AudioParameters other) => new AudioParameters()
        {
            SamplingRate = (int)other.m_uiSampleRate,
            SampleSize = (int)other.m_uiSampleSize,
            ChannelCount = (int)other.m_uiNbChannels,
            IsPCM = other.m_bIsPcm
        };
        public static nm.Xmsl_AudioParameters ToNative(this AudioParameters other) => new nm.Xmsl_AudioParameters() {
            m_uiSampleRate = (uint)other.SamplingRate,
            m_uiSampleSize = (uint)other.SampleSize,
            m_uiNbChannels = (uint)other.ChannelCount,
            m_bIsPcm = other.IsPCM
        };

        public static ProcAmps ToManaged(this nm.Xmsl_ProcAmp other) => new ProcAmps()
        {
            Brightness = (int)other.m_uiBrightness,
            Contrast = (int)other.m_uiContrast,
            Hue = (int)other.m_uiHue,
            Saturation = (int)other.m_uiSaturation
        };
        public static nm.Xmsl_ProcAmp ToNative(this ProcAmps other) => new nm.Xmsl_ProcAmp()
        {
            m_uiBrightness = (uint)other.Brightness,
            m_uiContrast = (uint)other.Contrast,
            m_uiHue = (uint)other.Hue,
            m_uiSaturation = (uint)other.Saturation
        };

        public static nm.Xmsl_UserIoId ToNative(this InterfaceHardwareID other) => (nm.Xmsl_UserIoId)other;
        public static InterfaceHardwareID ToManaged(this nm.Xmsl_UserIoId other) => (InterfaceHardwareID)other;
        public static void ParseAddressString(string address, ref byte[] addressBytes)
        {
            int[] parserArray = new int[4];

            string[] substrings = address.Split('.');
            bool success = true;
            if (substrings.Length >= 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (!int.TryParse(substrings[i], out parserArray[i]) || parserArray[i] < 0 || parserArray[i] > 255)
                    {
                        success = false;
                        // Stops at the first bad octet; the bytes parsed before it are not
                        // written, because failure zeroes the whole array.
                        break;
                    }
                }
            }
            else
            {
                success = false;
            }

            if (success)
            {
                addressBytes[0] = (byte)parserArray[3];
                addressBytes[1] = (byte)parserArray[2];
                addressBytes[2] = (byte)parserArray[1];
                addressBytes[3] = (byte)parserArray[0];
            }
            else
            {
                addressBytes[0] = addressBytes[1] = addressBytes[2] = addressBytes[3] = 0;
            }
        }
        public static string FormatAddressString(byte[] address)
        {
            return $"{address[3]}.{address[2]}.{address[1]}.{address[0]}";
        }
    }
}
