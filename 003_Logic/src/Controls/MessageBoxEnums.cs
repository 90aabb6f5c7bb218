namespace Logic.Controls
{
    /// <summary>
    /// Buttons shown by Logic.Controls.MessageBox.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        SaveChange,

        // Spelling used by the SMS phone book view
        OkCancel = OKCancel
    }

    /// <summary>
    /// Image shown inside the message box. Each name has its own value because MessageBox
    /// switches on every one of them.
    /// </summary>
    public enum MessageBoxImage
    {
        None,
        Error,
        Hand,
        Stop,
        Question,
        Exclamation,
        Warning,
        Information,
        Asterisk
    }

    /// <summary>
    /// Which application's icon the message box window shows. The name is also part of the key
    /// under which a remembered answer is stored.
    /// </summary>
    public enum MessageBoxIcon
    {
        WM,
        SMS,
        GPS,
        Application,
        Information
    }

    /// <summary>
    /// Answer of a message box. Remembered answers are stored by name and parsed back, so the
    /// names must not change. Undefined means that no remembered answer exists.
    /// </summary>
    public enum MessageBoxResult
    {
        None,
        OK,
        Yes,
        No,
        Cancel,
        Save,
        Change,
        Undefined,

        // Spelling used by the SMS phone book view
        Ok = OK
    }

    /// <summary>
    /// Message boxes whose answer can be remembered ("don't show again"). The name is the key of
    /// the stored answer.
    /// </summary>
    public enum MessageBoxName
    {
        None,
        ConnectWhileRoaming,
        ImportContacts
    }
}
