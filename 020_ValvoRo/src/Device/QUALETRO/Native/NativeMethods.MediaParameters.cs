using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Globalization;
using System.Text;

namespace ValvoRo.Device.QUALETRO.Native
{
	/// <summary>
	/// Structures to match the ones defined in Native SDK
	/// </summary>
	public partial class NativeMethods
	{
		/// <summary>
		/// Structure to describe a Rectangle
		/// </summary>
		public partial struct Xmsl_Rect
		{
			/// <summary>
			/// Build the union of the rectangles
			/// </summary>
			/// <param name="other">Rect to union with</param>
			/// <returns>union of the this and other rectangle</returns>
			public Xmsl_Rect Union(Xmsl_Rect other)
			{
				// Positions are signed and sizes unsigned, so the sum is computed as long. The far
				// edge cannot overflow even when a rectangle reaches the int limit.
				int xmin = Math.Min(m_oPos.m_iX, other.m_oPos.m_iX);
				int ymin = Math.Min(m_oPos.m_iY, other.m_oPos.m_iY);
				// The far edge is the position plus the size. For example, (0,0) 10x10 united with
				// (5,5) 10x10 gives (0,0) 15x15.
				long xmax = Math.Max(m_oPos.m_iX + m_oSize.m_uiWidth, other.m_oPos.m_iX + other.m_oSize.m_uiWidth);
				long ymax = Math.Max(m_oPos.m_iY + m_oSize.m_uiHeight, other.m_oPos.m_iY + other.m_oSize.m_uiHeight);
				long width  = xmax - xmin;
				long height = ymax - ymin;
				// The result spans both inputs even when they are disjoint, and it covers any gap
				// between them.
				return new Xmsl_Rect
				{
					m_oPos  = new Xmsl_Pos(xmin, ymin),
					m_oSize = new Xmsl_Size((uint)(width), (uint)(height))
				};
			}

			/// <summary>
			/// Computes the intersection of the rectangles
			/// </summary>
			/// <param name="other">Rect to intersect with</param>
			/// <returns>Intersection of this and other rectangle</returns>
			public Xmsl_Rect Intersect(Xmsl_Rect other)
			{
				// Despite the names, xmax/ymax here are the near corner of the overlap: the larger
				// of the two start positions.
				int xmax = Math.Max(m_oPos.m_iX, other.m_oPos.m_iX);
				int ymax = Math.Max(m_oPos.m_iY, other.m_oPos.m_iY);
				// xmin/ymin hold the far edge of the overlap: the smaller of the two end
				// positions.
				long xmin = Math.Min(m_oPos.m_iX + m_oSize.m_uiWidth, other.m_oPos.m_iX + other.m_oSize.m_uiWidth);
				long ymin = Math.Min(m_oPos.m_iY + m_oSize.m_uiHeight, other.m_oPos.m_iY + other.m_oSize.m_uiHeight);
				// When the rectangles do not overlap on an axis, that size is clamped to 0 instead
				// of going negative. For example, (0,0) 10x10 and (5,5) 10x10 give (5,5) 5x5.
				// (0,0) 2x2 and (5,5) 2x2 give (5,5) 0x0.
				long width = xmax < xmin ? xmin - xmax : 0;
				long height = ymax < ymin ? ymin - ymax : 0;
				// An empty intersection still carries a position, namely the larger start corner,
				// so callers must test the size rather than the position.
				return new Xmsl_Rect
				{
					m_oPos = new Xmsl_Pos(xmax, ymax),
					m_oSize = new Xmsl_Size((uint)(width), (uint)(height))
				};
			}

			/// <summary>
			/// Gets a string representation of this instance
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				// The invariant culture keeps log output the same on every machine locale.
				return string.Format(CultureInfo.InvariantCulture, "{0} @ {1}", m_oSize, m_oPos);
			}
		}

		/// <summary>
		/// Structure that defines a frame rate
		/// </summary>
		public struct Xmsl_FrameRate
		{
			/// <summary>
			/// Numerator
			/// </summary>
			public uint m_uiNumerator;
			/// <summary>
			/// Denominator
			/// </summary>
			public uint m_uiDenominator;

			/// <summary>
			/// Frame rate constructor
			/// </summary>
			/// <param name="numerator">Numerator</param>
			/// <param name="denominator">Denominator</param>
			public Xmsl_FrameRate(uint numerator, uint denominator)
			{
				m_uiNumerator = numerator;
				m_uiDenominator = denominator;
			}

