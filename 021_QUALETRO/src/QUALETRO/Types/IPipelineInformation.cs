/*
 * Describes a pipeline by arrays of input and output information, with counts kept as separate
 * properties next to the array lengths.
 */
namespace QUALETRO.Types
{
    public interface IPipelineInformation
    {
        InputInformation[] InputsInformation { get; set; }
        OutputInformation[] OutputsInformation { get; set; }
        int InputCount { get; set; }
        int OutputCount { get; set; }
    }
}
