/*
 * Identifies which pipeline validation rule was broken, numbered 0 to 15 without gaps.
 */
namespace QUALETRO.Types
{
    public enum PipelineRule : int
    {
        /// <summary>
        /// The first six rules check the module collection and its connections; the rest require
        /// module kinds or allowed settings.
        /// </summary>
        UniqueModuleID = 0,
        UniqueCapturePort = 1,
        AllModulesReferenced = 2,
        NoNullModuleCollection = 3,
        NoNullReferenceInModuleCollection = 4,
        RespectsConnectionConstraints = 5,
        NeedsCapture = 6,
        NeedsAVProcessor = 7,
        NeedsAtLeastOneProcessorSource = 8,
        VideoProcessorSourceNeedsCapture = 9,
        NeedsEncoder = 10,
        NeedsRecorderOrStreamer = 11,
        AudioProcessorSourceNeedsCapture = 12,
        NoMoreThanOneAudioProcessorSource = 13,
        VideoCapturePixelFormatAllowed = 14,
        IFrameIntervalTooHighForFmp4Option = 15
    }
}
