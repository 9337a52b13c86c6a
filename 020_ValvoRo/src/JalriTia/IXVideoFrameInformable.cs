namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module that reports its video frame size, rate and pixel format.
    /// </summary>
    public interface IXVideoFrameInformable : IXModule
    {
    }
}
