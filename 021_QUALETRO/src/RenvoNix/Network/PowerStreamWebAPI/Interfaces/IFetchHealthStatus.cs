using HubLib.Interfaces;
using QUALETRO.Types.Decoder.BackPlaneData;
using QUALETRO.Types.Decoder.ContextDetails;
using QUALETRO.Types.Decoder.Information;

namespace RenvoNix.Network.PowerStreamWebAPI.Interfaces
{
    /// <summary>
    /// Gives the web API read access to the current health status.
    /// </summary>
    public interface IFetchHealthStatus
    {
        /// <summary>
        /// A read-only snapshot; each read may return a different instance.
        /// </summary>
        HealthStatus HealthStatus { get; }
    }
}
