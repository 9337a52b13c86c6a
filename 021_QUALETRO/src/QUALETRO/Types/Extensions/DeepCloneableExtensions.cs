namespace QUALETRO.Types.Extensions
{
  public static class DeepCloneableExtensions
  {
    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>DeepClone object</returns>
    public static T DeepCloneInferred<T>(this T obj) where T:class,IDeepCloneable => obj?.DeepClone() as T;
  }
}
