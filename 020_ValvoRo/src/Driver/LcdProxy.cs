namespace ValvoRo.Driver
{
    /// <summary>
    /// Front-panel LCD driver. Its callers only import it (using static); they use no member.
    /// </summary>
    public static class LcdProxy
    {
    }
}
