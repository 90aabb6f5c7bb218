/*
 * Plain data holder for one SUPL event: its text, reference, message type and two display mode
 * flags, plus a Response string filled in afterwards.
 */
using Calvalin.SOLDAFEN;

namespace Logic.Objects
{
    public class SuplEventObject
    {
        public string Text { get; set; }
        public int Reference { get; set; }
        public string Response { get; set; }
        public bool IsYesNoMode { get; set;}
        public bool IsNotification { get; set; }
        public GPSSuplNIMessageType MessageType { get; set; }

        public SuplEventObject()
        {
        }
    }
}
