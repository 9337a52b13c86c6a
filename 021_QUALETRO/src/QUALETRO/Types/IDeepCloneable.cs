/*
 * Contract for returning a deep copy as an untyped object that callers cast.
 */
namespace QUALETRO.Types
{
	public interface IDeepCloneable 
	{
        object DeepClone();
	}
}
