/*
 * Classifies each Xmsl_PixelFormat value by bit depth and by chroma layout through three extension
 * methods, each a switch that names every enum member in either a true or a false branch. Unknown
 * falls in the false branch of all three, while any number with no named member reaches the
 * default branch and throws. Because the lists are kept by hand, a format added to the enum must
 * be placed in all three switches, or calls with it will throw at run time.
 */
using System;

namespace ValvoRo.Device.QUALETRO.Native.Extensions
{
    public static class PixelFormatExtensions
    {
        /// <summary>
        /// Returns true for the eight 10-bit formats and false for Unknown and the eleven 8-bit
        /// ones; e.g. XmslPixFmt_YUV422_10_Full gives true and XmslPixFmt_ABGR_8 gives false.
        /// </summary>
        public static bool Is10bits(this NativeMethods.Xmsl_PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ARGB_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV400_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_10_2_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_RGB_10_3_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10_Full:
                    return true;

                // Unknown is -1, the same number as XmslPixFmt_Unknown, so this one label covers
                // both names; a second label for XmslPixFmt_Unknown would be a duplicate case and
                // would not compile.
                case NativeMethods.Xmsl_PixelFormat.Unknown:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ARGB_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV400_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8_2_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_8_1_Plane:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_AYUV444_8_1_Plane:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_RGB_8_3_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ABGR_8:
                    return false;

                default:
                    // Reached only for numbers with no named member, such as (Xmsl_PixelFormat)18;
                    // the message then shows the bare number, as in "Error! Unknown pixel format
                    // '18'.".
                    throw new Exception($"Error! Unknown pixel format '{pixelFormat}'.");
            }
        }

        /// <summary>
        /// True only for the five YUV 4:4:4 layouts, including AYUV444_8_1_Plane; RGB, ARGB and
        /// ABGR formats return false, so a false result does not mean the format is subsampled.
        /// </summary>
        public static bool Is444(this NativeMethods.Xmsl_PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8_2_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_10_2_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_AYUV444_8_1_Plane:
                    return true;

                case NativeMethods.Xmsl_PixelFormat.Unknown:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ARGB_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ARGB_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV400_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV400_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_8_1_Plane:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_RGB_8_3_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_RGB_10_3_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ABGR_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10_Full:
                    return false;

                default:
                    throw new Exception($"Error! Unknown pixel format '{pixelFormat}'.");
            }
        }

        /// <summary>
        /// True for the 8-bit and 10-bit 4:2:2 formats, including YUV422_8_1_Plane and
        /// YUV422_10_Full; Is422 and Is10bits are independent, so YUV422_10_Full is true for both.
        /// </summary>
        public static bool Is422(this NativeMethods.Xmsl_PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_8_1_Plane:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10_Full:
                    return true;

                case NativeMethods.Xmsl_PixelFormat.Unknown:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ARGB_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ARGB_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV400_8:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV400_10:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8_2_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_10_2_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_AYUV444_8_1_Plane:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_RGB_8_3_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_RGB_10_3_Planes:
                case NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ABGR_8:
                    return false;

                default:
                    throw new Exception($"Error! Unknown pixel format '{pixelFormat}'.");
            }
        }
    }
}
