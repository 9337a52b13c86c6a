/*
 * Read-only access to a HealthStatus value.
 */
using QUALETRO.Types.Decoder.ContextDetails;

namespace RenvoNix.Network.PowerStreamWebAPI.Interfaces
{
    public interface IFetchHealthStatus
    {
        HealthStatus HealthStatus { get; }
    }
}
