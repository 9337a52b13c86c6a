namespace ValvoRo.Device.QUALETRO.JalriTia.Interfaces
{
    /// <summary>
    /// The module interface as the JalriTia module classes see it.
    /// </summary>
    internal interface IXDrawing : ValvoRo.JalriTia.Modules.IXDrawing
    {
    }
}
