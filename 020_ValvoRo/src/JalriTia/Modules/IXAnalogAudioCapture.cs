namespace ValvoRo.JalriTia.Modules
{
    /// <summary>
    /// An audio capture from an analog input port.
    /// </summary>
    public interface IXAnalogAudioCapture : IXAudioCapture
    {
    }
}
