using System;

namespace Logic.Events
{
    /// <summary>
    /// Event data carrying a single text message.
    /// </summary>
    public class WMCoreEventArgs : EventArgs
    {
        private string m_message;

        public string Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Creates the event arguments with the given message.
        /// </summary>
        /// <param name="message"> The message </param>
        public WMCoreEventArgs(string message)
        {
            // The message is stored as given, including null. Message only reads it.
            m_message = message;
        }
    }
}
