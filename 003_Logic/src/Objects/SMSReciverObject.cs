using System;
using Logic.Customization;
using Logic.Lang;
using System.Xml.Linq;
using Calvalin.SOLDAFEN;


namespace Logic.Objects
{
    /// <summary>
    /// Represents a reciver for a sms. Contains a reference to a phonebook
    /// post or holds the phonenumber.
    /// </summary>
    public class SMSReciverObject : BindableObject
    {
        /// <summary>
        /// Status, phonebook post, send error code and delivery report are held in fields so their
        /// setters can raise change events for the string properties derived from them.
        /// </summary>
        private SMSStatus m_smsStatus;
        private PhoneBookPostObject m_phoneBookPost;
        private string m_sendErrorCode;
        private DeliveryReportObject m_deliveryReport;

        /// <summary>
        /// The counter and time are only stored here; the resend limits below are read and applied
        /// by callers.
        /// </summary>
        private int resendCounter;
        private DateTime resendTime;

        
        /// <summary>
        /// Shared across every reciver, so changing either value changes the resend limits for all
        /// of them at once.
        /// </summary>
        public static int NoOfResendAttemps = 3;
        public static double ResetResendTimerTime = 180.0;
        
        /// <summary>
        /// Gets whether the reciver is found in the phonebook or has an alphanumeric number.
        /// </summary>
        public bool IsNumberSaved
        {
            // A null number counts as alphanumeric, so a reciver with neither a post nor a number
            // also reports as saved.
            get { return PhoneBookPost != null || IsAlfaNumericNumber(); }
        }

        /// <summary>
        /// Gets the customization used by this reciver.
        /// </summary>
        public SMSCustomization Customization
        {
            get { return SMSCustomization.Instance(); }
        }

        /// <summary>
        /// Gets the message to use in this interface reciver.
        /// </summary>
        public SmsMessage Message
        {
            get { return SmsMessage.Instance(); }
        }

        /// <summary>
        /// Gets or sets the detaild delivery report object corresponding to this reciver.
        /// </summary>
        public DeliveryReportObject DeliveryReport
        {
            get { return m_deliveryReport; }
            set 
            {
                m_deliveryReport = value;
                // Only the derived string is announced, because bindings show DeliveryReportString
                // rather than the report object.
                OnPropertyChanged("DeliveryReportString");
            }
        }

        /// <summary>
        /// Gets or sets the delivery reference value of this reciver.
        /// </summary>
        public int DeliveryReference { get; set; }

        /// <summary>
        /// Gets or sets the PhoneNumber of this reciver, may be not set if a phonebook post is used.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the phonebook post that is associated with this reciver, null if none exists with this number.
        /// </summary>
        public PhoneBookPostObject PhoneBookPost
        {
            get { return m_phoneBookPost; }
            set 
            {
                m_phoneBookPost = value;
                // Presentation prefers the post's name, so replacing the post has to refresh it.
                OnPropertyChanged("Presentation");
            }
        }

        /// <summary>
        /// Gets or sets the status for this reciver.
        /// </summary>
        public SMSStatus SMSStatus
        {
            get { return m_smsStatus; }
            set
            { 
                m_smsStatus = value;
                // Both names are raised: the translated string for display and the raw status for
                // anything bound to the enum.
                OnPropertyChanged("SMSStatusString");
                OnPropertyChanged("SMSStatus");
            }
        }

        /// <summary>
        /// Gets or sets the detailed error code if the message failed to send.
        /// </summary>
        public string SendErrorCode
        {
            get { return m_sendErrorCode; }
            set
            {
                m_sendErrorCode = value;
                OnPropertyChanged("SendErrorCodeString");
            }
        }

        /// <summary>
        /// Gets or sets the message reference corresponding to the delivery report.
        /// </summary>
        public int MessageReference { get; set; }

        /// <summary>
        /// Gets the status string translated to a readable string.
        /// </summary>
        public string SMSStatusString
        {
            get
            {
                String statusString = string.Empty;
                // Any status without a case, such as a value read back from XML that matches no
                // member, gives an empty string.
                switch (SMSStatus)
                {
                    case SMSStatus.Incomming:
                        statusString = Message.MainMenuInbox;
                        break;
                    case SMSStatus.IncommingRead:
                        statusString = Message.MainMenuInbox;
                        break;
                    case SMSStatus.Sent:
                        statusString = Message.MainMenuSent;
                        break;
                    case SMSStatus.Outgoing:
                        statusString = Message.MainMenuOutbox;
                        break;
                    case SMSStatus.Draft:
                        statusString = Message.MainMenuDraft;
                        break;
                }
                return statusString;
            }
        }

