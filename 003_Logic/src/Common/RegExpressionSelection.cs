namespace Logic.Common
{
    /// <summary>
    /// Regular expression a text box validates against (SoldafenRegularExpressions). The
    /// default value means no validation; InfoTextBox calls it Undefined and RegExTextBox NONE.
    /// </summary>
    public enum RegExpressionSelection
    {
        Undefined,
        Number,
        PhoneNumber,
        ContactName,

        // Spelling used by RegExTextBox
        NONE = Undefined
    }
}
