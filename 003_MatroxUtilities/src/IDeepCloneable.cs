/*
 * Declares a single method for objects that return a deep copy of themselves.
 */
namespace Matrox.Utilities
{
	public interface IDeepCloneable
	{
		object DeepClone();
	}
}     
