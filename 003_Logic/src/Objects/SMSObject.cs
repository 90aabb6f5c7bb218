/*
 * Wraps one SMS record (m_smsContent) as a bindable object whose setters raise OnPropertyChanged
 * so bound views refresh. Assigning Text drives the main calculation: it picks a character format,
 * works out how many messages the text needs and how full the current one is, and then either
 * announces the new counts or hands the previous text to SmsMessageTextBoxUpdate when the limit is
 * exceeded. Setting SMSStatus also moves the message into the matching GUI folder (Status) unless
 * it is in Trash. ToXmlElement, the XElement constructor and UpdateXmlElement read and write the
 * same element names, and they delegate the receiver list to SMSRecivers. The vCard data is parsed
 * lazily from Text the first time it is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.SMSClassExtensions;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.Convert.PduParser;
using Logic.Enums;
using Logic.Interactions;
using Logic.Common;
using Logic.Configuration;
using Logic.Lang;
using Logic.Customization;
using Logic.Sms.Coding;
using Logic.State;


namespace Logic.Objects 
{
    /// <summary>
    /// Subscribers receive the text the message box should show; the Text setter raises it with the
    /// previous text when a new text needs more messages than allowed.
    /// </summary>
    public delegate void SmsMessageTextBoxUpdateDelegate(string textToUpdateWith);

    /// <summary>
    /// Most setters store into m_smsContent and raise OnPropertyChanged with the property's own
    /// name, and some also raise it for derived display strings that depend on the value.
    /// </summary>
    public class SMSObject : BindableObject
    {
        /// <summary>
        /// Set by GetMessageFormat; it selects the row used in each of the four length tables.
        /// </summary>
        private enum MessageFormat {
            SevenBit,
            EightBit,
            Unicode
        }

        public event SmsMessageTextBoxUpdateDelegate SmsMessageTextBoxUpdate;
        private SmsCodingHelper smsCodingHelper = new SmsCodingHelper();
        /// <summary>
        /// Stays at 160 in this class; only NbrOfAllowedChars reads it.
        /// </summary>
        int nbrOfCharInMessage = 160;
        SMSContent m_smsContent;
        SMSGuiStatus m_status;

        /// <summary>
        /// These fields are recomputed by the Text setter on each accepted change. init starts them
        /// at 0 messages and 160 characters, and an object built from an SMSContent keeps those
        /// values until Text is assigned.
        /// </summary>
        MessageFormat m_messageFormat;
        int m_nbrOfMessages;
        int m_charsLeftInMessage;
        int m_charsInMessage;

        /// <summary>
        /// These per-format segment lengths are filled lazily by initFormatLookUp on the first text
        /// that is not 7-bit encodable, because 7-bit text is measured by EncodedBytes instead.
        /// </summary>
        Dictionary<MessageFormat, int> m_FormatMaxLengthLookUp;
        Dictionary<MessageFormat, int> m_FormatFirstMessageLengthLookUp;
        Dictionary<MessageFormat, int> m_FormatSecondMessageLengthLookUp;
        Dictionary<MessageFormat, int> m_FormatOtherMessageLengthLookUp;


        /// <summary>
        /// Localized strings come from a shared instance, so the display properties follow the
        /// current language.
        /// </summary>
        public Logic.Lang.SmsMessage Message { get { return Logic.Lang.SmsMessage.Instance(); } }
        public Logic.Customization.SMSCustomization Customization { get { return Logic.Customization.SMSCustomization.Instance(); } }

        public int ID { get; set; }

        public string NbrOfSMSString
        {
            get
            {
                // Joins the message count, a localized word, the configured limit and a second
                // localized word with single spaces.
                return m_nbrOfMessages + " " + Message.Of + " " + SMSConfigObject.NbrOfMessagesAllowed + " " + Message.SMS;
            }
        }

        public string NbrOfLettersLeftInSMSString
        {
            get
            {
                // Text appears only when the two counters differ by 10 or less. For example, a
                // Unicode text of 130 characters gives 60 and 64, which differ by 4, so the result
                // is "60 of 64" plus the localized word. At 100 characters the values are 30 and
                // 64, and the result is empty.
                if ((m_charsInMessage - m_charsLeftInMessage) <= 10) {
                    return m_charsLeftInMessage + " " + Message.Of + " " + m_charsInMessage + " " + Message.Letters;
                }

                return "";
            }
        }

        public bool IsMessageLongerThenAllowedToSend
        {
            get
            {
                // The Text setter stores the new count even when it exceeds the limit, so this
                // stays true until the text changes again.
                return (m_nbrOfMessages > SMSConfigObject.NbrOfMessagesAllowed);
            }
        }

        public string Text
        {  
            get
            {
                return m_smsContent.text;
            }
            set
            {
                // A null value or a value equal to the current text is ignored, and no
                // notifications are raised for it.
                if( null != value && value != m_smsContent.text ) {
                    string oldText = m_smsContent.text;

                    // A null previous text is passed to SmsMessageTextBoxUpdate as an empty
                    // string.
                    if( null == oldText ) { oldText = ""; }
                    m_smsContent.text = value;
                    OnPropertyChanged("Text");
                    // The format decides which sizing path follows.
                    m_messageFormat = GetMessageFormat(m_smsContent.text);

                    if (m_messageFormat == MessageFormat.SevenBit) {
                        int nbrOfMessages, charsLeftInMessage, charsInMessage;
                        // For 7-bit text, EncodedBytes does the sizing, and m_charsInMessage is
                        // stored as the sum of its last two outputs.
                        EncodedBytes.Calculate7BitSpace(m_smsContent.text, out nbrOfMessages, out charsLeftInMessage, out charsInMessage);

                        m_nbrOfMessages = nbrOfMessages;
                        m_charsLeftInMessage = charsLeftInMessage;
                        m_charsInMessage = charsLeftInMessage + charsInMessage;
                    }
                    else {
                        // The tables are built on first use only.
                        if (m_FormatMaxLengthLookUp == null) {
                            initFormatLookUp();
                        }

                        int maxLength = m_FormatMaxLengthLookUp[m_messageFormat];

                        int textLength = m_smsContent.text.Length;
                        int nbrOfMessages = 0;
                        int charsInMessage = 0;
                        int charsLeftInMessage = 0;

                        // Texts that fit the first segment give one message. For example, a
                        // Unicode text of 50 characters gives 1 message, 50 and 70.
                        if (textLength <= m_FormatFirstMessageLengthLookUp[m_messageFormat]) {

                            nbrOfMessages = 1;
                            charsInMessage = m_FormatFirstMessageLengthLookUp[m_messageFormat];
                            charsLeftInMessage = textLength;

                        }
                        else if (textLength <= m_FormatFirstMessageLengthLookUp[m_messageFormat] + m_FormatSecondMessageLengthLookUp[m_messageFormat]) {
                            // Texts that fit the first two segments give two messages. For
                            // example, a Unicode text of 100 characters exceeds 70 but is within
                            // 70 + 64 = 134, so it gives 2 messages, 64 per message and 100 - 70 =
                            // 30.
                            nbrOfMessages = 2;
                            charsInMessage = m_FormatSecondMessageLengthLookUp[m_messageFormat];
                            charsLeftInMessage = (textLength - m_FormatFirstMessageLengthLookUp[m_messageFormat]);
                        }
                        else {
                            // Characters beyond the first two segments are divided by the
                            // later-segment size, and 3 is added. For example, a Unicode text of
                            // 200 characters gives (200 - 134) / 67 + 3 = 3 messages, with 66
                            // characters in the last one.
                            nbrOfMessages = (textLength - m_FormatFirstMessageLengthLookUp[m_messageFormat] - m_FormatSecondMessageLengthLookUp[m_messageFormat]) / m_FormatOtherMessageLengthLookUp[m_messageFormat] + 3;
                            charsInMessage = m_FormatOtherMessageLengthLookUp[m_messageFormat];

                            charsLeftInMessage = textLength - m_FormatFirstMessageLengthLookUp[m_messageFormat] - m_FormatSecondMessageLengthLookUp[m_messageFormat] - m_FormatOtherMessageLengthLookUp[m_messageFormat] * (nbrOfMessages - 3);

                            // An exact fill would otherwise count one message too many. For
                            // example, 268 Unicode characters give (268 - 134) / 67 + 3 = 5 and
                            // then 0 left, which becomes 4 messages with 67 characters.
                            if (charsLeftInMessage == 0) {
                                nbrOfMessages--;
                                charsLeftInMessage = m_FormatOtherMessageLengthLookUp[m_messageFormat];
                            }
                        }

                        m_nbrOfMessages = nbrOfMessages;
                        m_charsLeftInMessage = charsLeftInMessage;
                        m_charsInMessage = charsInMessage;
                    }
                    
                    // Within the limit, the count strings and NbrOfAllowedChars are announced,
                    // along with "Of".
                    if (m_nbrOfMessages <= SMSConfigObject.NbrOfMessagesAllowed) {
                        OnPropertyChanged("NbrOfSMSString");
                        OnPropertyChanged("NbrOfLettersLeftInSMSString");
                        OnPropertyChanged("NbrOfAllowedChars");
                        OnPropertyChanged("Of");
                    }
                    else  {

                        // Over the limit, the counts are not announced; the new text and counts
                        // remain stored, and the subscriber is given the previous text to put
                        // back. With no subscriber, nothing else happens.
                        if (SmsMessageTextBoxUpdate != null) {
                            SmsMessageTextBoxUpdate(oldText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the four tables with a first-segment, second-segment and later-segment size per
        /// format. The maximum is ten times the later-segment size, for example 10 × 67 = 670 for
        /// Unicode.
        /// </summary>
        private void initFormatLookUp()
        {
            m_FormatMaxLengthLookUp = new Dictionary<MessageFormat, int>();
            m_FormatMaxLengthLookUp.Add(MessageFormat.SevenBit, 10 * 153);
            m_FormatMaxLengthLookUp.Add(MessageFormat.EightBit, 10 * 134);
            m_FormatMaxLengthLookUp.Add(MessageFormat.Unicode, 10 * 67);

            m_FormatFirstMessageLengthLookUp = new Dictionary<MessageFormat, int>();
            m_FormatFirstMessageLengthLookUp.Add(MessageFormat.SevenBit, 160);
            m_FormatFirstMessageLengthLookUp.Add(MessageFormat.EightBit, 140);
            m_FormatFirstMessageLengthLookUp.Add(MessageFormat.Unicode,70);

            m_FormatSecondMessageLengthLookUp = new Dictionary<MessageFormat, int>();
            m_FormatSecondMessageLengthLookUp.Add(MessageFormat.SevenBit, 146);
            m_FormatSecondMessageLengthLookUp.Add(MessageFormat.EightBit, 128);
            m_FormatSecondMessageLengthLookUp.Add(MessageFormat.Unicode, 64);

            m_FormatOtherMessageLengthLookUp = new Dictionary<MessageFormat, int>();
            m_FormatOtherMessageLengthLookUp.Add(MessageFormat.SevenBit, 153);
            m_FormatOtherMessageLengthLookUp.Add(MessageFormat.EightBit, 134);
            m_FormatOtherMessageLengthLookUp.Add(MessageFormat.Unicode, 67);

        }

        /// <summary>
        /// Returns SevenBit when EncodedBytes accepts the text. Otherwise it uses the highest
        /// character code to choose between EightBit and Unicode.
        /// </summary>
        MessageFormat GetMessageFormat(string text)
        {
            MessageFormat format;

            if (EncodedBytes.Is7BitEncodable(text)) {
                format = MessageFormat.SevenBit;

            }
            else {
                int largestCharCode = 0;

                // This reads m_smsContent.text rather than the argument; the Text setter passes
                // that same string. Empty text leaves the highest code at 0.
                if (m_smsContent.text.Length > 0) {
                    largestCharCode = (int)m_smsContent.text.ToCharArray().Max();
                }

                // Codes up to 255 fit in one byte, so the message is treated as 8-bit; any higher
                // code forces Unicode.
                if (largestCharCode < 256)
                    format = MessageFormat.EightBit;
                else {
                    format = MessageFormat.Unicode;
                }

            }

            return format; 
        }

        bool mIsProcessing;
        public bool IsProcessing
        {
            get
            {
                return mIsProcessing;
            }
            set
            {
                mIsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        public bool IsSimAvailable {
            get {
                // The value is read from SMSManager on every access rather than stored here.
                return SMSManager.IsSimAvaible;
            }
        }

        public string SaveToSIMText
        {
            get
            {
                // The button label switches between save and delete depending on whether the
                // message is on the SIM.
                if(!this.IsSMSSavedOnSIM) {
                    return Message.SaveToSIM;
                }

                return Message.DeleteFromSIM;
            }
        }
        public string SaveToSIMTooltipText
        {
            get
            {
                if (!this.IsSMSSavedOnSIM) {
                    return Message.ToolTipSMSSaveOnSimButton;
                }

                return Message.ToolTipSMSDeleteFromSimButton;
            }
        }


        public string TextPreview
        {
            get
            {
                // Long texts are cut to 67 characters plus "...", so the preview is at most 70
                // characters.
                if (Text.Length > 70)
                {
                    return Text.Substring(0, 67) + "...";
                }
                else
                {
                    return Text;
                }
            }

        }

        public string ReciverPrefix {
            get {
                // Received messages show the contact as sender, and every other status shows it as
                // recipient.
                if (SMSStatus == SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_READ ||
                    SMSStatus == SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD) {
                    return Message.From + " ";
                }

                return Message.To + " ";
            }
        }

        public int NbrOfAllowedChars
        {
            get
            {
                // The result is 160 times the configured message count, whatever the current
                // format is.
                return nbrOfCharInMessage * SMSConfigObject.NbrOfMessagesAllowed;
            }
        }

        public SMSRecivers Recivers { get; set; }

        public SMSContent SMSContent 
        {
            get
            {
                // Reading this property can change it: an empty phone number is filled from the
                // first receiver, if there is one.
                if (m_smsContent.phoneNumber == null || m_smsContent.phoneNumber.Equals(string.Empty)) {
                    if (Recivers.TheRecivers.Count > 0) {
                        m_smsContent.phoneNumber = Recivers.GetFirst().PhoneNumber;
                    }    
                }

                return m_smsContent;
            }
        }

        public bool IsSMSSavedOnSIM
        {
            get
            {
                return m_smsContent.isOnSIM;
            }
            set
            {
                // Notifications are raised only on a real change, and the SIM button text and
                // tooltip are refreshed with it.
                if (value != m_smsContent.isOnSIM) {
                    m_smsContent.isOnSIM = value;
                    OnPropertyChanged("IsSMSSavedOnSIM");
                    OnPropertyChanged("SaveToSIMText");
                    OnPropertyChanged("SaveToSIMTooltipText");
                }
            }
        }

        public int SIMIndex
        {
            get
            {
                return m_smsContent.index;
            }
            set
            {
                m_smsContent.index = value;
                OnPropertyChanged("SIMIndex");
            }
        }

        public bool IsDeliveryReportRequested
        {
            get
            {
                return m_smsContent.deliveryReport;
            }
            set
            {
                m_smsContent.deliveryReport = value;
                OnPropertyChanged("DeliveryReport");
            }
        }

        public SMSValidityPeriod ValidityPeriod
        {
            get
            {
                return m_smsContent.validityPeriod;
            }
            set
            {
                m_smsContent.validityPeriod = value;
                OnPropertyChanged("ValidityPeriod");
            }
        }

        public SMSStatus SMSStatus
        {
            get
            {
                return m_smsContent.smsStatus;
            }
            set
            {
                // After storing the status, the GUI folder is derived from it.
                m_smsContent.smsStatus = value;
                OnPropertyChanged("SMSStatus");

                // A message in Trash stays there whatever its status becomes.
                if (this.Status != SMSGuiStatus.Trash) {
                    switch (m_smsContent.smsStatus) {
                        case SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD:
                        case SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_READ:
                            this.Status = SMSGuiStatus.Inbox;
                            break;
                        case SMSStatus.SOLDAFEN_SMS_STATUS_SENT:
                            this.Status = SMSGuiStatus.Sent;
                            break;
                        case SMSStatus.SOLDAFEN_SMS_STATUS_UNSENT:
                            this.Status = SMSGuiStatus.Outbox;
                            break;
                        case SMSStatus.SOLDAFEN_SMS_STATUS_DRAFT:
                            this.Status = SMSGuiStatus.Draft;
                            break;
                        // Any other status leaves Status as it was.
                        default:
                            break;
                    }
                }
            }
        }

        public SMSClass SMSClass
        {
            get
            {
                return m_smsContent.smsClass;
            }
            set
            {
                m_smsContent.smsClass = value;
                OnPropertyChanged("SMSClass");
            }
        }

        public SMSAttachment SMSAttachment
        {
            get
            {
                return m_smsContent.smsAttachment;
            }
            set
            {
                m_smsContent.smsAttachment = value;
                OnPropertyChanged("SMSAttachment");
            }
        }

        public DateTime DateTime
        {
            get
            {
                return m_smsContent.dateTime;
            }
            set
            {
                m_smsContent.dateTime = value;
                OnPropertyChanged("DateTime");
                OnPropertyChanged("DateStringShort");
                OnPropertyChanged("DateStringLong");
            }
        }

        public string DateStringShort
        {
            get
            {
                // Messages from today show only the time, and older ones show only the date.
                DateTime now = DateTime.Now;
                if (now.Date == this.DateTime.Date)
                {
                    return this.DateTime.ToShortTimeString();
                }
                else
                {
                    return this.DateTime.ToShortDateString();
                }
            }
        }
        public string DateStringLong
        {
            get
            {
                // The result combines the short date with the long time, separated by a space.
                return this.DateTime.ToShortDateString() + " " + this.DateTime.ToLongTimeString();
            }
        }

        public bool IsReplyRequested
        {
            get
            {
                return m_smsContent.replyRequest;
            }
            set
            {
                m_smsContent.replyRequest = value;
                OnPropertyChanged("IsReplyRequested");
            }
        }

        public bool HasReplied { get; set; }

        bool m_IsWaitingForMessageSentEvent;

        public bool IsWaitingForMessageSentEvent
        {
            get { return m_IsWaitingForMessageSentEvent; }
            set 
            { 
                m_IsWaitingForMessageSentEvent = value;
                OnPropertyChanged("IsWaitingForMessageSentEvent");
            }
        }

        public SMSObject ReplyReference { get; set; }


        public SMSGuiStatus Status
        {
            get
            {
                return m_status;
            }
            set
            {
                // The change notification is raised only when the folder actually changes.
                if (m_status != value) {
                    m_status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public string SMSStatusText
        {
            get{
                string status = string.Empty;
                // A folder without a case here gives an empty string.
                switch (this.Status) {
                    case SMSGuiStatus.Inbox:
                        status = Message.MainMenuInbox;
                        break;
                    case SMSGuiStatus.Draft:
                        status = Message.MainMenuDraft;
                        break;
                    case SMSGuiStatus.Outbox:
                        status = Message.MainMenuOutbox;
                        break;
                    case SMSGuiStatus.Sent:
                        status = Message.MainMenuSent;
                        break;
                    case SMSGuiStatus.Trash:
                        status = Message.Trash;
                        break;
                    default:
                        break;
                }                     
                return status;
            }
        }

        #region V-Card Stuff

        /// <summary>
        /// These fields cache the result of initVCard.
        /// </summary>
        bool m_hasCheckedForVCard;
        bool m_isVCard;
        bool m_isValidVCard;
        PhoneBookPostObject m_vCardContact;
        bool m_isVCardSavedToPhoneBook;

        public bool IsVCard
        {
            get {
                // The message text is parsed on first access only.
                if (!m_hasCheckedForVCard) {
                    initVCard();
                }
                
                return m_isVCard;
            }
        }

        public PhoneBookPostObject VCardContact
        {
            get {
                if (!m_hasCheckedForVCard) {
                    initVCard();
                }

                return m_vCardContact;
            }
        }

        void initVCard()
        {
            // The full parse runs only when the text is recognized as a vCard. Otherwise
            // m_vCardContact stays unset.
            m_isVCard = VCardParser.IsVCard(Text);

            if (m_isVCard) {
                m_vCardContact = VCardParser.ParseVCard(Text, ref m_isValidVCard);
            }

            // Nothing here clears this flag, so a later change to Text is not parsed again.
            m_hasCheckedForVCard = true;
        }

        public bool IsVCardSavedToPhoneBook
        {
            get
            {
                return m_isVCardSavedToPhoneBook;
            }
            set
            {
                // The change notification is raised only when the value changes.
                if (m_isVCardSavedToPhoneBook != value) {
                    m_isVCardSavedToPhoneBook = value;
                    OnPropertyChanged("IsVCardSavedToPhoneBook");
                }
            }
        }

        #endregion V-Card Stuff

        public SMSObject() 
        {
            init();
        }

        /// <summary>
        /// Rebuilds a message from the element layout written by ToXmlElement and UpdateXmlElement.
        /// </summary>
        public SMSObject(XElement sms) 
        {
            init();
            // The content set up by init is replaced by a fresh record before the fields are read.
            this.m_smsContent = new SMSContent();

            try {
                ID = int.Parse(sms.Element("ID").Value);
                SIMIndex = int.Parse(sms.Element("SIMIndex").Value);
                // The date is stored as ticks, so it round-trips without regard to culture
                // formatting.
                DateTime = new DateTime(long.Parse(sms.Element("DateTime").Value));
                this.IsDeliveryReportRequested = bool.Parse(sms.Element("IsDeliveryReportRequested").Value);
                this.IsSMSSavedOnSIM = bool.Parse(sms.Element("IsSMSSavedOnSIM").Value);
                this.IsReplyRequested = bool.Parse(sms.Element("IsReplyRequested").Value);
                this.HasReplied = bool.Parse(sms.Element("HasReplied").Value);
                // Enums are stored as their integer values and are cast back here.
                this.ValidityPeriod = (SMSValidityPeriod)int.Parse(sms.Element("ValidityPeriod").Value);
                this.SMSClass = (SMSClass)int.Parse(sms.Element("SMSClass").Value);
                this.SMSAttachment = (SMSAttachment)int.Parse(sms.Element("SMSAttachment").Value);
                // Assigning SMSStatus already sets the GUI folder through its setter; the Status
                // element read below can then override it.
                this.SMSStatus = (SMSStatus)int.Parse(sms.Element("SMSStatus").Value);
                // This runs the Text sizing. Because no handler can be attached yet during
                // construction, an over-length text is kept as it is.
                this.Text = sms.Element("Text").Value;
                // A missing Recivers element gives an empty receiver list.
                Recivers = new SMSRecivers(sms.Element("Recivers"));

                // The element may be absent, in which case the value defaults to false.
                IsVCardSavedToPhoneBook = (sms.Element("IsVCardSavedToPhoneBook") != null) ? bool.Parse(sms.Element("IsVCardSavedToPhoneBook").Value) : false;

                // An explicit Status element wins; without one, the folder is derived from
                // SMSStatus.
                if (sms.Element("Status") != null) {
                    this.Status = (SMSGuiStatus)int.Parse(sms.Element("Status").Value);
                }
                else {
                    switch (this.SMSStatus) {
                        case SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD:
                        case SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_READ:
                            this.Status = SMSGuiStatus.Inbox;
                            break;
                        case SMSStatus.SOLDAFEN_SMS_STATUS_SENT:
                            this.Status = SMSGuiStatus.Sent;
                            break;
                        case SMSStatus.SOLDAFEN_SMS_STATUS_UNSENT:
                            this.Status = SMSGuiStatus.Outbox;
                            break;
                        case SMSStatus.SOLDAFEN_SMS_STATUS_DRAFT:
                            this.Status = SMSGuiStatus.Draft;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch {
                // A missing element or a value that cannot be parsed ends reading at that point;
                // the object keeps the fields read so far and the failure is only logged.
                SoldafenDbg.Logg(Severity.SOLDAFEN_CRITICAL, Block.SOLDAFEN_TRACE_CONTROL_AREA & Block.SOLDAFEN_TRACE_SMS, "SMSObject.SMSObject", "Error Parsing XML, SMS Not Correctly created");
            }
        }

        /// <summary>
        /// The record is used as given, and the counts keep their init values until Text is
        /// assigned.
        /// </summary>
        public SMSObject(SMSContent sms) 
        {
            init();
            this.m_smsContent = sms;
        }

        /// <summary>
        /// Shared by all constructors. It sets ID to -1, resets the counts, subscribes to language
        /// changes and creates an empty receiver list.
        /// </summary>
        private void init()
        {
            this.ID = -1;
            m_nbrOfMessages = 0;
            this.m_charsInMessage = 160;
            m_charsLeftInMessage = 0;

            // Each instance subscribes so its localized count strings refresh when the language
            // changes.
            Message.LanguageChanged += new LanguageChangedEventHandler(OnLanguageChanged);
            this.Recivers = new SMSRecivers();
        }

        private void OnLanguageChanged()
        {
            OnPropertyChanged("NbrOfSMSString");
            OnPropertyChanged("NbrOfLettersLeftInSMSString");
        }

        /// <summary>
        /// The element names here must match those read by the XElement constructor. Booleans are
        /// written as "True" or "False", which bool.Parse accepts.
        /// </summary>
        public XElement ToXmlElement(string nameOfTheElemente)
        {
            return new XElement(nameOfTheElemente,
                                        new XElement("ID", ID),
                                        new XElement("SIMIndex", SIMIndex),
                                        new XElement("DateTime", DateTime.Ticks),
                                        new XElement("IsDeliveryReportRequested", IsDeliveryReportRequested.ToString()),
                                        new XElement("IsSMSSavedOnSIM", IsSMSSavedOnSIM.ToString()),
                                        new XElement("IsReplyRequested", IsReplyRequested.ToString()),
                                        new XElement("HasReplied", HasReplied.ToString()),
                                        new XElement("ValidityPeriod", ((int)ValidityPeriod).ToString()),
                                        new XElement("SMSClass", ((int)SMSClass).ToString()),
                                        new XElement("SMSAttachment", ((int)SMSAttachment).ToString()),
                                        new XElement("SMSStatus", ((int)SMSStatus).ToString()),
                                        new XElement("Text", Text),
                                        new XElement("IsVCardSavedToPhoneBook", IsVCardSavedToPhoneBook.ToString()),
                                        new XElement("Status", ((int)Status).ToString()),
                                        Recivers.ToXmlElement()
                                       );
        }

        /// <summary>
        /// Overwrites an existing element in place. Every element except IsVCardSavedToPhoneBook
        /// and Status must already exist, or Element returns null and the assignment throws.
        /// </summary>
        public void UpdateXmlElement(XElement sms)
        {
            sms.Element("ID").Value = ID.ToString();
            sms.Element("SIMIndex").Value = SIMIndex.ToString();
            sms.Element("DateTime").Value = DateTime.Ticks.ToString();
            sms.Element("SIMIndex").Value = SIMIndex.ToString();
            sms.Element("IsDeliveryReportRequested").Value = IsDeliveryReportRequested.ToString();
            sms.Element("IsSMSSavedOnSIM").Value = IsSMSSavedOnSIM.ToString();
            sms.Element("IsReplyRequested").Value = IsReplyRequested.ToString();
            sms.Element("HasReplied").Value = HasReplied.ToString();
            sms.Element("ValidityPeriod").Value = ((int)ValidityPeriod).ToString();
            sms.Element("SMSClass").Value = ((int)SMSClass).ToString();
            sms.Element("SMSAttachment").Value = ((int)SMSAttachment).ToString();
            sms.Element("SMSStatus").Value = ((int)SMSStatus).ToString();
            // A null text is written as an empty string.
            sms.Element("Text").Value = (Text == null) ? string.Empty : Text;

            // The two optional elements are added when absent, so the element then matches what
            // ToXmlElement produces.
            if (sms.Element("IsVCardSavedToPhoneBook") != null) {
                sms.Element("IsVCardSavedToPhoneBook").Value = IsVCardSavedToPhoneBook.ToString();
            }
            else {
                sms.Add(new XElement("IsVCardSavedToPhoneBook", IsVCardSavedToPhoneBook.ToString()));
            }


            if(sms.Element("Status") != null) {
                sms.Element("Status").Value = ((int)Status).ToString();
            }
            else {
                sms.Add(new XElement("Status", ((int)Status).ToString()));
            }

            // The receiver children inside the existing Recivers element are replaced.
            Recivers.UpdateXmlElement(sms.Element("Recivers"));
        }

        public bool IsMessageStoredOnSim(string imsi, SMSContent smsContent)
        {
            // The SIM index and the text are compared; a message taken off the SIM keeps its old
            // index, and a new message may since have landed in that slot. The IMSI argument is
            // not used.
            if (this.SIMIndex != smsContent.index || this.Text != smsContent.text) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Derives the message status from the receivers' statuses and reports whether every
        /// receiver has a send error.
        /// </summary>
        internal bool UpdateStatus() {
            int[] statusCounts = new int[5];
            int sendErrorCount = 0;

            for (int index = 0; index < 5; index++) {
                statusCounts[index] = 0;
            }

            foreach(SMSReciverObject reciver in Recivers.TheRecivers) {
                // Each receiver's status is used as an index into a five-entry array, so its
                // integer value must be between 0 and 4.
                statusCounts[(int)reciver.SMSStatus]++;

                if (!reciver.SendErrorCode.Equals(string.Empty)) {
                    sendErrorCount++;
                }
            }

            // The message becomes SENT only when every receiver is sent; otherwise any unsent
            // receiver makes it UNSENT, and if neither holds the status is unchanged. An empty
            // list counts as all sent.
            if (statusCounts[(int)SMSStatus.SOLDAFEN_SMS_STATUS_SENT] == Recivers.TheRecivers.Count) {
                SMSStatus = SMSStatus.SOLDAFEN_SMS_STATUS_SENT;
            }
            else if (statusCounts[(int)SMSStatus.SOLDAFEN_SMS_STATUS_UNSENT] > 0) {
                SMSStatus = SMSStatus.SOLDAFEN_SMS_STATUS_UNSENT;
            }

            // This returns true only if every receiver has a non-empty SendErrorCode; an empty
            // list gives 0 == 0, which is true.
            return (sendErrorCount == Recivers.TheRecivers.Count);
        }

        /// <summary>
        /// Applies to received messages only. A received message with no receiver counts as
        /// alphanumeric, and sent messages always return false.
        /// </summary>
        public bool IsAlfaNumericSender() {
            if ((SMSStatus == SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD) ||
                (SMSStatus == SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_READ)) {
                if (Recivers.GetFirst() == null) {
                    return true;
                }
                else {
                    return Recivers.GetFirst().IsAlfaNumericNumber();
                }
            }

            return false;
        }
    }
}
