/*
 * Chooses whether video output follows the attached monitor's preferred mode or explicit
 * parameters.
 */
namespace QUALETRO.Types.Decoder
{
    public enum VideoOutModeOperation : int
    {
        UseAttachedMonitorPreferredMode = 0,
        UseExplicitVideoParameters
    };
};
