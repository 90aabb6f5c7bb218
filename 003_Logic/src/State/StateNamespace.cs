namespace Logic.State
{
    /// <summary>
    /// Keeps the namespace Logic.State declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class StateNamespace
    {
    }
}
