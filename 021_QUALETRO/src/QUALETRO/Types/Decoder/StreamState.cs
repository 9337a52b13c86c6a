namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// Decoder Readiness States
    /// </summary>
    public enum StreamState : int
    {
        // Stream is not playing
        Ready = 0,
        // Stream is playing
        Playing = 1,
        // Stream is playing, but packets are lost
        Lost = 2
    };
};
