/*
 * Supplies the SMS user interface with its localized strings. Each public property reads one named
 * entry from the embedded resource set Logic.Lang.LanguageSMS.SMSLang through the private
 * getMessage helper. Callers reach the strings through the single object handed out by Instance(),
 * which is built with the Generic customization. getMessage first asks for the culture held in the
 * inherited m_cultureInfo field, then for English, and returns the fixed text "No Message" when
 * both lookups throw. Nothing is cached, so every property read performs a fresh resource lookup
 * and reflects the culture in effect at that moment.
 */
using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace Logic.Lang
{
    /// <summary>
    /// Inherits from Message, which supplies the culture field (m_cultureInfo) and the
    /// customization field (m_customisation) used below. This class adds only the resource manager,
    /// the shared instance and the string properties.
    /// </summary>
    public class SmsMessage : Message
    {
        /// <summary>
        /// Set once in the constructor to the SMS resource base name and the assembly that contains
        /// this class. getMessage is its only reader, so every property depends on it having been
        /// set.
        /// </summary>
        private System.Resources.ResourceManager m_appResourceManager;

        /// <summary>
        /// Holds the shared object returned by Instance(). It stays null until the first call and
        /// afterwards keeps referring to the same SmsMessage.
        /// </summary>
        private static SmsMessage m_instance;

        /// <summary>
        /// Protected, so outside code obtains the object through Instance(), while derived classes
        /// can still construct one and pass their own customization to the base class.
        /// </summary>
        protected SmsMessage(Logic.Enums.Customizations customization)
            : base(customization)
        {
            // The base name must match the namespace-qualified name of the compiled resource file.
            // GetExecutingAssembly returns the assembly holding this code, and ResourceManager
            // looks for culture-specific satellite assemblies relative to it. A wrong base name
            // does not fail here; it makes the lookups in getMessage throw, which ends in the "No
            // Message" fallback.
            m_appResourceManager = new ResourceManager("Logic.Lang.LanguageSMS.SMSLang", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Returns the shared SmsMessage and creates it on the first call. For example, the first
        /// call finds m_instance null, builds the object with the Generic customization and stores
        /// it. A second call skips creation and returns that same reference, so any state on the
        /// object is seen by all callers.
        /// </summary>
        public static SmsMessage Instance()
        {
            if (m_instance == null)
            {

                // Generic is the only customization passed on this path, so ApplicationTitle and
                // the base class see Generic for every object obtained through Instance().
                m_instance = new SmsMessage(Logic.Enums.Customizations.Generic);


            }
            return m_instance;
        }

        /// <summary>
        /// Resolves a resource key to text in up to three steps: the configured culture, then
        /// English, then the constant "No Message". Only an exception moves the search to the next
        /// step. GetString returns null without throwing when it finds a resource set that has no
        /// entry for the key, and that null goes straight back to the caller. Within each of the
        /// first two steps, ResourceManager itself already falls back along the culture's parent
        /// chain down to the neutral resources.
        /// </summary>
        private string getMessage(string messageName)
        {
            try
            {
                // Uses the culture from the base class; if m_cultureInfo is null, GetString uses
                // the current thread's UI culture instead. MissingManifestResourceException,
                // thrown when no resource set can be found at all, is swallowed by the empty catch
                // below.
                return m_appResourceManager.GetString(messageName, m_cultureInfo);
            }
            catch { }
            try
            {
                // Reached only when the first lookup threw. It retries with a newly created
                // English culture, so a missing satellite assembly for the configured culture can
                // still produce English text here.
                return m_appResourceManager.GetString(messageName, new CultureInfo("en"));
            }
            catch { }
            // Reached only when both lookups threw. getMessage therefore never lets an exception
            // escape, and no property of this class throws; callers get this literal text instead.
            return "No Message";
        }


        #region Application
        #region Application Properties
        /// <summary>
        /// Unlike every other property, the key for the title is chosen per customization.
        /// </summary>
        public string ApplicationTitle
        {
            get {
                // The switch has only a default branch, so every value of m_customisation, Generic
                // included, maps to the same key. A customization that should show a different
                // title needs its own case that returns a different key.
                switch (m_customisation)
                {

                    default: return getMessage("ApplicationTitle");
                }
            }
        }
        #endregion
        #endregion

        #region Common Words
        /// <summary>
        /// Each property in this region passes a key equal to its own name. The resource file has
        /// to contain the key string, not the property name, so renaming a property must leave the
        /// literal unchanged unless the resource entry is renamed too.
        /// </summary>
        public string Send
        {
            get { return getMessage("Send"); }
        }
        public string Receive
        {
            get { return getMessage("Receive"); }
        }
        public string Reply
        {
            get { return getMessage("Reply"); }
        }
        public string Forward
        {
            get { return getMessage("Forward"); }
        }
        public string To
        {
            get { return getMessage("To"); }
        }
        public string From
        {
            get { return getMessage("From"); }
        }
        public string Number
        {
            get { return getMessage("Number"); }
        }
        public string MobileNumber
        {
            get { return getMessage("MobileNumber"); }
        }
        public string HomeNumber
        {
            get { return getMessage("HomeNumber"); }
        }
        public string WorkNumber
        {
            get { return getMessage("WorkNumber"); }
        }
        public string OtherNumber
        {
            get { return getMessage("OtherNumber"); }
        }
        public string Name
        {
            get { return getMessage("Name"); }
        }
        public string Text
        {
            get { return getMessage("Text"); }
        }
        public string Message
        {
            get { return getMessage("Message"); }
        }
        /// <summary>
        /// A Contacts entry that is missing only in the active culture's file but present in the
        /// neutral resources still yields text, through ResourceManager's own parent fallback
        /// inside the first lookup.
        /// </summary>
        public string Contacts
        {
            get { return getMessage("Contacts"); }
        }
        public string Trash
        {
            get { return getMessage("Trash"); }
        }
        public string AddressBook
        {
            get { return getMessage("AddressBook"); }
        }
        public string Groups
        {
            get { return getMessage("Groups"); }
        }
        public string AddGroup
        {
            get { return getMessage("AddGroup"); }
        }
        public string EditGroup
        {
            get { return getMessage("EditGroup"); }
        }
        public string DeleteGroup
        {
            get { return getMessage("DeleteGroup"); }
        }
        public string GroupFamily
        {
            get { return getMessage("GroupFamily"); }
        }
        public string GroupCollegues
        {
            get { return getMessage("GroupCollegues"); }
        }
        public string GroupFriends
        {
            get { return getMessage("GroupFriends"); }
        }
        public string GroupOthers
        {
            get { return getMessage("GroupOthers"); }
        }
        public string GroupName
        {
            get { return getMessage("GroupName"); }
        }
        public string Import
        {
            get { return getMessage("Import"); }
        }
        public string Export
        {
            get { return getMessage("Export"); }
        }
        public string AddPost
        {
            get { return getMessage("AddPost"); }
        }
        public string SynchWithSIM
        {
            get { return getMessage("SynchWithSIM"); }
        }
        public string Search
        {
            get { return getMessage("Search"); }
        }
        public string SortOrder
        {
            get { return getMessage("SortOrder"); }
        }
        public string Memory
        {
            get { return getMessage("Memory"); }
        }
        #endregion

        #region ShortMessages
        /// <summary>
        /// From here to the end of the class every property follows the same pattern as Common
        /// Words. The key equals the property name, each read performs a fresh lookup, and the
        /// result is text, null or "No Message" under the rules of getMessage.
        /// </summary>
        public string TabHeaderSMS
        {
            get { return getMessage("TabHeaderSMS"); }
        }
        public string TabHeaderOther
        {
            get { return getMessage("TabHeaderOther"); }
        }
        public string TabHeaderSending
        {
            get { return getMessage("TabHeaderSending"); }
        }
        /// <summary>
        /// ResourceManager matches keys case-sensitively by default, so this literal must match its
        /// resource entry character for character.
        /// </summary>
        public string TabHeaderRecieving
        {
            get { return getMessage("TabHeaderRecieving"); }
        }
        public string TabHeaderConfiguration
        {
            get { return getMessage("TabHeaderConfiguration"); }
        }
        public string TabHeaderStatus
        {
            get { return getMessage("TabHeaderStatus"); }
        }

        public string GroupBoxHeaderSending
        {
            get { return getMessage("GroupBoxHeaderSending"); }
        }
        public string GroupBoxHeaderSettings
        {
            get { return getMessage("GroupBoxHeaderSettings"); }
        }
        public string GroupBoxHeaderNotification
        {
            get { return getMessage("GroupBoxHeaderNotification"); }
        }

        /// <summary>
        /// The main-menu captions are independent lookups; reading several of them in a row costs
        /// one resource lookup each.
        /// </summary>
        public string MainMenuNew
        {
            get { return getMessage("MainMenuNew"); }
        }
        public string MainMenuMessage
        {
            get { return getMessage("MainMenuMessage"); }
        }
        public string MainMenuInbox
        {
            get { return getMessage("MainMenuInbox"); }
        }
        public string MainMenuDraft
        {
            get { return getMessage("MainMenuDraft"); }
        }
        public string MainMenuOutbox
        {
            get { return getMessage("MainMenuOutbox"); }
        }
        public string MainMenuSent
        {
            get { return getMessage("MainMenuSent"); }
        }
        public string MainMenuConversation
        {
            get { return getMessage("MainMenuConversation"); }
        }
        public string MainMenuPhonebook
        {
            get { return getMessage("MainMenuPhonebook"); }
        }
        public string MainMenuConfiguration
        {
            get { return getMessage("MainMenuConfiguration"); }
        }

        /// <summary>
        /// The Conf-prefixed labels come only from resources. No value here is formatted or
        /// combined with runtime data.
        /// </summary>
        public string ConfServiceCenter
        {
            get { return getMessage("ConfServiceCenter"); }
        }
        public string ConfDefaultServiceCenter
        {
            get { return getMessage("ConfDefaultServiceCenter"); }
        }
        public string ConfPhoneNumber
        {
            get { return getMessage("ConfPhoneNumber"); }
        }
        public string ConfValidityPeriod
        {
            get { return getMessage("ConfValidityPeriod"); }
        }
        public string ConfDeliveryReport
        {
            get { return getMessage("ConfDeliveryReport"); }
        }
        public string ConfStatusReport
        {
            get { return getMessage("ConfStatusReport"); }
        }
        public string ConfSmsMemoryLeft
        {
            get { return getMessage("ConfSmsMemoryLeft"); }
        }
        public string ConfPhonebookMemoryLeft
        {
            get { return getMessage("ConfPhonebookMemoryLeft"); }
        }
        public string ConfRequestReply
        {
            get { return getMessage("ConfRequestReply"); }
        }
        public string ConfConnectionType
        {
            get { return getMessage("ConfConnectionType"); }
        }
        public string ConfAutoRetrySending
        {
            get { return getMessage("ConfAutoRetrySending"); }
        }
        public string ConfShowClassZeroSms
        {
            get { return getMessage("ConfShowClassZeroSms"); }
        }
        public string ConfIncludeMessagesBodyInReply
        {
            get { return getMessage("ConfIncludeMessagesBodyInReply"); }
        }
        public string ConfPlaySoundOnNewSms
        {
            get { return getMessage("ConfPlaySoundOnNewSms"); }
        }
        public string ConfShowAnimationOnNewSms
        {
            get { return getMessage("ConfShowAnimationOnNewSms"); }
        }
        public string ConfConcatenatedRange
        {
            get { return getMessage("ConfConcatenatedRange"); }
        }

        /// <summary>
        /// The ComboBoxVal entries supply display text only. Which underlying setting each item
        /// selects is decided wherever these strings are used, not here.
        /// </summary>
        public string ComboBoxValPerOneHour
        {
            get { return getMessage("ComboBoxValPerOneHour"); }
        }
        public string ComboBoxValPerTwelveHours
        {
            get { return getMessage("ComboBoxValPerTwelveHours"); }
        }
        public string ComboBoxValPerOneDay
        {
            get { return getMessage("ComboBoxValPerOneDay"); }
        }
        public string ComboBoxValPerOneWeek
        {
            get { return getMessage("ComboBoxValPerOneWeek"); }
        }
        public string ComboBoxValPerNetworkMax
        {
            get { return getMessage("ComboBoxValPerNetworkMax"); }
        }
        /// <summary>
        /// The four connection-type captions are plain localized text. Callers that need to know
        /// which option was picked should not compare against these strings, because their content
        /// changes with the culture.
        /// </summary>
        public string ComboBoxConnectionTypePSAuto
        {
            get { return getMessage("ComboBoxConnectionTypePSAuto"); }
        }
        public string ComboBoxConnectionTypeCSAuto
        {
            get { return getMessage("ComboBoxConnectionTypeCSAuto"); }
        }
        public string ComboBoxConnectionTypePS
        {
            get { return getMessage("ComboBoxConnectionTypePS"); }
        }
        public string ComboBoxConnectionTypeCS
        {
            get { return getMessage("ComboBoxConnectionTypeCS"); }
        }

        /// <summary>
        /// An empty entry in a resource file comes back as an empty string and is not replaced by
        /// the fallback, because getMessage falls back only on exceptions.
        /// </summary>
        public string ToolTipPhoneBookDeletePost
        {
            get { return getMessage("ToolTipPhoneBookDeletePost"); }
        }
        public string ToolTipPhoneBookEditPost
        {
            get { return getMessage("ToolTipPhoneBookEditPost"); }
        }
        public string ToolTipPhoneBookSavePost
        {
            get { return getMessage("ToolTipPhoneBookSavePost"); }
        }
        public string ToolTipPhoneBookCancel
        {
            get { return getMessage("ToolTipPhoneBookCancel"); }
        }
        public string ToolTipPhoneBookImportPost
        {
            get { return getMessage("ToolTipPhoneBookImportPost"); }
        }
        public string ToolTipPhoneBookExportPost
        {
            get { return getMessage("ToolTipPhoneBookExportPost"); }
        }
        public string ToolTipPhoneBookAddPost
        {
            get { return getMessage("ToolTipPhoneBookAddPost"); }
        }
        public string ToolTipPhoneBookButton
        {
            get { return getMessage("ToolTipPhoneBookButton"); }
        }
        public string ToolTipSynchWithSIM
        {
            get { return getMessage("ToolTipSynchWithSIM"); }
        }
        public string ToolTipNewSMSCancelButton
        {
            get { return getMessage("ToolTipNewSMSCancelButton"); }
        }
        public string ToolTipNewSMSSaveButton
        {
            get { return getMessage("ToolTipNewSMSSaveButton"); }
        }
        public string ToolTipNewSMSSendButton
        {
            get { return getMessage("ToolTipNewSMSSendButton"); }
        }
        public string ToolTipSMSEditButton
        {
            get { return getMessage("ToolTipSMSEditButton"); }
        }
        public string ToolTipSMSResendButton
        {
            get { return getMessage("ToolTipSMSResendButton"); }
        }
        public string ToolTipSMSReplyButton
        {
            get { return getMessage("ToolTipSMSReplyButton"); }
        }
        public string ToolTipSMSForwardButton
        {
            get { return getMessage("ToolTipSMSForwardButton"); }
        }
        public string ToolTipSMSSendButton
        {
            get { return getMessage("ToolTipSMSSendButton"); }
        }
        public string ToolTipSMSDeleteButton
        {
            get { return getMessage("ToolTipSMSDeleteButton"); }
        }
        public string ToolTipSMSSaveOnSimButton
        {
            get { return getMessage("ToolTipSMSSaveOnSimButton"); }
        }
        public string ToolTipSMSDeleteFromSimButton
        {
            get { return getMessage("ToolTipSMSDeleteFromSimButton"); }
        }
        public string ToolTipSMSSavedOnSIM
        {
            get { return getMessage("ToolTipSMSSavedOnSIM"); }
        }
        public string ToolTipContactSavedOnSIM
        {
            get { return getMessage("ToolTipContactSavedOnSIM"); }
        }
        public string ToolTipRecievedSMSClose
        {
            get { return getMessage("ToolTipRecievedSMSClose"); }
        }
        public string ToolTipRecievedSMSSaveNumber
        {
            get { return getMessage("ToolTipRecievedSMSSaveNumber"); }
        }
        public string ToolTipClearNewMessage
        {
            get { return getMessage("ToolTipClearNewMessage"); }
        }

        /// <summary>
        /// The sort captions come in ascending and descending pairs for date and name. Each
        /// direction has its own key, so a culture can word the two directions independently.
        /// </summary>
        public string SortDateAsc
        {
            get { return getMessage("SortDateAsc"); }
        }
        public string SortDateDesc
        {
            get { return getMessage("SortDateDesc"); }
        }
        public string SortNameAsc
        {
            get { return getMessage("SortNameAsc"); }
        }
        public string SortNameDesc
        {
            get { return getMessage("SortNameDesc"); }
        }
        public string Resend
        {
            get { return getMessage("Resend"); }
        }
        public string DeleteFromSIM
        {
            get { return getMessage("DeleteFromSIM"); }
        }
        public string SaveToSIM
        {
            get { return getMessage("SaveToSIM"); }
        }
        public string Delivered
        {
            get { return getMessage("Delivered"); }
        }
        public string SMS
        {
            get { return getMessage("SMS"); }
        }
        /// <summary>
        /// Short words such as Of and Letters are returned as separate entries. Any sentence built
        /// from them is put together by the caller, so word order in other languages depends on
        /// that caller rather than on this class.
        /// </summary>
        public string Of
        {
            get { return getMessage("Of"); }
        }
        public string Letters
        {
            get { return getMessage("Letters"); }
        }
        public string SimSmsStorageIsFull
        {
            get { return getMessage("SimSmsStorageIsFull"); }
        }
        /// <summary>
        /// The error texts are returned as stored; nothing here inserts a number or a name into
        /// them, so any placeholders in the resource text reach the caller unchanged.
        /// </summary>
        public string ErrorMessageNoReciever
        {
            get { return getMessage("ErrorMessageNoReciever"); }
        }
        public string ErrorMessageNumberNotAllowed
        {
            get { return getMessage("ErrorMessageNumberNotAllowed"); }
        }
        public string ErrorMessageNoService
        {
            get { return getMessage("ErrorMessageNoService"); }
        }
        public string VCardContact
        {
            get { return getMessage("VCardContact"); }
        }
        public string VCardSaveContact
        {
            get { return getMessage("VCardSaveContact"); }
        }
        public string MessageBoxDotNetText
        {
            get { return getMessage("MessageBoxDotNetText"); }
        }
        /// <summary>
        /// Message-box headings and body texts use separate keys, so a heading and its text can be
        /// localized, and can fall back, independently of each other.
        /// </summary>
        public string MessageBoxReplyRequestHeading
        {
            get { return getMessage("MessageBoxReplyRequestHeading"); }
        }
        public string MessageBoxReplyRequestReplyText
        {
            get { return getMessage("MessageBoxReplyRequestReplyText"); }
        }
        public string MessageBoxReplyRequestDeleteText
        {
            get { return getMessage("MessageBoxReplyRequestDeleteText"); }
        }
        public string MessageBoxMessageTooLongText
        {
            get { return getMessage("MessageBoxMessageTooLongText"); }
        }
        public string MessageBoxUtilityAlreadyInUseText
        {
            get { return getMessage("MessageBoxUtilityAlreadyInUseText"); }
        }
        public string MessageBoxUtilityAlreadyInUseHeading
        {
            get { return getMessage("MessageBoxUtilityAlreadyInUseHeading"); }
        }
        public string MessageBoxSaveToSimNameHeader
        {
            get { return getMessage("MessageBoxSaveToSimNameHeader"); }
        }
        public string MessageBoxSaveToSimNameText
        {
            get { return getMessage("MessageBoxSaveToSimNameText"); }
        }
        /// <summary>
        /// StateName, StateNameAndNumber and StateNumber are three separate entries rather than one
        /// string formatted from parts.
        /// </summary>
        public string StateName
        {
            get { return getMessage("StateName"); }
        }
        public string StateNameAndNumber
        {
            get { return getMessage("StateNameAndNumber"); }
        }
        public string StateNumber
        {
            get { return getMessage("StateNumber"); }
        }
        public string EraseContact
        {
            get { return getMessage("EraseContact"); }
        }
        public string Information
        {
            get { return getMessage("Information"); }
        }
        
        public string UnsavedContactsFound
        {
            get { return getMessage("UnsavedContactsFound"); }
        }
        public string ThereAreContactsOnTheSim
        {
            get { return getMessage("ThereAreContactsOnTheSim"); }
        }
        public string DoYouWantToCopyThem
        {
            get { return getMessage("DoYouWantToCopyThem"); }
        }
        public string DeleteContact
        {
            get { return getMessage("DeleteContact"); }
        }
        public string DeleteContactQuestion
        {
            get { return getMessage("DeleteContactQuestion"); }
        }
        public string DeleteContactsQuestion
        {
            get { return getMessage("DeleteContactsQuestion"); }
        }
        public string DeleteAllContactsQuestion
        {
            get { return getMessage("DeleteAllContactsQuestion"); }
        }
        public string DeleteGroupQuestion
        {
            get { return getMessage("DeleteGroupQuestion"); }
        }
        public string DeleteSeveralGroupsQuestion
        {
            get { return getMessage("DeleteSeveralGroupsQuestion"); }
        }
        public string DeleteAllGroupsQuestion
        {
            get { return getMessage("DeleteAllGroupsQuestion"); }
        }
        /// <summary>
        /// QuestionMark is looked up like any other entry, so each culture can supply its own
        /// punctuation for callers that append it to other texts.
        /// </summary>
        public string QuestionMark
        {
            get { return getMessage("QuestionMark"); }
        }
        public string DeleteMultipleSmsQuestion
        {
            get { return getMessage("DeleteMultipleSmsQuestion"); }
        }
        public string DeleteAllSmsQuestion
        {
            get { return getMessage("DeleteAllSmsQuestion"); }
        }
        public string DeleteSmsQuestion
        {
            get { return getMessage("DeleteSmsQuestion"); }
        }
        public string DeleteMessages
        {
            get { return getMessage("DeleteMessages"); }
        }
        public string Recover
        {
            get { return getMessage("Recover"); }
        }
        public string EmptyContactListMessage
        {
            get { return getMessage("EmptyContactListMessage"); }
        }
        public string EmptyContactList
        {
            get { return getMessage("EmptyContactList"); }
        }
        /// <summary>
        /// Mobile, Work, Other and Home use keys distinct from MobileNumber, WorkNumber,
        /// OtherNumber and HomeNumber in Common Words, so each of the two sets is translated on its
        /// own.
        /// </summary>
        public string Mobile
        {
            get { return getMessage("Mobile"); }
        }
        public string Work
        {
            get { return getMessage("Work"); }
        }
        public string Other
        {
            get { return getMessage("Other"); }
        }
        public string Home
        {
            get { return getMessage("Home"); }
        }
        public string EmailAddress
        {
            get { return getMessage("EmailAddress"); }
        }
        public string ContactNotSavedOnSim
        {
            get { return getMessage("ContactNotSavedOnSim"); }
        }
        public string CouldNotSaveContactOnSim
        {
            get { return getMessage("CouldNotSaveContactOnSim"); }
        }
        public string SIMMemory
        {
            get { return getMessage("SIMMemory"); }
        }
        public string UseCustomSMSSound
        {
            get { return getMessage("UseCustomSMSSound"); }
        }
        public string UseCustomDataPath
        {
            get { return getMessage("UseCustomDataPath"); }
        }
        public string Browse
        {
            get { return getMessage("Browse"); }
        }
        public string ErrorMessageNotValidDirectory
        {
            get { return getMessage("ErrorMessageNotValidDirectory"); }
        }
        public string MemberOf
        {
            get { return getMessage("MemberOf"); }
        }
        public string DeleteAll
        {
            get { return getMessage("DeleteAll"); }
        }
        /// <summary>
        /// The Dummy entries are read from the resource file like every other string, so their
        /// text, numbers included, varies with the culture. Contacts 1 and 2 have four number
        /// entries each (a to d), and contacts 3 to 6 have three each (a to c).
        /// </summary>
        public string DummyContactName1
        {
            get { return getMessage("DummyContactName1"); }
        }
        public string DummyContactNumber1a
        {
            get { return getMessage("DummyContactNumber1a"); }
        }
        public string DummyContactNumber1b
        {
            get { return getMessage("DummyContactNumber1b"); }
        }
        public string DummyContactNumber1c
        {
            get { return getMessage("DummyContactNumber1c"); }
        }
        public string DummyContactNumber1d
        {
            get { return getMessage("DummyContactNumber1d"); }
        }
        public string DummyContactName2
        {
            get { return getMessage("DummyContactName2"); }
        }
        public string DummyContactNumber2a
        {
            get { return getMessage("DummyContactNumber2a"); }
        }
        public string DummyContactNumber2b
        {
            get { return getMessage("DummyContactNumber2b"); }
        }
        public string DummyContactNumber2c
        {
            get { return getMessage("DummyContactNumber2c"); }
        }
        public string DummyContactNumber2d
        {
            get { return getMessage("DummyContactNumber2d"); }
        }
        public string DummyContactName3
        {
            get { return getMessage("DummyContactName3"); }
        }
        public string DummyContactNumber3a
        {
            get { return getMessage("DummyContactNumber3a"); }
        }
        public string DummyContactNumber3b
        {
            get { return getMessage("DummyContactNumber3b"); }
        }
        public string DummyContactNumber3c
        {
            get { return getMessage("DummyContactNumber3c"); }
        }
        public string DummyContactName4
        {
            get { return getMessage("DummyContactName4"); }
        }
        public string DummyContactNumber4a
        {
            get { return getMessage("DummyContactNumber4a"); }
        }
        public string DummyContactNumber4b
        {
            get { return getMessage("DummyContactNumber4b"); }
        }
        public string DummyContactNumber4c
        {
            get { return getMessage("DummyContactNumber4c"); }
        }
        public string DummyContactName5
        {
            get { return getMessage("DummyContactName5"); }
        }
        public string DummyContactNumber5a
        {
            get { return getMessage("DummyContactNumber5a"); }
        }
        public string DummyContactNumber5b
        {
            get { return getMessage("DummyContactNumber5b"); }
        }
        public string DummyContactNumber5c
        {
            get { return getMessage("DummyContactNumber5c"); }
        }
        public string DummyContactName6
        {
            get { return getMessage("DummyContactName6"); }
        }
        public string DummyContactNumber6a
        {
            get { return getMessage("DummyContactNumber6a"); }
        }
        public string DummyContactNumber6b
        {
            get { return getMessage("DummyContactNumber6b"); }
        }
        public string DummyContactNumber6c
        {
            get { return getMessage("DummyContactNumber6c"); }
        }

        /// <summary>
        /// Inbox entries 1 to 4 and Sent entries 1 to 3 follow, one key per message.
        /// </summary>
        public string DummySMSInbox1
        {
            get { return getMessage("DummySMSInbox1"); }
        }

        public string DummySMSInbox2
        {
            get { return getMessage("DummySMSInbox2"); }
        }

        public string DummySMSInbox3
        {
            get { return getMessage("DummySMSInbox3"); }
        }

        public string DummySMSInbox4
        {
            get { return getMessage("DummySMSInbox4"); }
        }

        public string DummySMSSent1
        {
            get { return getMessage("DummySMSSent1"); }
        }

        public string DummySMSSent2
        {
            get { return getMessage("DummySMSSent2"); }
        }

        /// <summary>
        /// To add a string, add a property here whose key matches an entry in the resource files. A
        /// key that is missing from every resource set in the fallback chain makes the property
        /// return null rather than "No Message", because that case raises no exception.
        /// </summary>
        public string DummySMSSent3
        {
            get { return getMessage("DummySMSSent3"); }
        }
        #endregion 
    }
}
