namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// Lets callers read a port index without knowing the concrete port type.
    /// </summary>
    public interface IGetPortIndex
    {
        // returns the physical port index from low level object associated,
        // using link id if available, or hardware index otherwise
        int PortIndex { get; }
    }
}
