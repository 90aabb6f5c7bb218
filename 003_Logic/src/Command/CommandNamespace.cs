namespace Logic.Command
{
    /// <summary>
    /// Keeps the namespace Logic.Command declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class CommandNamespace
    {
    }
}
