namespace Logic.Sms
{
    public class SmsConfiguration
    {
        //The maximum length of name and number for each SIM file. To be used when reading,
        //sending and deleting sim files in SMS Center Numbers library
        public const int cNameLengthOnSim = 18;

        #region Constructors
        /// <summary>
        /// A private constructor with only a constant makes this a holder that is never
        /// instantiated.
        /// </summary>
        private SmsConfiguration()
        {
        }
        #endregion
    }
}