			/// <summary>
			/// Tests whether two specified instances of Xmsl_FrameRate are equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_FrameRate to compare</param>
			/// <param name="value2">The second Xmsl_FrameRate to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_FrameRate value1, Xmsl_FrameRate value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether two specified instances of Xmsl_FrameRate are not equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_FrameRate to compare</param>
			/// <param name="value2">The second Xmsl_FrameRate to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false.</returns>
			public static bool operator !=(Xmsl_FrameRate value1, Xmsl_FrameRate value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Indicates whether one Xmsl_FrameRate instance is less than another.
			///
			/// We take the hypothesis that denominator are set properly for NTSC or PAL standard, i.e. that
			/// equal number is either 1 or 1.001
			/// </summary>
			/// <param name="value1">The first object to compare.</param>
			/// <param name="value2">The second object to compare.</param>
			/// <returns>true if value1 is less than value2; otherwise, false.</returns>
			public static bool operator <(Xmsl_FrameRate value1, Xmsl_FrameRate value2)
			{
				// A zero denominator is ranked above every valid rate. Such a value is never less
				// than anything.
				if (value1.m_uiDenominator == 0U)
					return false;
				// Any valid rate is less than one with a zero denominator.
				if (value2.m_uiDenominator == 0U)
					return true;
				// The comparison uses the real ratio in double, so 30000/1001 (about 29.97) is
				// less than 30/1.
				return value1.m_uiNumerator / (double)value1.m_uiDenominator < value2.m_uiNumerator / (double)value2.m_uiDenominator;
			}

			/// <summary>
			/// Indicates whether one Xmsl_FrameRate instance is greater than another.
			///
			/// We take the hypothesis that denominator are set properly for NTSC or PAL standard, i.e. that
			/// equal number is either 1 or 1.001
			/// </summary>
			/// <param name="value1">The first object to compare.</param>
			/// <param name="value2">The second object to compare.</param>
			/// <returns>true if value1 is greater than value2; otherwise, false.</returns>
			public static bool operator >(Xmsl_FrameRate value1, Xmsl_FrameRate value2)
			{
				// This mirrors operator < by treating a zero denominator as the largest rate.
				if (value1.m_uiDenominator == 0U)
					return true;
				if (value2.m_uiDenominator == 0U)
					return false;
				return value1.m_uiNumerator / (double)value1.m_uiDenominator > value2.m_uiNumerator / (double)value2.m_uiDenominator;
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current field.
			/// </summary>
			/// <param name="obj">The object to compare with the current field.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_FrameRate other = (Xmsl_FrameRate)obj;
				// Equality compares the raw numerator and denominator, not the ratio. So
				// 30000/1001 and 60000/2002 are unequal here, although < and > rank them as equal.
				return m_uiNumerator == other.m_uiNumerator && m_uiDenominator == other.m_uiDenominator;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				int hash = m_uiNumerator.GetHashCode();
				// The previous hash is shifted and merged before each field is added, so swapping
				// numerator and denominator yields a different hash.
				hash = (((hash << 2) | (hash >> 30)) + m_uiDenominator.GetHashCode());
				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				// A zero denominator prints as NaN instead of dividing.
				if (m_uiDenominator == 0U)
					return "NaN";
				// N2 prints two decimals, so 30000/1001 shows as 29.97 and 25/1 shows as 25.00.
				return string.Format(CultureInfo.InvariantCulture, "{0:N2}", m_uiNumerator / (double)m_uiDenominator);
			}

			/// <summary>
			/// Ratio of Numerator / Denominator
			/// </summary>
			/// <returns>The ratio, or 0 when the denominator is 0</returns>
			public double AsDouble()
			{
				// A zero denominator returns 0, unlike ToString, which prints NaN for the same
				// value.
				if (m_uiDenominator == 0U)
					return 0.0;
				return m_uiNumerator / (double)m_uiDenominator;
			}
		};

		/// <summary>
		/// Structure that describes a video mode
		/// </summary>
		public struct Xmsl_VideoMode
		{
			/// <summary>
			/// Frame size
			/// </summary>
			public Xmsl_Size m_oFrameSize;

			/// <summary>
			/// Frame rate
			/// </summary>
			public Xmsl_FrameRate m_oFrameRate;

			/// <summary>
			/// True for interlaced frame, 0 for progressive
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool m_bInterlaced;

