namespace RenvoNix.Device.QUALETRO.Utils
{
    /// <summary>
    /// No members.
    /// </summary>
    public static class PixelFormatHelper
    {
    }
}
