namespace Logic.WMEventMessage
{
    /// <summary>
    /// Keeps the namespace Logic.WMEventMessage declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class WMEventMessageNamespace
    {
    }
}
