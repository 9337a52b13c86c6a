namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that reports the video parameters of its display.
    /// </summary>
    public interface IXDisplayInformable : IXModule
    {
    }
}
