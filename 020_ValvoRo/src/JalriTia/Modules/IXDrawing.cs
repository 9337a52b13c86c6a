using ValvoRo.Device.QUALETRO.Native;

namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// A source that draws pictures, text and rectangles into its frame; Flush sends what was drawn.
    /// </summary>
    public interface IXDrawing : IXStartable, IXPausable, IXVideoModule, IXSourceNode, IXVideoFrameInformable
    {
        ref NativeMethods.Xmsl_DrawingParam Parameters { get; }

        void GetPictureFileDimension(string filePath, out NativeMethods.Xmsl_Size pictureSize);

        void DrawImageFromFile(string filePath, NativeMethods.Xmsl_Rect? sourceBounds, ref NativeMethods.Xmsl_Rect destBounds, ref NativeMethods.Xmsl_Rect clipBounds, NativeMethods.Xmsl_ScaleType scaling, bool useSourceTransparency);

        void DrawSolidRectangle(ref NativeMethods.Xmsl_Rect rect, in NativeMethods.Xmsl_ArgbPixel color);

        void DrawText(string text, uint fontHeightPixels, ref NativeMethods.Xmsl_Pos position, ref NativeMethods.Xmsl_ArgbPixel color, NativeMethods.Xmsl_Rect? clipRect = null, bool doTransparency = false);

        void DrawRegionCopy(ref NativeMethods.Xmsl_Rect sourceRect, ref NativeMethods.Xmsl_Pos destinationPosition);

        void Flush();

        void GetTextSize(string text, uint fontHeightPixels, out NativeMethods.Xmsl_Size size, out NativeMethods.Xmsl_Pos origin, out NativeMethods.Xmsl_Pos advance);
    }
}
