namespace Logic.WinAPI.Definitions
{
    /// <summary>
    /// Keeps the namespace Logic.WinAPI.Definitions declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class DefinitionsNamespace
    {
    }
}
