namespace ValvoRo.JalriTia
{
    /// <summary>
    /// The SV2 board architecture, driven through the JalriTia native library.
    /// </summary>
    public interface ISV2Architecture : IArchitecture
    {
    }
}
