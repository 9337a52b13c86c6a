/*
 * Defines marshaled parameter structs for the native compositor, encoder and module calls, each
 * with value equality, hash codes and readable text. Most structs carry an active-params bit mask.
 * They compare, hash and print only the fields whose flag is set, so two values that differ only
 * in inactive fields count as equal. Hash codes are built by repeatedly shifting the running value
 * left by two bits, OR-ing in its top two bits, and adding the next field's hash. The ...Typed
 * structs pair a module type with a payload and leave payload comparison to that payload's ==
 * operator. Xmsl_EncodingParam passes its mask down to RateControl's flag-aware overloads.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using ValvoRo.Utils;

namespace ValvoRo.Device.QUALETRO.Native
{
	public partial class NativeMethods
	{
		public partial struct Xmsl_CompositorExLowLatency
		{
			/// <summary>
			/// Hashes only the slice count, matching what ToString prints, so two values with the
			/// same slice count share a hash.
			/// </summary>
			public override int GetHashCode()
			{
				return m_uiSliceCount.GetHashCode();
			}

			public override string ToString()
			{
				// Invariant culture keeps the number formatting the same whatever the current
				// locale is.
				return String.Format(CultureInfo.InvariantCulture, "Slice count = {0}", m_uiSliceCount);
			}
		}

		/// <summary>
		/// Sequential layout keeps the fields in declaration order for marshaling, so the
		/// active-params mask comes before the low-latency block and that order must not change.
		/// The low-latency block counts only when m_bLowLatency is set in the mask.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_CompositorParamEx
		{
			public CompositorExActiveParams m_uiActiveParams;
			public Xmsl_CompositorExLowLatency m_oLowLatency;

			/// <summary>
			/// Both operators go through Equals(object), which boxes the right-hand value. Because
			/// a != b is defined as the negation of ==, the two operators never disagree.
			/// </summary>
			public static bool operator ==(Xmsl_CompositorParamEx value1, Xmsl_CompositorParamEx value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_CompositorParamEx value1, Xmsl_CompositorParamEx value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				// The exact runtime type check rejects boxed values of any other type before the
				// unboxing cast below.
				if (this.GetType() != obj.GetType())
				{
					return false;
				}

				var other = (Xmsl_CompositorParamEx)obj;

				// The masks must match first. After that, testing the flag on this instance alone
				// is enough, because the other value carries the same bits.
				var result = m_uiActiveParams == other.m_uiActiveParams;

				// Low-latency settings are ignored unless enabled, so two values with low latency
				// off compare equal whatever m_oLowLatency holds.
				if (result && m_uiActiveParams.HasFlag(CompositorExActiveParams.m_bLowLatency))
				{
					result = m_oLowLatency == other.m_oLowLatency;
				}

				return result;
			}

			public override int GetHashCode()
			{
				// Mirrors Equals: the mask always feeds the hash, and the low-latency hash is
				// mixed in only when its flag is set, so values that Equals treats as equal hash
				// the same.
				int result = m_uiActiveParams.GetHashCode();

				if (m_uiActiveParams.HasFlag(CompositorExActiveParams.m_bLowLatency))
				{
					unchecked
					{
						// Mixing step: shift left by two, OR in the top two bits, then add.
						// Example: result 5 gives (5 << 2) | (5 >> 30) = 20, and adding a field
						// hash of 3 yields 23. unchecked lets the addition wrap instead of
						// throwing.
						result = ((result << 2) | (result >> (32 - 2))) + m_oLowLatency.GetHashCode();
					}
				}
				return result;
			}

			public override string ToString()
			{
				// Slave mode and FPS moderation are reported only as flags read from the mask. The
				// low-latency details are appended just when that flag is on.
				string result = string.Format("LowLatency={0}", m_uiActiveParams.HasFlag(CompositorExActiveParams.m_bLowLatency));
				result += string.Format("SlaveMode={0}, FpsModeration={1}", m_uiActiveParams.HasFlag(CompositorExActiveParams.m_bSlaveMode), m_uiActiveParams.HasFlag(CompositorExActiveParams.m_bFpsModeration));
				if (m_uiActiveParams.HasFlag(CompositorExActiveParams.m_bLowLatency))
				{
					result += String.Format(CultureInfo.InvariantCulture, "Low Latency = [{0}]", m_oLowLatency);
				}

				return result;
			}
		}

		/// <summary>
		/// Header that names a module type and carries an opaque pointer to native private data.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_ModuleParamHdr
		{
			public Xmsl_ModuleType m_eType;
			/// <summary>
			/// The pointer is only compared, hashed and printed here, never dereferenced or freed.
			/// </summary>
			public IntPtr m_pvPrivateData;

			public static bool operator ==(Xmsl_ModuleParamHdr value1, Xmsl_ModuleParamHdr value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_ModuleParamHdr value1, Xmsl_ModuleParamHdr value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_ModuleParamHdr)obj;

				// Compares the pointer value, not the memory it points to, so two headers pointing
				// at equal but separate buffers are unequal.
				return m_eType == other.m_eType && m_pvPrivateData == other.m_pvPrivateData;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_pvPrivateData.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, Private data = {1}", m_eType, m_pvPrivateData);
			}
		}

		/// <summary>
		/// Group-of-pictures settings: the I-frame and P-frame intervals are both always compared,
		/// with no flag gating.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct GOP
		{
			public uint m_uiIFrameInterval;
			public uint m_uiPFrameInterval;

			public static bool operator ==(GOP value1, GOP value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(GOP value1, GOP value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (GOP)obj;

				return m_uiIFrameInterval == other.m_uiIFrameInterval && m_uiPFrameInterval == other.m_uiPFrameInterval;
			}

			public override int GetHashCode()
			{
				int result = m_uiIFrameInterval.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_uiPFrameInterval.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "I frame interval = {0}, P frame interval = {1}", m_uiIFrameInterval, m_uiPFrameInterval);
			}
		}

		/// <summary>
		/// Rate-control settings. Which fields matter depends on the mode and, in the overloads
		/// that take VideoEncodingActiveParams, on the encoder's mask.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RateControl
		{
			public Xmsl_EncodeMode m_eMode;
			public uint m_uiQpMin;
			public uint m_uiQpMax;
			/// <summary>
			/// Marshaled as a 4-byte Win32 BOOL rather than a 1-byte value, which keeps the native
			/// layout.
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool m_bSkipFrame;
			public uint m_uiMaxBitRate;
			public uint m_uiMaxLatency;

			public static bool operator ==(RateControl value1, RateControl value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(RateControl value1, RateControl value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (RateControl)obj;

				// Plain comparison: every field except max latency is always compared, and max
				// latency counts only in the high-quality mode.
				var result
					= m_eMode == other.m_eMode
					  && m_uiQpMin == other.m_uiQpMin && m_uiQpMax == other.m_uiQpMax
					  && m_bSkipFrame == other.m_bSkipFrame
					  && m_uiMaxBitRate == other.m_uiMaxBitRate;

				// m_eMode is already known to be equal here, so testing this instance's mode
				// covers both values.
				if (result && m_eMode == Xmsl_EncodeMode.XmslEncMode_RateCtlHiQuality)
				{
					result = m_uiMaxLatency == other.m_uiMaxLatency;
				}

				return result;
			}

			/// <summary>
			/// Flag-aware comparison used by Xmsl_EncodingParam. Max bitrate counts only when
			/// m_bMaxBitRate is set and m_bCbr is not. Max latency counts only when the mode is
			/// high quality and m_bMaxLatency is set. Example: with m_bMaxBitRate | m_bCbr,
			/// bitrates 4000 and 8000 still compare equal.
			/// </summary>
			public bool Equals(object obj, VideoEncodingActiveParams encodingActiveParams)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (RateControl)obj;

				var result
					= m_eMode == other.m_eMode
					  && m_uiQpMin == other.m_uiQpMin && m_uiQpMax == other.m_uiQpMax
					  && m_bSkipFrame == other.m_bSkipFrame;

				if (result && encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bMaxBitRate) && !encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bCbr))
				{
					result = m_uiMaxBitRate == other.m_uiMaxBitRate;
				}

				if (result && m_eMode == Xmsl_EncodeMode.XmslEncMode_RateCtlHiQuality && encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bMaxLatency))
				{
					result = m_uiMaxLatency == other.m_uiMaxLatency;
				}

				return result;
			}

			/// <summary>
			/// Must stay in step with Equals(object): max bitrate is always hashed, and max latency
			/// only in high-quality mode.
			/// </summary>
			public override int GetHashCode()
			{
				int result = m_eMode.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_uiQpMin.GetHashCode();
					result = ((result << 2) | (result >> (32 - 2))) + m_uiQpMax.GetHashCode();
					result = ((result << 2) | (result >> (32 - 2))) + m_bSkipFrame.GetHashCode();
					result = ((result << 2) | (result >> (32 - 2))) + m_uiMaxBitRate.GetHashCode();
				}

				if (m_eMode == Xmsl_EncodeMode.XmslEncMode_RateCtlHiQuality)
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_uiMaxLatency.GetHashCode();
					}
				}

				return result;
			}

			/// <summary>
			/// Counterpart of Equals(object, VideoEncodingActiveParams). It gates max bitrate and
			/// max latency on the same conditions, so values that are equal under a given mask hash
			/// alike. The caller must pass the same mask to both methods.
			/// </summary>
			public int GetHashCode(VideoEncodingActiveParams encodingActiveParams)
			{
				int result = m_eMode.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_uiQpMin.GetHashCode();
					result = ((result << 2) | (result >> (32 - 2))) + m_uiQpMax.GetHashCode();
					result = ((result << 2) | (result >> (32 - 2))) + m_bSkipFrame.GetHashCode();
				}

				if (encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bMaxBitRate) && !encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bCbr))
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_uiMaxBitRate.GetHashCode();
					}
				}

				if (m_eMode == Xmsl_EncodeMode.XmslEncMode_RateCtlHiQuality && encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bMaxLatency))
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_uiMaxLatency.GetHashCode();
					}
				}

				return result;
			}

			/// <summary>
			/// Lists max bitrate unconditionally and never lists max latency, unlike
			/// ToString(VideoEncodingActiveParams).
			/// </summary>
			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Rate control mode = {0}, QP min = {1}, QP max = {2}, Skip frames = {3}, Max bitrate = {4}", m_eMode, m_uiQpMin, m_uiQpMax, m_bSkipFrame, m_uiMaxBitRate);
			}

			/// <summary>
			/// Appends max bitrate and max latency under the same conditions as the flag-aware
			/// Equals, so the text shows exactly the fields that are compared.
			/// </summary>
			public string ToString(VideoEncodingActiveParams encodingActiveParams)
			{
				string result
					= String.Format(
						CultureInfo.InvariantCulture,
						"Rate control mode = {0}, QP min = {1}, QP max = {2}, Skip frames = {3}",
						m_eMode, m_uiQpMin, m_uiQpMax, m_bSkipFrame
					);

				if (encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bMaxBitRate) && !encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bCbr))
				{
					result += ", Max bitrate = " + m_uiMaxBitRate;
				}

				if (m_eMode == Xmsl_EncodeMode.XmslEncMode_RateCtlHiQuality && encodingActiveParams.HasFlag(VideoEncodingActiveParams.m_bMaxLatency))
				{
					result += ", Max latency = " + m_uiMaxLatency;
				}

				return result;
			}
		}

		/// <summary>
		/// The typed wrappers below pair a module type with one module's extended parameters, laid
		/// out type first. Equality requires the same type and a payload that is equal by its own
		/// == operator.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_DisplayParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_DisplayParamEx m_oDisplayParamEx;

			public static bool operator ==(Xmsl_DisplayParamExTyped value1, Xmsl_DisplayParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_DisplayParamExTyped value1, Xmsl_DisplayParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_DisplayParamExTyped)obj;

				return m_eType == other.m_eType
				       && m_oDisplayParamEx == other.m_oDisplayParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					// Same two-bit shift-and-add mixing as elsewhere, seeded with the type's hash.
					result = ((result << 2) | (result >> (32 - 2))) + m_oDisplayParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType, m_oDisplayParamEx);
			}
		}

		/// <summary>
		/// Unlike its neighbors, this wrapper implements IEquatable, so generic collections can
		/// compare values without boxing. Equals(object) checks the runtime type and forwards to
		/// the typed overload.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_ExternalParamExTyped : IEquatable<Xmsl_ExternalParamExTyped>
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_ExternalParamEx m_oParamEx;

			public static bool operator ==(Xmsl_ExternalParamExTyped value1, Xmsl_ExternalParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_ExternalParamExTyped value1, Xmsl_ExternalParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				return obj != null && obj.GetType() == this.GetType() && Equals((Xmsl_ExternalParamExTyped)obj);
			}

			public bool Equals(Xmsl_ExternalParamExTyped other)
			{
				return m_eType == other.m_eType
				       && m_oParamEx == other.m_oParamEx;
			}

			public override int GetHashCode()
			{
				// HashCodeBuilder seeded with 0 takes the type and then the payload, and is
				// returned through its conversion to int.
				var hcb = new HashCodeBuilder(0);
				hcb.Add(m_eType);
				hcb.Add(m_oParamEx);

				return hcb;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType, m_oParamEx);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_CompositorParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_CompositorParamEx m_oCompositorParamEx;

			public static bool operator ==(Xmsl_CompositorParamExTyped value1, Xmsl_CompositorParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_CompositorParamExTyped value1, Xmsl_CompositorParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_CompositorParamExTyped)obj;

				return m_eType == other.m_eType
				       && m_oCompositorParamEx == other.m_oCompositorParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_oCompositorParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType, m_oCompositorParamEx);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_NetServerParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_NetServerParamEx m_oNetServerParamEx;

			public static bool operator ==(Xmsl_NetServerParamExTyped value1, Xmsl_NetServerParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_NetServerParamExTyped value1, Xmsl_NetServerParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_NetServerParamExTyped)obj;

				return m_eType == other.m_eType
				       && m_oNetServerParamEx == other.m_oNetServerParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_oNetServerParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType, m_oNetServerParamEx);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_AudioCaptureParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_AudioCaptureParamEx m_oAudioCaptureParamEx;

			public static bool operator ==(Xmsl_AudioCaptureParamExTyped value1,
			                               Xmsl_AudioCaptureParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_AudioCaptureParamExTyped value1,
			                               Xmsl_AudioCaptureParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_AudioCaptureParamExTyped)obj;

				return m_eType == other.m_eType
				       && m_oAudioCaptureParamEx == other.m_oAudioCaptureParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_oAudioCaptureParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType,
				                     m_oAudioCaptureParamEx);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_AudioPlaybackParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_AudioPlaybackParamEx m_oAudioPlaybackParamEx;

			public static bool operator ==(Xmsl_AudioPlaybackParamExTyped value1,
			                               Xmsl_AudioPlaybackParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_AudioPlaybackParamExTyped value1,
			                               Xmsl_AudioPlaybackParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				// Exact typeof comparison, so only a boxed Xmsl_AudioPlaybackParamExTyped reaches
				// the typed overload.
				if (obj != null && obj.GetType() == typeof(Xmsl_AudioPlaybackParamExTyped))
				{
					return this.Equals((Xmsl_AudioPlaybackParamExTyped)obj);
				}

				return false;
			}

			/// <summary>
			/// The in modifier passes the argument by read-only reference, which avoids copying the
			/// struct.
			/// </summary>
			public bool Equals(in Xmsl_AudioPlaybackParamExTyped other)
			{
				if (this.GetType() != other.GetType())
				{
					return false;
				}

				return m_eType == other.m_eType
				       && m_oAudioPlaybackParamEx == other.m_oAudioPlaybackParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_oAudioPlaybackParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType,
				                     m_oAudioPlaybackParamEx);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_NetClientParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_NetClientParamEx m_oNetClientParamEx;

			public static bool operator ==(Xmsl_NetClientParamExTyped value1,
			                               Xmsl_NetClientParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_NetClientParamExTyped value1,
			                               Xmsl_NetClientParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj != null && obj.GetType() == typeof(Xmsl_NetClientParamExTyped))
				{
					return this.Equals((Xmsl_NetClientParamExTyped)obj);
				}

				return false;
			}

			public bool Equals(in Xmsl_NetClientParamExTyped other)
			{
				if (this.GetType() != other.GetType())
				{
					return false;
				}

				return m_eType == other.m_eType
				       && m_oNetClientParamEx == other.m_oNetClientParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_oNetClientParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType,
				                     m_oNetClientParamEx);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_ReadFileParamExTyped
		{
			public Xmsl_ModuleType m_eType;
			public Xmsl_ReadFileParamEx m_oReadFileParamEx;

			public static bool operator ==(Xmsl_ReadFileParamExTyped value1, Xmsl_ReadFileParamExTyped value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_ReadFileParamExTyped value1, Xmsl_ReadFileParamExTyped value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj != null && obj.GetType() == typeof(Xmsl_ReadFileParamExTyped))
				{
					return this.Equals((Xmsl_ReadFileParamExTyped)obj);
				}

				return false;
			}

			public bool Equals(in Xmsl_ReadFileParamExTyped other)
			{
				if (this.GetType() != other.GetType())
				{
					return false;
				}

				return m_eType == other.m_eType
				       && m_oReadFileParamEx == other.m_oReadFileParamEx;
			}

			public override int GetHashCode()
			{
				int result = m_eType.GetHashCode();

				unchecked
				{
					result = ((result << 2) | (result >> (32 - 2))) + m_oReadFileParamEx.GetHashCode();
				}

				return result;
			}

			public override string ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "Type = {0}, [{1}]", m_eType,
				                     m_oReadFileParamEx);
			}
		}

		/// <summary>
		/// Video encoder settings with a VideoEncodingActiveParams mask. Each optional field takes
		/// part in equality, hashing and text only when its flag is set.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Xmsl_EncodingParam
		{
			public VideoEncodingActiveParams m_uiActiveParams;
			public uint m_uiTargetBitRate;
			public Xmsl_EncodeProfile m_eProfile;
			public GOP m_oGop;
			public RateControl m_oRateCtl;
			public Xmsl_EncodeLevel m_eMinimumLevel;

			public static bool operator ==(Xmsl_EncodingParam value1, Xmsl_EncodingParam value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_EncodingParam value1, Xmsl_EncodingParam value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_EncodingParam)obj;

				// The masks must match exactly before anything else. A differing flag makes the
				// values unequal, including flags that are only read as booleans, such as
				// m_bForceCavlc.
				bool result = m_uiActiveParams == other.m_uiActiveParams;

				if (result && m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bRateCtl))
				{
					// Rate control is compared through the flag-aware overload with this value's
					// mask, so max bitrate and max latency follow the m_bMaxBitRate, m_bCbr and
					// m_bMaxLatency bits.
					result = m_oRateCtl.Equals(other.m_oRateCtl, m_uiActiveParams);
				}

				if (result && m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bTargetBitRate))
				{
					result = m_uiTargetBitRate == other.m_uiTargetBitRate;
				}

				if (result && m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bProfile))
				{
					result = m_eProfile == other.m_eProfile;
				}

				if (result && m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bGop))
				{
					result = m_oGop == other.m_oGop;
				}

				if (result && m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bMinimumLevel))
				{
					result = m_eMinimumLevel == other.m_eMinimumLevel;
				}

				return result;
			}

			public override int GetHashCode()
			{
				// Hash parts are added under the same flags that Equals uses. The order here puts
				// GOP before profile, which only has to be the same for every value, not the same
				// as in Equals.
				int result = m_uiActiveParams.GetHashCode();

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bRateCtl))
				{
					unchecked
					{
						// Uses the mask-taking GetHashCode to match the mask-taking Equals. The
						// parameterless overload would hash max bitrate even when CBR is set.
						result = ((result << 2) | (result >> (32 - 2))) + m_oRateCtl.GetHashCode(m_uiActiveParams);
					}
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bTargetBitRate))
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_uiTargetBitRate.GetHashCode();
					}
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bGop))
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_oGop.GetHashCode();
					}
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bProfile))
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_eProfile.GetHashCode();
					}
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bMinimumLevel))
				{
					unchecked
					{
						result = ((result << 2) | (result >> (32 - 2))) + m_eMinimumLevel.GetHashCode();
					}
				}

				return result;
			}

			public override string ToString()
			{
				// Builds a comma-separated list of the active parts only. With no active optional
				// fields, the text starts with the Force CAVLC entry.
				string result = string.Empty;

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bRateCtl))
				{
					result = "Rate control = [" + m_oRateCtl.ToString(m_uiActiveParams) + "]";
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bTargetBitRate))
				{
					if (result.Length > 0)
					{
						result += ", ";
					}

					result += "Target bitrate = " + m_uiTargetBitRate;
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bProfile))
				{
					if (result.Length > 0)
					{
						result += ", ";
					}

					result += "Profile = " + m_eProfile;
				}

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bGop))
				{
					if (result.Length > 0)
					{
						result += ", ";
					}

					result += "GOP = [" + m_oGop + "]";
				}

				// Force CAVLC is always printed, as true or false read from the mask.
				result += " Force CAVLC = " + m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bForceCavlc);

				if (m_uiActiveParams.HasFlag(VideoEncodingActiveParams.m_bMinimumLevel))
				{
					// result is never empty at this point because Force CAVLC was appended, so a
					// comma always comes before the minimum level.
					if (result.Length > 0)
					{
						result += ", ";
					}

					result += "Minimum level = [" + m_eMinimumLevel + "]";
				}

				return result;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public partial struct Xmsl_DynEncodingParam
		{
			/// <summary>
			/// Runtime-adjustable encoder settings with their own DynEncodingActiveParams mask.
			/// GOP, rate control and target bitrate are compared only when their flags are set.
			/// </summary>
			public DynEncodingActiveParams m_uiActiveParams;
			public uint m_uiTargetBitRate;
			public GOP m_oGop;
			public DynamicRateControl m_oRateCtl;

			public static bool operator ==(Xmsl_DynEncodingParam value1, Xmsl_DynEncodingParam value2)
			{
				return value1.Equals(value2);
			}

			public static bool operator !=(Xmsl_DynEncodingParam value1, Xmsl_DynEncodingParam value2)
			{
				return !(value1 == value2);
			}

			public override bool Equals(object obj)
			{
				if (obj == null) {return false;}

				if (this.GetType() != obj.GetType()) {return false;}

				var other = (Xmsl_DynEncodingParam)obj;

				// The masks must match first, so the flag tests below on this instance apply to
				// both values.
				bool result = m_uiActiveParams == other.m_uiActiveParams;

				if (result && m_uiActiveParams.HasFlag(DynEncodingActiveParams.m_bGop))
				{
					result = m_oGop == other.m_oGop;
				}

				if (result && m_uiActiveParams.HasFlag(DynEncodingActiveParams.m_bRateCtl))
				{
					// DynamicRateControl's own == operator decides this part.
					result = m_oRateCtl == other.m_oRateCtl;
				}

				if (result && m_uiActiveParams.HasFlag(DynEncodingActiveParams.m_bTargetBitRate))
				{
					result = m_uiTargetBitRate == other.m_uiTargetBitRate;
				}

				return result;
			}

			public override int GetHashCode()
			{
				int result = m_uiActiveParams.GetHashCode();
				unchecked
				{
					// Every slot is mixed in even when it is inactive, contributing 0. This keeps
					// the number of mixing steps fixed while still ignoring inactive fields.
					// Example: with only m_bGop set, the rate-control and bitrate steps just shift
					// and add 0.
					result = ((result << 2) | (result >> (32 - 2))) + (m_uiActiveParams.HasFlag(DynEncodingActiveParams.m_bGop) ? m_oGop.GetHashCode() : 0);
					result = ((result << 2) | (result >> (32 - 2))) + (m_uiActiveParams.HasFlag(DynEncodingActiveParams.m_bRateCtl) ? m_oRateCtl.GetHashCode() : 0);
					result = ((result << 2) | (result >> (32 - 2))) + (m_uiActiveParams.HasFlag(DynEncodingActiveParams.m_bTargetBitRate) ? m_uiTargetBitRate.GetHashCode() : 0);
				}

				return result;
			}
		}
	}
}
