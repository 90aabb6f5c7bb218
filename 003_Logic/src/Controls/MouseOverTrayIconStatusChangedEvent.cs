namespace Logic.Controls
{
    /// <summary>
    /// Raised by TrayIcon when the mouse moves onto or off the tray icon.
    /// </summary>
    public delegate void MouseOverTrayIconStatusChangedEvent(bool isMouseOver);
}
