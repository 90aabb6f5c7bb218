namespace Logic.Common
{
    /// <summary>
    /// This is a class for SOLDAFEN regular expressions
    /// </summary>
    public class SoldafenRegularExpressions
    {
        #region Inner Class Constants
        // The regular expression for checking if a text only contains numbers
        private const string cNumbers = @"^[0-9]*$";
        // The regular expression for checking if a phonenumber only contains numbers or '+'
        private const string cPhoneNumberRegexStr = @"^([\+]?([0-9]|(\#)|(\*))*)$";
        // The regular expression for checking that a contact name does not start with white space
        private const string cPhoneBookContactName = @"^\S";

        #endregion

        /// <summary>
        /// Constructor for SoldafenRegularExpression.
        /// </summary>
        public SoldafenRegularExpressions()
        {
        }

        /// <summary>
        /// Get the correct regular expression
        /// </summary>
        /// <param name="selctedRegEx">The selceted regular expression</param>
        /// <returns>Returns the regular expression</returns>
        public string GetSelectedRegularExpression(RegExpressionSelection selctedRegEx)
        {
            // An unknown selection gives an empty string, which InfoTextBox treats as no
            // validation.
            string selectionRegEx = "";

            if (selctedRegEx == RegExpressionSelection.Number)
            {
                selectionRegEx = SoldafenRegularExpressions.cNumbers;
            }
            else if (selctedRegEx == RegExpressionSelection.PhoneNumber)
            {
                selectionRegEx = SoldafenRegularExpressions.cPhoneNumberRegexStr;
            }
            else if (selctedRegEx == RegExpressionSelection.ContactName)
            {
                selectionRegEx = SoldafenRegularExpressions.cPhoneBookContactName;
            }

            return selectionRegEx;
        }
    }
}
