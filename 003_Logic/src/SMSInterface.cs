/*
 * Declares the SMS operations that SingleAppInterface hands out as SMSManager. Events push changes
 * to the views; properties hold the lists, phone book, configuration and dialog state they bind
 * to; methods edit the phone book and compose, send, show and delete messages.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Input;
using Logic.Events;
using Logic.Lang;
using Logic.Objects;

namespace Logic
{
    /// <summary>
    /// What the SMS utility views use of SMSManager.
    /// </summary>
    public interface SMSInterface
    {
        event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same handler type as WMCoreEvent on WMInterface and SingleAppInterface, so one handler
        /// can serve all three.
        /// </summary>
        event WMCoreEventHandler WMCoreEvent;
        event NewPostInPhoneBookEventHandler NewPostInPhoneBook;
        event SmsMessageTextBoxUpdateDelegate SmsMessageTextBoxUpdate;
        /// <summary>
        /// Uses the delegate type of SmsMessageTextBoxUpdate, so one handler method fits both
        /// events.
        /// </summary>
        event SmsMessageTextBoxUpdateDelegate SmsNumberUpdate;
        event SmsMaxConcatDelegate SmsMaxConcatUpdate;

        SmsMessage Message { get; }
        PhoneBook PhoneBook { get; }
        SMSConfigObject Configuration { get; }
        SMSList SMSList { get; }
        /// <summary>
        /// The only SMSObject member here with a setter; NewSMS and SMSToShow can only be read
        /// through this interface.
        /// </summary>
        SMSObject ClassZeroSMSToShow { get; set; }
        SMSObject NewSMS { get; }
        SMSObject SMSToShow { get; }
        ICommand HelpCommand { get; }
        bool ShowAddNbrFromPhoneBook { get; set; }
        bool ShowSearchBox { get; set; }
        int SelectedContactTab { get; set; }
        int SelectedTab { get; set; }
        string SendToContact { get; set; }
        string SendToNumbers { get; set; }

        void Initialize();
        /// <summary>
        /// A plain member, as the interface does not extend IDisposable, so a using block cannot
        /// call it.
        /// </summary>
        void Dispose();

        void AddItemToSelectedSmsContactNumberList(string number, PhoneBookPostObject post);
        void AddNumberToPhoneBook(string p_phoneNumber);
        void CancelSelectedPhoneBookPosts();
        void ClearSelectedPhoneBookPosts();
        bool DeletePostFromPhoneBook(PhoneBookPostObject post);
        bool DeletePostFromPhoneBook(int[] ids);
        bool SavePostToPhoneBook(PhoneBookPostObject post);
        void UseSelectedPhnoeBookPostsInNewSMS();

        void ClearSmsText();
        void ShowNewSMSDialog();
        void CloseNewSMSDialog();
        bool SendSMS();
        bool SaveSMSToDrafts();
        void EditDraft(SMSObject p_sms);
        bool SendDraft(SMSObject p_sms);
        bool ResendSMS(SMSObject p_sms);
        void EditForwardMessage(SMSObject p_sms);
        void ShowSMS(SMSObject sms);
        void CloseSMS();
        void CloseReplySMS();
        void DeleteSMS();
        void DeleteMultipleSMS(IList list, bool movedToTrash, bool showDeleteAllMessages, bool showDeleteSeveralMessages);
        void ToggleSimStoredClick(SMSObject sms);
        void SaveVCard(SMSObject sms);
    }
}
