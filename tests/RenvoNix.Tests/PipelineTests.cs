using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.WebServiceModel.Decoder;
using RenvoNix.Device.OSD;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.Device.QUALETRO.Pipeline.Tests;
using RenvoNix.Device.QUALETRO.Utils;
using ValvoRo.Device.QUALETRO.Native;
using Xunit;
using Pipeline = QUALETRO.Types.Decoder.Pipeline;

namespace RenvoNix.Tests
{
    /// <summary>
    /// The decoding pipeline through the web API of the test host, over the board stand-in: the
    /// board's four video outputs (a monitor on the first) and five audio outputs. Media files are
    /// MP4 headers of a given length in /failsafe, which the stand-in plays for that long. There is
    /// no network manager (ConnMan) here: a network stream starts without the device's own address.
    /// </summary>
    [Collection(HostCollection.Name)]
    public class PipelineTests : IDisposable
    {
        private readonly TestHost host;
        private readonly List<string> files = new List<string>();

        public PipelineTests(TestHost host)
        {
            this.host = host;
        }

        public void Dispose()
        {
            Apply(new Pipeline());
            files.ForEach(System.IO.File.Delete);
        }

        [DllImport("JalriTia")]
        private static extern void JalriTiaStandIn_PressButton(NativeMethods.Xmsl_UserIoId userIoId);