			/// <summary>
			/// Tests whether type of Xmsl_VideoMode are equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_VideoMode to compare</param>
			/// <param name="value2">The second Xmsl_VideoMode to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_VideoMode value1, Xmsl_VideoMode value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of Xmsl_VideoMode are not equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_VideoMode to compare</param>
			/// <param name="value2">The second Xmsl_VideoMode to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_VideoMode value1, Xmsl_VideoMode value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Indicates whether one Xmsl_VideoMode instance is less than another.
			/// </summary>
			/// <param name="value1">The first object to compare.</param>
			/// <param name="value2">The second object to compare.</param>
			/// <returns>true if value1 is less than value2; otherwise, false.</returns>
			public static bool operator <(Xmsl_VideoMode value1, Xmsl_VideoMode value2)
			{
				// Modes are ordered by width, then height, then frame rate. The interlaced flag
				// takes no part in the ordering.
				if (value1.m_oFrameSize.m_uiWidth == value2.m_oFrameSize.m_uiWidth)
				{
					if (value1.m_oFrameSize.m_uiHeight == value2.m_oFrameSize.m_uiHeight)
					{
						// This frame rate step uses integer division. 30000/1001 truncates to 29,
						// so it ranks equal to 29/1 and below 30/1. 60000/1001 becomes 59.
						return value1.m_oFrameRate.m_uiNumerator / value1.m_oFrameRate.m_uiDenominator
							< value2.m_oFrameRate.m_uiNumerator / value2.m_oFrameRate.m_uiDenominator;
					}
					return value1.m_oFrameSize.m_uiHeight < value2.m_oFrameSize.m_uiHeight;
				}
				return value1.m_oFrameSize.m_uiWidth < value2.m_oFrameSize.m_uiWidth;
			}

			/// <summary>
			/// Indicates whether one Xmsl_VideoMode instance is greater than another.
			/// </summary>
			/// <param name="value1">The first object to compare.</param>
			/// <param name="value2">The second object to compare.</param>
			/// <returns>true if value1 is greater than value2; otherwise, false</returns>
			public static bool operator >(Xmsl_VideoMode value1, Xmsl_VideoMode value2)
			{
				if (value1.m_oFrameSize.m_uiWidth == value2.m_oFrameSize.m_uiWidth)
				{
					if (value1.m_oFrameSize.m_uiHeight == value2.m_oFrameSize.m_uiHeight)
					{
						// The same integer-truncated rate is used here as in operator <.
						return value1.m_oFrameRate.m_uiNumerator / value1.m_oFrameRate.m_uiDenominator
							> value2.m_oFrameRate.m_uiNumerator / value2.m_oFrameRate.m_uiDenominator;
					}
					return value1.m_oFrameSize.m_uiHeight > value2.m_oFrameSize.m_uiHeight;
				}
				return value1.m_oFrameSize.m_uiWidth > value2.m_oFrameSize.m_uiWidth;
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_VideoMode other = (Xmsl_VideoMode)obj;
				// Equality includes the interlaced flag, which the ordering ignores. Two modes can
				// be neither less nor greater and still be unequal.
				return m_oFrameSize == other.m_oFrameSize && m_oFrameRate == other.m_oFrameRate && m_bInterlaced == other.m_bInterlaced;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				int hash = m_oFrameSize.GetHashCode();
				// Each field is folded in after shifting the running hash, so the result depends
				// on field order.
				hash = ((hash << 2) | (hash >> 30)) + m_oFrameRate.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_bInterlaced.GetHashCode();

				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				return string.Format(CultureInfo.InvariantCulture, "Frame size = {0}, Frame rate = {1} interlaced = {2}", m_oFrameSize, m_oFrameRate, m_bInterlaced);
			}
		};

		/// <summary>
		/// Structure to describe video properties
		/// </summary>
		public struct Xmsl_VideoParameters
		{
			/// <summary>
			/// Frame size and frame rate
			/// </summary>
			public Xmsl_VideoMode m_oMode;

			/// <summary>
			/// Number of pixels per seconds (in Hz)
			/// </summary>
			public uint m_uiPixelClock;

			/// <summary>
			/// Horizontal front porch
			/// </summary>
			public uint m_uiHorzFrontPorch;

			/// <summary>
			/// Horizontal back porch
			/// </summary>
			public uint m_uiHorzBackPorch;

			/// <summary>
			/// Horizontal synchro
			/// </summary>
			public uint m_uiHorzSync;

			/// <summary>
			/// Vertical front porch
			/// </summary>
			public uint m_uiVertFrontPorch;

			/// <summary>
			/// Vertical back porch
			/// </summary>
			public uint m_uiVertBackPorch;

			/// <summary>
			/// Vertical synchro
			/// </summary>
			public uint m_uiVertSync;

			/// <summary>
			/// Horizontal Sync polarity: true for positif polarity, false for negatif polarity
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool m_bHorzSyncPolarity;

