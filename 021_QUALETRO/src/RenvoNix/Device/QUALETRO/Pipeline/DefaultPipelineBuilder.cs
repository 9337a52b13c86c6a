/*
 * Builds a new decoder pipeline with a settings module, four identical video chains and one audio
 * output, then freezes it before returning it.
 */
using QUALETRO.Types;
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public class DefaultPipelineBuilder
    {
        public static global::QUALETRO.Types.Decoder.Pipeline NewDefaultPipeline()
        {
            var pipeline = new global::QUALETRO.Types.Decoder.Pipeline();

            var pipelineSettings = new PipelineSettings();
            pipeline.Modules.Add(pipelineSettings);

            // Each pass adds a VideoPanel connected to a VideoLayout, which is connected to a
            // LocalVideoOut, with the panel or layout always given as the first Connect argument.
            for (var i = 0; i < 4; i++)
            {
                var localVideoOut = new LocalVideoOut
                {
                    Settings = new LocalVideoOutSettings
                    {
                        Enable = true,
                        ModeOperation = VideoOutModeOperation.UseAttachedMonitorPreferredMode,
                        PixelFormatModeOperation = PixelFormatModeOperation.UseAutomaticPixelFormat
                    }
                };
                // Set after the initializer, so the video outputs get indices 0 to 3 in loop
                // order.
                localVideoOut.Settings.OutputIndex = i;
                pipeline.Modules.Add(localVideoOut);

                var videoLayout = new VideoLayout();
                pipeline.Modules.Add(videoLayout);

                pipeline.Connect(videoLayout, localVideoOut);

                var videoPanel = new VideoPanel();
                pipeline.Modules.Add(videoPanel);
                pipeline.Connect(videoPanel, videoLayout);
            }

            // Output index 4 is the one after the four video outputs.
            var audioOut = new LocalAudioOut
            {
                Settings = new LocalAudioOutSettings
                {
                    Enable = true, VolumeLevel = 50, OutputIndex = 4
                }
            };
            pipeline.Modules.Add(audioOut);

            // Called only after every module and connection has been added.
            pipeline.FreezeForSerialization();
            return pipeline;
        }
    }
}
