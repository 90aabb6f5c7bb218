namespace Logic.DictionaryProvider
{
    /// <summary>
    /// Keeps the namespace Logic.DictionaryProvider declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class DictionaryProviderNamespace
    {
    }
}
