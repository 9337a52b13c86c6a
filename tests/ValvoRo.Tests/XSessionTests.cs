using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using ValvoRo.Device.QUALETRO.JalriTia;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using ValvoRo.JalriTia.Tests;
using Xunit;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace ValvoRo.Tests
{
    /// <summary>
    /// ValvoRo's wrapper over the board stand-in (stubs/JalriTia): the native session comes from
    /// LeanSV2Session, everything else from XSession and its modules.
    /// </summary>
    public class XSessionTests
    {
        private static Xmsl_DrawingParam DrawingParam(uint width, uint height) =>
            new Xmsl_DrawingParam { m_oFrameSize = new Xmsl_Size(width, height), m_oFrameRate = new Xmsl_FrameRate(60, 1) };

        private static Xmsl_ModLinkVideoParam VideoLinkParam =>
            new Xmsl_ModLinkVideoParam { m_oHdr = new Xmsl_ModLinkParamHdr { m_eType = Xmsl_MediaType.XmslMediaType_Video } };

        [Fact]
        public void CreatesLinksAndDisconnectsTheModulesOfASession()
        {
            string mediaFile = Path.GetTempFileName();
            try
            {
                using (var device = new LeanSV2Session(0))
                {
                    IXDisplay display;
                    IXVideoLink drawingLink;
                    using (var session = new XSession<ISV2Architecture>(device.Handle))
                    {
                        display = session.Create<IXDisplay, Xmsl_DisplayParam>(
                            new Xmsl_DisplayParam { m_eInPixelFormat = Xmsl_PixelFormat.XmslPixFmt_ARGB_8 }, "display", 0);
                        var drawing = session.Create<IXDrawing, Xmsl_DrawingParam>(DrawingParam(320, 180), "drawing");
                        var netClient = session.Create<IXNetClient>("net client");
                        var fileReader = session.Create<IXFileReader, Xmsl_ReadFileParam>(new Xmsl_ReadFileParam { m_szPath = mediaFile }, "file reader");
                        drawingLink = session.CreateVideoLink(VideoLinkParam);
                        drawingLink.Connect(drawing, display);
                        var readerLink = session.CreateVideoLink(VideoLinkParam);
                        readerLink.Connect(fileReader, display, 1);

                        Assert.NotEqual(IntPtr.Zero, netClient.Handle);
                        Assert.Equal(new IXModule[] { drawing, fileReader }, display.GetSources().OrderBy(p => p.ID));
                        Assert.Equal(new IXModule[] { display }, fileReader.GetDestinations());

                        session.DisconnectFromAll(display);

                        Assert.False(drawingLink.IsConnected || readerLink.IsConnected);
                        Assert.Empty(display.GetSources());
                        // Port 0 of the display is free again on the native side.
                        drawingLink.Connect();
                    }

                    Assert.False(drawingLink.IsConnected);
                    Assert.Equal(IntPtr.Zero, display.Handle);
                }
            }
            finally
            {
                File.Delete(mediaFile);
            }
        }

        [Fact]
        public void StartsPausesAndStopsASourceThatGivesData()
        {
            using (var device = new LeanSV2Session(0))
            using (var session = new XSession<ISV2Architecture>(device.Handle))
            {
                var drawing = session.Create<IXDrawing, Xmsl_DrawingParam>(DrawingParam(64, 64));
                Assert.False(drawing.CheckForData());

                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                {
                    drawing.Start(true, timeout.Token);
                }
                Assert.True(drawing.IsStarted && drawing.CheckForData());

                drawing.Pause(true);
                drawing.GetModuleStatsEx(out var pausedStats, out _);
                Thread.Sleep(50);
                drawing.GetModuleStatsEx(out var laterStats, out _);
                Assert.True(drawing.IsPaused);
                Assert.Equal(pausedStats.m_uiBufferCount, laterStats.m_uiBufferCount);

                drawing.Stop();
                // Stopping also ends the pause.
                Assert.False(drawing.IsStarted || drawing.IsPaused);
                Assert.False(drawing.CheckForData());
            }
        }

        [Fact]
        public void RefusesToPauseOrWaitForASourceThatIsNotStarted()
        {
            using (var device = new LeanSV2Session(0))
            using (var session = new XSession<ISV2Architecture>(device.Handle))
            {
                var drawing = session.Create<IXDrawing, Xmsl_DrawingParam>(DrawingParam(64, 64));

                Assert.Throws<InvalidOperationException>(() => drawing.Pause(true));
                Assert.Throws<JalriTiaException>(() => drawing.WaitForData(CancellationToken.None));
                Assert.False(drawing.IsPaused);
            }
        }

        [Fact]
        public void DrawsRectanglesAndTextAndFlushesThemToTheOutputFrame()
        {
            string png = Path.Combine(Path.GetTempPath(), $"valvoro-{Guid.NewGuid():N}.png");
            try
            {
                using (var device = new LeanSV2Session(0))
                using (var session = new XSession<ISV2Architecture>(device.Handle))
                {
                    var drawing = session.Create<IXDrawing, Xmsl_DrawingParam>(DrawingParam(160, 90));
                    var external = session.Create<IXExternal>("external");
                    session.CreateVideoLink(VideoLinkParam).Connect(drawing, external);

                    var rect = new Xmsl_Rect { m_oPos = new Xmsl_Pos(10, 10), m_oSize = new Xmsl_Size(40, 20) };
                    var red = new Xmsl_ArgbPixel { Alpha = 255, Red = 255 };
                    drawing.DrawSolidRectangle(ref rect, in red);
                    drawing.GetTextSize("A", 16, out var oneLetter, out _, out _);
                    drawing.GetTextSize("AB", 16, out var twoLetters, out _, out _);
                    var textPosition = new Xmsl_Pos(80, 40);
                    var white = new Xmsl_ArgbPixel { Alpha = 255, Red = 255, Green = 255, Blue = 255 };
                    drawing.DrawText("AB", 16, ref textPosition, ref white, null, false);
                    drawing.Flush();
                    drawing.Start();

                    Assert.Equal(LowLevelReturnCode.Ok, external.WritePng(png, true));
                    drawing.GetPictureFileDimension(png, out var pictureSize);

                    Assert.True(oneLetter.m_uiWidth > 0 && oneLetter.m_uiHeight > 0);
                    Assert.Equal(2 * oneLetter.m_uiWidth, twoLetters.m_uiWidth);
                    Assert.Equal(new Xmsl_Size(160, 90), pictureSize);
                    Assert.Equal(new byte[] { 255, 0, 0, 255 }, RgbaPixel(png, 30, 20));
                    Assert.Equal(new byte[] { 255, 255, 255, 255 }, RgbaPixel(png, 80 + (int)oneLetter.m_uiWidth / 2, 40 + (int)oneLetter.m_uiHeight / 2));
                    Assert.Equal(new byte[] { 0, 0, 0, 0 }, RgbaPixel(png, 5, 5));
                }
            }
            finally
            {
                File.Delete(png);
            }
        }

        [Fact]
        public void SetsAndMutesTheVolumeOfAPlaybackPort()
        {
            using (var device = new LeanSV2Session(0))
            using (var session = new XSession<ISV2Architecture>(device.Handle))
            {
                var playback = session.Create<IXAudioPlayback, Xmsl_AudioPlaybackParam>(new Xmsl_AudioPlaybackParam { m_uiPortIndex = 0 });
                // A capture's port 0 is an input port: its gain is not the playback's volume.
                var capture = session.Create<IXAudioCapture, Xmsl_AudioCaptureParam>(new Xmsl_AudioCaptureParam { m_uiPortIndex = 0 });

                playback.SetVolume(70);
                capture.SetVolume(20);
                playback.Mute(true);
                playback.GetVolume(out var volume);
                capture.GetVolume(out var gain);

                Assert.Equal(70u, volume.m_uiCurVolume);
                Assert.True(volume.m_bMuted);
                Assert.True(volume.m_uiMaxVolume >= 70 && volume.m_iMaxVolumeGainDb > volume.m_iMinVolumeGainDb);
                Assert.Equal(20u, gain.m_uiCurVolume);
                Assert.False(gain.m_bMuted);

                playback.Mute(false);
                playback.GetVolume(out volume);
                Assert.False(volume.m_bMuted);
            }
        }

        [Fact]
        public void ReadsDeviceInformationTemperaturesAndEngineLoad()
        {
            Assert.True(NativeMethods.IsAvailable());
            Assert.Equal(1u, Xmsl_GetDeviceCount());
            Liberatus_Load();
            IntPtr deviceHandle = Liberatus_GetDevice(0);
            var deviceInfo = new Xmsl_DeviceInfo();

            Assert.NotEqual(IntPtr.Zero, deviceHandle);
            Assert.Equal(LowLevelReturnCode.Ok, Xmsl_GetDeviceInfo(0, ref deviceInfo));
            Assert.False(string.IsNullOrEmpty(deviceInfo.m_szProductName));
            Assert.True(deviceInfo.m_uiVoutCount > 0 && deviceInfo.m_uiThermometerCount > 0);
            foreach (var thermometer in deviceInfo.m_aoThermoInfo.Take((int)deviceInfo.m_uiThermometerCount))
            {
                Assert.Equal(LowLevelReturnCode.Ok, Xmsl_GetDeviceTemperature(0, thermometer.m_uiThermometerId, out uint temperature));
                Assert.False(string.IsNullOrEmpty(thermometer.m_szName));
                Assert.InRange(temperature / 10.0, 20.0, 110.0);
            }

            using (var device = new LeanSV2Session(0))
            {
                var engineLoad = new Xmsl_EngineLoad();
                Assert.Equal(LowLevelReturnCode.Ok, Xmsl_GetRunningEngineLoad(device.Handle, ref engineLoad));
                Assert.InRange(engineLoad.m_uiVpe, 0u, 100u);
            }
            Assert.Equal(LStatus.OK, LDeviceMemory_GetLocalMemoryInfo(deviceHandle, out var memoryInfo));
            Assert.True(memoryInfo.m_oLocalPhysicalLow.m_uiSize > 0);
            Assert.Equal(LStatus.OK, LH264_GetGlobalInfo(deviceHandle, out _));
        }

        [Fact]
        public void AFailingNativeCallThrowsItsReturnCode()
        {
            using (var device = new LeanSV2Session(0))
            using (var session = new XSession<ISV2Architecture>(device.Handle))
            {
                var noSuchOutput = Assert.Throws<ReturnCodeException>(() =>
                    session.Create<IXDisplay, Xmsl_DisplayParam>(new Xmsl_DisplayParam { m_uiPortIndex = 7 }, "display", 7));
                var drawing = session.Create<IXDrawing, Xmsl_DrawingParam>(DrawingParam(64, 64));
                var noSuchFile = Assert.Throws<ReturnCodeException>(() => drawing.GetPictureFileDimension("/nonexistent/picture.png", out _));

                Assert.Equal(LowLevelReturnCode.FailOutputPortNotAvailable, noSuchOutput.ReturnCode);
                Assert.Contains(nameof(LowLevelReturnCode.FailOutputPortNotAvailable), noSuchOutput.Message);
                Assert.Equal(LowLevelReturnCode.FailBadParameter, noSuchFile.ReturnCode);
            }
        }

        [Fact]
        public void AStubbedSessionKeepsModuleStateWithoutTheDevice()
        {
            Assert.Throws<InvalidOperationException>(() => new XSession<ISV2Architecture>(IntPtr.Zero));

            using (var session = new XSession<ISV2Architecture>(IntPtr.Zero, true))
            {
                var drawing = session.Create<IXDrawing, Xmsl_DrawingParam>(DrawingParam(64, 64));
                drawing.Start();
                drawing.Pause(true);

                Assert.Equal(IntPtr.Zero, drawing.Handle);
                Assert.True(drawing.Exists && drawing.IsStarted && drawing.IsPaused);
            }
        }

        /// <summary>
        /// The RGBA bytes of one pixel of a PNG written with unfiltered 8-bit RGBA rows.
        /// </summary>
        private static byte[] RgbaPixel(string png, int x, int y)
        {
            byte[] file = File.ReadAllBytes(png);
            int width = ReadBigEndian(file, 16);
            var compressed = new MemoryStream();
            for (int offset = 8; offset < file.Length; offset += 12 + ReadBigEndian(file, offset))
            {
                if (System.Text.Encoding.ASCII.GetString(file, offset + 4, 4) == "IDAT")
                    compressed.Write(file, offset + 8, ReadBigEndian(file, offset));
            }
            // Skip the two-byte zlib header.
            compressed.Position = 2;
            var rows = new MemoryStream();
            using (var inflater = new DeflateStream(compressed, CompressionMode.Decompress))
            {
                inflater.CopyTo(rows);
            }
            return rows.ToArray().Skip(y * (1 + width * 4) + 1 + x * 4).Take(4).ToArray();
        }

        private static int ReadBigEndian(byte[] data, int offset) =>
            data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
    }
}
