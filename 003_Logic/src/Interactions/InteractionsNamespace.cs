namespace Logic.Interactions
{
    /// <summary>
    /// Keeps the namespace Logic.Interactions declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class InteractionsNamespace
    {
    }
}
