namespace Logic.Events
{
    /// <summary>
    /// Handler for the text notifications the managers send to their windows.
    /// </summary>
    public delegate void WMCoreEventHandler(object sender, WMCoreEventArgs e);
}
