namespace Logic.WinAPI
{
    /// <summary>
    /// Predefined registry key handle, as the int value RegOpenKey takes through an IntPtr.
    /// </summary>
    public enum REGHandles
    {
        HKEY_CURRENT_USER = unchecked((int)0x80000001)
    }

    /// <summary>
    /// Filters for RegNotifyChangeKeyValue.
    /// </summary>
    public enum RegNotify : uint
    {
        Change_Last_Set = 0x00000004
    }
}
