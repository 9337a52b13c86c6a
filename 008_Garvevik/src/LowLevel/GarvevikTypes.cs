/*
 * Defines the constants, enums and structs that describe capture, display, overlay, encoding,
 * decoding, streaming, recording, audio, playback, network and status settings. Many fields carry
 * MarshalAs attributes so the structs can be passed to native code, and the Cdecl callback
 * delegates near the end let native code report back. Everything is nested inside one sealed
 * container class that cannot be instantiated. Most structs route == and != into an Equals
 * override, which first requires the exact same runtime type and then compares fields; they pair
 * it with a GetHashCode and an invariant-culture ToString. Outer structs build on inner ones, so
 * DisplayParam equality calls VideoParameters equality, which calls VideoMode and then Size
 * equality.
 */
using System;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Garvevik.LowLevel
{
    #region Constants

    public sealed class GarvevikTypes
    {
        #region Constants

        /// <summary>
        /// Also serves as the SizeConst of StreamInfo.Address, so it fixes the length of that
        /// inline character buffer; changing it changes the marshalled layout of StreamInfo.
        /// </summary>
        public const int MaxStreamAddressSize   = 128;
        public const uint MaxOverlay            = 19;
        public const uint MaxBufferCount        = 58;

        // Encoding bit rate in Kbps
        public const uint MinEncodingTargetBitrate  = 100;
        public const uint MaxEncodingTargetBitrate  = 25000;
        public const uint MaxNbStreams              =  9;

        public const string LocalRecordingPath = @"/media/net";

        #endregion

        /// <summary>
        /// The private constructor and the sealed modifier together keep the class from being
        /// instantiated or derived from. It only holds the nested types and constants, which
        /// callers reach as GarvevikTypes.Name.
        /// </summary>
        private GarvevikTypes()
        {
        }

        #region Generic Structures

        [Serializable]
        public struct Pos
        {
            public Int32 X;
            public Int32 Y;

            public Pos(Int32 x, Int32 y)
            {
                X = x;
                Y = y;
            }

            /// <summary>
            /// Defers entirely to Equals, so changing which fields Equals compares changes both
            /// operators; != below is the plain negation of this result.
            /// </summary>
            public static bool operator ==(Pos value1, Pos value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(Pos value1, Pos value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Rejects null and any object whose runtime type is not exactly Pos before unboxing,
            /// so a boxed Size holding the same two numbers is not equal to a Pos.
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
                Pos value2 = (Pos) obj;
                return ((X == value2.X) && (Y == value2.Y));
            }

            /// <summary>
            /// XOR of the two coordinates, so swapped points collide: (1, 2) and (2, 1) both hash
            /// to 1 ^ 2 = 3, and any point with X equal to Y hashes to 0. Equals still tells these
            /// apart, so the collisions only thin out the spread in hash tables.
            /// </summary>
            public override int GetHashCode()
            {
                return X.GetHashCode() ^
                       Y.GetHashCode();
            }

            /// <summary>
            /// Uses the invariant culture so the text does not vary with the thread culture, e.g. X
            /// = -5 and Y = 10 give "(-5, 10)".
            /// </summary>
            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "({0}, {1})",
                    X,
                    Y);
            }
        }


        [Serializable]
        public struct Size
        {
            public UInt32 Width;
            public UInt32 Height;

            public Size(UInt32 width, UInt32 height)
            {
                Width = width;
                Height = height;
            }


            public static bool operator ==(Size value1, Size value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(Size value1, Size value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Same exact-type test as Pos, so a boxed Pos with identical numbers never equals a
            /// Size.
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
                Size value2 = (Size) obj;
                return ((Height == value2.Height) && (Width == value2.Width));
            }

            public override int GetHashCode()
            {
                // Same XOR scheme as Pos: 1920 x 1080 and 1080 x 1920 hash alike, and every square
                // size hashes to 0.
                return Height.GetHashCode() ^
                       Width.GetHashCode();
            }

            public override string ToString()
            {
                // Produces text such as "1920 x 1080"; Rect, VideoMode and StreamInfo embed this
                // text in their own ToString output.
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "{0} x {1}",
                    Width,
                    Height);
            }
        }


        [Serializable]
        public struct Rect
        {
            public Pos Position;
            public Size Size;


            public static bool operator ==(Rect value1, Rect value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(Rect value1, Rect value2)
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
                Rect value2 = (Rect) obj;
                // Goes through the Pos and Size == operators, which run their Equals, so two rects
                // are equal only when all four numbers match.
                return ((Position == value2.Position) && (Size == value2.Size));
            }

            public override int GetHashCode()
            {
                // All four numbers end up XORed together, so a rect at (0, 0) hashes the same as
                // its Size alone.
                return Position.GetHashCode() ^
                       Size.GetHashCode();
            }

            public override string ToString()
            {
                // Prints the size first and then the position, e.g. "640 x 480 @ (10, 20)".
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "{0} @ {1}",
                    Size,
                    Position);
            }
        }

        #endregion

        #region Video Structures

        /// <summary>
        /// Count follows the last real port (Hdmi = 0), so Count = 1 is the number of input ports
        /// and can bound a loop over 0..Count-1. Nil = -1 lies outside that range. A port added
        /// before Count raises Count automatically.
        /// </summary>
        public enum VideoInPort : int
        {
            Hdmi = 0,
            Count,
            Nil = -1,
        };

        /// <summary>
        /// Count = 2 follows Hdmi and Vga. Every member after Nil is an alias sharing one of those
        /// values, e.g. Analog, DisplayAnalog and Vga are all 1, so they cannot appear as separate
        /// case labels in one switch.
        /// </summary>
        public enum VideoOutPort : int
        {
            Hdmi = 0,
            Vga,
            Count,
            Nil = -1,
            Analog = Vga,
            DisplayHdmi = Hdmi,
            DisplayAnalog = Vga,
            _VIDEO_OUT_PORT_COUNT = Count,
        };

        [Serializable]
        public struct VideoMode
        {
            public Size FrameSize;
            public UInt32 FrameRate;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean Interlaced;

            public static bool operator ==(VideoMode value1, VideoMode value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(VideoMode value1, VideoMode value2)
            {
                return !(value1 == value2);
            }

            /// <summary>
            /// Orders modes lexicographically by width, then height, then frame rate. Example: 1920
            /// x 720 at 60 is less than 1920 x 1080 at 30, because the widths tie and 720 &lt;
            /// 1080, so the rate is never reached. Interlaced takes no part, so two modes differing
            /// only in Interlaced are neither &lt; nor &gt; each other, yet they are not == either.
            /// </summary>
            public static bool operator <(VideoMode value1, VideoMode value2)
            {
                if (value1.FrameSize.Width == value2.FrameSize.Width)
                {
                    if (value1.FrameSize.Height == value2.FrameSize.Height)
                    {
                        return (value1.FrameRate < value2.FrameRate);
                    }
                    else
                    {
                        return (value1.FrameSize.Height < value2.FrameSize.Height);
                    }
                }
                return (value1.FrameSize.Width < value2.FrameSize.Width);
            }

            /// <summary>
            /// Mirror image of &lt; with the same width, height and rate order. For two modes that
            /// differ in at least one of those three numbers, exactly one of &lt; and &gt; is true.
            /// No &lt;= or &gt;= operators are defined.
            /// </summary>
            public static bool operator >(VideoMode value1, VideoMode value2)
            {
                if (value1.FrameSize.Width == value2.FrameSize.Width)
                {
                    if (value1.FrameSize.Height == value2.FrameSize.Height)
                    {
                        return (value1.FrameRate > value2.FrameRate);
                    }
                    else
                    {
                        return (value1.FrameSize.Height > value2.FrameSize.Height);
                    }
                }
                return (value1.FrameSize.Width > value2.FrameSize.Width);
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
                VideoMode value2 = (VideoMode) obj;
                // Unlike the ordering operators, equality also requires the same Interlaced flag,
                // and it compares FrameSize through the Size == operator.
                return ((FrameSize == value2.FrameSize) &&
                        (FrameRate == value2.FrameRate) &&
                        (Interlaced == value2.Interlaced));
            }

            public override int GetHashCode()
            {
                // XORs the size hash, the raw frame rate and the bool hash (1 for true, 0 for
                // false), so parts can cancel; Equals still separates such modes.
                return FrameSize.GetHashCode() ^
                       FrameRate.GetHashCode() ^
                       Interlaced.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "Frame size = {0}, Frame rate = {1} interlaced = {2}",
                    FrameSize,
                    FrameRate,
                    Interlaced);
            }
        }


        [Serializable]
        public struct VideoParameters
        {
            public VideoMode Mode;
            public UInt32 PixelClock;
            public UInt32 HorizontalFrontPorch;
            public UInt32 HorizontalBackPorch;
            public UInt32 HorizontalSync;
            public UInt32 VerticalFrontPorch;
            public UInt32 VerticalBackPorch;
            public UInt32 VerticalSync;

            public static bool operator ==(VideoParameters value1, VideoParameters value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(VideoParameters value1, VideoParameters value2)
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
                VideoParameters value2 = (VideoParameters) obj;
                // Compares Mode through VideoMode ==, so frame size, frame rate and the Interlaced
                // flag all count, and then compares each timing field in turn.
                return ((Mode == value2.Mode) &&
                        (PixelClock == value2.PixelClock) &&
                        (HorizontalFrontPorch == value2.HorizontalFrontPorch) &&
                        (HorizontalBackPorch == value2.HorizontalBackPorch) &&
                        (HorizontalSync == value2.HorizontalSync) &&
                        (VerticalFrontPorch == value2.VerticalFrontPorch) &&
                        (VerticalBackPorch == value2.VerticalBackPorch) &&
                        (VerticalSync == value2.VerticalSync));
            }

            public override int GetHashCode()
            {
                // XOR of eight parts, so equal neighbours cancel: HorizontalFrontPorch =
                // HorizontalBackPorch = 16 contribute 16 ^ 16 = 0, the same as both being 0.
                return Mode.GetHashCode() ^
                       PixelClock.GetHashCode() ^
                       HorizontalFrontPorch.GetHashCode() ^
                       HorizontalBackPorch.GetHashCode() ^
                       HorizontalSync.GetHashCode() ^
                       VerticalFrontPorch.GetHashCode() ^
                       VerticalBackPorch.GetHashCode() ^
                       VerticalSync.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "Mode = {0}, PixelClock = {1}, Horizontal front porch = {2}, Horizontal back porch = {3}, Horizontal sync = {4}, Vertical front porch = {5}, Vertical back porch = {6}, Vertical sync = {7}",
                    Mode,
                    PixelClock,
                    HorizontalFrontPorch,
                    HorizontalBackPorch,
                    HorizontalSync,
                    VerticalFrontPorch,
                    VerticalBackPorch,
                    VerticalSync);
            }
        }


        /// <summary>
        /// Each value is the divisor itself rather than an index, so casting to int yields it
        /// directly. Each listed value (1, 2, 3, 5, 6, 10, 15, 30) divides 30 evenly. No member is
        /// 0, so default(CaptureFpsDiv) matches no named value.
        /// </summary>
        public enum CaptureFpsDiv: int
        {
            Div1 = 1,
            Div2 = 2,
            Div3 = 3,
            Div5 = 5,
            Div6 = 6,
            Div10 = 10,
            Div15 = 15,
            Div30 = 30,
        };

        [Serializable]
        public struct CaptureParam
        {
            public VideoInPort Port;
            public CaptureFpsDiv FrameRateDiv;
            public UInt32 NoSignalDelay;

            public static bool operator ==(CaptureParam value1, CaptureParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(CaptureParam value1, CaptureParam value2)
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
                CaptureParam value2 = (CaptureParam) obj;
                return ((Port == value2.Port) &&
                        (FrameRateDiv == value2.FrameRateDiv) &&
                        (NoSignalDelay == value2.NoSignalDelay));
            }

            public override int GetHashCode()
            {
                // Port, divisor and delay are XORed as plain numbers, e.g. Hdmi (0), Div2 (2) and
                // NoSignalDelay 2 give 0 ^ 2 ^ 2 = 0.
                return Port.GetHashCode() ^
                       FrameRateDiv.GetHashCode() ^
                       NoSignalDelay.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "CaptureParam port = {0}, frame rate divisor = {1}, no signal delay = {2}",
                    Port,
                    FrameRateDiv,
                    NoSignalDelay);
            }
        }


        /// <summary>
        /// One bit per adjustment (1, 2, 4, 8), combined with |, e.g. BrightnessPresent |
        /// HuePresent = 9. The Enable names are aliases of the Present bits, not extra bits, so
        /// setting BrightnessEnable is the same as setting BrightnessPresent.
        /// </summary>
        [Flags]
        public enum ProcampPresence : int
        {
            None = 0,
            BrightnessPresent = 1 << 0,
            ContrastPresent   = 1 << 1,
            SaturationPresent = 1 << 2,
            HuePresent        = 1 << 3,
            BrightnessEnable  = BrightnessPresent,
            ContrastEnable    = ContrastPresent,
            SaturationEnable  = SaturationPresent,
            HueEnable         = HuePresent,
        };

        [Serializable]
        public struct Procamp
        {
            public ProcampPresence Presence;
            public UInt32 Brightness;
            public UInt32 Contrast;
            public UInt32 Saturation;
            public Int32 Hue;

            public static bool operator ==(Procamp value1, Procamp value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(Procamp value1, Procamp value2)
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
                Procamp value2 = (Procamp) obj;
                return ((Presence == value2.Presence) &&
                        (Brightness == value2.Brightness) &&
                        (Contrast == value2.Contrast) &&
                        (Saturation == value2.Saturation) &&
                        (Hue == value2.Hue));
            }

            public override int GetHashCode()
            {
                return Presence.GetHashCode() ^
                       Brightness.GetHashCode() ^
                       Contrast.GetHashCode() ^
                       Saturation.GetHashCode() ^
                       Hue.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "Procamp flags = {0}, brightness = {1},  contrast = {2}, saturation = {3}, hue = {4}",
                    Presence,
                    Brightness,
                    Contrast,
                    Saturation,
                    Hue);
            }
        }


        /// <summary>
        /// Each value is the rotation in degrees, so the int value can be used directly as an
        /// angle. PivotNone aliases None (0).
        /// </summary>
        public enum Pivot : int
		{
            None        = 0,
            By90Degrees = 90,
            By180Degrees = 180,
			By270Degrees = 270,
            PivotNone = None,
		};

		/// <summary>
		/// Horizontal = 1 and Vertical = 2 follow None implicitly, and BothAxis = 3 equals
		/// Horizontal | Vertical numerically, although the enum has no Flags attribute. FlipNone
		/// aliases None.
		/// </summary>
		public enum Flip : int
		{
			None = 0,
			Horizontal,
			Vertical,
			BothAxis,
			FlipNone = None,
		};

		[Serializable]
        public struct DisplayParam
        {
            public VideoOutPort Port;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean Enable;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean UsePreferredMode;
            public VideoParameters VideoParam;
            public Procamp Procamp;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean KeepAspectRatio;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean DoNotScaleUp;
            public Size CanvasSize;
            public Pivot Pivot;
            public Flip Flip;

            public static bool operator ==(DisplayParam value1, DisplayParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(DisplayParam value1, DisplayParam value2)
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
                DisplayParam value2 = (DisplayParam) obj;
                return ((Port == value2.Port) &&
                        (Enable == value2.Enable) &&
                        (UsePreferredMode == value2.UsePreferredMode) &&
                        (VideoParam == value2.VideoParam) &&
                        (Procamp == value2.Procamp) &&
                        (KeepAspectRatio == value2.KeepAspectRatio) &&
                        (DoNotScaleUp == value2.DoNotScaleUp) &&
                        (CanvasSize == value2.CanvasSize) &&
                        (Pivot == value2.Pivot) &&
                        (Flip == value2.Flip));
            }

            public override int GetHashCode()
            {
                // XORs ten parts, and each bool contributes 1 or 0, so switching Enable and
                // UsePreferredMode from false to true together leaves the hash unchanged.
                return Port.GetHashCode() ^
                       Enable.GetHashCode() ^
                       UsePreferredMode.GetHashCode() ^
                       VideoParam.GetHashCode() ^
                       Procamp.GetHashCode() ^
                       KeepAspectRatio.GetHashCode() ^
                       DoNotScaleUp.GetHashCode() ^
                       CanvasSize.GetHashCode() ^
                       Pivot.GetHashCode() ^
                       Flip.GetHashCode();
            }

            /// <summary>
            /// Prints the negation of DoNotScaleUp under the label "scaling enabled", so
            /// DoNotScaleUp = true shows as "scaling enabled = False".
            /// </summary>
            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "DisplayParam port = {0}, enabled = {1}, use preferred mode = {2}, video param = {3}, proc amp = {4}, keep aspect ratio = {5}, scaling enabled = {6}, canvas size = {7}, pivot = {8}, flip = {9}",
                    Port,
                    Enable,
                    UsePreferredMode,
                    VideoParam,
                    Procamp,
                    KeepAspectRatio,
                    (DoNotScaleUp == false),
                    CanvasSize,
                    Pivot,
                    Flip
                    );
            }
        }

        #endregion


        [Serializable]
        [StructLayout(LayoutKind.Explicit)]
        public struct ArgbPixel
        {
            [FieldOffset(0)]
            public Byte Blue;

            [FieldOffset(1)]
            public Byte Green;

            [FieldOffset(2)]
            public Byte Red;

            [FieldOffset(3)]
            public Byte Alpha;

            public static bool operator ==(ArgbPixel value1, ArgbPixel value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(ArgbPixel value1, ArgbPixel value2)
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
                ArgbPixel value2 = (ArgbPixel) obj;
                return ((Blue == value2.Blue) &&
                        (Green == value2.Green) &&
                        (Red == value2.Red) &&
                        (Alpha == value2.Alpha));
            }

            public override int GetHashCode()
            {
                // An XOR of four bytes stays within 0..255, so there are at most 256 distinct
                // hashes. Opaque white (255 four times) hashes to 0, the same as transparent
                // black.
                return Alpha.GetHashCode() ^
                       Red.GetHashCode() ^
                       Green.GetHashCode() ^
                       Blue.GetHashCode();
            }

            public override string ToString()
            {
                // Prints the channels in A, R, G, B order, the reverse of memory order, e.g.
                // "ArgbPixel = [255, 255, 0, 0]" for opaque red.
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "ArgbPixel = [{0}, {1}, {2}, {3}]",
                    Alpha,
                    Red,
                    Green,
                    Blue);
            }
        }


        [Serializable]
        public struct Pixmap
        {
            public UInt32 Id;
            public Size Size;
            public IntPtr Buffer;

            public static bool operator ==(Pixmap value1, Pixmap value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(Pixmap value1, Pixmap value2)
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
                Pixmap value2 = (Pixmap) obj;
                // Buffer is compared by address, not by contents, so two pixmaps with the same id
                // and size that point at separate copies of identical pixels are unequal.
                return ((Id == value2.Id) &&
                        (Size == value2.Size) &&
                        (Buffer == value2.Buffer));
            }

            public override int GetHashCode()
            {
                // Id and size are combined by XOR; the pointer hash is XORed in only when Buffer
                // is set.
                Int32 code = Id.GetHashCode() ^
                             Size.GetHashCode();
                if (Buffer != IntPtr.Zero)
                {
                    code = code ^ Buffer.GetHashCode();
                }
                return code; 
            }

            public override string ToString()
            {
                // Buffer is left out of the text, so pixmaps that differ only in their pointer
                // print identically.
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "Pixmap id = {0}, {1}",
                    Id,
                    Size);
            }
        }


        [Serializable]
        public struct Overlay
        {
            public UInt32 PortIndex;
            public Pixmap PixmapToUse;
            public Pos SourcePos;
            public Pos DestinationPos;
            public UInt32 ZOrder;
        }


        [Serializable]
        public struct OverlayPort
        {
            public UInt32 BufferCount;
            public Size BufferSize;
            public Size OverlaySize;
        }


        /// <summary>
        /// Holds two EncodeChannelParam blocks, EncCH1 and EncCH2, which line up with the Channel1
        /// and Channel2 names in EncodeChannelID.
        /// </summary>
        public struct MCEncodingParam
        {
            public EncodeChannelParam EncCH1;
            public EncodeChannelParam EncCH2;	
        }


        /// <summary>
        /// Values 1 to 4 each name one channel and one use. Values 5, 6 and 7 are separate codes
        /// for combinations, not bit unions: ALL_Recording is 5, not 1 | 3. Test these values with
        /// ==, not with &amp;.
        /// </summary>
        public enum EncodeChannelID : int
        {
            None                = 0,
            Channel1Recording   = 1,
            Channel1Streaming   = 2,
            Channel2Recording   = 3,            
            Channel2Streaming   = 4,
            ALL_Recording       = 5,    //both channles for disk2rec
            ALL_Streaming       = 6,    //both channles for rtsp2disp
            ALL                 = 7,    //for both disk2rec and rtsp2disp
        }


        public enum EncodeServerID : int
        {
            SingleChannel = 0,
            DualChannel   = 1
        }


        /// <summary>
        /// LowComplexity and HighQuality alias 0 and 1; UserDefined (2) is the only value without
        /// an alias.
        /// </summary>
        public enum EncodingPreset : int
        {
            BetterSpeed     =   0,
            BetterQuality   =   1,
            UserDefined     =   2,
            LowComplexity   =   BetterSpeed,
            HighQuality     =   BetterQuality,
        };

        /// <summary>
        /// High follows Main implicitly and takes the value 2.
        /// </summary>
        public enum EncodingProfile : int
        {
            Baseline = 0,
            Main = 1,
            High,
        };

        /// <summary>
        /// Used by LoopFilter.FilterDisableIDC; a zeroed LoopFilter therefore selects AllEdges.
        /// </summary>
        public enum EncodingLoopFilterDisableIDC : int
        {
            AllEdges = 0,
            SliceEdges = 1,
            None = 2,
        };


        // Group of Pictures
        [Serializable]
        public struct GroupOfPictures
        {
            public UInt32 IFrameInterval;
            public UInt32 PFrameInterval;

            public static bool operator ==(GroupOfPictures value1, GroupOfPictures value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(GroupOfPictures value1, GroupOfPictures value2)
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
                GroupOfPictures value2 = (GroupOfPictures) obj;
                return ((IFrameInterval == value2.IFrameInterval) &&
                        (PFrameInterval == value2.PFrameInterval));
            }

            public override int GetHashCode()
            {
                return IFrameInterval.GetHashCode() ^
                       PFrameInterval.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "I-Frame interval = {0}, P-Frame interval = {1}",
                    IFrameInterval,
                    PFrameInterval);
            }        
        }


        [Serializable]
        public struct RateControlParam
        {
            public UInt32 QPMinI;
            public UInt32 QPMaxI;
            public UInt32 QPMinP;
            public UInt32 QPMaxP;
            public UInt32 QPMinB;
            public UInt32 QPMaxB;

            [MarshalAs(UnmanagedType.Bool)]
            public Boolean SkipFrame;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean AddFillingBits;

            public static bool operator ==(RateControlParam value1, RateControlParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(RateControlParam value1, RateControlParam value2)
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
                RateControlParam value2 = (RateControlParam) obj;
                return ((QPMinI == value2.QPMinI) &&
                        (QPMaxI == value2.QPMaxI) &&
                        (QPMinP == value2.QPMinP) &&
                        (QPMaxP == value2.QPMaxP) &&
                        (QPMinB == value2.QPMinB) &&
                        (QPMaxB == value2.QPMaxB) &&
                        (SkipFrame == value2.SkipFrame) &&
                        (AddFillingBits == value2.AddFillingBits));
            }

            public override int GetHashCode()
            {
                return QPMinI.GetHashCode() ^
                       QPMaxI.GetHashCode() ^
                       QPMinP.GetHashCode() ^
                       QPMaxP.GetHashCode() ^
                       QPMinB.GetHashCode() ^
                       QPMaxB.GetHashCode() ^
                       SkipFrame.GetHashCode() ^
                       AddFillingBits.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "QpMinI = {0}, QpMaxI = {1}, QpMinP = {2}, QpMaxP = {3}, QpMinB = {4}, QpMaxB = {5}, skip frame = {6}, add filling bits = {7}",
                    QPMinI,
                    QPMaxI,
                    QPMinP,
                    QPMaxP,
                    QPMinB,
                    QPMaxB,
                    SkipFrame,
                    AddFillingBits
                    );
            }        
        }


        [Serializable]
        public struct EncodingParam
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean UseCaptureSize;
            public Size FrameSize;
            public UInt32 TargetBitrate;

            public EncodingPreset EncodingPreset;   // Default param

            // Gop ratio and rate control settings,
            // Not used if Default is selected
            public GroupOfPictures Gop;
            public RateControlParam RateControl;

            // RTSP Parameters
            public UInt16 RtspPort;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 99)] // Path limited to 99 char string
            public String RtspPath;

            /// <summary>
            /// The layout reserves exactly four bytes inline for the address, so the managed array
            /// is expected to hold four bytes when this struct is marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Byte[] MulticastAddress;

            public UInt32 MulticastTtl;     // Multicast time to live

            [MarshalAs(UnmanagedType.Bool)]
            public Boolean EnableRecording;

            /// <summary>
            /// Marshalled as a fixed 120-character inline buffer, terminator included, rather than
            /// as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
            public String RecordPath;

            /// <summary>
            /// Marshalled as a fixed 20-character inline buffer, terminator included.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public String RecordBaseName;

            public UInt32 MaxRecordTimeInSeconds;      /* max record time in seconds */

            public static bool operator ==(EncodingParam value1, EncodingParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(EncodingParam value1, EncodingParam value2)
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

                EncodingParam value2 = (EncodingParam) obj;

                // Reads the first four bytes as one Int32 in host byte order, only so they can be
                // compared. A null array or one shorter than four bytes counts as 0, so null
                // equals {0, 0, 0, 0}, and bytes past the fourth are ignored: {239, 1, 2, 3} and
                // {239, 1, 2, 3, 9} compare equal.
                Int32 hostOrderAddress1 = ((MulticastAddress != null) && (MulticastAddress.Length >= 4)) ? BitConverter.ToInt32(MulticastAddress, 0) : 0;
                Int32 hostOrderAddress2 = ((value2.MulticastAddress != null) && (value2.MulticastAddress.Length >= 4)) ? BitConverter.ToInt32(value2.MulticastAddress, 0) : 0;


                // Strings are compared with string ==, which is ordinal and case-sensitive, and
                // here null differs from "".
                return ((UseCaptureSize == value2.UseCaptureSize) &&
                        (FrameSize == value2.FrameSize) &&
                        (TargetBitrate == value2.TargetBitrate) &&
                        (EncodingPreset == value2.EncodingPreset) &&
                        (Gop == value2.Gop) &&
                        (RateControl == value2.RateControl) &&
                        (RtspPort == value2.RtspPort) &&
                        (RtspPath == value2.RtspPath) &&
                        (hostOrderAddress1 == hostOrderAddress2) &&
                        (MulticastTtl == value2.MulticastTtl) &&
                        (EnableRecording == value2.EnableRecording) &&
                        (RecordPath == value2.RecordPath) &&
                        (RecordBaseName == value2.RecordBaseName) &&
                        (MaxRecordTimeInSeconds == value2.MaxRecordTimeInSeconds));
            }

            public override int GetHashCode()
            {
                // Multiply-and-add combining: each step multiplies the running value by 23 and
                // adds the next field's hash, so field order matters, unlike XOR. Example: with
                // UseCaptureSize true the first step gives 17 * 23 + 1 = 392. In the default
                // unchecked context, overflow wraps around instead of throwing.
                int hash_code = 17;

                hash_code = (hash_code * 23) + UseCaptureSize.GetHashCode();
                hash_code = (hash_code * 23) + FrameSize.GetHashCode();
                hash_code = (hash_code * 23) + TargetBitrate.GetHashCode();
                hash_code = (hash_code * 23) + EncodingPreset.GetHashCode();
                hash_code = (hash_code * 23) + Gop.GetHashCode();
                hash_code = (hash_code * 23) + RateControl.GetHashCode();
                hash_code = (hash_code * 23) + RtspPort.GetHashCode();
                hash_code = (hash_code * 23) + MulticastTtl.GetHashCode();
                hash_code = (hash_code * 23) + EnableRecording.GetHashCode();
                hash_code = (hash_code * 23) + MaxRecordTimeInSeconds.GetHashCode();
            
                // The address joins the hash only when at least four bytes exist. Casting to uint
                // keeps a negative Int32 within 0..0xFFFFFFFF, the range the IPAddress(long)
                // constructor accepts.
                if ((MulticastAddress != null) && (MulticastAddress.Length >= 4))
                {
                    int address = BitConverter.ToInt32(MulticastAddress, 0);
                    System.Net.IPAddress multicastAddress = new System.Net.IPAddress((uint)System.Net.IPAddress.HostToNetworkOrder(address));
                    hash_code = (hash_code * 23) + multicastAddress.GetHashCode();
                }

                // Each string joins the hash only when it is neither null nor empty, so null and
                // "" contribute the same thing: nothing.
                if (String.IsNullOrEmpty(RtspPath) == false)
                {
                    hash_code = (hash_code * 23) + RtspPath.GetHashCode();
                }
                if (String.IsNullOrEmpty(RecordPath) == false)
                {
                    hash_code = (hash_code * 23) + RecordPath.GetHashCode();
                }
                if (String.IsNullOrEmpty(RecordBaseName) == false)
                {
                    hash_code = (hash_code * 23) + RecordBaseName.GetHashCode();
                }


                return hash_code; 
            }

            public override string ToString()
            {
                // The address is formatted in dotted form only when at least four bytes exist;
                // otherwise an empty string is printed in its place.
                String sMultiAddr = String.Empty;
                if ((MulticastAddress != null) && (MulticastAddress.Length >= 4))
                {
                    int address = BitConverter.ToInt32(MulticastAddress, 0);
                    System.Net.IPAddress multicastAddress = new System.Net.IPAddress((uint)System.Net.IPAddress.HostToNetworkOrder(address));
                    sMultiAddr = multicastAddress.ToString();
                }                    

                return String.Format(
                    CultureInfo.InvariantCulture,
                    "EncodingParam use capture size = {0}, frame size = {1}, target bitrate = {2}, encoding preset = {3}, Gop = {4}, rate control = {5}, RTSP port = {6}, RTSP path = {7}, multicast address = {8}, multicast time to live = {9}, enable recording = {10}, record path = {11}, record base name = {12}, and max record time = {13}",
                    UseCaptureSize,
                    FrameSize,
                    TargetBitrate,
                    EncodingPreset,
                    Gop,
                    RateControl,
                    RtspPort,
                    RtspPath == null ? String.Empty : RtspPath,
                    sMultiAddr,
                    MulticastTtl,
                    EnableRecording,
                    RecordPath == null ? String.Empty : RecordPath,
                    RecordBaseName == null ? String.Empty : RecordBaseName,
                    MaxRecordTimeInSeconds
                    );
            }
        }


        [Serializable]
        public struct DecodingWindowPos
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean Visible;
            public Pos Position;
            public UInt32 ZOrder;      //0 ~ highest

            public static bool operator ==(DecodingWindowPos value1, DecodingWindowPos value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(DecodingWindowPos value1, DecodingWindowPos value2)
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

                DecodingWindowPos value2 = (DecodingWindowPos) obj;

                return ((Visible == value2.Visible) &&
                        (Position == value2.Position) &&
                        (ZOrder == value2.ZOrder));
            }

            public override int GetHashCode()
            {
                // Worked example: Visible false, Position (0, 0) and ZOrder 0 all hash to 0,
                // giving 17 * 23 = 391, then 391 * 23 = 8993, then 8993 * 23 = 206839.
                int hash_code = 17;

                hash_code = (hash_code * 23) + Visible.GetHashCode();
                hash_code = (hash_code * 23) + Position.GetHashCode();
                hash_code = (hash_code * 23) + ZOrder.GetHashCode();

                return hash_code; 
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "DecodingWindowPos Visible = {0}, Position = {1}, ZOrder = {2}",
                    Visible,
                    Position,
                    ZOrder
                    );
            }
        }


        /// <summary>
        /// Invalid is 0, so a zeroed DecodingParam has StreamProtocol Invalid. Unicast and
        /// Multicast alias the UDP variants.
        /// </summary>
        public enum StreamingProtocol : int
        {
            Invalid       = 0,
            UdpUnicast    = 1,
            UdpMulticast  = 2,
            Tcp           = 3,
            Unicast       = UdpUnicast,
            Multicast     = UdpMulticast,
        };


        [Serializable]
        public struct DecodingParam
        {
            public UInt32 StreamIndex;
            public UInt32 Latency;
            public UInt32 MaxLateness;
            public UInt32 RenderDelay;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean EnableViewport;
            public Rect Viewport;
            public StreamingProtocol StreamProtocol;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean UseDispWindow;
            public Size DispWindowSize;
            public DecodingWindowPos DispWindowPos;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean AudioOn;

            public static bool operator ==(DecodingParam value1, DecodingParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(DecodingParam value1, DecodingParam value2)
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

                DecodingParam value2 = (DecodingParam) obj;

                // The core fields, including both enable flags, are compared first. By the time
                // the optional sections are checked, both sides therefore hold the same
                // EnableViewport and UseDispWindow values.
                bool pass = ((StreamIndex == value2.StreamIndex) &&
                             (Latency == value2.Latency) &&
                             (MaxLateness == value2.MaxLateness) &&
                             (RenderDelay == value2.RenderDelay) &&
                             (EnableViewport == value2.EnableViewport) &&
                             (StreamProtocol == value2.StreamProtocol) &&
                             (UseDispWindow == value2.UseDispWindow) &&
                             (AudioOn == value2.AudioOn)
                            );

                // Viewport counts only when enabled: two params with EnableViewport false, one
                // with viewport 640 x 480 @ (0, 0) and one with 1280 x 720 @ (8, 8), are equal
                // when the other fields match.
                if (pass && EnableViewport)
                {
                    pass = pass && (Viewport == value2.Viewport);
                }

				// Display window size and position count only when UseDispWindow is true, on the
				// same rule as the viewport.
				if (pass && UseDispWindow)
				{
					pass = pass && 
						(DispWindowSize == value2.DispWindowSize) &&
						(DispWindowPos == value2.DispWindowPos);
				}

                return pass;
            }

            public override int GetHashCode()
            {
                int hash_code = 17;


                hash_code = (hash_code * 23) + StreamIndex.GetHashCode();
                hash_code = (hash_code * 23) + Latency.GetHashCode();
                hash_code = (hash_code * 23) + MaxLateness.GetHashCode();
                hash_code = (hash_code * 23) + RenderDelay.GetHashCode();
                hash_code = (hash_code * 23) + EnableViewport.GetHashCode();
                hash_code = (hash_code * 23) + StreamProtocol.GetHashCode();
                hash_code = (hash_code * 23) + UseDispWindow.GetHashCode();
                hash_code = (hash_code * 23) + AudioOn.GetHashCode();

                // The hash includes the viewport and window fields under the same conditions as
                // Equals, so fields that Equals ignores never change the hash; the two methods
                // have to stay in step for dictionary lookups to work.
                if (EnableViewport)
                {   
                    hash_code = (hash_code * 23) + Viewport.GetHashCode();
                }
                if (UseDispWindow)
                {
                    hash_code = (hash_code * 23) + DispWindowPos.GetHashCode();
			        hash_code = (hash_code * 23) + DispWindowSize.GetHashCode();
			    }
                
                return hash_code;
            }
        
            public override string ToString()
            {
                // Prints the viewport and window values even when their flags are off, so params
                // that compare equal can produce different text.
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "DecodingParam stream index = {0}, latency = {1}, maximum lateness = {2}, render delay = {3}, viewport enabled = {4}, viewport = {5}, stream protocol = {6}, use display window = {7}, display window size = {8}, display window position = {9}, audio on = {10}",
                    StreamIndex,
                    Latency,
                    MaxLateness,
                    RenderDelay,
                    EnableViewport,
                    Viewport,
                    StreamProtocol,
                    UseDispWindow,
                    DispWindowSize,
                    DispWindowPos,
                    AudioOn
                    );
            }
        }

        #region Audio Structures

        /// <summary>
        /// Count = 2 follows Hdmi and Analog. Line1 and Line2 alias those two ports, and None
        /// aliases Nil (-1).
        /// </summary>
        public enum AudioInPort : int
        {
            Hdmi = 0,
            Analog,
            Count,
            Nil = -1,
            Line1 = Hdmi,
            Line2 = Analog,
            None = Nil,
        };


        public enum AudioOutPort : int
        {
            Hdmi = 0,
            Analog,
            Count,
            Nil = -1,
            AudioOutHdmi = Hdmi,
            AudioOutAnalog = Analog,
            _AUDIO_OUT_PORT_COUNT = Count,
        };
        
        /// <summary>
        /// Each value is the plain count the name abbreviates, e.g. Bitrate128K casts to 128000.
        /// The shorter names alias the same four values.
        /// </summary>
        public enum AudioBitrate : int
        {
            Bitrate96K = 96000,
            Bitrate128K = 128000,
            Bitrate192K = 192000,
            Bitrate256K = 256000,
            Bitrate96 = Bitrate96K,
            Bitrate128 = Bitrate128K,
            Bitrate192 = Bitrate192K,
            Bitrate256 = Bitrate256K,
        };


        /// <summary>
        /// Each value is the plain rate named by the member, e.g. SR44 casts to 44100.
        /// </summary>
        public enum AudioSamplingRate : int
        {
            SamplingRate32000HZ = 32000,
            SamplingRate44100HZ = 44100,
            SamplingRate48000HZ = 48000,
            SR32 = SamplingRate32000HZ,
            SR44 = SamplingRate44100HZ,
            SR48 = SamplingRate48000HZ,
        };


        [Serializable]
        public struct AudioCaptureParam
        {
            public AudioInPort Port;
            public AudioBitrate Bitrate;
            public AudioSamplingRate SamplingRate;

            public AudioCaptureParam(AudioInPort port, AudioBitrate bitrate, AudioSamplingRate samplingRate)
            {
                Port = port;
                Bitrate = bitrate;
                SamplingRate = samplingRate;
            }

            public static bool operator ==(AudioCaptureParam value1, AudioCaptureParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(AudioCaptureParam value1, AudioCaptureParam value2)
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
                AudioCaptureParam value2 = (AudioCaptureParam) obj;
                return ((Port == value2.Port) &&
                        (Bitrate == value2.Bitrate) &&
                        (SamplingRate == value2.SamplingRate));
            }

            public override int GetHashCode()
            {
                return Port.GetHashCode() ^
                       Bitrate.GetHashCode() ^
                       SamplingRate.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "AudioCaptureParam port = {0}, bitrate = {1}, sampling rate = {2}",
                    Port,
                    Bitrate,
                    SamplingRate);
            }
        }        
        
        
        [Serializable]
        public struct AudioPlaybackParam
        {
            public AudioOutPort Port;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean Enable;
            public UInt32 Volume;

            public static bool operator ==(AudioPlaybackParam value1, AudioPlaybackParam value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(AudioPlaybackParam value1, AudioPlaybackParam value2)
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
                AudioPlaybackParam value2 = (AudioPlaybackParam) obj;
                return ((Port == value2.Port) &&
                        (Enable == value2.Enable) &&
                        (Volume == value2.Volume));
            }

            public override int GetHashCode()
            {
                return Port.GetHashCode() ^
                       Enable.GetHashCode() ^
                       Volume.GetHashCode();
            }

            public override string ToString()
            {
                // Prints volume before the enabled flag, the reverse of the field order.
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "AudioPlaybackParam port = {0}, volume = {1}, enabled = {2}",
                    Port,
                    Volume,
                    Enable);
            }
        }

        #endregion

        #region Streaming Structures

        [Serializable]
        public struct StreamInfo
        {
            public Size FrameSize;
            public UInt32 FrameRate;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean AudioOn;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxStreamAddressSize)]
            public String Address;

            public static bool operator ==(StreamInfo value1, StreamInfo value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(StreamInfo value1, StreamInfo value2)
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

                StreamInfo value2 = (StreamInfo) obj;

                bool pass = ((FrameSize == value2.FrameSize) &&
                             (FrameRate == value2.FrameRate) &&
                             (AudioOn == value2.AudioOn));

                if (pass)
                {
                    // Null and empty addresses count as the same value; otherwise the addresses
                    // are compared with ordinal string ==. GetHashCode skips both null and empty,
                    // which keeps it consistent with this rule.
                    if (String.IsNullOrEmpty(Address))
                    {
                        pass = String.IsNullOrEmpty(value2.Address);
                    }
                    else
                    {
                        pass = (Address == value2.Address);
                    }
                }

                return pass;
            }

            public override int GetHashCode()
            {
                int hash_code = 17;

                hash_code = (hash_code * 23) + FrameSize.GetHashCode();
                hash_code = (hash_code * 23) + FrameRate.GetHashCode();
                hash_code = (hash_code * 23) + AudioOn.GetHashCode();

                if (String.IsNullOrEmpty(Address) == false)
                {
                    hash_code = (hash_code * 23) + Address.GetHashCode();
                }

                return hash_code;
            }

            public override string ToString()
            {
                // Output looks like "Stream info : 1920 x 1080 @ 30, ...", with the frame rate
                // after @.
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "Stream info : {0} @ {1}, audio enabled = {2}, address = {3}",
                    FrameSize,
                    FrameRate,
                    AudioOn,
                    Address);
            }
        }

        /// <summary>
        /// Values are implicit from 0, so Unknown is 4 and comes last.
        /// </summary>
        public enum StreamingServer : int
        {
            WOWZA = 0,
            UStream,
            JustinTV,
            LiveStream,
            Unknown,

        };
        

        public enum StreamingType : int
        {
            Rtsp,
            Rtmp
        };


        [Serializable]
        public struct StreamingSettings
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean StreamingEnable;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean AudioEnable;
            public StreamingServer Server;
            public StreamingType Type;
            [MarshalAs(UnmanagedType.LPStr)]
            public String UserName;
            [MarshalAs(UnmanagedType.LPStr)]
            public String Password;
            [MarshalAs(UnmanagedType.LPStr)]
            public String ChannelName;
            [MarshalAs(UnmanagedType.LPStr)]
            public String StreamName;
            [MarshalAs(UnmanagedType.LPStr)]
            public String URL;
            public UInt32 PortId;
        }

        #endregion

        #region Network Structures

        /// <summary>
        /// The short names alias the prefixed ones, so Unknown, Half and Full are 0, 1 and 2.
        /// </summary>
        public enum NetworkDuplex : int
        {
            NetworkDuplex_Unknown = 0,
            NetworkDuplex_Half,
            NetworkDuplex_Full,
            Unknown = NetworkDuplex_Unknown,
            Half = NetworkDuplex_Half,
            Full = NetworkDuplex_Full,
        };


        [Serializable]
        public struct NetworkStatus
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean LinkStatus;
            public UInt32 Speed;
            public NetworkDuplex Duplex;

            public static bool operator ==(NetworkStatus value1, NetworkStatus value2)
            {
                if ((value1 == null) || (value2 == null))
                {
                    return false;
                }
                return value1.Equals(value2);
            }

            public static bool operator !=(NetworkStatus value1, NetworkStatus value2)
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
                NetworkStatus value2 = (NetworkStatus) obj;
                return ((LinkStatus == value2.LinkStatus) &&
                        (Speed == value2.Speed) &&
                        (Duplex == value2.Duplex));
            }

            public override int GetHashCode()
            {
                // XOR of the link bool (1 or 0), the raw speed and the duplex value.
                return LinkStatus.GetHashCode() ^
                       Speed.GetHashCode() ^
                       Duplex.GetHashCode();
            }

            public override string ToString()
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "Link Status = {0}, Speed = {1} Duplex = {2}",
                    LinkStatus,
                    Speed,
                    Duplex);
            }
        }

        #endregion
        
        #region Record Structures

        /// <summary>
        /// Because it is nested, this name resolves before System.IO.FileMode inside GarvevikTypes;
        /// code elsewhere refers to it as GarvevikTypes.FileMode.
        /// </summary>
        public enum FileMode : int
        {
            Single = 0,
            Multiple
        };



        public enum VideoFileType : int
        {
            MOV = 0,
            MP4,
            FLV
        };


        [Serializable]
        public struct RecordSettings
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean RecordEnable;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean AudioEnable;
            public VideoFileType FileType;
            public FileMode FileMode;
            public UInt32 MaxFileSize;
            [MarshalAs(UnmanagedType.LPStr)]
            public String FilePath;
        }
        #endregion

        #region MultipleSlice


        [Serializable]
        public struct MultipleSliceMode
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean Enable;
            public UInt32 SliceUnitSize;
        }


        [Serializable]
        public struct LoopFilter
        {
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean Enable;
            public EncodingLoopFilterDisableIDC FilterDisableIDC;
            public Int32 FilterOffsetA;
            public Int32 FilterOffsetB;
        }

        #endregion

        #region User Defined Encoding Paramater




        [Serializable]
        public struct RateControlParameters
        {
            public UInt32 QpI; ///< Select Quick parameter for I Frame. 0: Auto. 0x1 ~ 0x33: Fixed. Note that If Frame Skip is On, Qp becomes Auto.
            public UInt32 QpMinI;
            public UInt32 QpMaxI;
            public UInt32 QpP; ///< Select Quick parameter for P Frame. 0: Auto. 0x1 ~ 0x33: Fixed. Note that If Frame Skip is On, Qp becomes Auto.
            public UInt32 QpMinP;
            public UInt32 QpMaxP;
            public UInt32 QpOffsetB; ///< Dummy
            public UInt32 QpMinB; ///< Dummy
            public UInt32 QpMaxB; ///< Dummy
            public UInt32 ChromaQPIndexOffset;///< Dummy
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean AllowFrameSkip;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean EnablePartialFrameSkip;
            public UInt32 VBRDuration;
            public UInt32 VBRSensitivity;
        }

        [Serializable]
        public struct UserDefinedEncodingParameters
        {
            public UInt32 OutputFrameRate;                  ///< only support 1/1, and 30000/1001 is used for just testing.
            public EncodingProfile Profile;                     ///< H.264 Encoding Profile.
            public MultipleSliceMode MultiSliceMode;        ///< Multii-slicee control. Slice size can't ed more than 2Mb.
            public LoopFilter Filter;                       ///< Dblk option.
            public RateControlParameters RateCtrlParameters;   ///< Rate control parametrs.
        }
        #endregion


        /// <summary>
        /// Unlike EncodingParam, this struct nests RecordSettings and StreamingSettings, whose
        /// strings marshal as pointers rather than inline buffers. It defines no equality members.
        /// </summary>
        [Serializable]
        public struct EncodeChannelParam
        {   
			//Basic Encoding Parameters
			[MarshalAs(UnmanagedType.Bool)]
			public Boolean					UseCaptureSize;
			public Size						FrameSize;
			public UInt32					TargetBitrate;    //kbps
			public EncodingPreset			EncodingPreset;   // Default param
           
			public GroupOfPictures			Gop;
			public RateControlParam			RateControl;
            /// \brief UserDefinedEncodingParameters is valid when EncodingPreset set to UserDefined ///
			public UserDefinedEncodingParameters UserDefinedParameters; ///< The variable is valid only EncodingPreset is UserDefined..

			//File Saving Settings
            public RecordSettings			FileRecordingParameters;

			//Streaming Settings
			public StreamingSettings		StreamingParameters;
        }


        #region Player Defination

        public enum TransEffect : int
        {
            None = 0,
            NONE = None,
        };

        /// <summary>
        /// Any = 0 - 1 = -1 has every bit set, so Any &amp; Audio == Audio and any flag test
        /// against Any succeeds. Video | Audio is 3.
        /// </summary>
        [Flags]
        public enum PlayerTrackType: int
        {
            None        = 0,
            Video       = 1 << 0,
            Audio       = 1 << 1,
            StaticImage = 1 << 2,
            Any         = 0 - 1,
        };


        /// <summary>
        /// FilePath marshals as a pointer to an ANSI string. Viewport accompanies the
        /// EnableViewport flag, as in DecodingParam.
        /// </summary>
        [Serializable]
        public struct PlayerTrack
        {
            public PlayerTrackType TrackType;
            [MarshalAs(UnmanagedType.LPStr)]
            public String FilePath;
            public UInt32 TrackId;
            public UInt32 StartTime;
            public UInt32 Playtime;

            public TransEffect TransEffect;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean EnableViewport;
            public Rect Viewport;
        };

        #endregion

        #region Statistics

        /// <summary>
        /// The bit and frame counters are UInt64. A 32-bit bit counter at the 25000 Kbps maximum
        /// would pass UInt32.MaxValue (about 4.29e9) after about 172 seconds.
        /// </summary>
        [Serializable]
        public struct EncodingStatistics
        {
            public State CurrentState;
            public UInt64 ElapsedTimeUsec;
            public UInt64 TotalBitCount;
            public UInt64 TotalFrameCount;
            public UInt64 BitCountInLastSecond;
            public UInt64 FrameCountInLastSecond;
            public UInt64 RecordingFreeSpaceBytes;
        }


        [Serializable]
        public struct DecodingStatistics
        {
            public State CurrentState;
            public UInt64 ElapsedTimeUsec;
            public UInt64 TotalBitCount;
            public UInt64 TotalPacketCount;
            public UInt64 TotalFrameCount;
            public UInt64 DroppedPacketCount;
            public UInt64 IncompleteFrameCount;
            public UInt64 LateFrameCount;
        }


        [Serializable]
        public struct PlayerStatistics
        {
            public State CurrentState;
            public UInt32 CurrentVideoTrackId;
            public UInt32 CurrentAudioTrackId;
            public UInt64 ElapsedTimeUsec;
            public UInt64 VideoTimeUsec;
            public UInt64 AudioTimeUsec;
        }
        #endregion


        #region Control

        /// <summary>
        /// Native code calls this with the Cdecl convention, and streamAddress is marshalled from
        /// an ANSI char pointer. A delegate instance handed to native code has to stay referenced
        /// on the managed side for as long as native code may call it, because the garbage
        /// collector does not track native references.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void StateChangeCB(UInt32 streamIndex, State oldState, State newState, ReturnCode returnCode, [MarshalAs(UnmanagedType.LPStr)] String streamAddress, ref IntPtr data);

        /// <summary>
        /// Same Cdecl callback rule as StateChangeCB; the track id and a by-ref data pointer are
        /// passed back.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void TrackEosCB(UInt32 trackId, ref IntPtr data);


        /// <summary>
        /// Only four distinct values exist; all other names are aliases. Opened, Stopping and
        /// EndOfStream are all 1, for example, so a callback reporting 1 cannot tell them apart, a
        /// switch cannot list two aliases as separate cases, and ToString of 1 returns only one of
        /// those names.
        /// </summary>
        public enum State : int
        {
            Null    = 0,
            Ready   = 1, 
            Paused  = 2,
            Playing = 3,
            Idle        = Null,
            Closed      = Null,
            Opened      = Ready,
            Stopping    = Ready,
            EndOfStream = Ready,
            Starting    = Paused,
            Started     = Paused,
            Buffering   = Paused,
            Running     = Playing,
            Decoding    = Playing,
        };

        #endregion

        #region Error Code

        /// <summary>
        /// Distinct codes run from 0 to 25, and the names after NetworkStatusChanged are aliases.
        /// AudioInConfigChanged shares 7 with VideoInModeChange and NetworkLinkDown shares 25 with
        /// NetworkStatusChanged, so the two names in each pair cannot be told apart. Ok, Success
        /// and OK are the only names for 0.
        /// </summary>
        public enum ReturnCode : int
        {
            Ok                              = 0,
            Fail                            = 1,
            FailBadParameter                = 2,
            FailNotSupported                = 3,
            FailMissingResource             = 4,
            FailInvalidOperation            = 5,
            FailNotImplemented              = 6,

            VideoInModeChange               = 7,
            FailNotEnoughMemory             = 8,

            FailConnectionImpossible        = 9,
            ReceivedEos                     = 10,
            GStreamerErrorOccurred          = 11,
            FailAlreadyDecoding             = 12,

            FailInvalidCroppingParameters   = 13,
            FailOversizedVideoFrames        = 14,

            AsyncCaptureError               = 15,
            AsyncRecordingErrorChannel1     = 16,
            AsyncStreamingErrorChannel1     = 17,
            AsyncRecordingErrorChannel2     = 18,
            AsyncStreamingErrorChannel2     = 19,

            FailExceedMaxFrameRate          = 20,
            FailExceedMaxPixelRate          = 21,
            FailRecordingPathInvalid        = 22,
            FailRecordingCannotWrite        = 23,
            FailRecordingStorageFull        = 24,
            NetworkStatusChanged            = 25,

            Success                         = Ok,
            OK                              = Ok,
            Failure                         = Fail,
            DRIVER_ERROR                    = Fail,
            NOT_SUPPORTED                   = FailNotSupported,
            HTTP_FORMAT_UNSUPPORTED         = FailNotSupported,
            AudioInConfigChanged            = VideoInModeChange,
            NetworkLinkDown                 = NetworkStatusChanged,
        }

        #endregion


        #region BurnFirmware

        /// <summary>
        /// The byte underlying type makes a value of this enum one byte wide when marshalled.
        /// </summary>
        public enum DevicePartition : byte
        {
            Normal = 0,
            FirmwareUpdate
        };

        #endregion
    }

    #endregion
}
