/*
 * Wraps a native drawing source module. The constructor seeds its parameter block, Create
 * registers the module against the session's native handle, and the draw, flush and measure
 * methods then pass the handle that Create stored to native calls. Every native return code goes
 * to ThrowJalriTiaExceptionIfFailed. When the session is stubbed, the native calls are skipped, so
 * drawing does nothing and GetTextSize gives zeroed results. Most methods time themselves with a
 * Stopwatch and write begin and end lines to the debug log only when XSession.EnableTimingLogging
 * is on; DrawRegionCopy and GetPictureFileDimension are not timed.
 */
using System;
using System.Diagnostics;
using System.IO;

using log4net;

using ValvoRo.Utils;
using ValvoRo.JalriTia;

using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Device.QUALETRO.Native;

using ValvoRo.Device.QUALETRO.JalriTia.Interfaces;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// A drawing module whose native parameter block is Xmsl_DrawingParam; the base type supplies
    /// the Parameters field, the handle and the stub flag used below.
    /// </summary>
    internal class XDrawing : XModuleBase<NativeMethods.Xmsl_DrawingParam>, IXDrawing
    {
        #region Fields

        /// <summary>
        /// The logger is named after the declaring type, which reflection resolves to XDrawing.
        /// </summary>
        static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));

        #endregion
            
        #region -- Constructors --

        public XDrawing(IXSession session) : base(session)
        {
            // Replaces the whole parameter block, so only a frame size of 1 by 1 and a frame rate
            // of 60 over 1 are set here. Other fields keep their default values unless a caller
            // changes them before Create.
            Parameters = new NativeMethods.Xmsl_DrawingParam()
            {
                m_oFrameSize = new NativeMethods.Xmsl_Size(1, 1),
                m_oFrameRate = new NativeMethods.Xmsl_FrameRate()
                {
                    m_uiNumerator = 60, m_uiDenominator = 1
                }
            };
        }

        #endregion

        #region -- Operations --

           /// <summary>
        /// Gets the picture dimension from a picture file
        /// </summary>
        /// <param name="filePath">The name and path of the file to get the picture dimension from</param>
        /// <param name="pictureSize">OUTPUT: The picture dimension result</param>
        public void GetPictureFileDimension(string filePath, out NativeMethods.Xmsl_Size pictureSize)
        {
            // Starts as FailBadParameter, so a missing file skips the native call and still
            // reaches the check below with a failing code.
            LowLevelReturnCode lowLevelRC = LowLevelReturnCode.FailBadParameter;
            NativeMethods.Xmsl_Size temp = new NativeMethods.Xmsl_Size();
            // Only a file that exists is handed to Xmsl_GetPictureFileSize. No module handle is
            // passed, and IsSessionStubbed is not consulted here.
            if (File.Exists(filePath))
            {
                lowLevelRC = NativeMethods.Xmsl_GetPictureFileSize(filePath, out temp);
            }
            // The out value is assigned before the check runs, so for a missing file it is the
            // zeroed Xmsl_Size.
            pictureSize = temp;
            lowLevelRC.ThrowJalriTiaExceptionIfFailed();
        }

        public override void Create()
        {
            // The type tag is written just before creation, so any other Parameters fields a
            // caller set after construction are kept.
            Parameters.m_oParamHdr.m_eType = NativeMethods.Xmsl_ModuleType.Src_Drawing;

            // The Stopwatch stays null unless timing logging is on; the finally block uses that
            // null to decide whether to log an end line.
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XDrawing.Create | Begins...");
                watch.Start();
            }

            try
            {
                // With a stubbed session no native module is created and handle is not set here.
                if (!IsSessionStubbed)
                {
                    // Xmsl_CreateModule fills handle, which every later draw call passes to native
                    // code. The outcome is logged before the code is checked, so failures are
                    // recorded too.
                    LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_CreateModule(Session.Handle, ref Parameters, out handle);
                    LogOutcomeOfCreateModule(lowLevelRC);
                    lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                }
            }
            finally
            {
                // Runs whether creation succeeded or threw, so each logged Begins line gets a
                // matching Ends line.
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XDrawing), "Create", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// A null sourceBounds selects the native overload that takes IntPtr.Zero in place of a
        /// source rectangle. destBounds and clipBounds are passed by reference straight through.
        /// </summary>
        public void DrawImageFromFile(string filePath, NativeMethods.Xmsl_Rect? sourceBounds, ref NativeMethods.Xmsl_Rect destBounds, ref NativeMethods.Xmsl_Rect clipBounds, NativeMethods.Xmsl_ScaleType scaling, bool useSourceTransparency)
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XDrawing.DrawImageFromFile | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    if (sourceBounds.HasValue)
                    {
                        // Nullable.Value returns a copy, which cannot be passed by ref, so it goes
                        // into a local first. Any change the native code makes to that local is
                        // not returned to the caller.
                        NativeMethods.Xmsl_Rect tempNullableSourceBounds = sourceBounds.Value;
                        LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DrawPictureFile(handle, filePath, ref tempNullableSourceBounds, ref destBounds, ref clipBounds, scaling, useSourceTransparency);
                        lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                    }
                    else
                    {
                        LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DrawPictureFile(handle, filePath, IntPtr.Zero, ref destBounds, ref clipBounds, scaling, useSourceTransparency);
                        lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                    }
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XDrawing), "DrawImageFromFile", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// The colour is passed with in, a read-only reference, while rect is passed by ref.
        /// </summary>
        public void DrawSolidRectangle(ref NativeMethods.Xmsl_Rect rect, in NativeMethods.Xmsl_ArgbPixel color)
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XDrawing.DrawSolidRectangle | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DrawSolidRectangle(handle, ref rect, in color);
                    lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XDrawing), "DrawSolidRectangle", watch.ElapsedTicks / 10000d));
                }
            }
        }

        public void DrawText(string text, uint fontHeightPixels, ref NativeMethods.Xmsl_Pos position, ref NativeMethods.Xmsl_ArgbPixel color, NativeMethods.Xmsl_Rect? clipRect, bool doTransparency)
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XDrawing.DrawText | Begins...");
                watch.Start();
            }

            try
            {
                // The full argument list is written to the debug log on every call, before the
                // stub check, so stubbed sessions log it too.
                Log.Debug(String.Format("Xmsl_DrawText(handle={0}, text={1}, fontHeightPixels={2}, ", handle, text, fontHeightPixels) +
                          String.Format("ref position={0}, ref color={1}, ref clipRect={2}, doTransparency={3})", position, color, clipRect, doTransparency) );
                if (!IsSessionStubbed)
                {
                    // With no clip rectangle, IntPtr.Zero goes in that argument. With a value, a
                    // local copy is passed by ref, as in DrawImageFromFile.
                    if (!clipRect.HasValue) // Null
                    {
                        LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DrawText(
                            handle, text, fontHeightPixels, ref position, ref color, IntPtr.Zero, doTransparency);
                        lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                    }
                    else // go with value
                    {
                        NativeMethods.Xmsl_Rect nativeType_ClipRect = clipRect.Value;
                        LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DrawText(handle, text, fontHeightPixels, ref position, ref color, ref nativeType_ClipRect, doTransparency);
                        lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                    }
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XDrawing), "DrawText", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// Passes the source rectangle and destination position by ref to Xmsl_DrawRegionCopy, with
        /// no timing log.
        /// </summary>
        public void DrawRegionCopy(ref NativeMethods.Xmsl_Rect sourceRect, ref NativeMethods.Xmsl_Pos destinationPosition)
        {
            if (!IsSessionStubbed)
            {
                LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_DrawRegionCopy(Handle, ref sourceRect, ref destinationPosition);
                lowLevelRC.ThrowJalriTiaExceptionIfFailed();
            }
        }

        /// <summary>
        /// Calls Xmsl_FlushDrawing on the module handle. In a stubbed session it only does the
        /// timing log.
        /// </summary>
        public void Flush()
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XDrawing.Flush | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_FlushDrawing(Handle);
                    lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XDrawing), "Flush", watch.ElapsedTicks / 10000d));
                }
            }
        }

        /// <summary>
        /// Calculates the width and height of given string of text at given font size (measured based on EM size).
        /// 
        /// When the font height in pixels (where EM size = what we feed to Xmsl_DrawText API) is valid such that it can successfully
        /// return the TextDimension (size, origin, and advance)
        /// 
        /// Example:
        /// If we feed text "A" into  	      ->	Xmsl_GetTextSize(ctx, "A", "fontHeight=32"),
        /// You get these return information: ->	m_oSize.m_uiWidth=20,  m_oSize.m_uiHeight=33
        /// 	                                    m_oOrigin.m_iXPos=5,   m_oOriginm.m_iYPos=29
        ///                                      m_oAdvance.m_iXPos=22, m_oAdvance.iYPos=0
        /// </summary>
        /// <param name="text">Text string to be measured.</param>
        /// <param name="fontHeightPixels">Font height in pixels (EM size).</param>
        /// <param name="size">OUTPUT: Width and height of given string.</param>
        /// <param name="origin">OUTPUT: X Position and Y Position in pixel relative to initial X Y position (0,0) to start drawing text.</param>
        /// <param name="advance">OUTPUT: X position and Y position in pixel that indicate how far X position and Y position should advance (relative to the previous origin position) after the text is drawn.</param>
        public void GetTextSize(string text, uint fontHeightPixels,
                                out NativeMethods.Xmsl_Size size, out NativeMethods.Xmsl_Pos origin, out NativeMethods.Xmsl_Pos advance)
        {
            Stopwatch watch = null;
            if (XSession.EnableTimingLogging)
            {
                watch = new Stopwatch();
                Log.Debug("[Timing] XDrawing.GetTextSize | Begins...");
                watch.Start();
            }

            try
            {
                if (!IsSessionStubbed)
                {
                    // The native call writes all three out values, and the return code is checked
                    // only after they are filled.
                    LowLevelReturnCode lowLevelRC = NativeMethods.Xmsl_GetTextSize(Handle, text, fontHeightPixels,
                                                                                    out size, out origin, out advance);
                    lowLevelRC.ThrowJalriTiaExceptionIfFailed();
                }
                else
                {
                    // Stubbed sessions get zero-initialised results, which keeps the out
                    // parameters assigned on this path. Callers then see width, height, origin and
                    // advance all as 0.
                    size = new NativeMethods.Xmsl_Size();
                    origin = new NativeMethods.Xmsl_Pos();
                    advance = new NativeMethods.Xmsl_Pos();
                }
            }
            finally
            {
                if (watch != null)
                {
                    watch.Stop();
                    Log.Debug(string.Format("[Timing] {0}.{1} | Ends in {2:N3}ms", nameof(XDrawing), "GetTextSize", watch.ElapsedTicks / 10000d));
                }
            }
        }
        #endregion
    }
}
