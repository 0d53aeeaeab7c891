namespace Pelmevia.Utility
{
    /// <summary>
    /// How much a log line matters.
    /// </summary>
    public enum WtLogLevel
    {
        Debug,
        Error
    }
}
