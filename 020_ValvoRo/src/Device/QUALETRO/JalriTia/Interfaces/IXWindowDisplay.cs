namespace ValvoRo.Device.QUALETRO.JalriTia.Interfaces
{
    /// <summary>
    /// The module interface as the JalriTia module classes see it.
    /// </summary>
    internal interface IXWindowDisplay : ValvoRo.JalriTia.Modules.IXWindowDisplay
    {
    }
}
