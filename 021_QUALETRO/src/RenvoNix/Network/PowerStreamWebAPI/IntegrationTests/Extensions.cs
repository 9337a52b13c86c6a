/*
 * Test helpers for running against the self-hosted web API. SetupDrawingScenario resolves the
 * device context and session from the host. If both fit, it builds a drawing module and paints two
 * nested solid rectangles on a 1920x1080 frame, then flushes and starts it. Assert checks a
 * response against the response types the request declares through IReturn<T>.
 */
using System;
using System.Linq;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using RenvoNix.Device;
using RenvoNix.Device.QUALETRO;
using ServiceStack;
using Xunit;

namespace RenvoNix.Network.PowerStreamWebAPI.IntegrationTests
{
    public static class Extensions
    {
        /// <summary>
        /// Same scenario as the unit-test helper. A null return means this is not an QUALETRO device or
        /// there is no session.
        /// </summary>
        public static IXModule SetupDrawingScenario(PowerStreamWebAPISelfHost appHost) 
        {
            
            var session = appHost.TryResolve<XSession<ISV2Architecture>>();
            // The session is resolved before the device context is checked. Either a context that
            // is not SV2DeviceContext or a missing session makes the method return null.
            if (appHost.TryResolve<IDeviceContext>() is not SV2DeviceContext || session == null)
                return null;
            var protoLayerSize = new NativeMethods.Xmsl_Size
            {
                m_uiWidth = 1920,
                m_uiHeight = 1080
            };
            var drawingModule = session.Create<IXDrawing, NativeMethods.Xmsl_DrawingParam>(
                new NativeMethods.Xmsl_DrawingParam()
                {
                    m_oFrameSize = protoLayerSize,
                    m_oFrameRate = new NativeMethods.Xmsl_FrameRate(1, 1)
                }, "Dummy drawing element");
            var rectangle = new NativeMethods.Xmsl_Rect() {m_oSize = protoLayerSize};
            // The inner rectangle is half the frame size in each dimension and offset by a
            // quarter. For 1920x1080 this gives position (480, 270) and size 960x540, which
            // centres it with 480 and 270 of margin on each side.
            var smallRect = new NativeMethods.Xmsl_Rect()
            {
                m_oPos = rectangle.m_oPos + new NativeMethods.Xmsl_Pos()
                {
                    // The width is divided before the cast to int, so the result is a whole
                    // number. 1920/4 gives exactly 480.
                    m_iX = (int)(rectangle.m_oSize.m_uiWidth / 4),
                    m_iY = (int)(rectangle.m_oSize.m_uiHeight / 4)
                },
                m_oSize = new NativeMethods.Xmsl_Size()
                {
                    m_uiWidth = rectangle.m_oSize.m_uiWidth / 2,
                    m_uiHeight = rectangle.m_oSize.m_uiHeight / 2,
                }
            };
            var color = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 255, Blue = 128};
            var color2 = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 255, Red = 128, Green = 128};
            // The full-frame rectangle is drawn first, so the smaller one drawn next lies on top
            // of it.
            drawingModule.DrawSolidRectangle(ref rectangle, ref color);
            drawingModule.DrawSolidRectangle(ref smallRect, ref color2);
            // Flush comes after both draws and before Start, so both rectangles are queued before
            // the module runs.
            drawingModule.Flush();
            drawingModule.Start();
            return drawingModule;
        }

        public static void Assert(IReturn request, object response)
        {
            // Collects every closed IReturn<T> interface the request type implements. A request
            // can declare several, and matching any one of them is enough.
            var requestInterfaces = request.GetType().GetInterfaces().Where(p =>
                p.IsGenericType && typeof(IReturn<>) == p.GetGenericTypeDefinition() && p.GetGenericArguments().Count() > 0);
            
            Xunit.Assert.NotNull(requestInterfaces);
            var @is_same_response = requestInterfaces.Any(p =>
            {
                var responseType = p.GetGenericArguments().First();
                if (responseType is null)
                    return false;
                // A subclass of the declared response type also passes, because IsAssignableFrom
                // accepts derived types.
                return responseType.IsAssignableFrom(response.GetType());
            });
            Xunit.Assert.True(@is_same_response);
        }
    }
}