			/// <summary>
			/// Vertical Sync polarity: true for positif polarity, false for negatif polarity
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool m_bVertSyncPolarity;

			/// <summary>
			/// Tests whether type of Xmsl_VideoParameters are equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_VideoParameters to compare</param>
			/// <param name="value2">The second Xmsl_VideoParameters to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_VideoParameters value1, Xmsl_VideoParameters value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of Xmsl_VideoParameters are not equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_VideoParameters to compare</param>
			/// <param name="value2">The second Xmsl_VideoParameters to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_VideoParameters value1, Xmsl_VideoParameters value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_VideoParameters other = (Xmsl_VideoParameters)obj;
				// Every timing field must match, including both sync polarities. A mode match
				// alone is not enough.
				return m_oMode == other.m_oMode &&
					m_uiPixelClock == other.m_uiPixelClock &&
					m_uiHorzFrontPorch == other.m_uiHorzFrontPorch &&
					m_uiHorzBackPorch == other.m_uiHorzBackPorch &&
					m_uiHorzSync == other.m_uiHorzSync &&
					m_uiVertFrontPorch == other.m_uiVertFrontPorch &&
					m_uiVertBackPorch == other.m_uiVertBackPorch &&
					m_uiVertSync == other.m_uiVertSync &&
					m_bHorzSyncPolarity == other.m_bHorzSyncPolarity &&
					m_bVertSyncPolarity == other.m_bVertSyncPolarity;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				int hash = m_oMode.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiPixelClock.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiHorzFrontPorch.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiHorzBackPorch.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiHorzSync.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiVertFrontPorch.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiVertBackPorch.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiVertSync.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_bHorzSyncPolarity.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_bVertSyncPolarity.GetHashCode();

				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				// Polarity flags print as words. True means positive and false means negative.
				return $"Mode = {m_oMode}, PixelClock = {m_uiPixelClock}," +
					$"Horizontal front porch = {m_uiHorzFrontPorch}, Horizontal back porch = {m_uiHorzBackPorch}, Horizontal sync = {m_uiHorzSync}, " +
					$"Vertical front porch = {m_uiVertFrontPorch}, Vertical back porch = {m_uiVertBackPorch}, Vertical sync = {m_uiVertSync}, " +
					"Horizontal Sync Polarity = " + (m_bHorzSyncPolarity ? "positive" : "negative") +
					", Vertical Sync Polarity = " + (m_bVertSyncPolarity ? "positive" : "negative");
			}
		};

		/// <summary>
		/// Structure to describe audio stream
		/// </summary>
		[Serializable]
		public struct Xmsl_AudioParameters
		{
			/// <summary>
			/// Sample rate in Hz
			/// </summary>
			public uint m_uiSampleRate;

			/// <summary>
			/// Sample size in bits
			/// </summary>
			public uint m_uiSampleSize;

			/// <summary>
			/// Number of channels
			/// </summary>
			public uint m_uiNbChannels;

			/// <summary>
			/// True for PCM format (Eg. PCM, A-Law or µ-Law)
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool m_bIsPcm;

