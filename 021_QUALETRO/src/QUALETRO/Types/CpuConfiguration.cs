/*
 * Where processing runs: the local CPU, an external one, or both.
 */
namespace QUALETRO.Types
{
	public enum CPUConfiguration
	{
		LocalCPUOnly = 0,
        LocalCPUWithExternalCPU = 1,
		ExternalCPUOnly = 2
	}
}
