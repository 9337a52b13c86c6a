/*
 * Test-side setup and assertion helpers for the web API host. SetupDrawingScenario needs an
 * SV2DeviceContext and a registered session. It then creates a drawing module sized 1920x1080,
 * draws a full-frame rectangle with a centred half-size one over it, and flushes and starts the
 * module before returning it. Assert passes when the response type fits any IReturn<T> declared by
 * the request.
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

namespace RenvoNix.Network.PowerStreamWebAPI.Tests 
{
    public static class Extensions
    {
        /// <summary>
        /// Returns null when the device context is not QUALETRO or no QUALETRO session is registered, so
        /// callers must handle a missing module.
        /// </summary>
        public static IXModule SetupDrawingScenario(PowerStreamWebAPISelfHost appHost) 
        {
            
            // The device context is checked first, so the session lookup only runs on the expected
            // device.
            if (appHost.TryResolve<IDeviceContext>() is not SV2DeviceContext)
                return null;
            var session = appHost.TryResolve<XSession<ISV2Architecture>>();
            if (session == null)
                return null;
            var protoLayerSize = new NativeMethods.Xmsl_Size
            {
                m_uiWidth = 1920,
                m_uiHeight = 1080
            };
            // The frame size given to the module matches the rectangle sizes used below, so the
            // outer rectangle covers the whole frame.
            var drawingModule = session.Create<IXDrawing, NativeMethods.Xmsl_DrawingParam>(
                new NativeMethods.Xmsl_DrawingParam()
                {
                    m_oFrameSize = protoLayerSize,
                    m_oFrameRate = new NativeMethods.Xmsl_FrameRate(1, 1)
                }, "Dummy drawing element");
            var rectangle = new NativeMethods.Xmsl_Rect() {m_oSize = protoLayerSize};
            var smallRect = new NativeMethods.Xmsl_Rect()
            {
                m_oPos = rectangle.m_oPos + new NativeMethods.Xmsl_Pos()
                {
                    // The quarter-size offset (480, 270) plus the half size (960x540) leaves equal
                    // margins, because 480 + 960 + 480 = 1920 and 270 + 540 + 270 = 1080.
                    m_iX = (int)(rectangle.m_oSize.m_uiWidth / 4),
                    m_iY = (int)(rectangle.m_oSize.m_uiHeight / 4)
                },
                m_oSize = new NativeMethods.Xmsl_Size()
                {
                    m_uiWidth = rectangle.m_oSize.m_uiWidth / 2,
                    m_uiHeight = rectangle.m_oSize.m_uiHeight / 2,
                }
            };
            // Both colours set Alpha to 255, so they are fully opaque. Channels not named keep
            // their default value.
            var color = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 255, Blue = 128};
            var color2 = new NativeMethods.Xmsl_ArgbPixel() { Alpha = 255, Red = 128, Green = 128};
            // The draw order sets the layering: the full-frame fill first, then the inner
            // rectangle over it.
            drawingModule.DrawSolidRectangle(ref rectangle, ref color);
            drawingModule.DrawSolidRectangle(ref smallRect, ref color2);
            drawingModule.Flush();
            // Start is called only after Flush, so both rectangles have been submitted when the
            // module begins running.
            drawingModule.Start();
            return drawingModule;
        }
        
        public static void Assert(IReturn request, object response)
        {
            // Only generic interfaces whose definition is IReturn<> are kept. Their first type
            // argument is the declared response type.
            var requestInterfaces = request.GetType().GetInterfaces().Where(p =>
                p.IsGenericType && typeof(IReturn<>) == p.GetGenericTypeDefinition() && p.GetGenericArguments().Count() > 0);
            
            Xunit.Assert.NotNull(requestInterfaces);
            var @is_same_response = requestInterfaces.Any(p =>
            {
                var responseType = p.GetGenericArguments().First();
                if (responseType is null)
                    return false;
                // Any declared type that the response's runtime type can be assigned to makes the
                // check true. If none match, the assertion fails.
                return responseType.IsAssignableFrom(response.GetType());
            });
            Xunit.Assert.True(@is_same_response);
        }
    }
}
