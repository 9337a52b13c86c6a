/*
 * Static helpers that build a decoder pipeline by adding each new module to pipeline.Modules and
 * connecting it toward the downstream module given, with the new module always passed first to
 * Connect. Supplied settings and the shared defaults are deep-cloned before use, so later edits
 * such as the output index touch neither the caller's object nor the defaults.
 * CreateDefaultVideoPipeline shows the needed order: outputs are created first because each
 * upstream module needs its destination to exist.
 */
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using System;
using System.Collections.Generic;
using System.Text;

namespace RenvoNix.Device.QUALETRO.Pipeline.Tests
{
    using Pipeline = global::QUALETRO.Types.Decoder.Pipeline;
    using Decoder = global::QUALETRO.Types.Decoder.Decoder;
    using ContextDetails = global::QUALETRO.Types.Decoder.ContextDetails;
    using PixelFormat = global::QUALETRO.Types.Decoder.PixelFormat;

    /// <summary>
    /// Usefull methode for creating the pipeline to send to the hardware.
    /// </summary>
    public class PipelineBuilder
    {
        /// <summary>
        /// Shared default templates; the helpers only ever assign clones of them to modules.
        /// </summary>
        public static readonly LocalAudioOutSettings DefaultSettingsLocalAudioOut = new LocalAudioOutSettings()
        {
            Enable = true,
            VolumeLevel = 50
        };

        /// <summary>
        /// The default output forces 1280x1024 at 60/1 frames per second in YUV422 8-bit rather
        /// than adapting to the display.
        /// </summary>
        public static readonly LocalVideoOutSettings DefaultSettingsLocalVideoOut = new LocalVideoOutSettings()
        {
            Enable = true,
            ModeOperation = VideoOutModeOperation.UseExplicitVideoParameters,
            PixelFormatModeOperation = PixelFormatModeOperation.UseExplicitPixelFormat,
            ForcedVideoOutMode = new VideoOutMode()
            {
                VideoMode = new VideoMode()
                {
                    FrameSize = new Size() { Width = 1280, Height = 1024 },
                    FrameRate = new FrameRate() { Numerator = 60, Denominator = 1 },
                },
                PixelFormat = PixelFormat.YUV422_8bits,
            },
        };

        /// <summary>
        /// FriendlyName here is always replaced by CreateFileReaderLocal's friendlyName argument.
        /// </summary>
        public static readonly FileSettingsLocalStorage DefaultSettingsLocalStorage = new FileSettingsLocalStorage()
        {
            FriendlyName = string.Empty,
            FilePath = @"video.mp4",
            NoLoop = false,
        };

        public static LocalAudioOut CreateAOut(Pipeline pipeline, int portIndex, LocalAudioOutSettings settings = null)
        {
            var dst = new LocalAudioOut();

            // Cloning first matters because the next step writes OutputIndex into the settings
            // object.
            if (settings != null)
                dst.Settings = settings.DeepClone() as LocalAudioOutSettings;
            else
                dst.Settings = DefaultSettingsLocalAudioOut.DeepClone() as LocalAudioOutSettings;
            // portIndex always overrides any OutputIndex in the supplied settings.
            dst.Settings.OutputIndex = portIndex;

            pipeline.Modules.Add(dst);

            return dst;
        }

        public static LocalVideoOut CreateVOut(Pipeline pipeline, int portIndex, LocalVideoOutSettings settings = null)
        {
            var vOut = new LocalVideoOut();
            if (settings != null)
                vOut.Settings = settings.DeepClone() as LocalVideoOutSettings;
            else
                vOut.Settings = DefaultSettingsLocalVideoOut.DeepClone() as LocalVideoOutSettings;
            vOut.Settings.OutputIndex = portIndex;

            pipeline.Modules.Add(vOut);

            return vOut;
        }

        public static VideoLayout CreateVLayout(Pipeline pipeline, LocalVideoOut dst, VideoLayoutSettings settings = null)
        {
            var vLayout = new VideoLayout();
            // Without settings, the layout keeps the Settings it was constructed with.
            if (settings != null)
                vLayout.Settings = settings.DeepClone() as VideoLayoutSettings;

            pipeline.Modules.Add(vLayout);
            pipeline.Connect(vLayout, dst);

            return vLayout;
        }

        public static VideoPanel CreateVPanel(Pipeline pipeline, VideoLayout dst, VideoPanelSettings settings = null)
        {
            var vPanel = new VideoPanel();
            if (settings != null)
                vPanel.Settings = settings.DeepClone() as VideoPanelSettings;

            pipeline.Modules.Add(vPanel);
            pipeline.Connect(vPanel, dst);

            return vPanel;
        }

