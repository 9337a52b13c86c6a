/*
 * Declares the pipeline controller: an initializable service that exposes health status and drives
 * OSD fullscreen features. It lists active streams and output information, holds video and audio
 * latency maps keyed by uint, flags overloaded outputs and sources slower than real time, and
 * accepts new settings or a new pipeline.
 */
using RenvoNix.Device.OSD;
using RenvoNix.Network.PowerStreamWebAPI.Interfaces;
using QUALETRO.Types.Decoder.ContextDetails;
using System.Collections.Generic;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IPipelineController : IInitializableService, IFetchHealthStatus, IFullscreenFeatureController
    {
        IEnumerable<IActiveStream> ActiveStreams { get; }
        IEnumerable<OutputInformation> OutputsInformation { get; }
        Dictionary<uint, uint> VideoOutputsLatency { get; }
        Dictionary<uint, uint> AudioOutputsLatency { get; }
        bool HasOverloadedOutputs { get; }
        bool HasSourceSlowerThanRealtime { get; }
        void SetNewPipeline(Settings newSettings);
        void ApplyChanges(global::QUALETRO.Types.Decoder.Pipeline newPipeline);
    }
}
