using System;

namespace Logic.Legacy
{
    /// <summary>
    /// One message of the old Windows Mobile SMS application (see MessageCenter).
    /// </summary>
    [Serializable]
    public class TextMessage
    {
        private string m_address;
        private DateTime m_dateTime;
        private string m_text;
        // Part of the stored message, which is why the binder accepts these two enum types.
        // Nothing reads them after the import.
        private MessageType m_type;
        private MessageFormat m_format;

        /// <summary>
        /// Phone number of the sender or receiver.
        /// </summary>
        public string Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        public DateTime DateTime
        {
            get { return m_dateTime; }
            set { m_dateTime = value; }
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
