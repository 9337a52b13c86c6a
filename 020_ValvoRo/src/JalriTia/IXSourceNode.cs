namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that produces media: the start of a chain of links.
    /// </summary>
    public interface IXSourceNode : IXModule
    {
    }
}
