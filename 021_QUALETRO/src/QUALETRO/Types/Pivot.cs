namespace QUALETRO.Types
{
    /// <summary>
    /// Rotation amounts whose values equal the angle in degrees, so casting yields degrees.
    /// </summary>
    public enum Pivot
    {
        None = 0,
        By90Degrees = 90,
        By180Degrees = 180,
        By270Degrees = 270
    }
}
