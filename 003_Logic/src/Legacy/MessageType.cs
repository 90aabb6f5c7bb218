using System;

namespace Logic.Legacy
{
    /// <summary>
    /// Folder of a TextMessage in the old Windows Mobile SMS application.
    /// </summary>
    [Serializable]
    public enum MessageType
    {
        Received,
        Outbox,
        Sent
    }
}
