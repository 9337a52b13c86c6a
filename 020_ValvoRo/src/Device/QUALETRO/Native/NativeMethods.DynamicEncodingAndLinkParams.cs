/*
 * Gives a set of native interop structs value semantics and readable text through equality
 * operators, Equals, GetHashCode and ToString. The structs cover dynamic encoding, rate control,
 * processing amplifier, color key, engine load, and audio and video module-link parameters. The
 * structs declared here use sequential or explicit layout, so their fields sit in a fixed native
 * order. The audio, video and dynamic encoding structs carry an active-parameters flag mask. Their
 * equality, hashing and text consult that mask, so only fields whose flag is set take part. Every
 * GetHashCode shown folds fields together with the same shift, OR and add step.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace ValvoRo.Device.QUALETRO.Native
{
  /// <summary>
  /// PInvoke class.
  /// </summary>
  public partial class NativeMethods
  {
    public partial struct Xmsl_DynEncodingParam
    {
      /// <summary>
      /// Builds the text from the flag mask first, then appends one bracketed section per enabled
      /// flag in a fixed order: GOP, rate control, target bitrate. A field whose flag is clear is
      /// left out of the text even if it holds data.
      /// </summary>
      public override string ToString()
      {
        // The invariant culture keeps the output the same on every machine, so it can be compared
        // in logs across locales.
        string buffer = string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "Enabled flags = {0}", m_uiActiveParams);

        if ((m_uiActiveParams).HasFlag(DynEncodingActiveParams.m_bGop))
        {
          buffer += ", GOP = [" + m_oGop.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(DynEncodingActiveParams.m_bRateCtl))
        {
          buffer += ", Rate control = [" + m_oRateCtl.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(DynEncodingActiveParams.m_bTargetBitRate))
        {
          // The bitrate is printed as stored and labelled kb/s, with no unit conversion here; a
          // stored 4000 prints as "Target bitrate = 4000 kb/s".
          buffer += ", Target bitrate = " + m_uiTargetBitRate.ToString() + " kb/s";
        }

        return buffer;
      }
    }

    /// <summary>
    /// Sequential layout keeps the two 32-bit fields in declaration order, min then max, matching
    /// the order native code reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DynamicRateControl
    {
      public uint m_uiQpMin;
      public uint m_uiQpMax;

      /// <summary>
      /// == boxes both values and defers to Equals, and != is its negation, so the three always
      /// agree.
      /// </summary>
      public static bool operator ==(DynamicRateControl value1,
          DynamicRateControl value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(DynamicRateControl value1,
          DynamicRateControl value2)
      {
        return !(value1 == value2);
      }

      /// <summary>
      /// The null check and the GetType check let Equals(object) return false for null or for any
      /// other type, instead of throwing on the cast that follows.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (this.GetType() != obj.GetType())
        {
          return false;
        }

        DynamicRateControl tmp = ((DynamicRateControl)obj);
        return m_uiQpMin == tmp.m_uiQpMin &&
            m_uiQpMax == tmp.m_uiQpMax;
      }

      /// <summary>
      /// uint.GetHashCode yields the value as an int, so QpMin 10 and QpMax 40 give 10, shifted to
      /// 40, plus 40, for a result of 80.
      /// </summary>
      public override int GetHashCode()
      {
        int t_hashcode = (int)m_uiQpMin.GetHashCode();
        // Shifting left by 2 and ORing in the value shifted right by 30 mixes the previous result
        // before the next field is added. For a non-negative value this is an exact 2-bit rotate;
        // 0x40000001 becomes 0x00000004 OR 1 = 0x00000005. Because the variable is a signed int,
        // >> is an arithmetic shift. The addition wraps silently in an unchecked context.
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiQpMax.GetHashCode();

        return t_hashcode;
      }

      public override string ToString()
      {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "QP min = {0}, QP max = {1}", m_uiQpMin, m_uiQpMax);
      }
    }

    /// <summary>
    /// Holds four 32-bit adjustment values in sequential order: brightness, contrast, saturation,
    /// hue.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Xmsl_ProcAmp
    {
      public uint m_uiBrightness;
      public uint m_uiContrast;
      public uint m_uiSaturation;
      public uint m_uiHue;

      public static bool operator ==(Xmsl_ProcAmp value1, Xmsl_ProcAmp value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(Xmsl_ProcAmp value1, Xmsl_ProcAmp value2)
      {
        return !(value1 == value2);
      }

      /// <summary>
      /// Compares all four fields. Hue is checked first, which only changes which mismatch ends the
      /// test.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (this.GetType() != obj.GetType())
        {
          return false;
        }

        Xmsl_ProcAmp tmp = ((Xmsl_ProcAmp)obj);
        return m_uiHue == tmp.m_uiHue &&
               m_uiBrightness == tmp.m_uiBrightness &&
               m_uiContrast == tmp.m_uiContrast &&
               m_uiSaturation == tmp.m_uiSaturation;
      }

      /// <summary>
      /// The hash starts from hue and then folds in brightness, contrast and saturation. Swapping
      /// two values between fields normally changes the result, because each earlier field is
      /// shifted once more than the next.
      /// </summary>
      public override int GetHashCode()
      {
        int t_hashcode = (int)m_uiHue.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiBrightness.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiContrast.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiSaturation.GetHashCode();

        return t_hashcode;
      }

      /// <summary>
      /// The text lists hue before saturation, which differs from the field order, so its order
      /// should not be read as the memory layout.
      /// </summary>
      public override string ToString()
      {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "Brightness = {0}, Contrast = {1}, Hue = {2}, Saturation = {3}",
            m_uiBrightness, m_uiContrast, m_uiHue, m_uiSaturation);
      }
    }

    /// <summary>
    /// Explicit layout packs four 16-bit values into 8 bytes. Red and Y share offset 2, Green and
    /// Cb share offset 4, and Blue and Cr share offset 6. Writing m_uiY therefore overwrites
    /// m_uiRed, and the other pairs behave the same way; the two names are two views of one storage
    /// slot.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Xmsl_ColorKey
    {
      [FieldOffset(0)]
      public ushort m_uiAlpha;     //  10-bit normalized value

      [FieldOffset(2)]
      public ushort m_uiRed;       //  10-bit normalized value
      [FieldOffset(2)]
      public ushort m_uiY;         //  10-bit normalized value

      [FieldOffset(4)]
      public ushort m_uiGreen;     //  10-bit normalized value
      [FieldOffset(4)]
      public ushort m_uiCb;        //  10-bit normalized value

      [FieldOffset(6)]
      public ushort m_uiBlue;      //  10-bit normalized value
      [FieldOffset(6)]
      public ushort m_uiCr;        //  10-bit normalized value

      public static bool operator ==(Xmsl_ColorKey value1, Xmsl_ColorKey value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(Xmsl_ColorKey value1, Xmsl_ColorKey value2)
      {
        return !(value1 == value2);
      }

      /// <summary>
      /// Equality goes through the RGB names only. Because Y, Cb and Cr alias the same bytes,
      /// comparing Red, Green and Blue also compares Y, Cb and Cr.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (this.GetType() != obj.GetType())
        {
          return false;
        }

        Xmsl_ColorKey tmp = ((Xmsl_ColorKey)obj);
        return m_uiAlpha == tmp.m_uiAlpha &&
            m_uiRed == tmp.m_uiRed &&
            m_uiGreen == tmp.m_uiGreen &&
            m_uiBlue == tmp.m_uiBlue;
      }

      /// <summary>
      /// Hashes the same four slots that Equals compares, alpha first, so equal keys always hash
      /// alike whichever name set was used to fill them.
      /// </summary>
      public override int GetHashCode()
      {
        int t_hashcode = (int)m_uiAlpha.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiRed.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiGreen.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiBlue.GetHashCode();

        return t_hashcode;
      }

      /// <summary>
      /// Each printed value carries both names, Red/Y and so on, because the struct cannot tell
      /// which interpretation the caller used.
      /// </summary>
      public override string ToString()
      {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "Alpha = {0}, Red/Y = {1}, Green/Cb = {2}, Blue/Cr = {3}",
            m_uiAlpha, m_uiRed, m_uiGreen, m_uiBlue);
      }
    }

    /// <summary>
    /// Sequential layout places the 10-bit switch, then the lower and upper 8-byte keys, then the
    /// in and out operations, in that native order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Xmsl_ColorKeyParam
    {
      /// <summary>
      /// UnmanagedType.Bool marshals the flag as a 4-byte Win32 BOOL, with nonzero meaning true,
      /// rather than as a 1-byte value.
      /// </summary>
      [MarshalAs(UnmanagedType.Bool)]
      public bool m_b10Bits;    //  True for 10 bits, false for 8 bits
                                //  The lower 2 bits of each color value are ignored in 8 bit mode
      public Xmsl_ColorKey m_oLowerColorKey;  //  10-bit normalized value
      public Xmsl_ColorKey m_oUpperColorKey;  //  10-bit normalized value
      public Xmsl_ColorKeyOperation m_eInOperation;
      public Xmsl_ColorKeyOperation m_eOutOperation;

      public static bool operator ==(Xmsl_ColorKeyParam value1, Xmsl_ColorKeyParam value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(Xmsl_ColorKeyParam value1, Xmsl_ColorKeyParam value2)
      {
        return !(value1 == value2);
      }

      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (this.GetType() != obj.GetType())
        {
          return false;
        }

        Xmsl_ColorKeyParam tmp = ((Xmsl_ColorKeyParam)obj);
        // Each nested key is compared with Xmsl_ColorKey ==, which checks all four 16-bit slots of
        // that key.
        return m_b10Bits == tmp.m_b10Bits &&
               m_oLowerColorKey == tmp.m_oLowerColorKey &&
               m_oUpperColorKey == tmp.m_oUpperColorKey &&
               m_eInOperation == tmp.m_eInOperation &&
               m_eOutOperation == tmp.m_eOutOperation;
      }

      public override int GetHashCode()
      {
        // bool.GetHashCode gives 1 for true and 0 for false, so the 10-bit switch seeds the hash
        // with 1 or 0 before both keys and both operations are folded in.
        int t_hashcode = (int)m_b10Bits.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_oLowerColorKey.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_oUpperColorKey.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_eInOperation.GetHashCode();
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_eOutOperation.GetHashCode();

        return t_hashcode;
      }

      public override string ToString()
      {
        // The label reads "Use 10-bit alpha", but the value printed is m_b10Bits, the single
        // switch that governs the whole color key.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "Use 10-bit alpha = {0}, Lower color key = [{1}], Upper color key = [{2}], IN operation = {3}, OUT operation = {4}",
            m_b10Bits, m_oLowerColorKey, m_oUpperColorKey, m_eInOperation, m_eOutOperation);
      }
    }

    /// <summary>
    /// Audio link parameters. The m_uiActiveParams mask decides which of the following fields count
    /// for equality, hashing and text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Xmsl_ModLinkAudioParam
    {
      /// <summary>
      /// m_oHdr is not read by Equals, GetHashCode or ToString, so two values differing only in the
      /// header compare equal.
      /// </summary>
      public Xmsl_ModLinkParamHdr m_oHdr;
      public ModLinkAudioActiveParams m_uiActiveParams;
      public Xmsl_AudioEncodingParam m_oEncodingParam;
      public uint m_uiSyncGroupId;
      public uint m_uiLowLatencyVout;
      public Xmsl_AudioChannelMap m_oChannelMap;
      public UInt16 m_flDstActiveTracks;

      public static bool operator ==(Xmsl_ModLinkAudioParam value1, Xmsl_ModLinkAudioParam value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(Xmsl_ModLinkAudioParam value1, Xmsl_ModLinkAudioParam value2)
      {
        return !(value1 == value2);
      }

      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (this.GetType() != obj.GetType())
        {
          return false;
        }

        // Two values are equal only if their masks match exactly; after that, fields whose flag is
        // clear are ignored. Two structs with the same mask, no encoding flag and different
        // encoding params are still equal.
        Xmsl_ModLinkAudioParam tmp = ((Xmsl_ModLinkAudioParam)obj);

        if (m_uiActiveParams != tmp.m_uiActiveParams)
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bEncodingParam))
        {
          if (m_oEncodingParam != tmp.m_oEncodingParam)
          {
            return false;
          }
        }

        // Low-latency VOut takes precedence. When its flag is set, the sync group ID is never
        // compared, even if the sync group flag is also set. The sync group ID counts only when it
        // is flagged and low-latency VOut is not.
        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bLowLatencyVout))
        {
          if (m_uiLowLatencyVout != tmp.m_uiLowLatencyVout)
          {
            return false;
          }
        }
        else if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bSyncGroupId))
        {
          if (m_uiSyncGroupId != tmp.m_uiSyncGroupId)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bChannelMap))
        {
          if (m_oChannelMap != tmp.m_oChannelMap)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bDstActiveTracks))
        {
          if (m_flDstActiveTracks != tmp.m_flDstActiveTracks)
          {
            return false;
          }
        }

        return true;
      }

      public override int GetHashCode()
      {
        // Hashing follows the same precedence as Equals, so any two values Equals accepts also
        // hash alike. Each flagged-off field contributes 0, but its shift still happens.
        int t_hashcode = m_uiActiveParams.GetHashCode();

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) +
            ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bEncodingParam)
            ? m_oEncodingParam.GetHashCode() : 0);

        // For sync group id and low latency vout, we reuse the same field in the struct
        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bSyncGroupId) &&
            !(m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bLowLatencyVout))
        {
          t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + m_uiSyncGroupId.GetHashCode();
        }
        else
        {
          // The shift still happens when the sync group ID is skipped, so later fields keep the
          // same weight whichever branch ran. This keeps the step count fixed at five folds.
          t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30));
        }

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) +
            ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bLowLatencyVout)
            ? m_uiLowLatencyVout.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) +
            ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bChannelMap)
            ? m_oChannelMap.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) +
            ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bDstActiveTracks)
            ? m_flDstActiveTracks.GetHashCode() : 0);

        return t_hashcode;
      }

      /// <summary>
      /// Parts are joined with ", " only after the first appended part. Fields with a clear flag
      /// are left out, so an empty mask yields an empty string.
      /// </summary>
      public override string ToString()
      {
        string buffer = string.Empty;

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bEncodingParam))
        {
          buffer += "Encoding params = [" + m_oEncodingParam.ToString() + "]";
        }

        // The same precedence as Equals applies here: the sync group ID is printed only if
        // low-latency VOut is not flagged.
        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bSyncGroupId) &&
            !(m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bLowLatencyVout))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Sync group ID = " + m_uiSyncGroupId.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bLowLatencyVout))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Low-latency VOut port index = " + m_uiLowLatencyVout.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bChannelMap))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Channel map = " + m_oChannelMap.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkAudioActiveParams.m_bDstActiveTracks))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          // X4 prints the 16-bit track mask as four uppercase hex digits; a mask of 5 prints as
          // "0005".
          buffer += "Active tracks = " + string.Format("{0:X4}", m_flDstActiveTracks) + "]";
        }

        return buffer;
      }
    }

    /// <summary>
    /// With no StructLayout attribute, C# still gives this struct sequential layout. Fields follow
    /// the header and mask in declaration order.
    /// </summary>
    public struct Xmsl_ModLinkVideoParam
    {
      public Xmsl_ModLinkParamHdr m_oHdr;
      public ModLinkVideoActiveParams m_uiActiveParams;

      public Xmsl_Rect m_oSrcRect;
      public Xmsl_Rect m_oDstRect;
      public Xmsl_Rect m_oClipRect;
      public Xmsl_ScaleType m_eScaleType;
      public uint m_uiFpsDivisor;
      public uint m_uiTransparency;
      public Xmsl_Pivot m_ePivot;
      public Xmsl_Flip m_eFlip;
      public Xmsl_EncodingParam m_oH264Encoding;
      public uint m_uiZOrder;
      public uint m_uiSyncGroupId;
      public Xmsl_ProcAmp m_oProcAmp;
      public Xmsl_ColorKeyParam m_oColorKeyParam;
      public static bool operator ==(Xmsl_ModLinkVideoParam value1, Xmsl_ModLinkVideoParam value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(Xmsl_ModLinkVideoParam value1, Xmsl_ModLinkVideoParam value2)
      {
        return !(value1 == value2);
      }

      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (this.GetType() != obj.GetType())
        {
          return false;
        }

        Xmsl_ModLinkVideoParam tmp = ((Xmsl_ModLinkVideoParam)obj);

        // Equality starts by requiring identical masks. The per-flag steps below then compare only
        // the fields whose flag is set, each nested value through its own != operator.
        if (m_uiActiveParams != tmp.m_uiActiveParams)
        {
          return false;
        }

        // For each parameter, the flag on both sides is tested before the field values, so a field
        // is only compared when both sides mark it active.
        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSrcRect) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSrcRect))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSrcRect))
        {
          if (m_oSrcRect != tmp.m_oSrcRect)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bDstRect) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bDstRect))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bDstRect))
        {
          if (m_oDstRect != tmp.m_oDstRect)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bClipRect) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bClipRect))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bClipRect))
        {
          if (m_oClipRect != tmp.m_oClipRect)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bScaleType) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bScaleType))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bScaleType))
        {
          if (m_eScaleType != tmp.m_eScaleType)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFpsDivisor) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFpsDivisor))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFpsDivisor))
        {
          if (m_uiFpsDivisor != tmp.m_uiFpsDivisor)
          {
            return false;
          }
        }


        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bTransparency) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bTransparency))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bTransparency))
        {
          if (m_uiTransparency != tmp.m_uiTransparency)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bPivot) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bPivot))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bPivot))
        {
          if (m_ePivot != tmp.m_ePivot)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFlip) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFlip))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFlip))
        {
          if (m_eFlip != tmp.m_eFlip)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bH264Encoding) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bH264Encoding))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bH264Encoding))
        {
          if (m_oH264Encoding != tmp.m_oH264Encoding)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bZOrder) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bZOrder))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bZOrder))
        {
          if (m_uiZOrder != tmp.m_uiZOrder)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSyncGroupId) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSyncGroupId))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSyncGroupId))
        {
          if (m_uiSyncGroupId != tmp.m_uiSyncGroupId)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bProcAmp) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bProcAmp))
        {
          return false;
        }

        // The processing amplifier block counts toward equality here, though GetHashCode never
        // folds it in. Equal values still hash alike, because omitting a field only makes more
        // unequal values share a hash.
        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bProcAmp))
        {
          if (m_oProcAmp != tmp.m_oProcAmp)
          {
            return false;
          }
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bColorKey) !=
            (tmp.m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bColorKey))
        {
          return false;
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bColorKey))
        {
          if (m_oColorKeyParam != tmp.m_oColorKeyParam)
          {
            return false;
          }
        }
        return true;
      }

      public override int GetHashCode()
      {
        // Twelve fields are folded in after the mask, in declaration order, each adding 0 when its
        // flag is clear. The mask seed means the same field data under different masks usually
        // hashes differently.
        int t_hashcode = m_uiActiveParams.GetHashCode();

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSrcRect)
            ? m_oSrcRect.GetHashCode() : 0);
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bDstRect)
            ? m_oDstRect.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bClipRect)
            ? m_oClipRect.GetHashCode() : 0);
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bScaleType)
            ? m_eScaleType.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFpsDivisor)
            ? m_uiFpsDivisor.GetHashCode() : 0);
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bTransparency)
            ? m_uiTransparency.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bPivot)
            ? m_ePivot.GetHashCode() : 0);
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFlip)
            ? m_eFlip.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bH264Encoding)
            ? m_oH264Encoding.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bZOrder)
            ? m_uiZOrder.GetHashCode() : 0);
        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSyncGroupId)
            ? m_uiSyncGroupId.GetHashCode() : 0);

        t_hashcode = ((t_hashcode << 2) | (t_hashcode >> 30)) + ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bColorKey)
            ? m_oColorKeyParam.GetHashCode() : 0);

        return t_hashcode;
      }

      /// <summary>
      /// Parts are listed in a fixed order and joined with ", " after the first. A clear mask
      /// yields an empty string.
      /// </summary>
      public override string ToString()
      {
        string buffer = string.Empty;

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSrcRect))
        {
          buffer += "Source rect = [" + m_oSrcRect.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bDstRect))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Dest rect = [" + m_oDstRect.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bClipRect))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Clip rect = [" + m_oClipRect.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bScaleType))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Scaling type = " + m_eScaleType.ToString();
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFpsDivisor))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "FPS Divisor = " + m_uiFpsDivisor.ToString();
        }

        // m_bSrcTransparency has no field of its own, so setting it only adds a fixed phrase; the
        // numeric transparency value is printed separately under m_bTransparency.
        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSrcTransparency))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Use source transparency";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bTransparency))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Transparency = " + m_uiTransparency.ToString();
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bPivot))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Pivot = " + m_ePivot.ToString();
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bFlip))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Flip = " + m_eFlip.ToString();
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bH264Encoding))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "H264 Encoding = [" + m_oH264Encoding.ToString() + "]";
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bZOrder))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Z Order = " + m_uiZOrder.ToString();
        }

        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bSyncGroupId))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Sync group = " + m_uiSyncGroupId.ToString();
        }

        // The color key text comes from Xmsl_ColorKeyParam.ToString, so it nests both keys and
        // both operations inline without extra brackets.
        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bColorKey))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "Color key = " + m_oColorKeyParam.ToString();
        }

        // Like source transparency, m_bNoTransitOutOnDisconnect is a flag with no field, so it is
        // reported only as a phrase.
        if ((m_uiActiveParams).HasFlag(ModLinkVideoActiveParams.m_bNoTransitOutOnDisconnect))
        {
          if (buffer.Length > 0)
            buffer += ", ";
          buffer += "No transition on disconnect";
        }

        return buffer;
      }
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct Xmsl_EngineLoad
    {
      /// <summary>
      /// Five 32-bit load values in sequential order. Only the equality operators are shown here;
      /// they box both values and defer to Equals.
      /// </summary>
      public uint m_uiVpe;
      public uint m_uiVpc;
      public uint m_uiCe;
      public uint m_uiVc;
      public uint m_uiGpu;

      /// <summary>
      /// == defers to Equals, and != negates ==, so the two operators cannot disagree.
      /// </summary>
      public static bool operator ==(Xmsl_EngineLoad value1, Xmsl_EngineLoad value2)
      {
        return value1.Equals(value2);
      }

      public static bool operator !=(Xmsl_EngineLoad value1, Xmsl_EngineLoad value2)
      {
        return !(value1 == value2);
      }
    }
  }
}
