namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that takes part in video links.
    /// </summary>
    public interface IXVideoModule : IXModule
    {
    }
}
