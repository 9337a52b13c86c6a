namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that consumes media: the end of a chain of links.
    /// </summary>
    public interface IXSinkNode : IXModule
    {
    }
}
