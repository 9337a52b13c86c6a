namespace RenvoNix.Device.OSD
{
    /// <summary>
    /// The on-screen menu view.
    /// </summary>
    public interface IOSDView : IView
    {
    }
}