        /// <summary>
        /// Gets a readable string from the send error code.
        /// </summary>
        public string SendErrorCodeString
        {
            get
            {
                // Null or empty means no code was recorded, which is how the parameterless
                // constructor starts.
                if (string.IsNullOrEmpty(SendErrorCode))
                    return string.Empty;
                // "NO SEND ERROR";
                if (int.Parse(SendErrorCode) == 0)
                    return string.Empty;
                // "NO SMS SERVICE";
                if (2201 == int.Parse(SendErrorCode))
                    return Message.ErrorMessageNumberNotAllowed;
                // "SMS SERVICE ERROR 1";
                if (2202 == int.Parse(SendErrorCode))
                    return Message.ErrorMessageNoService;
                // "SMS SERVICE ERROR"
                if (2200 == int.Parse(SendErrorCode))
                    return Message.ErrorMessageNoService;
                // "SMS SERVICE ERROR"
                // 2203 <unspecified network error>    
                return Message.ErrorMessageNoService;
            }
        }

        /// <summary>
        /// Gets the delivered text if a delivery report exists, otherwise an empty string.
        /// </summary>
        public string DeliveryReportString
        {
            get
            {
                if (DeliveryReport == null)
                    return "";
                return Message.Delivered;
            }
        }

        /// <summary>
        /// Gets the preferred name of the reciver, preferring a phonebook name before a number.
        /// </summary>
        public string Presentation
        {
            get
            {
                if (PhoneBookPost != null)
                    return PhoneBookPost.Name;
                else
                    return PhoneNumber;
            }
        }

        /// <summary>
        /// Creates an instance of a new sms reciver.
        /// </summary>
        public SMSReciverObject()
        {
            // Starts empty instead of null so SendErrorCodeString can return early and the XML
            // writer gets an empty element.
            SendErrorCode = "";
        }

        public int ResendCounter
        {
            get { return resendCounter; }
            set { resendCounter = value; }
        }

        public DateTime ResendTime
        {
            get { return resendTime; }
            set { resendTime = value; }
        }

        /// <summary>
        /// Rebuilds a reciver from the element written by ToXmlElement. DeliveryReference,
        /// PhoneNumber, SMSStatus and MessageReference are required, and a missing one throws
        /// NullReferenceException; DeliveryReport and SendErrorCode may be absent.
        /// </summary>
        public SMSReciverObject(XElement xml)
        {
            // DeliveryReport is assigned first, so its change event fires before the remaining
            // fields are set.
            DeliveryReport = xml.Element("DeliveryReport") != null ? new DeliveryReportObject(xml.Element("DeliveryReport")) : null;
            DeliveryReference = int.Parse(xml.Element("DeliveryReference").Value);
            SendErrorCode = xml.Element("SendErrorCode") != null ? xml.Element("SendErrorCode").Value : "";
            PhoneNumber = xml.Element("PhoneNumber").Value;
            // The status was stored as its integer value, so the cast accepts numbers that match
            // no enum member.
            SMSStatus = (SMSStatus)int.Parse(xml.Element("SMSStatus").Value);
            MessageReference = int.Parse(xml.Element("MessageReference").Value);
            // The resend time restarts at load, and the resend counter is not saved, so after
            // loading it starts again at zero.
            resendTime = DateTime.Now;
        }

        internal XElement ToXmlElement()
        {
            // The element names here have to match those read by the XElement constructor above.
            var xml = new XElement("Reciver", 
                new XElement("DeliveryReference", DeliveryReference),
                new XElement("SendErrorCode", SendErrorCode),
                new XElement("PhoneNumber", PhoneNumber),
                new XElement("SMSStatus", ((int)SMSStatus).ToString()),
                new XElement("MessageReference", MessageReference));
            // The report is left out when null, and the reader treats a missing element as no
            // report.
            if (DeliveryReport != null)
                xml.Add(DeliveryReport.ToXmlElement());

            return xml;
        }

        internal bool IsAlfaNumericNumber()
        {
            // A missing number is treated as alphanumeric, which lets IsNumberSaved count it as
            // saved.
            if (PhoneNumber == null)
                return true;

            // Only digits and '+' count as numeric, so "+4612345" gives false while a number with
            // spaces or dashes gives true.
            foreach (char c in PhoneNumber)
                if (!Char.IsDigit(c) && c != '+')
                    return true;
            return false;
        }
    }
}
