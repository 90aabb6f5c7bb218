namespace Logic.Commands
{
    /// <summary>
    /// Keeps the namespace Logic.Commands declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class CommandsNamespace
    {
    }
}
