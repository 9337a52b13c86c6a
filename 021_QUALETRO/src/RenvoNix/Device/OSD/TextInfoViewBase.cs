/*
 * Base for OSD views that show lines of text, paged when they are taller than the frame. Redraw
 * sizes the drawing, 800 by 600 unless overridden, and rebuilds it when absent or when a
 * disconnected link and a size change are seen. It then lets the subclass refresh DrawElements,
 * fills the frame with BackgroundColor and makes two passes over the elements. The first pass lays
 * each element out below the previous one and yields the content height; the second draws each
 * element shifted up by the current page. Subclasses supply the elements, the link update and the
 * disconnection test.
 */
using Funq;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using RenvoNix.Device.OSD;
using System;
using System.Collections.Generic;
using System.Linq;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.OSD
{
    public abstract class TextInfoViewBase : OSDBaseDrawing, IView
    {
        #region Constructors
        /// <summary>
        /// Requires an IOSDContext in the container; the port index and name go to the base
        /// drawing.
        /// </summary>
        public TextInfoViewBase(Container container, uint portIndex, string name)
            : base(container, portIndex, name)
        {
            this.Context = container.Resolve<IOSDContext>();
        }
        #endregion
        #region Fields
        #endregion
        #region Properties
        protected IOSDContext Context { get; }
        /// <summary>
        /// Elements in top-to-bottom order; both passes of Redraw enumerate this list, so it must
        /// be non-null by then.
        /// </summary>
        protected List<DrawElement> DrawElements { get; set; }
        /// <summary>
        /// Page count from the last Redraw; CurPage is clamped there between 0 and NbPages.
        /// </summary>
        protected int NbPages { get; set; }
        protected int CurPage { get; set; }

        /// <summary>
        /// Colour that fills the whole frame before any text, on every Redraw.
        /// </summary>
        protected Xmsl_ArgbPixel BackgroundColor { get; set; }
        /// <summary>
        /// Overlay link settings: fit scaling with the destination rectangle and scale type active,
        /// and the highest Z order.
        /// </summary>
        protected override Xmsl_ModLinkVideoParam LinkVideoParameters
        {
            get
            {
                return new Xmsl_ModLinkVideoParam()
                {
                    m_oHdr = new Xmsl_ModLinkParamHdr()
                    {
                        m_eType = Xmsl_MediaType.XmslMediaType_Video,
                    },
                    m_uiActiveParams = ModLinkVideoActiveParams.m_bDstRect | ModLinkVideoActiveParams.m_bScaleType,
                    m_uiZOrder = uint.MaxValue, //draw it on top 
                    m_eScaleType = Xmsl_ScaleType.XmslScType_Fit,
                };
            }
        }
        /// <summary>
        /// Subclass test that, together with a size change, makes Redraw rebuild the drawing.
        /// </summary>
        protected abstract bool AnyVideoLinksDisconnected { get; }
        #endregion
        #region Methods

        public void Redraw()
        {
            var drawingSize = this.ResolveDrawingSize();
            var shouldResetDrawing = false;

            //When video changes resolution, we need to update clipping test etc.
            if (this.AnyVideoLinksDisconnected && this.Drawing != null && drawingSize != this.Drawing.Parameters.m_oFrameSize)
            {
                shouldResetDrawing = true;
            }

            // The steps after this dereference Drawing without a null check.
            if (this.Drawing == null || shouldResetDrawing)
            {
                this.InitializeDrawing(drawingSize);
            }

            // Elements are refreshed before both passes, so layout and drawing work on the same
            // list.
            this.UpdateDrawingElements();

            Xmsl_Rect fullRect = new Xmsl_Rect() { m_oSize = this.Drawing.Parameters.m_oFrameSize };
            Xmsl_ArgbPixel backgroundColor = this.BackgroundColor;
            this.Drawing.DrawSolidRectangle(ref fullRect, ref backgroundColor);

            // Layout pass with seed 0: stores each element's Rect and returns the lowest bottom
            // reached, the content height in pixels.
            var pageDrawSize = DrawIteration(PlacementAccum);

            // Ceiling of content height over frame height.
            this.NbPages = (pageDrawSize + (int)fullRect.m_oSize.m_uiHeight - 1) / (int)fullRect.m_oSize.m_uiHeight;
            // Example: 1300 pixels of content in a 600 frame gives (1300 + 599) / 600 = 3 pages,
            // exactly 1200 gives 2, and no content gives 0.
            this.CurPage = Math.Max(0, Math.Min(this.CurPage, this.NbPages));
            // Positive offset is subtracted in DrawAccum, moving elements up by a page per step.
            var verticalOffset = (int)fullRect.m_oSize.m_uiHeight * this.CurPage;

            // The seed is the page offset, and DrawAccum returns it unchanged, so every element
            // gets the same shift; on page 1 of a 600 frame an element at y 650 is drawn at 50.
            DrawIteration(DrawAccum, verticalOffset);

            this.Drawing.Flush();

            this.UpdateVideoLinks();


        }
        /// <summary>
        /// Hook for subclasses to rebuild DrawElements before layout; empty by default.
        /// </summary>
        protected virtual void UpdateDrawingElements()
        {
        }

        /// <summary>
        /// Hook for subclasses to update output links after the frame is flushed; empty by default.
        /// </summary>
        protected virtual void UpdateVideoLinks()
        {
        }

        /// <summary>
        /// Default drawing size of 800 by 600 when a subclass does not size from its outputs.
        /// </summary>
        protected virtual Xmsl_Size ResolveDrawingSize()
        {
            return new Xmsl_Size(800, 600);
        }

        /// <summary>
        /// Layout fold step: places elem with its top at the running bottom and returns the greater
        /// of that bottom and the element's new bottom.
        /// </summary>
        private int PlacementAccum(int accumBottom, DrawElement elem)
        {
            return Math.Max(accumBottom, this.Placement(accumBottom, elem).Bottom);
        }

        /// <summary>
        /// Drawing fold step: moves the element's rect up by offsetY and draws the text only when
        /// the moved rect overlaps the frame, clipped to the overlap, so elements on other pages
        /// are skipped; returns offsetY so it stays the accumulator.
        /// </summary>
        private int DrawAccum(int offsetY, DrawElement elem)
        {
            Xmsl_Rect rect = elem.Rect;
            rect.m_oPos.m_iY -= offsetY;
            Xmsl_Rect fullRect = new Xmsl_Rect() { m_oSize = this.Drawing.Parameters.m_oFrameSize };

            Xmsl_Rect intersect = rect.Intersect(fullRect);
            if (intersect.m_oSize.PixelCount > 0)
            {
                // FontSize is in thousandths of the frame height: 30 on a 600-high frame gives 18
                // pixels.
                var drawSize = (uint)(this.Drawing.Parameters.m_oFrameSize.m_uiHeight * (elem.FontSize / 1000.0));
                Xmsl_ArgbPixel fontColor = elem.FontColor;
                this.Drawing.GetTextSize(elem.Text, drawSize, out var _, out var subPosOffset, out var _);
                var posWithOffset = rect.m_oPos + subPosOffset;
                this.Drawing.DrawText(elem.Text,
                    drawSize,
                    ref posWithOffset,
                    ref fontColor,
                    intersect);
            }
            return offsetY;
        }

        /// <summary>
        /// Measures the text at its pixel size, adds Margin.Item3 to the width and Margin.Item4 to
        /// the height, and picks left from the alignment. The top is curTop plus Margin.Item2.
        /// Stores the rect on the element and returns that same element.
        /// </summary>
        private DrawElement Placement(int curTop, DrawElement element)
        {
            var drawSize = (uint)(Drawing.Parameters.m_oFrameSize.m_uiHeight * (element.FontSize / 1000.0));
            this.Drawing.GetTextSize(element.Text, drawSize, out Xmsl_Size size, out Xmsl_Pos _, out Xmsl_Pos sizeWithOffset);
            // Negative measured extents become 0 before the unsigned cast.
            uint width = (uint)Math.Max(0, sizeWithOffset.m_iX);
            uint height = (uint)Math.Max(0, sizeWithOffset.m_iY);

            //Adding margin to the rect size
            width += (uint)element.Margin.Item3;
            height += (uint)element.Margin.Item4;

            var left = 0;

            switch (element.HorizontalAlignement)
            {
                // Only left alignment uses Margin.Item1; with an 800-wide frame and width 200,
                // left is 10 with the default margin, right gives 600 and centre gives 300.
                case HorizontalAlignement.Left:
                    left = element.Margin.Item1;
                    break;
                case HorizontalAlignement.Right:
                    left = (int)(this.Drawing.Parameters.m_oFrameSize.m_uiWidth - width); //margin right = 0
                    break;
                case HorizontalAlignement.Center:
                    left = (int)(this.Drawing.Parameters.m_oFrameSize.m_uiWidth - width) / 2;
                    break;
            }
            element.Rect = new Xmsl_Rect()
            {
                m_oPos = new Xmsl_Pos(left, (element.Margin.Item2 + curTop)),
                m_oSize = new Xmsl_Size(width, height),
            };

            return element;
        }

        /// <summary>
        /// Folds DrawElements with func from seed; Redraw uses it for both the layout and the
        /// drawing pass.
        /// </summary>
        private int DrawIteration(Func<int, DrawElement, int> func, int seed = 0)
        {
            return this.DrawElements.Aggregate(seed, func);
        }
        #endregion

        #region Embeded Types
        /// <summary>
        /// One line of text; FontSize is in thousandths of frame height, Margin items are left,
        /// top, extra width and extra height as Placement uses them, and Rect is set by the layout
        /// pass.
        /// </summary>
        public class DrawElement
        {
            public int FontSize { get; set; } = 30;
            public (int, int, int, int) Margin { get; set; } = (10, 0, 0, 0);
            public Xmsl_ArgbPixel FontColor { get; set; } = new Xmsl_ArgbPixel() { Alpha = 255, Red = 192, Green = 192, Blue = 192 };
            public Xmsl_Rect Rect { get; set; }
            public HorizontalAlignement HorizontalAlignement { get; set; }
            public string Text { get; set; }

            //When calculated
            public int Bottom => this.Rect.m_oPos.m_iY + (int)this.Rect.m_oSize.m_uiHeight;
        }

        public enum HorizontalAlignement
        {
            Left,
            Right,
            Center
        }
        #endregion
    }
}
