namespace Logic.PhoneLog
{
    /// <summary>
    /// Keeps the namespace Logic.PhoneLog declared; files still import it although nothing in it is used.
    /// </summary>
    internal static class PhoneLogNamespace
    {
    }
}
