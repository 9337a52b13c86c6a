/*
 * Converts a RectangleDouble to the native rectangle. The integer casts truncate toward zero, so a
 * Left of 10.7 becomes 10 and a Width of 99.9 becomes 99.
 */
using ValvoRo.Device.QUALETRO.Native;
using NativeMethods = ValvoRo.Device.QUALETRO.Native.NativeMethods;
using QUALETRO.Types;

namespace RenvoNix.Device.QUALETRO.Extensions
{
    public static class RectangleDoubleExtensions
    {
        public static NativeMethods.Xmsl_Rect ToXmslRect(this RectangleDouble rect)
        {
            return new NativeMethods.Xmsl_Rect
            {
                m_oPos = new NativeMethods.Xmsl_Pos((int)rect.Left, (int)rect.Top),
                m_oSize = new NativeMethods.Xmsl_Size((uint)rect.Width, (uint)rect.Height)
            };
        }
    }
}