        /// <summary>
        /// An MP4 file in /failsafe whose movie header gives the length.
        /// </summary>
        private string MediaFile(string name, TimeSpan length)
        {
            Directory.CreateDirectory("/failsafe");
            var path = $"/failsafe/renvonix-test-{name}-{Guid.NewGuid():N}.mp4";
            static byte[] Box(string type, params byte[][] content)
            {
                var body = content.SelectMany(p => p).ToArray();
                var size = BitConverter.GetBytes(8 + body.Length).Reverse();
                return size.Concat(System.Text.Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
            }
            static byte[] U32(uint value) => BitConverter.GetBytes(value).Reverse().ToArray();
            var mvhd = Box("mvhd", new byte[4], U32(0), U32(0), U32(1000), U32((uint)length.TotalMilliseconds), new byte[80]);
            System.IO.File.WriteAllBytes(path, Box("ftyp", System.Text.Encoding.ASCII.GetBytes("isom"), U32(0)).Concat(Box("moov", mvhd)).ToArray());
            files.Add(path);
            return path;
        }

        private static FileReader<FileSettingsLocalStorage> Reader(Pipeline pipeline, Decoder decoder, string name, string path, bool noLoop = false)
        {
            return PipelineBuilder.CreateFileReaderLocal(pipeline, decoder, name, new FileSettingsLocalStorage { FilePath = path, NoLoop = noLoop });
        }

        /// <summary>
        /// Output, layout, panel and decoder, the output in the monitor's preferred mode.
        /// </summary>
        private static Decoder Chain(Pipeline pipeline, int output, bool withAudio = false)
        {
            var videoOut = PipelineBuilder.CreateVOut(pipeline, output, new LocalVideoOutSettings { Enable = true });
            var panel = PipelineBuilder.CreateVPanel(pipeline, PipelineBuilder.CreateVLayout(pipeline, videoOut));
            return PipelineBuilder.CreateDecoder(pipeline, panel, withAudio ? PipelineBuilder.CreateAOut(pipeline, output) : null);
        }

        private (int Status, string Body) Apply(Pipeline pipeline)
        {
            pipeline.Modules.Add(new PipelineSettings());
            pipeline.FreezeForSerialization();
            var settings = host.Get<ContextResponse>("api/decoder/context").Context.Settings;
            settings.Pipeline = pipeline;
            settings.TimeSettings = null;
            return host.Send("PUT", "api/decoder/context/settings", new SetSettingsRequest { Settings = settings });
        }

        private GetActiveStreamsResponse.StreamInfo[] ActiveStreams() => host.Get<GetActiveStreamsResponse>("api/decoder/context/activeStreams").Streams;

        private static T WaitFor<T>(Func<T> read, Func<T, bool> until, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            var value = read();
            while (!until(value) && DateTime.UtcNow < end)
            {
                Thread.Sleep(100);
                value = read();
            }
            return value;
        }

        [Fact]
        public void APipelineOfAFileAndANetworkStreamIsAppliedAndReported()
        {
            var pipeline = new Pipeline();
            Reader(pipeline, Chain(pipeline, 0), "Movie", MediaFile("movie", TimeSpan.FromMinutes(10)));
            var receiver = new NetReceiver<NetReceiverSettingsRTP> { Settings = new NetReceiverSettingsRTP { FriendlyName = "Camera", Address = "127.0.0.1", BasePort = 5004 } };
            pipeline.Modules.Add(receiver);
            pipeline.Connect(receiver, Chain(pipeline, 1));

            var (status, body) = Apply(pipeline);

            Assert.True(status == 200, body);
            var context = ServiceStack.Text.JsonSerializer.DeserializeFromString<SetSettingsResponse>(body).Context;
            Assert.Contains(context.Settings.Pipeline.Modules, p => p is FileReader<FileSettingsLocalStorage> f && f.FriendlyName == "Movie");
            Assert.Contains(context.Settings.Pipeline.Modules, p => p is NetReceiver<NetReceiverSettingsRTP> n && n.FriendlyName == "Camera");
            Assert.Equal(new[] { "Camera", "Movie" }, ActiveStreams().Select(p => p.FriendlyName).OrderBy(p => p));
            // Both streams run.
            var health = WaitFor(() => host.Get<GetHealthStatusResponse>("api/decoder/health"), p => p.IsHealthy, TimeSpan.FromSeconds(10));
            Assert.True(health.IsHealthy, string.Join(", ", health.HealthStatusCollection.SelectMany(p => p.Messages)));

            // A layout on two outputs needs explicit video modes: refused, the applied one stays.
            var invalid = new Pipeline();
            var layout = PipelineBuilder.CreateVLayout(invalid, PipelineBuilder.CreateVOut(invalid, 0, new LocalVideoOutSettings { Enable = true }));
            invalid.Connect(layout, PipelineBuilder.CreateVOut(invalid, 1, new LocalVideoOutSettings { Enable = true }));
            Reader(invalid, PipelineBuilder.CreateDecoder(invalid, PipelineBuilder.CreateVPanel(invalid, layout)), "Other", MediaFile("other", TimeSpan.FromMinutes(1)));

            (status, body) = Apply(invalid);

            Assert.True(status == 400, body);
            Assert.Contains("Multi-screen layout cannot be linked to a LocalVideoOut with an non-explicit video mode", body);
            Assert.Equal(new[] { "Camera", "Movie" }, ActiveStreams().Select(p => p.FriendlyName).OrderBy(p => p));
        }

        [Fact]
        public void AnActiveStreamGivesItsPreviewImageAndAudioHistogram()
        {
            var pipeline = new Pipeline();
            Reader(pipeline, Chain(pipeline, 0, withAudio: true), "Movie", MediaFile("movie", TimeSpan.FromMinutes(10)));
            var applied = Apply(pipeline);
            Assert.True(applied.Status == 200, applied.Body);
            var stream = Assert.Single(ActiveStreams());

            var preview = WaitFor(() => host.Get<GetActiveStreamPreviewResponse>($"api/decoder/context/activeStreams/{stream.StreamId}/preview"),
                p => p.PreviewPicture?.Length > 0, TimeSpan.FromSeconds(15));

            Assert.Equal(new byte[] { 0xFF, 0xD8 }, preview.PreviewPicture.Take(2));
            Assert.Equal(100, preview.AudioHistogram.Length);
            Assert.Equal(404, host.Send("GET", $"api/decoder/context/activeStreams/{Guid.NewGuid()}/preview").Status);
        }

        [Fact]
        public void HealthIsGoodWhileTheStreamsRunAndBadWhenOneFails()
        {
            var pipeline = new Pipeline();
            Reader(pipeline, Chain(pipeline, 0), "Movie", MediaFile("movie", TimeSpan.FromMinutes(10)));
            var applied = Apply(pipeline);
            Assert.True(applied.Status == 200, applied.Body);

            var health = WaitFor(() => host.Get<GetHealthStatusResponse>("api/decoder/health"), p => p.IsHealthy, TimeSpan.FromSeconds(10));
            Assert.True(health.IsHealthy, string.Join(", ", health.Messages.Concat(health.HealthStatusCollection.SelectMany(p => p.Messages))));

            var failing = new Pipeline();
            Reader(failing, Chain(failing, 0), "Gone", "/failsafe/renvonix-test-missing.mp4");
            Assert.Equal(200, Apply(failing).Status);

            health = WaitFor(() => host.Get<GetHealthStatusResponse>("api/decoder/health"), p => !p.IsHealthy, TimeSpan.FromSeconds(10));
            Assert.False(health.IsHealthy);
            Assert.Contains(health.HealthStatusCollection.SelectMany(p => p.Messages), p => p.Contains("Gone"));
        }

        [Fact]
        public void PlayListAndSchedulerItemsAdvanceOnEndOfStream()
        {
            FileReader<FileSettingsLocalStorage> Item(string name) => new FileReader<FileSettingsLocalStorage>
            {
                Settings = new FileSettingsLocalStorage { FriendlyName = name, FilePath = MediaFile(name, TimeSpan.FromSeconds(1)), NoLoop = true }
            };
            // Each item would last an hour: only the end of its file moves on.
            List<PlayListItem> Items(params string[] names) => names.Select(p => new PlayListItem { StreamContent = Item(p), Duration = TimeSpan.FromHours(1) }).ToList();

            var pipeline = new Pipeline();
            PipelineBuilder.CreatePlayList(pipeline, Chain(pipeline, 0), Items("A1", "A2", "A3"));
            var slotPlayList = new PlayList { FriendlyName = "Slot" };
            slotPlayList.PlaylistEntries.AddRange(Items("B1", "B2", "B3"));
            PipelineBuilder.CreateScheduler(pipeline, Chain(pipeline, 1), new List<ScheduleItem>
            {
                new ScheduleItem { StartInterval = TimeSpan.Zero, EndInterval = TimeSpan.FromDays(8), StreamItem = slotPlayList }
            });
            var applied = Apply(pipeline);
            Assert.True(applied.Status == 200, applied.Body);

            // Through all three items, then round to the first again.
            foreach (var step in new[] { "1", "2", "3", "1" })
            {
                var names = WaitFor(() => ActiveStreams().Select(p => p.FriendlyName).OrderBy(p => p).ToList(),
                    p => p.SequenceEqual(new[] { "A" + step, "B" + step }), TimeSpan.FromSeconds(5));
                Assert.Equal(new[] { "A" + step, "B" + step }, names);
            }
        }

        [Fact]
        public void TheFrontPanelButtonsDriveTheOnScreenMenu()
        {
            var pipeline = new Pipeline();
            var videoOut = PipelineBuilder.CreateVOut(pipeline, 0, new LocalVideoOutSettings { Enable = true });
            var layout = PipelineBuilder.CreateVLayout(pipeline, videoOut);
            var left = PipelineBuilder.CreateVPanel(pipeline, layout, new VideoPanelSettings { LayoutRect = new RectangleDouble { Right = 0.5, Bottom = 1 } });
            var right = PipelineBuilder.CreateVPanel(pipeline, layout, new VideoPanelSettings { LayoutRect = new RectangleDouble { Left = 0.5, Right = 1, Bottom = 1 } });
            Reader(pipeline, PipelineBuilder.CreateDecoder(pipeline, left), "Left", MediaFile("left", TimeSpan.FromMinutes(10)));
            Reader(pipeline, PipelineBuilder.CreateDecoder(pipeline, right), "Right", MediaFile("right", TimeSpan.FromMinutes(10)));
            var applied = Apply(pipeline);
            Assert.True(applied.Status == 200, applied.Body);
            WaitFor(() => host.Get<GetHealthStatusResponse>("api/decoder/health"), p => p.IsHealthy, TimeSpan.FromSeconds(10));

            var osd = host.Container.Resolve<IOSDContext>();
            var output = ((PipelineController)host.Container.Resolve<IPipelineController>()).LocalVideoOutputs[0];
            void Press(NativeMethods.Xmsl_UserIoId button, Func<bool> until)
            {
                JalriTiaStandIn_PressButton(button);
                Assert.True(WaitFor(until, p => p, TimeSpan.FromSeconds(5)), $"After {button}");
            }
            const NativeMethods.Xmsl_UserIoId Menu = NativeMethods.Xmsl_UserIoId.XmslUserIoId_Button0, Enter = NativeMethods.Xmsl_UserIoId.XmslUserIoId_Button1,
                Up = NativeMethods.Xmsl_UserIoId.XmslUserIoId_Button2, Down = NativeMethods.Xmsl_UserIoId.XmslUserIoId_Button3;

            // Open, move between the two entries.
            Press(Menu, () => osd.CurrentMenu == osd.RootMenuEntry && osd.SelectedMenu?.Id == Constants.DemoStreamsMenuId);
            Press(Down, () => osd.SelectedMenu?.Id == Constants.DeviceInfoMenuId);
            Press(Up, () => osd.SelectedMenu?.Id == Constants.DemoStreamsMenuId);

            // Full screen of the first region, then of the next.
            Press(Enter, () => osd.CurrentMenu?.Id == Constants.DemoStreamsMenuId);
            Press(Enter, () => osd.CurrentMenu?.Id == Constants.CyclePanelMenuId);
            var border = host.Container.Resolve<IOSDBorder>();
            Press(Enter, () => output.IsFullscreenMode() && border.VideoPanel?.ModuleID == left.ModuleID);
            Press(Down, () => border.VideoPanel?.ModuleID == right.ModuleID);
            Assert.True(output.IsFullscreenMode());
            Press(Menu, () => !output.IsFullscreenMode() && osd.CurrentMenu?.Id == Constants.DemoStreamsMenuId);

            // The device information view, filled from the device's context.
            Press(Menu, () => osd.CurrentMenu == osd.RootMenuEntry);
            Press(Down, () => osd.SelectedMenu?.Id == Constants.DeviceInfoMenuId);
            Press(Enter, () => osd.CurrentMenu?.Id == Constants.DeviceInfoMenuId && osd.MenuState is RenvoNix.Device.OSD.SubMenuStates.DeviceInfoState);
            var info = (RenvoNix.Device.OSD.SubMenuStates.DeviceInfoState)osd.MenuState;
            Assert.True(WaitFor(() => info.HDCPInformation, p => p != null, TimeSpan.FromSeconds(5)) == "disabled");

            // Back in the main menu, it closes by itself after its timeout.
            Press(Menu, () => osd.CurrentMenu == osd.RootMenuEntry);
            Thread.Sleep(TimeSpan.FromSeconds(OSDController.OSDMenuTimeoutSec - 2));
            Assert.NotNull(osd.CurrentMenu);
            Assert.Null(WaitFor(() => osd.CurrentMenu, p => p == null, TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void TheHighestPixelFormatOfTheConnectionsIsAboveTheDefaultOnly()
        {
            static List<IVideoConnection> Connections(params NativeMethods.Xmsl_PixelFormat[] formats) =>
                formats.Select(p => (IVideoConnection)new VideoConnectionMock { PixelFormat = p }).ToList();
            var rgb8 = NativeMethods.Xmsl_PixelFormat.XmslPixFmt_ABGR_8;

            Assert.Equal(rgb8, PixelFormatHelper.EvaluateHighestPixelFormat(rgb8, Connections()));
            Assert.Equal(rgb8, PixelFormatHelper.EvaluateHighestPixelFormat(rgb8, Connections(NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_8, NativeMethods.Xmsl_PixelFormat.Unknown)));
            Assert.Equal(NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10, PixelFormatHelper.EvaluateHighestPixelFormat(rgb8,
                Connections(NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_10, NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV422_10, NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV444_8)));
        }
    }
}
