using System.Text.RegularExpressions;

namespace Logic.Common
{
    public class PhoneNumberValidator
    {
        /// <summary>
        /// Unlike the expression in SoldafenRegularExpressions, this one allows white space around the
        /// '+' and between the digits, '#' and '*'.
        /// </summary>
        public static string cPhoneNumberRegexStr = @"^(\s*[\+]?\s*(\s|[0-9]|(\#)|(\*))*)$";

        /// <summary>
        /// Only static members, so no instances are made.
        /// </summary>
        private PhoneNumberValidator() { }

        public static bool AllowedPhoneNumberCharacter(string number)
        {
            bool isValid = true;
            Regex regex = new Regex(cPhoneNumberRegexStr);
            if (!regex.IsMatch(number))
            {
                isValid = false;
            }
            return isValid;
        }
    }
}
