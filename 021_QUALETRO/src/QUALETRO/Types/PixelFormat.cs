using System.Runtime.Serialization;

namespace QUALETRO.Types
{
  [DataContract]
  public enum PixelFormat
  {
    /// <summary>
    /// Unknown is excluded from serialization and scores 0 in GetPixelFormatScore, so it never
    /// counts as sub-optimal against a known format.
    /// </summary>
    [EnumMember(Value = "Unknown"), IgnoreDataMember]
    Unknown = 0,

    [EnumMember(Value = "8-bit Grayscale")]
    YUV400_8bits = 1,

    [EnumMember(Value = "10-bit Grayscale")]
    YUV400_10bits = 2,

    [EnumMember(Value = "8-bit YUV 4:2:0")]
    YUV420_8bits = 3,

    [EnumMember(Value = "10-bit YUV 4:2:0")]
    YUV420_10bits = 4,

    [EnumMember(Value = "8-bit YUV 4:2:2")]
    YUV422_8bits = 5,

    [EnumMember(Value = "8-bit YUV 4:4:4")]
    YUV444_8bits = 6
  }

  public static class PixelFormatExtensions
  {
    /// <summary>
    /// Used to determine whether a pixel format is sub-optimal for a given a reference format.
    /// For example, for 4K over HDBaseT (&lt; 2.0 Gbps), 4K420(8-bit) should be used instead of 444(8-bit).
    /// </summary>
    /// <param name="format">Pixel Format to check for exceeding the referenced one.</param>
    /// <param name="referenceFormat">Reference Pixel Format</param>
    /// <returns>Returns true if the format scores higher than the referenced one, otherwise false.</returns>
    public static bool IsPixelFormatSubOptimal(this PixelFormat format, PixelFormat referenceFormat)
    {
      var referenceFormatScore = GetPixelFormatScore(referenceFormat); 
      var formatScore = GetPixelFormatScore(format); 
      // A format is sub-optimal when it scores strictly higher than the reference. For example,
      // YUV444_8bits (10752) against YUV420_8bits (9216) gives true.
      return referenceFormatScore < formatScore;
    }

    /// <summary>
    /// The sampling rank fills the high byte (rank × 0x100). Bit depth is ORed into the low bits
    /// and only breaks ties within a rank. For example, YUV420_10bits = 0x100 × 36 | 1 = 9217, and
    /// YUV420_8bits = 9216.
    /// </summary>
    private static int GetPixelFormatScore(PixelFormat format)
    {
      const int resolutionScore = 0x0100;
      const int bitDepthScore = 0x0001;
      var resultScore = 0;
      var bitDepth = 0;
      
      switch(format)
      {
        case PixelFormat.YUV400_8bits:
          resultScore = resolutionScore * 32;
          bitDepth = 0;
          break;
        case PixelFormat.YUV400_10bits:
          resultScore = resolutionScore * 32;
          bitDepth = 1;
          break;
        case PixelFormat.YUV420_8bits:
          resultScore = resolutionScore * 36;
          bitDepth = 0;
          break;
        case PixelFormat.YUV420_10bits:
          resultScore = resolutionScore * 36;
          bitDepth = 1;
          break;
        case PixelFormat.YUV422_8bits:
          resultScore = resolutionScore * 37;
          bitDepth = 0;
          break;
        case PixelFormat.YUV444_8bits:
          resultScore = resolutionScore * 42;
          bitDepth = 0;
          break;
      }

      // OR works like addition here because the rank term never uses the low byte. Unlisted
      // formats, including Unknown, stay at 0.
      resultScore = resultScore | (bitDepth * bitDepthScore);      
      return resultScore;
    }
  }
}
