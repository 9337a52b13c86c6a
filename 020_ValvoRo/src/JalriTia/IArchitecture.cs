namespace ValvoRo.JalriTia
{
    /// <summary>
    /// Names a board architecture; XSession picks its implementation from it.
    /// </summary>
    public interface IArchitecture
    {
    }
}