        public static TextLine CreateTextLine(Pipeline pipeline, VideoPanel dst)
        {
            var textLine = new TextLine();
            // The text is fixed; there is no settings parameter.
            textLine.Settings.TextLine = "Default Text";

            pipeline.Modules.Add(textLine);
            pipeline.Connect(textLine, dst);

            return textLine;
        }

        /// <summary>
        /// The decoder is added even with no destinations, and may feed a video panel, an audio
        /// output, both or neither.
        /// </summary>
        public static Decoder CreateDecoder(Pipeline pipeline, VideoPanel vDst = null, LocalAudioOut aDst = null)
        {
            var dst = new Decoder();
            pipeline.Modules.Add(dst);

            if (vDst != null)
                pipeline.Connect(dst, vDst);
            if (aDst != null)
                pipeline.Connect(dst, aDst);

            return dst;
        }

        public static StreamScheduler CreateScheduler(Pipeline pipeline, Decoder dst, List<ScheduleItem> list = null)
        {
            var scheduler = new StreamScheduler();

            // The given list's entries are appended; the list object itself is not kept.
            if (list != null)
                scheduler.ScheduleList.AddRange(list);

            pipeline.Modules.Add(scheduler);
            pipeline.Connect(scheduler, dst);

            return scheduler;
        }

        public static PlayList CreatePlayList(Pipeline pipeline, Decoder dst, List<PlayListItem> list = null)
        {
            var playList = new PlayList();

            if (list != null)
                playList.PlaylistEntries.AddRange(list);

            pipeline.Modules.Add(playList);
            pipeline.Connect(playList, dst);

            return playList;
        }

        public static FileReader<FileSettingsLocalStorage> CreateFileReaderLocal(Pipeline pipeline, Decoder dst = null, string friendlyName = @"", FileSettingsLocalStorage settings = null)
        {
            var fReader = new FileReader<FileSettingsLocalStorage>();

            if (settings != null)
                fReader.Settings = settings.DeepClone() as FileSettingsLocalStorage;
            else
                fReader.Settings = DefaultSettingsLocalStorage.DeepClone() as FileSettingsLocalStorage;

            // Runs after the clone, so even supplied settings get friendlyName, which defaults to
            // an empty string.
            fReader.Settings.FriendlyName = friendlyName;

            pipeline.Modules.Add(fReader);
            if (dst != null)
                pipeline.Connect(fReader, dst);

            return fReader;
        }

        public static FileReader<FileSettingsUSB> CreateFileReaderUSB(Pipeline pipeline, Decoder dst = null)
        {
            var fReader = new FileReader<FileSettingsUSB>();
            // Unlike the local-storage default, the USB reader does not loop.
            fReader.Settings.NoLoop = true;
            fReader.Settings.FilePath = @"video.mp4";

            pipeline.Modules.Add(fReader);
            if (dst != null)
                pipeline.Connect(fReader, dst);

            return fReader;
        }

        public static NetReceiver<NetReceiverSettingsRTSP> CreateNetReceiverRTSP(Pipeline pipeline, Decoder dst = null)
        {
            var fReader = new NetReceiver<NetReceiverSettingsRTSP>();
            // The receiver always points at a fixed RTSP address with no settings parameter.
            fReader.Settings.Uri = new Uri(@"rtsp://192.168.154.186:3049/S0");

            pipeline.Modules.Add(fReader);
            if (dst != null)
                pipeline.Connect(fReader, dst);

            return fReader;
        }

        /// <summary>
        /// Nothing is returned; the modules are reachable only through settings.Pipeline. With
        /// useNetClient true, the default, the source is the RTSP receiver, otherwise a local file
        /// reader using the default local-storage settings.
        /// </summary>
        public static void CreateDefaultVideoPipeline(ContextDetails.Settings settings, int videoPortIndex = 0, bool useNetClient = true)
        {
            var vOut = PipelineBuilder.CreateVOut(settings.Pipeline, videoPortIndex);
            var vLayout = PipelineBuilder.CreateVLayout(settings.Pipeline, vOut);
            var vPanel = PipelineBuilder.CreateVPanel(settings.Pipeline, vLayout);
            var dec = PipelineBuilder.CreateDecoder(settings.Pipeline, vPanel);

            if (useNetClient)
            {
                var src = PipelineBuilder.CreateNetReceiverRTSP(settings.Pipeline, dec);
            }
            else
            {
                var src = PipelineBuilder.CreateFileReaderLocal(settings.Pipeline, dec);
            }
        }
    }
}
