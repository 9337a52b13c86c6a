/*
 * Builds a drawing module that shows a row of picture items as a board. Each item's source images
 * are kept in a cache area of the same drawing surface, below the visible board, and each update
 * copies the selected image of every item into the board. Initialize must run first: it creates or
 * reuses the drawing and a video link to the destination module. SetDwgItems, which requires both,
 * then lays out the items, clears the surface and loads their images into the cache. UpdateDrawing
 * then redraws the board and connects or disconnects the link according to its flag, and Destroy
 * or Dispose releases the link and the drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public class DwgBoard : IDisposable
    {
        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);

        /// <summary>
        /// One board slot that owns a list of image resources, a computed rectangle and the name of
        /// the image currently shown. It expects this call order: Initialize, Reposition,
        /// PrepareCacheData, LoadCacheData, then DrawItem on each update.
        /// </summary>
        public class DwgItem
        {
            public string Name { get; set; }
            /// <summary>
            /// Resource names read from the "Resources/" path; Initialize turns each into one cache
            /// entry, keeping this order.
            /// </summary>
            public List<string> ImageCacheFilenames { get; set; } = new();
            public bool Border { get; set; }
            /// <summary>
            /// Selects the cache entry that DrawItem copies; null or a name absent from
            /// ImageCacheFilenames means nothing is drawn for this item.
            /// </summary>
            public string? ImageFileName { get; set; }
            /// <summary>
            /// Reposition sets the size, including 2 extra pixels per dimension when Border is set,
            /// and DwgBoard.RepositionItems then sets the position relative to the board frame.
            /// </summary>
            public ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Rect Position { get; set; }
            /// <summary>
            /// Optional rectangle that DrawItem intersects with BorderlessRect to limit the copied
            /// area, in the same coordinates as Position.
            /// </summary>
            public ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Rect? Clipping { get; set; }

            public delegate void UpdateDwgHandler(DwgItem dwg);
            /// <summary>
            /// Called by DwgBoard.UpdateDrawing before anything is drawn, so the owner can change
            /// ImageFileName or other properties on each update.
            /// </summary>
            public UpdateDwgHandler? UpdateItem { get; set; }

            /// <summary>
            /// One cached image: its resource name and its rectangle in the cache area. Reposition
            /// sets the size and PrepareCacheData sets the position.
            /// </summary>
            private class CachedData
            {
                public string Name { get; set; } = string.Empty;
                public NativeMethods.Xmsl_Rect Position { get; set; }
            }

            /// <summary>
            /// With Union the item encloses all of its images, so switching images keeps the layout
            /// stable; with Current only the image named by ImageFileName at reposition time
            /// counts.
            /// </summary>
            public enum DwgStyle
            {
                Union,
                Current
            }

            /// <summary>
            /// FileBased keeps each picture's own pixel size, while Relative scales it uniformly to
            /// fit RelativeSize fractions of the drawing frame.
            /// </summary>
            public enum DwgSize
            {
                FileBased,
                Relative,
            }

            public DwgStyle DrawStyle { get; set; }
            public DwgSize DrawSize { get; set; }
            public global::QUALETRO.Types.SizeDouble RelativeSize { get; set; }

            private List<CachedData> cachedDatas = new();

            /// <summary>
            /// Position shrunk by one pixel on each side when Border is set, so position (10,20)
            /// with size 50x30 gives (11,21) with size 48x28; it equals Position otherwise.
            /// </summary>
            public NativeMethods.Xmsl_Rect BorderlessRect => new()
            {
                m_oPos = new(Position.m_oPos.m_iX + (Border ? 1 : 0), Position.m_oPos.m_iY + (Border ? 1 : 0)),
                m_oSize = new((uint) ((int) Position.m_oSize.m_uiWidth - (Border ? 2 : 0)), Position.m_oSize.m_uiHeight - (uint) (Border ? 2 : 0))
            };

            /// <summary>
            /// Rebuilds the cache entries from ImageCacheFilenames and discards earlier sizes and
            /// positions; the drawing argument is not used here.
            /// </summary>
            public void Initialize(IXDrawing drawing)
            {
                cachedDatas.Clear();
                foreach (var itemName in ImageCacheFilenames)
                {
                    cachedDatas.Add(new CachedData() { Name = itemName });
                }
            }

            /// <summary>
            /// Measures the item by uniting the rectangles of the selected entries, all placed at
            /// the origin, starting from a default rectangle.
            /// </summary>
            public void Reposition(IXDrawing drawing)
            {
                // Leaves Position unchanged when the drawing module does not exist.
                if (!drawing.Exists)
                {
                    return;
                }

                NativeMethods.Xmsl_Rect final = default;

                foreach (var entry in cachedDatas)
                {
                    string cachedName = entry.Name;
                    string resPath = "Resources/" + cachedName;
                    drawing.GetPictureFileDimension(resPath, out var dim);

                    switch (DrawSize)
                    {
                        case DwgSize.FileBased:
                            // Resets the entry to the origin with the picture's native size;
                            // PrepareCacheData assigns its cache position later.
                            entry.Position = new() { m_oSize = dim };
                            break;
                        case DwgSize.Relative:
                            {
                                // For example, RelativeSize 0.5x0.5, a 1920x1080 frame and an
                                // 800x600 picture give ratio1 960/800 = 1.2 and ratio2 540/600 =
                                // 0.9, so the minimum 0.9 yields 720x540, which keeps the aspect
                                // ratio and respects both limits.
                                double ratio1 = RelativeSize.Width * drawing.Parameters.m_oFrameSize.m_uiWidth / dim.m_uiWidth;
                                double ratio2 = RelativeSize.Height * drawing.Parameters.m_oFrameSize.m_uiHeight / dim.m_uiHeight;
                                double minRatio = Math.Min(ratio1, ratio2);
                                entry.Position = new()
                                {
                                    m_oSize = new() { m_uiWidth = (uint) (dim.m_uiWidth * minRatio), m_uiHeight = (uint) (dim.m_uiHeight * minRatio) }
                                };
                            }
                            break;
                    }

                    var position = entry.Position;

                    switch (DrawStyle)
                    {
                        case DwgStyle.Union:
                            final = final.Union(position);
                            break;
                        // Entries other than the current image add nothing, so the size comes from
                        // one image at most.
                        case DwgStyle.Current:
                            if (ImageFileName == cachedName)
                            {
                                final = final.Union(position);
                            }
                            break;
                        default:
                            throw new Exception("Unknown draw style");
                    }
                }

                // borders ?
                if (Border)
                {
                    // Adds one pixel on each side for the border outline, which BorderlessRect
                    // removes again.
                    final.m_oSize = new(final.m_oSize.m_uiWidth + 2, final.m_oSize.m_uiHeight + 2);
                }

                // The position part of this rectangle is overwritten afterwards by
                // DwgBoard.RepositionItems.
                Position = final;
            }

            /// <summary>
            /// Item coordinates are relative to the board, so every destination is shifted by
            /// frame.m_oPos.
            /// </summary>
            public void DrawItem(NativeMethods.Xmsl_Rect frame, IXDrawing drawing)
            {
                // Without a matching cache entry nothing is drawn, not even the border.
                var srcCached = ImageFileName != null ? cachedDatas.Find((p) => p.Name == ImageFileName) : null;
                if (srcCached != null)
                {
                    // Fills the whole item white, then the inner borderless area black, which
                    // leaves a one-pixel white outline.
                    if (Border)
                    {
                        var border = BorderlessRect;
                        border.m_oPos += frame.m_oPos;

                        var position = Position;
                        position.m_oPos += frame.m_oPos;

                        var white = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 255, Red = 255, Green = 255, Blue = 255 };

                        drawing.DrawSolidRectangle(ref position, in white);

                        var black_4b = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 255 };
                        drawing.DrawSolidRectangle(ref border, in black_4b);
                    }

                    {
                        // The copy size is the smaller of the target region and the cached image
                        // in each dimension. A smaller image is copied at its own size to the
                        // region's top-left, and a larger one is cropped.
                        var clippedRegion = Clipping.HasValue ? BorderlessRect.Intersect(Clipping.Value) : BorderlessRect;

                        // The source is the image's place in the cache area, set by
                        // PrepareCacheData and filled by LoadCacheData.
                        var copyPlace = new NativeMethods.Xmsl_Rect
                        {
                            m_oPos = srcCached.Position.m_oPos,
                            m_oSize = new(Math.Min(clippedRegion.m_oSize.m_uiWidth, srcCached.Position.m_oSize.m_uiWidth), Math.Min(clippedRegion.m_oSize.m_uiHeight, srcCached.Position.m_oSize.m_uiHeight))
                        };

                        var copyDst = frame.m_oPos + clippedRegion.m_oPos;

                        drawing.DrawRegionCopy(ref copyPlace, ref copyDst);

                    }
                }
            }

            /// <summary>
            /// Places this item's cached images left to right on a new row, starting just below
            /// everything already in the cache. Rows wrap at the drawable frame's right edge, and
            /// cache grows to enclose every placed image, so each following item starts lower.
            /// </summary>
            public void PrepareCacheData(NativeMethods.Xmsl_Rect drawableFrame, ref NativeMethods.Xmsl_Rect cache)
            {
                // Right edge of the frame, computed as long from the signed x and the unsigned
                // width.
                var limit = (long) drawableFrame.m_oPos.m_iX + drawableFrame.m_oSize.m_uiWidth;
                var origin = new NativeMethods.Xmsl_Pos(cache.m_oPos.m_iX, cache.m_oPos.m_iY + (int) cache.m_oSize.m_uiHeight);

                foreach (var cd in cachedDatas)
                {
                    var p = cd.Position;
                    var rightPos = origin.m_iX + (int) p.m_oSize.m_uiWidth;
                    // For example, with a limit of 400, origin x 300 and width 150, the sum 450 is
                    // at least 400, so the image moves to x 0 on a new row below the cache. An
                    // image wider than the limit still lands at x 0.
                    if (rightPos >= limit)
                    {
                        origin.m_iX = 0;
                        origin.m_iY = cache.m_oPos.m_iY + (int) cache.m_oSize.m_uiHeight;
                        rightPos = origin.m_iX + (int) p.m_oSize.m_uiWidth;
                    }

                    p = cd.Position;
                    p.m_oPos = new(origin.m_iX, origin.m_iY);
                    cd.Position = p;

                    // Growing cache here makes the next wrapped row and the next item begin below
                    // these images.
                    cache = cache.Union(p);

                    Log.Debug(string.Format("Cache position: {0}: {1}", cd.Name, cd.Position));
                    origin.m_iX += (int) p.m_oSize.m_uiWidth;
                }
            }

            /// <summary>
            /// Draws each picture from its resource file into its cache rectangle, fit-scaled and
            /// with source transparency. It needs PrepareCacheData to have set those rectangles.
            /// </summary>
            public void LoadCacheData(IXDrawing drawing)
            {
                foreach (var cd in cachedDatas)
                {
                    string resPath = "Resources/" + cd.Name;
                    var position = cd.Position;
                    drawing.DrawImageFromFile(resPath,
                        sourceBounds: default,
                        destBounds: ref position,
                        clipBounds: ref position,
                        scaling: NativeMethods.Xmsl_ScaleType.XmslScType_Fit, useSourceTransparency: true);
                }
            }

        }

        /// <summary>
        /// The constructor accepts a null session, in which case Initialize throws.
        /// </summary>
        public DwgBoard(IXSession xsession)
        {
            XSession = xsession;
        }

        public IXSession? XSession { get; }
        public IXDrawing? Drawing { get; private set; }

        /// <summary>
        /// Board rectangle in drawing coordinates, computed by RepositionItems and applied as the
        /// link's clip rectangle in UpdateDrawing.
        /// </summary>
        NativeMethods.Xmsl_Rect frame;
        /// <summary>
        /// Area below the board that holds every item's source images; it grows as items are
        /// placed.
        /// </summary>
        NativeMethods.Xmsl_Rect cache;
        /// <summary>
        /// Size of the whole drawing surface passed to Initialize.
        /// </summary>
        public NativeMethods.Xmsl_Size FrameSize { get; private set; }


        /// <summary>
        /// Set by SetDwgItems, which must run before UpdateDrawing or RepositionItems use it.
        /// </summary>
        List<DwgItem> items;

        /// <summary>
        /// The link, whose source is the drawing, is disposed before the drawing.
        /// </summary>
        public void Destroy()
        {
            videoLink?.Dispose();
            videoLink = null;
            Drawing?.Dispose();
            Drawing = null;
        }

        #region IDisposable Support
        private bool disposedValue = false; // Pour détecter les appels redondants


        ~DwgBoard()
        {
            Dispose(false);
        }

        // Ce code est ajouté pour implémenter correctement le calcul Dispose.
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Reuses the existing drawing when its parameters equal the new ones. Recreating it also
        /// drops the link, which is then rebuilt with the new drawing as source.
        /// </summary>
        public void Initialize(NativeMethods.Xmsl_Size frameSize, string modName, IXVideoModule dstModule, uint dstPortIndex, uint zOrder)
        {
            if (XSession == null)
            {
                throw new Exception("null XSession!");
            }

            FrameSize = frameSize;
            var dp = new NativeMethods.Xmsl_DrawingParam
            {
                m_oParamHdr = new NativeMethods.Xmsl_ModuleParamHdr { m_eType = NativeMethods.Xmsl_ModuleType.Src_Drawing },
                m_oFrameRate = RenvoNix.Device.QUALETRO.IO.LocalOutput.LocalDisplayOutput.GetDefaultDwgFrameRate(),
                m_oFrameSize = frameSize,
            };

            if (Drawing == null || !Drawing.Parameters.Equals(dp))
            {
                videoLink?.Dispose();
                videoLink = null;
                Drawing?.Dispose();
                Drawing = null;
                Drawing = XSession.Create<IXDrawing, NativeMethods.Xmsl_DrawingParam>(dp, modName);
            }

            // Enables the clip rectangle, transparency and z-order on the link; UpdateDrawing
            // fills the clip rectangle later.
            var DefaultLinkParam = new NativeMethods.Xmsl_ModLinkVideoParam
            {
                m_oHdr = new NativeMethods.Xmsl_ModLinkParamHdr() { m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video },
                m_uiActiveParams =
                    NativeMethods.ModLinkVideoActiveParams.m_bClipRect |
                    NativeMethods.ModLinkVideoActiveParams.m_bTransparency |
                    NativeMethods.ModLinkVideoActiveParams.m_bZOrder,
                m_uiTransparency = 666,
                m_uiZOrder = zOrder,
            };

            // A reused link keeps its earlier source, destination and port index, so changing only
            // dstModule or dstPortIndex does not rewire it.
            if (videoLink == null || !videoLink.Parameters.Equals(DefaultLinkParam))
            {
                videoLink?.Dispose();
                videoLink = null;
                videoLink = XSession.CreateVideoLink(DefaultLinkParam);
                videoLink.Name = modName + "Link";
                videoLink.Source = Drawing;
                videoLink.Destination = dstModule;
                videoLink.DestinationPortIndex = dstPortIndex;
            }
        }

        /// <summary>
        /// Requires a session, a drawing and a link, all of which come from Initialize.
        /// </summary>
        public void SetDwgItems(List<DwgItem> itemsList)
        {
            if (XSession == null || Drawing == null || videoLink == null)
            {
                throw new Exception(string.Format("Bad parameters: XSession:{0}, Drawing:{1}, videoLink:{2}", XSession, Drawing, videoLink));
            }

            // Keeps the caller's list itself, not a copy.
            items = itemsList;
            foreach (var item in items)
            {
                item.Initialize(Drawing);
            }

            RepositionItems();
            Drawing.Start();

            // The cache starts empty at x 0 directly below the board frame, so cached images never
            // overlap the visible board.
            cache = new()
            {
                m_oPos = new(0, frame.m_oPos.m_iY + (int) frame.m_oSize.m_uiHeight),
            };

            // Clears the whole surface to opaque black before the cache is loaded.
            if (Drawing.Exists)
            {
                var black = new NativeMethods.Xmsl_ArgbPixel { Alpha = 255 };
                var rect = new NativeMethods.Xmsl_Rect { m_oSize = Drawing.Parameters.m_oFrameSize };
                Drawing.DrawSolidRectangle(ref rect, in black);
            }

            foreach (var item in items)
            {
                item.PrepareCacheData(frame, ref cache);
                item.LoadCacheData(Drawing);
            }
        }

        /// <summary>
        /// When enabled, runs each item's callback and redraws the board. In both cases it then
        /// brings the link's connection in line with the flag.
        /// </summary>
        public void UpdateDrawing(bool enable)
        {
            enabled = enable;

            if (enable)
            {
                foreach (var item in items)
                {
                    item.UpdateItem?.Invoke(item);
                }

                // A half-transparent black backdrop covers the whole board, and the item images
                // are drawn over it.
                var semiTransparentBlack = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 128 };
                Drawing.DrawSolidRectangle(ref frame, in semiTransparentBlack);

                // Backgrounding
                foreach (var item in items)
                {
                    if (item.ImageFileName != null)
                    {
                        item.DrawItem(frame, Drawing);
                    }
                }

                Drawing.Flush();

                {
                    // A changed frame is stored as the clip rectangle and a connected link is
                    // disconnected. UpdateConnection below then connects it again because enabled
                    // is true.
                    var newClippingRect = frame;
                    if (videoLink.Parameters.m_oClipRect != newClippingRect)
                    {
                        videoLink.Parameters.m_oClipRect = newClippingRect;
                        if (videoLink.IsConnected)
                        {
                            videoLink.Disconnect();
                        }

                    }
                }
            }

            UpdateConnection();
        }

        /// <summary>
        /// Lays items in a row with 8-pixel gaps. For widths 100 and 60 and heights 40 and 50, the
        /// frame is 8+100+8+60+8 = 184 wide and 50+16 = 66 high at (8,8), and the items sit at x 8
        /// and 116, with y (66-40)/2 = 13 and (66-50)/2 = 8.
        /// </summary>
        void RepositionItems()
        {
            NativeMethods.Xmsl_Rect final = new()
            {
                m_oPos = new(8, 8)
            };

            foreach (var item in items)
            {
                item.Reposition(Drawing);
                final.m_oSize.m_uiWidth += 8 + item.Position.m_oSize.m_uiWidth;
                final.m_oSize.m_uiHeight = Math.Max(final.m_oSize.m_uiHeight, item.Position.m_oSize.m_uiHeight);
            }

            final.m_oSize.m_uiWidth += 8;
            final.m_oSize.m_uiHeight += 16;

            Log.Debug(string.Format("Computed dwg board frame {0}", final));

            NativeMethods.Xmsl_Pos walker = default;
            foreach (var item in items)
            {
                walker.m_iX += 8;

                var position = item.Position;
                position.m_oPos.m_iX = walker.m_iX;
                position.m_oPos.m_iY = (int) (final.m_oSize.m_uiHeight - item.Position.m_oSize.m_uiHeight) / 2;
                item.Position = position;

                walker.m_iX += (int) item.Position.m_oSize.m_uiWidth;

                Log.Debug(string.Format("DWG: Name={0}, Position={1}", item.Name, item.Position));
            }

            frame = final;
        }

        /// <summary>
        /// Last flag passed to UpdateDrawing; UpdateConnection reads it.
        /// </summary>
        bool enabled = false;

        /// <summary>
        /// Created in Initialize; every member except Destroy dereferences it without a null check.
        /// </summary>
        IXVideoLink videoLink;

        public bool IsEnabled => enabled;

        /// <summary>
        /// Connects only when enabled, not yet connected and both endpoints have nonzero handles;
        /// otherwise an enabled link stays unconnected until a later call. When disabled, it
        /// disconnects a connected link.
        /// </summary>
        public void UpdateConnection()
        {
            if (enabled)
            {
                if (!videoLink.IsConnected && videoLink.Source.Handle != 0 && videoLink.Destination.Handle != 0)
                {
                    videoLink.Connect();
                    return;
                }
            }
            else
            {
                if (videoLink.IsConnected)
                {
                    videoLink.Disconnect();
                }
            }
        }

        /// <summary>
        /// Only the first call has any effect, and only an explicit Dispose runs Destroy; the
        /// finalizer path just marks the object disposed.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Destroy();
                }
                disposedValue = true;
            }
        }

    }
}