			/// <summary>
			/// Tests whether type of Xmsl_AudioParameters are equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_AudioParameters to compare</param>
			/// <param name="value2">The second Xmsl_AudioParameters to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_AudioParameters value1, Xmsl_AudioParameters value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of Xmsl_AudioParameters are not equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_AudioParameters to compare</param>
			/// <param name="value2">The second Xmsl_AudioParameters to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_AudioParameters value1, Xmsl_AudioParameters value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_AudioParameters other = (Xmsl_AudioParameters)obj;
				// All four fields take part, including the PCM flag.
				return m_uiSampleRate == other.m_uiSampleRate
					&& m_uiSampleSize == other.m_uiSampleSize
					&& m_uiNbChannels == other.m_uiNbChannels
					&& m_bIsPcm == other.m_bIsPcm;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				int hash = m_uiSampleRate.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiSampleSize.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_uiNbChannels.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + m_bIsPcm.GetHashCode();

				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				return string.Format(CultureInfo.InvariantCulture, "Sample rate = {0}, Sample size = {1}, Number of channels = {2}, Is PCM = {3}",
					m_uiSampleRate, m_uiSampleSize, m_uiNbChannels, m_bIsPcm);
			}
		};

		/// <summary>
		/// Structure used for parameters overwriting
		/// </summary>
		public struct Xmsl_InParamOverwrite
		{
			/// <summary>
			/// The raw data needs to have the following form: 
			/// MSB 31..............  7 6 5 4 3 2 1 0 LSB
			/// Reserved 31............... ...7 6 5 4 3 2
			/// Master mode                            1 
			/// Input index                            5 4 3 2 1 0
			/// </summary>
			private uint rawValue;

			/// <summary>
			/// Input index value. Value can be between 0 and 63.
			/// </summary>
			public uint m_uiInputIndex
			{
				get
				{
					// Bits 0-5 hold the input index, so the readable range is 0 to 63.
					return rawValue & 0x3F;
				}
				set
				{
					// Values above 63 are rejected instead of masked, so a bad index cannot spill
					// into the master bit.
					if (value > 0x3F)
						throw new ArgumentOutOfRangeException(nameof(m_uiInputIndex), "Value passed is greater than 63.");
					// The low six bits are cleared and replaced, and every other bit is kept. For
					// example, raw 0x40 (master on) with index 5 becomes 0x45.
					rawValue = (rawValue & 0xFFFFFFC0) | (value & 0x3F);
				}
			}

			/// <summary>
			/// Master mode. true for enabled mode, false for disabled mode.
			/// </summary>
			public bool m_uiMaster
			{
				get
				{
					// Bit 6 holds the master flag.
					return (rawValue & 0x40u) != 0;
				}

				set
				{
					// Only bit 6 changes, so the input index and the reserved bits stay as they
					// were.
					rawValue = (rawValue & 0xFFFFFFBF) | (value ? 0x40u : 0u);
				}
			}

			/// <summary>
			/// Tests whether type of Xmsl_InParamOverwrite are equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_InParamOverwrite to compare</param>
			/// <param name="value2">The second Xmsl_InParamOverwrite to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_InParamOverwrite value1, Xmsl_InParamOverwrite value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of Xmsl_InParamOverwrite are not equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_InParamOverwrite to compare</param>
			/// <param name="value2">The second Xmsl_InParamOverwrite to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_InParamOverwrite value1, Xmsl_InParamOverwrite value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_InParamOverwrite other = (Xmsl_InParamOverwrite)obj;
				// Equality compares the whole raw word, so reserved bits count as well.
				return rawValue == other.rawValue;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				return rawValue.GetHashCode();
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				return $"Input index = {m_uiInputIndex}, Master mode enable = {m_uiMaster}";
			}
		}

		/// <summary>
		/// Structure to describe AAC encoder parameters
		/// </summary>
		[Serializable]
		public struct Xmsl_AudioEncodingParam
		{
			/// <summary>
			/// Flags which parameter is valid and should be used
			/// </summary>
			public AudioEncodingActiveParams m_uiActiveParams;

			/// <summary>
			/// Global bit rate
			/// </summary>
			public uint m_uiBitRate;

			/// <summary>
			/// Audio profile
			/// </summary>
			public Xmsl_AacProfile m_eProfile;

			/// <summary>
			/// Stream format
			/// </summary>
			public Xmsl_AacStreamFormat m_eStreamFormat;

			/// <summary>
			/// Stream quality
			/// </summary>
			public Xmsl_AacQualityLevel m_eQualityLevel;

			/// <summary>
			/// True to use Temporal Noise Shaping (TNS)
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool m_bUseTns;

			/// <summary>
			/// Maximum encoding latency in milliseconds
			/// </summary>
			public uint m_uiMaxLatency;

			/// <summary>
			/// Tests whether type of Xmsl_AudioEncodingParam are equal.
			/// </summary>
			/// <param name="value1">The first AudioEncodingParam to compare</param>
			/// <param name="value2">The second AudioEncodingParam to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_AudioEncodingParam value1, Xmsl_AudioEncodingParam value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of AudioEncodingParam are not equal.
			/// </summary>
			/// <param name="value1">The first AudioEncodingParam to compare</param>
			/// <param name="value2">The second AudioEncodingParam to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_AudioEncodingParam value1, Xmsl_AudioEncodingParam value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				// Only parameters flagged in m_uiActiveParams are significant. Values of inactive
				// fields are ignored.
				Xmsl_AudioEncodingParam param = (Xmsl_AudioEncodingParam)obj;

				/*
				 * Both instances must activate the same parameters, and each active parameter must hold the same value.
				 */
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bBitRate) != param.m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bBitRate))
				{
					return false;
				}
				// When both mark bit rate active, the values must match. When neither does, the
				// stored bit rates may differ.
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bBitRate) && m_uiBitRate != param.m_uiBitRate)
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bProfile) != param.m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bProfile))
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bProfile) && m_eProfile != param.m_eProfile)
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bQualityLevel) != param.m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bQualityLevel))
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bQualityLevel) && m_eQualityLevel != param.m_eQualityLevel)
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bStreamFormat) != param.m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bStreamFormat))
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bStreamFormat) && m_eStreamFormat != param.m_eStreamFormat)
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bUseTns) != param.m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bUseTns))
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bUseTns) && m_bUseTns != param.m_bUseTns)
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bMaxLatency) != param.m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bMaxLatency))
				{
					return false;
				}
				if (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bMaxLatency) && m_uiMaxLatency != param.m_uiMaxLatency)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				// Inactive fields contribute 0 instead of their value. This keeps the hash
				// consistent with Equals, which ignores them.
				int hash = m_uiActiveParams.GetHashCode();
				hash = ((hash << 2) | (hash >> 30)) + (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bBitRate) ? m_uiBitRate.GetHashCode() : 0);
				hash = ((hash << 2) | (hash >> 30)) + (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bProfile) ? m_eProfile.GetHashCode() : 0);
				hash = ((hash << 2) | (hash >> 30)) + (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bQualityLevel) ? m_eQualityLevel.GetHashCode() : 0);
				hash = ((hash << 2) | (hash >> 30)) + (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bStreamFormat) ? m_eStreamFormat.GetHashCode() : 0);
				hash = ((hash << 2) | (hash >> 30)) + (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bUseTns) ? m_bUseTns.GetHashCode() : 0);
				hash = ((hash << 2) | (hash >> 30)) + (m_uiActiveParams.HasFlag(AudioEncodingActiveParams.m_bMaxLatency) ? m_uiMaxLatency.GetHashCode() : 0);

				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				// Every field is printed, including inactive ones whose values Equals ignores.
				return string.Format(CultureInfo.InvariantCulture, "Bitrate = {0}, Profile = {1}, Quality = {2}, StreamFormat = {3}, UseTNS = {4}, MaxLatency = {5}",
					m_uiBitRate, m_eProfile, m_eQualityLevel, m_eStreamFormat, m_bUseTns, m_uiMaxLatency);
			}
		};

		/// <summary>
		/// Structure to describe channel map
		/// </summary>
		[Serializable]
		public struct Xmsl_AudioChannelMap
		{
			/// <summary>
			/// Default value
			/// </summary>
			public static Xmsl_AudioChannelMap Default = new Xmsl_AudioChannelMap(new byte[16], new byte[16], 0);

			/// <summary>
			/// List of track information for each destination field.
			/// Each track configuration information is hold on a byte with the following field mapping: 
			/// MSB 7 6 5 4 3 2 1 0 LSB
			///     |  Pair     | Nb
			///     | Position  |Chn
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			byte[] m_aoDstTrackInfoValues;
			/// <summary>
			/// List of channel map for each source destination.
			/// Each map is hold on a byte with the following field mapping: 
			/// MSB 7 6 5 4 3 2 1 0 LSB
			///     |     Channel   | Track
			///     
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			byte[] m_aoSrcChannelMapsValues;
			/// <summary>
			/// Each map is hold on a byte with the following field mapping: 
			/// MSB 7 6 5 4 3 2  1  0   LSB
			///     |   Reserved   | 2 1 | Input interface active track group flag,
			///        
			/// </summary>
			private ushort m_flActiveSrcChannelMapValue;

			/// <summary>
			/// Both arrays are always allocated at 16 bytes. Shorter inputs are zero-padded, longer
			/// ones are cut to 16, and null inputs leave all zeros.
			/// </summary>
			private Xmsl_AudioChannelMap(byte[] aoDstTrackInfoValues, byte[] aoSrcChannelMapsValues, ushort flActiveSrcChannelMapValue)
			{
				// The fixed size matches the ByValArray SizeConst of 16 used for marshalling.
				m_aoDstTrackInfoValues = new byte[16];
				m_aoSrcChannelMapsValues = new byte[16];
				if (aoDstTrackInfoValues != null)
					Array.Copy(aoDstTrackInfoValues, m_aoDstTrackInfoValues, Math.Min(aoDstTrackInfoValues.Length, m_aoDstTrackInfoValues.Length));
				if (aoSrcChannelMapsValues != null)
					Array.Copy(aoSrcChannelMapsValues, m_aoSrcChannelMapsValues, Math.Min(aoSrcChannelMapsValues.Length, m_aoSrcChannelMapsValues.Length));
				m_flActiveSrcChannelMapValue = flActiveSrcChannelMapValue;
			}

			/// <summary>
			/// Sets/Gets track information (i.e. the number of channels within one track)
			/// For instance, if the source is a stereo audio, content of this field shall contain 2 track of 2 channels.
			/// </summary>
			public byte[] m_aoDstTrackInfo
			{
				get
				{
					// A copy is returned, so changing the result does not alter the stored map.
					// The result is null for a default-constructed instance, whose arrays were
					// never allocated.
					return m_aoDstTrackInfoValues?.Clone() as byte[];
				}
				set
				{
					// The setter accepts exactly 16 entries, matching the marshalled size.
					if (value == null)
						throw new ArgumentNullException(nameof(value));
					if (value.Length != 16)
						throw new ArgumentException("value needs to be an array of 16 elements.");
					// Each entry may be at most 32. Larger values are rejected before anything is
					// copied, so a failed set leaves the map unchanged.
					if (value.Any(i => i > 32))
					{
						throw new ArgumentOutOfRangeException(nameof(value), string.Format("All value need to be smaller or equal to {0}", 32));
					}

					// A default-constructed struct has a null array, so storage is allocated on
					// first set.
					if (m_aoDstTrackInfoValues == null)
						m_aoDstTrackInfoValues = new byte[16];
					// The values are copied in instead of keeping the caller's array, so later
					// changes by the caller do not reach the map.
					Array.Copy(value, m_aoDstTrackInfoValues, 16);
				}
			}

			/// <summary>
			/// Get and sets the audio channels inside the tracks.
			/// </summary>
			public byte[] m_aoSrcChannelMaps
			{
				get
				{
					// A copy is returned, as with m_aoDstTrackInfo. The result is null when the
					// instance was never initialised.
					return m_aoSrcChannelMapsValues?.Clone() as byte[];
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException(nameof(value));
					if (value.Length != 16)
						throw new ArgumentException("value needs to be an array of 16 elements.");
					// Unlike m_aoDstTrackInfo, the entries here are not range-checked. Only the
					// length is enforced.
					if (m_aoSrcChannelMapsValues == null)
						m_aoSrcChannelMapsValues = new byte[16];
					Array.Copy(value, m_aoSrcChannelMapsValues, 16);
				}
			}

			/// <summary>
			/// Each map is hold on a byte with the following field mapping: 
			/// MSB 7 6 5 4 3 2  1  0   LSB
			///     |   Reserved   | 2 1 | Input interface active track group flag,
			///           
			/// </summary>
			public ushort m_flActiveSrcChannelMap
			{
				get
				{
					return m_flActiveSrcChannelMapValue;
				}
				set
				{
					m_flActiveSrcChannelMapValue = value;
				}
			}

			/// <summary>
			/// Tests whether type of AudioChannelMap are equal.
			/// </summary>
			/// <param name="value1">The first ChannelMap to compare</param>
			/// <param name="value2">The second ChannelMap to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_AudioChannelMap value1, Xmsl_AudioChannelMap value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of AudioChannelMap are not equal.
			/// </summary>
			/// <param name="value1">The first ChannelMap to compare</param>
			/// <param name="value2">The second ChannelMap to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_AudioChannelMap value1, Xmsl_AudioChannelMap value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_AudioChannelMap other = (Xmsl_AudioChannelMap)obj;
				// Equality needs the same active flag word and element-wise equal arrays.
				bool isEqual = m_flActiveSrcChannelMapValue == other.m_flActiveSrcChannelMapValue;
				if (isEqual)
				{
					// Exactly one side null is a mismatch. Both null counts as equal.
					if (m_aoDstTrackInfoValues == null ^ other.m_aoDstTrackInfoValues == null)
					{
						isEqual = false;
					}
					else if (m_aoDstTrackInfoValues != null)
					{
						// SequenceEqual compares contents, not array references.
						isEqual = m_aoDstTrackInfoValues.SequenceEqual(other.m_aoDstTrackInfoValues);
					}
				}
				if (isEqual)
				{
					if (m_aoSrcChannelMapsValues == null ^ other.m_aoSrcChannelMapsValues == null)
					{
						isEqual = false;
					}
					else if (m_aoSrcChannelMapsValues != null)
					{
						isEqual = m_aoSrcChannelMapsValues.SequenceEqual<byte>(other.m_aoSrcChannelMapsValues);
					}
				}
				return isEqual;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				// Array bytes are folded in one by one, so equal contents give equal hashes,
				// consistent with Equals.
				int hash = m_flActiveSrcChannelMapValue.GetHashCode();
				// A null array adds nothing. This matches Equals, where both-null arrays compare
				// equal.
				if (m_aoDstTrackInfoValues != null)
					for (int i = 0; i < m_aoDstTrackInfoValues.Length; ++i)
						hash = ((hash << 2) | (hash >> 30)) + m_aoDstTrackInfoValues[i].GetHashCode();
				if (m_aoSrcChannelMapsValues != null)
					for (int i = 0; i < m_aoSrcChannelMapsValues.Length; ++i)
						hash = ((hash << 2) | (hash >> 30)) + m_aoSrcChannelMapsValues[i].GetHashCode();

				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder();

				// The flag word prints in hex, padded to four digits.
				builder.AppendLine(string.Format("{0}={1: X4}", nameof(m_flActiveSrcChannelMap), m_flActiveSrcChannelMap));
				builder.AppendLine("m_aoDstTrackInfo=");
				builder.AppendLine("{");
				if (m_aoDstTrackInfoValues != null)
					for (int i = 0; i < m_aoDstTrackInfoValues.Length; ++i)
				{
						builder.AppendLine(string.Format("    [{0:D2}]m_uiChannelCount = {1}",
							i,
							m_aoDstTrackInfoValues[i]));
					}

					builder.AppendLine("}");
					builder.AppendLine("m_aoSrcChannelMaps=");
					builder.AppendLine("{");
					if (m_aoSrcChannelMapsValues != null)
						for (int i = 0; i < m_aoSrcChannelMapsValues.Length; ++i)
				{
						// The low nibble is the track and the high nibble is the channel. For
						// example, byte 0x21 prints Track=1 Channel=2.
						builder.AppendLine(string.Format("    [{0:D2}]Track={1} ", i, m_aoSrcChannelMapsValues[i] & 0x0F) +
							$"Channel={m_aoSrcChannelMapsValues[i] >> 4}");
					}

					builder.AppendLine("}");

					// Each field goes on its own line, so the output spans many lines in a log.
					return builder.ToString();
			}
		};

		/// <summary>
		/// Structure to describe thermometer
		/// </summary>
		[Serializable]
		public struct Xmsl_ThermometerInfo
		{
			/// <summary>
			/// The type
			/// </summary>
			public Xmsl_SubDeviceType m_eSubDeviceType;

			/// <summary>
			/// Identifier
			/// </summary>
			public uint m_uiThermometerId;

			/// <summary>
			/// Name of the thermometer
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string m_szName;

			/// <summary>
			/// Tests whether type of Xmsl_ThermometerInfo are equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_ThermometerInfo to compare</param>
			/// <param name="value2">The second Xmsl_ThermometerInfo to compare.</param>
			/// <returns>true if value1 and value2 are equal; otherwise, false</returns>
			public static bool operator ==(Xmsl_ThermometerInfo value1, Xmsl_ThermometerInfo value2)
			{
				return value1.Equals(value2);
			}

			/// <summary>
			/// Tests whether type of Xmsl_ThermometerInfo are not equal.
			/// </summary>
			/// <param name="value1">The first Xmsl_ThermometerInfo to compare</param>
			/// <param name="value2">The second Xmsl_ThermometerInfo to compare.</param>
			/// <returns>true if value1 and value2 are not equal; otherwise, false</returns>
			public static bool operator !=(Xmsl_ThermometerInfo value1, Xmsl_ThermometerInfo value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Determines whether the specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">The object to compare with the current object.</param>
			/// <returns>true if equal; otherwise, false</returns>
			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (GetType() != obj.GetType())
					return false;

				Xmsl_ThermometerInfo other = (Xmsl_ThermometerInfo)obj;
				// Names compare ordinally with string equality. Two null names count as equal.
				return m_eSubDeviceType == other.m_eSubDeviceType &&
					m_uiThermometerId == other.m_uiThermometerId &&
					m_szName == other.m_szName;
			}

			/// <summary>
			/// Serves as the default hash function.
			/// </summary>
			/// <returns>Hash value</returns>
			public override int GetHashCode()
			{
				int hash = m_eSubDeviceType.GetHashCode();
				// A null name hashes as 0, consistent with Equals treating two null names as
				// equal.
				hash = ((hash << 2) | (hash >> 30)) + (m_szName != null ? m_szName.GetHashCode() : 0);
				hash = ((hash << 2) | (hash >> 30)) + m_uiThermometerId.GetHashCode();

				return hash;
			}

			/// <summary>
			/// Returns a string that represent the current object.
			/// </summary>
			/// <returns>A string representation</returns>
			public override string ToString()
			{
				return string.Format(CultureInfo.InvariantCulture, "Thermometer ID = {0}, Type = {1}, Name = {2}", m_uiThermometerId, m_eSubDeviceType, m_szName);
			}
		};
	}
}
