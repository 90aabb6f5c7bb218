namespace Logic.Lang
{
    /// <summary>
    /// Raised by a Message after its language has changed, so that text properties can be
    /// raised again.
    /// </summary>
    public delegate void LanguageChangedEventHandler();
}
