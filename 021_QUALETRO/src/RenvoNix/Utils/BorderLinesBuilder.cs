/*
 * Splits the outline of a rectangle into four filled bars of a set thickness, then clips each bar
 * to a given rectangle. Bars that clip to nothing are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using QUALETRO.Types;

namespace RenvoNix.Utils
{
    public class BorderLinesBuilder
    {
        readonly RectangleDouble border;
        readonly double thickness;

        public BorderLinesBuilder(RectangleDouble border, double thickness)
        {
            this.border = border;
            this.thickness = thickness;
        }

        /// <summary>
        /// The top and bottom bars span the full width, while the side bars fit between them, so
        /// the corners are not covered twice. For example, border edges Left 0, Right 100, Top 0,
        /// Bottom 50 with thickness 2 give a top bar over y 0 to 2, a bottom bar over y 48 to 50,
        /// and side bars over x 0 to 2 and x 98 to 100, both between y 2 and 48. A null border
        /// yields no bars.
        /// </summary>
        IEnumerable<RectangleDouble> RectangleLines
        {
            get
            {
                if (border != null)
                {
                    yield return new RectangleDouble
                    {
                        Left = border.Left,
                        Right = border.Right,
                        Top = border.Top,
                        Bottom = border.Top + thickness,
                    };
                    yield return new RectangleDouble
                    {
                        Left = border.Left,
                        Right = border.Right,
                        Top = border.Bottom - thickness,
                        Bottom = border.Bottom,
                    };
                    yield return new RectangleDouble
                    {
                        Left = border.Left,
                        Right = border.Left + thickness,
                        Top = border.Top + thickness,
                        Bottom = border.Bottom - thickness,
                    };
                    yield return new RectangleDouble
                    {
                        Left = border.Right - thickness,
                        Right = border.Right,
                        Top = border.Top + thickness,
                        Bottom = border.Bottom - thickness,
                    };
                }
            }
        }

        /// <summary>
        /// The query is lazy: the bars are built and intersected only when the result is
        /// enumerated. Intersections that are null or empty are filtered out.
        /// </summary>
        public IEnumerable<RectangleDouble> ComputeLines(RectangleDouble clipRect)
        {
            return RectangleLines
                .Select(p => p.Intersect(clipRect))
                .Where(p => p != null)
                .Where(p => !p.IsEmpty);
        }
    }
}
