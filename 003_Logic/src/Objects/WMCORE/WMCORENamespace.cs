namespace Logic.Objects.WMCORE
{
    /// <summary>
    /// Keeps the namespace Logic.Objects.WMCORE declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class WMCORENamespace
    {
    }
}
