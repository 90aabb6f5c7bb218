namespace Logic.Configuration
{
    /// <summary>
    /// Keeps the namespace Logic.Configuration declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class ConfigurationNamespace
    {
    }
}
