using System;
using System.Collections.Generic;

namespace Logic.Legacy
{
    /// <summary>
    /// Message store of the old Windows Mobile SMS application, read once when its file is
    /// imported. SMSManager's serialization binder maps the old types onto the types of this
    /// namespace, so they must stay [Serializable] and in this assembly.
    /// </summary>
    [Serializable]
    public class MessageCenter
    {
        private List<TextMessage> m_receivedList;
        private List<TextMessage> m_outboxList;
        private List<TextMessage> m_sentList;

        public List<TextMessage> ReceivedList
        {
            get { return m_receivedList; }
            set { m_receivedList = value; }
        }

        public List<TextMessage> OutboxList
        {
            get { return m_outboxList; }
            set { m_outboxList = value; }
        }

        public List<TextMessage> SentList
        {
            get { return m_sentList; }
            set { m_sentList = value; }
        }
    }
}
