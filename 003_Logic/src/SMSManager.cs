/*
 * Acts as the single view model and controller for an SMS module: it reads radio, SIM and device
 * status from an IDevice, turns it into a module state and icon, and raises PropertyChanged for
 * the bound view. Instance() creates the object and Initialize must run next: it opens the device,
 * reads status, loads messages and contacts from the XML data sources, wires device callbacks and
 * a 15-second ping timer, and finally imports legacy data files. Received, sent and
 * delivery-report callbacks update SMSObject entries in SMSList and write them back to disk, while
 * pool threads copy SIM messages and SIM contacts into the disk stores. The To text, the list of
 * chosen contact numbers and a snapshot of it are shared by phone book selection, group sending,
 * drafts and sending, which turn display names back into numbers. Contact saves and deletes keep
 * SIM slots, PhoneBook.SimIndexUsed and a free-slot counter in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows.Input;
using System.Windows.Media;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Logic.Common;
using Logic.Controls;
using Logic.Customization;
using Logic.DataSource;
using Logic.Enums;
using Logic.Events;
using Logic.Lang;
using Logic.Legacy;
using Logic.Objects;
using Microsoft.Win32;
using WMDevGUI = Calvalin.SOLDAFEN.Win7Client;

namespace Logic
{
    /// <summary>
    /// The constructor is protected, so outside subclasses the object comes from Instance(). The
    /// static fields for the PIN state, the resend flag and the ICCID are shared by all instances.
    /// </summary>
    public class SMSManager : INotifyPropertyChanged, SMSInterface
    {
        /// <summary>
        /// To entries that match no selected contact and are longer than this many characters are
        /// rejected by AllowedPhoneNumberCharacter. The length is measured before trimming, so the
        /// space after a '; ' separator counts.
        /// </summary>
        private const int MAX_SMS_NUMBER_LENGTH = 20;
        /// <summary>
        /// Letter written after '/' in a SIM contact name when only the name is stored, with '*' as
        /// the number; syncPhoneBook reads the same letter back as an Other slot with an empty
        /// number.
        /// </summary>
        private const string NoPhoneNumberSymbol = "T";

        /// <summary>
        /// Device interface opened by initWMCore and used for every SIM, SMS and status call in
        /// this class; it stays null until Initialize runs, which Dispose checks before using it.
        /// </summary>
        private IDevice m_wmCore;
        /// <summary>
        /// XML store for contacts, created in initProperties; contact save and delete methods need
        /// Initialize to have run.
        /// </summary>
        private PhoneBookXmlDataSource m_phoneBookOnDisk;
        /// <summary>
        /// XML store for messages; status, receiver and SIM flag changes on an SMSObject are
        /// written back through UpdateSms, InsertSms or DeleteSms.
        /// </summary>
        private SmsXmlDataSource m_smsListOnDisk;
        private int m_selectedTab;
        /// <summary>
        /// The flags below mirror device status. initState sets them from queries, the device
        /// callbacks and the ping timer change them one at a time, and CanModuleSendSMS,
        /// CanEditSettings and UpdateSMSUtilityState combine them.
        /// </summary>
        private bool m_hasDevice;
        private bool m_isSimInserted;
        /// <summary>
        /// Static so IsSimAvaible can read it without an instance; it is cleared when the device is
        /// removed and set from SIM lock callbacks and initState.
        /// </summary>
        private static bool m_isPinUnlocked;
        private bool m_isRadioOn;
        private bool m_isWirelessDisabledActive;
        private bool m_hasService;
        /// <summary>
        /// False after a status query or ping returns 1003 (or 1005 on a ping); the ping timer sets
        /// it again and reopens the device connection when a ping succeeds.
        /// </summary>
        private bool m_isWMCoreCommunicating;
        /// <summary>
        /// True when the last initState queries returned 0, or when a later ping succeeds; a ping
        /// returning 1006 clears it.
        /// </summary>
        private bool m_isDeviceResponding;
        /// <summary>
        /// Set from memory-full callbacks, storage reads during SIM sync and SIM toggling; while
        /// true, ShowSMS disables the SIM storage button for messages not on the SIM and
        /// ToggleSimStoredClick refuses to save.
        /// </summary>
        private bool m_isSimStorageFull;
        /// <summary>
        /// Serialises UpdateSMSUtilityState, whose getter-driven calls can come from binding
        /// refreshes raised on several threads.
        /// </summary>
        private object m_lockStatusUpdate = new object();
        /// <summary>
        /// Semicolon-separated numbers resolved from the To text; ParseNumberString splits it into
        /// receivers and then empties it.
        /// </summary>
        private string m_sendToNumbers;
        /// <summary>
        /// Threads started by ToggleSimStoredClick; finished ones are pruned after each start and
        /// Dispose aborts the rest.
        /// </summary>
        private System.Collections.Generic.List<System.Threading.Thread> mThreads = new List<Thread>();
        /// <summary>
        /// Interval switches between 15 and 2 seconds in OnPingWMCoreTimerElapsed, depending on the
        /// error code of the diagnosis call.
        /// </summary>
        private System.Timers.Timer m_pingWMCoreTimer;
        /// <summary>
        /// Dispatcher of the thread that built the instance; phone book collection changes and the
        /// ping work are marshalled to it.
        /// </summary>
        private System.Windows.Threading.Dispatcher m_dispatcher;
        /// <summary>
        /// Set once initEvents has registered the callbacks, so the ping timer registers them
        /// itself only when that never happened.
        /// </summary>
        private bool m_isEventsRegistred;
        /// <summary>
        /// Paths of the legacy message and contact files; they stay empty unless UpdateFilePath
        /// finds the legacy folder, and ImportDataFromWm5 checks each with File.Exists before use.
        /// </summary>
        private string NorviraSmsMessages = "";
        private string NorviraPhoneBook = "";
        /// <summary>
        /// True while Initialize runs, after a device is inserted and after resume from sleep;
        /// UpdateSMSUtilityState then reports ReadingFromSim once the device, SIM, PIN and radio
        /// checks pass.
        /// </summary>
        private bool m_isInitializing;
        /// <summary>
        /// Tells ParseNumberString that m_sendToNumbers already holds the resolved numbers, so the
        /// To text is not resolved a second time.
        /// </summary>
        private bool alreadyGotSendToNumbers;
        /// <summary>
        /// Created at the end of Initialize; it raises ShowSms with a message id, handled by
        /// m_RegistryListener_ShowSms.
        /// </summary>
        private Logic.Common.RegistryHandler m_RegistryListener;
        /// <summary>
        /// SIM contact slots still free, computed in syncPhoneBook; AvailablePositionsOnSim
        /// reserves from it and each freed slot adds one back through UpdateFreePositionsOnSim.
        /// </summary>
        private int freePositionsOnSim;
        private SMSUtilityState m_SMSUtilityState;
        private PhoneBook m_phoneBook;
        /// <summary>
        /// Static and shared across threads: set during SIM sync, bulk contact deletes and outbox
        /// retry, and read by SendSMS to keep the view on its current tab.
        /// </summary>
        private static bool m_IsResendingOutbox;
        /// <summary>
        /// Read from the device in initProperties when the PIN is unlocked.
        /// </summary>
        private static string m_SimICCID;
        /// <summary>
        /// Contact numbers chosen for the To field. Each entry holds the text shown for it (a plain
        /// name, or a name plus number type when several numbers of one contact are chosen) and its
        /// number, and GetNumbersFromSendToContact uses them to turn displayed names back into
        /// numbers.
        /// </summary>
        private List<SelectedSmsContactNumber> selectedSmsContactNumberList = new List<SelectedSmsContactNumber>();
        /// <summary>
        /// Snapshot of the previous selection; ParseContacts uses it to drop names from the To text
        /// whose selection is gone.
        /// </summary>
        private List<SelectedSmsContactNumber> copySelectedSmsContactNumberList = new List<SelectedSmsContactNumber>();
        private bool m_showAddNbrFromPhoneBook;
        private bool m_isSimStorageButtonEnabled;
        /// <summary>
        /// Built lazily by SmsSortOrders from the Message texts and set to null when those texts
        /// change, so the next read rebuilds the keys.
        /// </summary>
        private Dictionary<string, SmsSortOrder> m_cashedSmsSortOrders;
        private bool m_showSearchBox;
        private bool m_ShowPhoneBookSearchBox;
        private int m_selectedMessageTab;
        private int m_selectedContactTab;
        private int m_selectedSettingsTab;

        /// <summary>
        /// Which of a contact's four numbers a selection refers to; NotDefined stays when a draft's
        /// number matches none of them.
        /// </summary>
        private enum SelectedPhoneNumber
        {
            NotDefined,
            Mobile,
            Work,
            Home,
            Other
        }

        /// <summary>
        /// One chosen contact number with the display text that stands for it in the To field.
        /// Added marks an entry already turned into a number by GetNumbersFromSendToContact, so two
        /// To entries with the same text take different selections.
        /// </summary>
        private class SelectedSmsContactNumber
        {
           private  string number;
           private  string name;
           private  int id;
            private SelectedPhoneNumber selectedNumber;
            private bool added;

            public string Number
            {
                get { return number; }
            }

            public string Name
            {
                get { return name; }
            }

            public int Id
            {
                get { return id; }
            }

            public SelectedPhoneNumber SelectedNumber
            {
                get { return selectedNumber; }
               
            }

            public bool Added
            {
                get { return added; }
                set { added = value; }
            }

            public SelectedSmsContactNumber(string number, string name, int id, SelectedPhoneNumber selectedNumber)
            {
                this.number = number;
                this.name = name;
                this.id = id;
                this.selectedNumber = selectedNumber;
                this.added = false;
            }

        }
        
        /// <summary>
        /// Outcome of checking the To text in AllowedPhoneNumberCharacter: PhoneBook means the text
        /// is accepted, the other values choose how the rejected text is rebuilt.
        /// </summary>
        private enum ChangedSmsContact
        {
            PhoneBook,
            PhoneNumber,
            ContactNameLonger,
            ContactNameShorter
        }
        
        /// <summary>
        /// One trimmed To entry during validation: IsValidated when it equals the display name of a
        /// selected contact, NotValid when it fails the number checks.
        /// </summary>
        private class SmsContact
        {
            private string contact;
            private bool isValidated;
            private int id;
            private bool notValid;

            public string Contact
            {
                get { return contact; }
            }

            public bool IsValidated
            {
                get { return isValidated; }
                set { isValidated = value; }
            }

            public int Id
            {
                get { return id; }
                set { id = value; }
            }

            public bool NotValid
            {
                get { return notValid; }
                set { notValid = value; }
            }

            public SmsContact(string contact)
            {
                this.contact = contact;
                // -1 means no selected contact matched this entry.
                this.id = -1;
                this.notValid = false;
            }
        }

        /// <summary>
        /// Maps type names from the legacy message file onto the Logic.Legacy types in this
        /// assembly. A name that does not end up as one of the LegacyMessageTypes throws
        /// SerializationException, which DeserializeNorviraSmsList catches and logs before
        /// returning null.
        /// </summary>
        private sealed class OverrideSerializationBinder : SerializationBinder
        {
            /// <summary>
            /// Whitelist checked after every name mapping; a resolved type missing from this array
            /// is rejected with SerializationException.
            /// </summary>
            private static readonly Type[] LegacyMessageTypes =
            {
                typeof(Logic.Legacy.MessageCenter),
                typeof(Logic.Legacy.TextMessage),
                typeof(Logic.Legacy.TextMessage[]),
                typeof(List<Logic.Legacy.TextMessage>),
                typeof(Logic.Legacy.MessageType),
                typeof(Logic.Legacy.MessageFormat)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = null;
                
                // Every type is looked up in this assembly, whatever assembly name the stream
                // recorded.
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                // Names are rewritten by substring tests in this order. The generic list case
                // comes before the single TextMessage case because the list's name also contains
                // the element type's name.
                if (typeName.Contains("MessageCenter"))
                {
                    typeName = "Logic.Legacy.MessageCenter";
                }
                else if (typeName.Contains("System.Collections.Generic.List"))
                {
                    // Keeps the generic prefix up to the element type name, then appends the local
                    // element type, a comma, this assembly's name and the closing brackets.
                    // Example: 'System.Collections.Generic.List`1[[' + old element name + ...
                    // becomes 'System.Collections.Generic.List`1[[Logic.Legacy.TextMessage, ' +
                    // this assembly + ']]'.
                    StringBuilder sb = new StringBuilder();
                    // If the list holds some other element type, IndexOf returns -1 and Substring
                    // throws ArgumentOutOfRangeException instead of SerializationException. The
                    // general catch in DeserializeNorviraSmsList then logs it.
                    sb.Append(typeName.Substring(0, typeName.IndexOf("Gardetix.MobileComputing.Pcsw.Card.TextMessage")));
                    sb.Append("Logic.Legacy.TextMessage");
                    sb.Replace("Gardetix.MobileComputing.Pcsw.Card.TextMessage", "Logic.Legacy.TextMessage");
                    sb.Append(", ");
                    sb.Append(assemblyName);
                    sb.Append("]]");

                    typeName = sb.ToString();
                    // The list type is resolved here, so the lookup below that adds the assembly
                    // name is skipped for it.
                    type = Type.GetType(typeName);
                }
                else if (typeName.Contains("Gardetix.MobileComputing.Pcsw.Card.TextMessage"))
                {
                    typeName = typeName.Replace("Gardetix.MobileComputing.Pcsw.Card.TextMessage", "Logic.Legacy.TextMessage");
                }
                else if (typeName.Contains("Gardetix.MobileComputing.Pcsw.Card.MessageType"))
                {
                    typeName = typeName.Replace("Gardetix.MobileComputing.Pcsw.Card.MessageType", "Logic.Legacy.MessageType");
                }
                else if (typeName.Contains("Gardetix.MobileComputing.Pcsw.Card.MessageFormat"))
                {
                    typeName = typeName.Replace("Gardetix.MobileComputing.Pcsw.Card.MessageFormat", "Logic.Legacy.MessageFormat");
                }

                if (type == null)
                {
                    // Names mapped above, and names that matched no case, are looked up as 'name,
                    // assembly'; an unmatched name then fails the whitelist unless it already is
                    // one of the listed types.
                    type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
                }

                if (type == null || Array.IndexOf(LegacyMessageTypes, type) < 0)
                {
                    throw new SerializationException(String.Format("Unexpected type in WM5 message list: {0}", typeName));
                }

                return type;
            }
        }

        #region Update property ModuleState

        /// <summary>
        /// Derives the module state from the status flags in priority order: no device, then SIM
        /// missing or wireless disabled, then PIN lock, then radio off, and only then service and
        /// activity, where each later if overrides earlier ones. Example: everything ready but no
        /// service gives RadioOff, unless a resend or initialization is running. With service
        /// present but the device silent and nothing running, no branch assigns and the previous
        /// state stays.
        /// </summary>
        public void UpdateSMSUtilityState()
        {
            lock (m_lockStatusUpdate)
            {
                if (!m_hasDevice)
                {
                    m_SMSUtilityState = Logic.Enums.SMSUtilityState.RadioOff;
                }
                else if (!m_isSimInserted || m_isWirelessDisabledActive)
                {
                    // Wireless disabled counts as radio off even with the SIM missing.
                    if (m_isWirelessDisabledActive)
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.RadioOff;
                    }
                    else
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.SimNotAvailable;
                    }
                }
                else if (!m_isPinUnlocked)
                {
                    m_SMSUtilityState = Logic.Enums.SMSUtilityState.SimLocked;
                }
                else if (!m_isRadioOn)
                {
                    m_SMSUtilityState = Logic.Enums.SMSUtilityState.RadioOff;
                }
                else
                {
                    if (!m_hasService)
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.RadioOff;
                    }

                    if (CanModuleSendSMS && !IsResendingOutbox)
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.UpdatingFolders;
                    }

                    if (CanModuleSendSMS && !m_isInitializing)
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.ReadyToSendSMS;
                    }

                    // Resend and initialization are checked last so they win over ReadyToSendSMS;
                    // with both running, ReadingFromSim wins.
                    if (IsResendingOutbox)
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.UpdatingFolders;
                    }

                    if (m_isInitializing)
                    {
                        m_SMSUtilityState = Logic.Enums.SMSUtilityState.ReadingFromSim;
                    }
                }
                // Raised while the lock is held, so handlers run inside it.
                OnPropertyChanged("ModuleState");
            }

        }

        #endregion

        #region Properties

        /// <summary>
        /// Property for the state of the module.
        /// </summary>
        public SMSUtilityState ModuleState
        {
            // Returns the last computed value; it changes when UpdateSMSUtilityState runs, which
            // the SMSUtilityState getter does on each read.
            get { return m_SMSUtilityState; }
        }

        /// <summary>
        /// Property for the state of the module image.
        /// </summary>
        public ImageSource SMSUtilityState
        {
            get
            {
                ImageSource source = null;
                // Recomputes the state on every read, so raising PropertyChanged for
                // SMSUtilityState refreshes both this icon and ModuleState.
                UpdateSMSUtilityState();

                switch (m_SMSUtilityState)
                {
                    case Logic.Enums.SMSUtilityState.SimNotAvailable:
                        source = Customization.SMSNoSIMAvailable;
                        break;
                    case Logic.Enums.SMSUtilityState.SimLocked:
                        source = Customization.SMSLockedSIM;
                        break;
                    case Logic.Enums.SMSUtilityState.ReadingFromSim:
                        source = Customization.SMSUpdating;
                        break;
                    case Logic.Enums.SMSUtilityState.UpdatingFolders:
                        source = Customization.SMSUpdating;
                        break;
                    case Logic.Enums.SMSUtilityState.ReadyToSendSMS:
                        source = Customization.SMSRadioOnIcon;
                        break;
                    case Logic.Enums.SMSUtilityState.RadioOff:
                        source = Customization.SMSRadioOffIcon;
                        break;
                    // A state with no case yields a null image.
                    default:
                        break;
                }
                return source;
            }
        }

        /// <summary>
        /// Property for the Phonebook.
        /// </summary>
        public PhoneBook PhoneBook
        {
            // m_phoneBook is assigned on the dispatcher in initProperties; the setter discards any
            // value.
            get { return m_phoneBook; }
            set { /*Do nothing:*/ }
        }

        /// <summary>
        /// Property for the Smslist.
        /// </summary>
        public SMSList SMSList { get; set; }

        /// <summary>
        /// Propery for the Configurations.
        /// </summary>
        public SMSConfigObject Configuration { get; set; }

        public SMSObject NewSMS { get; set; }

        /// <summary>
        /// Property for the helpfile.
        /// </summary>
        public ICommand HelpCommand { get; set; }

        /// <summary>
        /// Plain static with no notification; callers raise PropertyChanged for it and call
        /// updateIsResending themselves.
        /// </summary>
        public static bool IsResendingOutbox
        {
            get { return m_IsResendingOutbox; }
            set { m_IsResendingOutbox = value; }
        }

        /// <summary>
        /// Static value set in initProperties when the PIN is unlocked.
        /// </summary>
        public static string SimICCID
        {
            get { return m_SimICCID; }
            set { m_SimICCID = value; }
        }

        public bool ShowAddNbrFromPhoneBook
        {
            get { return m_showAddNbrFromPhoneBook; }
            set { m_showAddNbrFromPhoneBook = value; OnPropertyChanged("ShowAddNbrFromPhoneBook"); }
        }

        /// <summary>
        /// Plain auto properties; the methods that change them raise PropertyChanged themselves.
        /// </summary>
        public bool ShowInit { get; set; }

        public bool ShowNewSms { get; set; }

        public bool ShowSingleSms { get; set; }

        public bool ShowClassZeroSms { get; set; }

        public SMSObject SMSToShow { get; set; }

        public SMSObject ClassZeroSMSToShow { get; set; }

        /// <summary>
        /// The setter does not notify; ShowSMS raises the change after setting it.
        /// </summary>
        public bool IsSimStorageButtonEnabled
        {
            get { return m_isSimStorageButtonEnabled; }
            set { m_isSimStorageButtonEnabled = value; }
        }

        /// <summary>
        /// Reports the PIN lock state, not whether a SIM is inserted.
        /// </summary>
        public static bool IsSimAvaible
        {
            get { return m_isPinUnlocked; }
        }

        /// <summary>
        /// True only when the OS build number is at least 7000 and the registry reports the Win7
        /// capability.
        /// </summary>
        public bool IsWinSevenApi
        {
            get
            {
                return Environment.OSVersion.Version.Build >= 7000 && RegistryManager.WMCoreCapability == WMCoreCaps.Win7;
            }
        }

        public SmsMessage Message
        {
            get { return SmsMessage.Instance(); }
        }

        public SMSCustomization Customization { get; set; }

        /// <summary>
        /// Property for the sortorders.
        /// </summary>
        public Dictionary<string, SmsSortOrder> SmsSortOrders
        {
            // Keys are the displayed sort labels, so they follow the current Message texts;
            // Message_PropertyChanged drops the cache.
            get
            {
                if (m_cashedSmsSortOrders == null)
                {
                    m_cashedSmsSortOrders = new Dictionary<string, SmsSortOrder>();
                    m_cashedSmsSortOrders.Add(Message.SortDateAsc, SmsSortOrder.DateTimeAsc);
                    m_cashedSmsSortOrders.Add(Message.SortDateDesc, SmsSortOrder.DateTimeDes);
                    m_cashedSmsSortOrders.Add(Message.SortNameAsc, SmsSortOrder.NameAsc);
                    m_cashedSmsSortOrders.Add(Message.SortNameDesc, SmsSortOrder.NameDes);
                }
                return m_cashedSmsSortOrders;
            }
        }

        /// <summary>
        /// Property for the phonebooksortorders.
        /// </summary>
        public Dictionary<string, PhoneBookSortOrder> PhoneBookSortOrders { get; set; }

        public bool ShowSearchBox
        {
            get { return m_showSearchBox; }
            set { m_showSearchBox = value; OnPropertyChanged("ShowSearchBox"); }
        }

        public bool ShowPhoneBookSearchBox
        {
            get { return m_ShowPhoneBookSearchBox; }
            set { m_ShowPhoneBookSearchBox = value; OnPropertyChanged("ShowPhoneBookSearchBox"); }
        }

        /// <summary>
        /// Property that determens wich tab to show
        /// 0 - Inbox
        /// 1 - New Message
        /// 2 - PhoneBook
        /// 3 - Configuration
        /// 
        /// <para>0 - Inbox, 1 - New Message, 2 - PhoneBook, 3 - Configuration</para>
        /// </summary>
        public int SelectedTab
        {
            get { return m_selectedTab; }
            set
            {
                // Leaving the Configuration tab discards pending settings edits. Re-selecting it
                // does not, because value must differ.
                if (m_selectedTab == (int)SMSGuiTabs.Configuration && value != (int)SMSGuiTabs.Configuration)
                {
                    Configuration.RejectTabChanges();
                }

                // Assigning the current tab again does nothing and raises no events.
                if (value != m_selectedTab)
                {
                    m_selectedTab = value;

                    // PhoneBook and Configuration hide the message search box; NewMessage leaves
                    // both search flags as they were.
                    switch ((SMSGuiTabs)m_selectedTab)
                    {
                        case SMSGuiTabs.PhoneBook:
                            ShowSearchBox = false;
                            ShowPhoneBookSearchBox = true;
                            break;
                        case SMSGuiTabs.Configuration:
                            ShowSearchBox = false;
                            ShowPhoneBookSearchBox = false;
                            break;
                        case SMSGuiTabs.NewMessage:
                            break;
                        default:
                            // Back on Messages the search box, hidden by the tabs above, shows again.
                            ShowSearchBox = true;
                            break;
                    }

                    m_selectedTab = value;

                    // NewSMS listeners are notified on every tab switch, not only when NewSMS
                    // itself is replaced.
                    OnPropertyChanged("NewSMS");
                    OnPropertyChanged("SelectedTab");
                }
            }
        }

        /// <summary>
        /// Property to lock the current IMSI.
        /// </summary>
        public string CurrentIMSI { get; set; }

        /// <summary>
        /// Property for showing the different smslists under Messages:
        /// 0 - Inbox
        /// 1 - Draft
        /// 2 - Sent
        /// 3 - Outbox
        /// 4 - Trash
        /// </summary>
        public int SelectedMessageTab
        {
            get { return m_selectedMessageTab; }
            // Changing the sub-tab refilters SMSList for the current main tab at once, so SMSList
            // must already exist.
            set
            {
                if (value != m_selectedMessageTab)
                {
                    m_selectedMessageTab = value;
                    this.SMSList.UpdateLists((SMSGuiTabs)this.SelectedTab, (SMSMessageTabs)this.SelectedMessageTab);
                    OnPropertyChanged("SelectedMessageTab");
                }
            }
        }

        public int SelectedContactTab
        {
            get { return m_selectedContactTab; }
            // Raised on every set, even for the same value, unlike SelectedTab and
            // SelectedMessageTab.
            set
            {
                m_selectedContactTab = value;
                OnPropertyChanged("SelectedContactTab");
            }
        }

        public int SelectedSettingsTab
        {
            get { return m_selectedSettingsTab; }
            set
            {
                m_selectedSettingsTab = value;
                OnPropertyChanged("SelectedSettingsTab");
            }
        }

        public bool CanModuleSendSMS
        {
            // Needs all six flags; CanEditSettings leaves out service and radio, so settings stay
            // editable with the radio off.
            get { return m_hasDevice && m_hasService && m_isRadioOn && m_isPinUnlocked && m_isDeviceResponding && m_isWMCoreCommunicating; }
        }

        public bool CanEditSettings
        {
            get { return m_hasDevice && m_isPinUnlocked && m_isDeviceResponding && m_isWMCoreCommunicating; }
        }

        /// <summary>
        /// A string containg the nubmers a SMS is beeing send to.
        /// 
        /// <para>Format looks like this:0707122233; 0733323232; 0763243211;</para>
        /// <para>Each number split by ";" and ther is no mather how many spaces you have between the numbers. This style should neve be destroyed.</para>
        /// </summary>
        public string SendToNumbers
        {
            get { return m_sendToNumbers; }
            set
            {
                m_sendToNumbers = value;
                OnPropertyChanged("SendToNumbers");
            }
        }

        /// <summary>
        /// Created in initProperties over the message list, phone book and groups.
        /// </summary>
        public SearchManager SearchManager { get; private set; }

        public ContactGroups Groups { get; private set; }

        public enum ConteactTabs
        {
           Contacts,
           Groups
        }

        #endregion

        #region Event SmsNumberUpdate

        /// <summary>
        /// Raised with replacement text when the To text is rejected; at that point sendToContact
        /// already holds the rejected value and no PropertyChanged is raised.
        /// </summary>
        public event SmsMessageTextBoxUpdateDelegate SmsNumberUpdate;
        #endregion

        private string sendToContact;
        public string SendToContact
        {
            get
            {
                return sendToContact;
            }
            // Stores the new text before checking it; accepted text raises PropertyChanged,
            // rejected text goes to SmsNumberUpdate with the text to restore.
            set
            {
                string backupText = sendToContact;
                sendToContact = value;
                string newText = "";

                if (!AllowedPhoneNumberCharacter(value, backupText, ref newText))
                {
                    if (SmsNumberUpdate != null)
                    {
                        SmsNumberUpdate(newText);
                    }
                }
                else
                {
                    OnPropertyChanged("SendToContact");
                }
            }
        }

        /// <summary>
        /// Checks each ';'-separated To entry in two passes. The first marks entries equal to a
        /// selected contact's display name as validated and counts them; the second tests the rest
        /// against the phone number regex and the length limit, stopping at the first failure.
        /// Returns true only when all entries pass; otherwise newText holds the text to show.
        /// </summary>
        private bool AllowedPhoneNumberCharacter(string contactList, string backupText, ref string newText)
        {
            ChangedSmsContact state = ChangedSmsContact.PhoneBook;
            List<SmsContact> smsContactsList = new List<SmsContact>();
            bool returnValue = false;
            string[] contacts = new string[0];
            // Split keeps empty pieces, such as the one after a trailing ';', and both loops skip
            // those.
            contacts = contactList.Split(';');
            int counter = 0;
            foreach (string item in contacts)
            {
                if (item != "")
                {
                    SmsContact smsContactItem = new SmsContact(item.Trim());
                    // Entries are matched by display name; the Id of the first matching selection
                    // is kept.
                    var items = from post in selectedSmsContactNumberList where post.Name == smsContactItem.Contact select post;
                    if (items.Count() > 0)
                    {
                        SelectedSmsContactNumber matchedSelection = items.First();
                        if (smsContactItem.Contact == matchedSelection.Name)
                        {
                            smsContactItem.IsValidated = true;
                            smsContactItem.Id = matchedSelection.Id;
                            // Counts validated entries, duplicates included, for comparison with
                            // the number of selections below.
                            counter++;
                        }
                    }
                    smsContactsList.Add(smsContactItem);
                }
            }

            Regex regex = new Regex(PhoneNumberValidator.cPhoneNumberRegexStr);

            foreach (String contact in contacts)
            {
                if (contact != "")
                {
                    // Looked up again by trimmed text; entries with the same text share the first
                    // SmsContact built for them.
                    var items = from post in smsContactsList where post.Contact == contact.Trim() select post;
                    SmsContact parsedContact = items.First();

                    if (parsedContact.IsValidated == false)
                    {
                        // The regex and length tests see the untrimmed entry, including the space
                        // that follows each '; ' separator.
                        if (!regex.IsMatch(contact))
                        {
                            // Picks the repair. If every selection is still matched, a typed
                            // number is bad and the old text comes back. Otherwise a selected name
                            // was edited: a shorter text keeps only the entries still valid, a
                            // longer one restores the old text. Example: selections Anna and Bob,
                            // old 'Anna; Bob', new 'Anna; Bo': Anna validates (1 of 2), and if '
                            // Bo' fails the pattern, the shorter text becomes 'Anna; '.
                            if (counter == selectedSmsContactNumberList.Count)
                            {
                                state = ChangedSmsContact.PhoneNumber;
                            }
                            else if (backupText.Length > contactList.Length)
                            {
                                state = ChangedSmsContact.ContactNameShorter;
                            }
                            else
                            {
                                state = ChangedSmsContact.ContactNameLonger;
                            }
                            parsedContact.NotValid = true;
                            break;
                        }

                        // A value that fits the pattern but is over the limit restores the
                        // previous text.
                        if (contact.Length > MAX_SMS_NUMBER_LENGTH)
                        {
                            state = ChangedSmsContact.PhoneNumber;
                            parsedContact.NotValid = true;
                            break;
                        }                      
                    }                
                }
            }

            newText = "";
            switch (state)
            {
                case ChangedSmsContact.PhoneBook:
                    returnValue = true;
                    break;
                case ChangedSmsContact.PhoneNumber:
                    newText = backupText;
                    break;
                case ChangedSmsContact.ContactNameShorter:
                    foreach (SmsContact item in smsContactsList)
                    {
                        if (!item.NotValid)
                        {
                            newText = newText + item.Contact + "; ";
                        }
                    }
                    break;
                case ChangedSmsContact.ContactNameLonger:
                    newText = backupText;
                    break;
            }
            return returnValue;
        }

        #region Property changed events

        /// <summary>
        /// "Property Changed" event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// "Property Changed" event handler, a fill string can also be passed as parameter.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// "Property Changed" event handler, a filled PropertyChangedEventArgs class can also be passed as a parameter.
        /// </summary>
        /// <param name="e">Information about the change</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion

        #region WMCore Event

        /// <summary>
        /// WMCore Event
        /// </summary>
        public event WMCoreEventHandler WMCoreEvent;

        /// <summary>
        /// Event handler for WMCore Event
        /// </summary>
        /// <param name="message">Message describing the event</param>
        protected void OnWMCoreEvent(string message)
        {
            if (WMCoreEvent != null)
            {
                // Raised in this class with 'SMSRecived', 'SMS Sent', 'ShowMainWindow' and
                // 'ShowClassZeroSms', so listeners compare exact strings.
                WMCoreEvent(this, new WMCoreEventArgs(message));
            }
        }
        #endregion

        /// <summary>
        /// Sets up only the timer, customization, dispatcher and help command; device, messages and
        /// contacts stay unloaded until Initialize. The dispatcher captured here belongs to the
        /// calling thread, and phone book changes and ping work are later marshalled to it.
        /// </summary>
        protected SMSManager()
        {
            // Interval in milliseconds; the Elapsed handler and Start are added in initEvents.
            m_pingWMCoreTimer = new System.Timers.Timer(15000);

            m_isRadioOn = false;
            OnPropertyChanged("SMSUtilityState");

            m_isSimStorageFull = false;
            Customization = SMSCustomization.Instance();
            ShowInit = true;
            OnPropertyChanged("ShowInit");
            sendToContact = "";

            m_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            HelpCommand = new HelpCommand(Message.HelpFileURL, Message.GpsHelpFileURL, this);

            // Resume from sleep sets the initializing state, which clears when the device reports
            // it is communicating again.
            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private static SMSManager smsManagerInstance;

        /// <summary>
        /// Builds the shared instance on the first call, on the calling thread, whose dispatcher it
        /// captures.
        /// </summary>
        public static SMSManager Instance()
        {
            if (smsManagerInstance == null)
            {
                smsManagerInstance = new SMSManager();
            }

            return smsManagerInstance;
        }

        /// <summary>
        /// Releases the device, timer, pending settings edits, registry listener and toggle
        /// threads. SMS mode is handed back to Windows only when IsWmStarted finds none of its
        /// processes running.
        /// </summary>
        public void Dispose()
        {
            if (m_wmCore != null)
            {
                if (!IsWmStarted())
                {
                    m_wmCore.SetSMSMode(SMSMode.WindowsChooseOnFailure);
                }
                m_wmCore.Dispose();
            }

            if (m_pingWMCoreTimer != null)
            {
                SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.Dispose", "Dispose the SMSManager");
                m_pingWMCoreTimer.Stop();
                m_pingWMCoreTimer.Dispose();
                m_pingWMCoreTimer = null;
            }

            if (Configuration != null)
            {
                Configuration.RejectAllChanges();
            }

            if (m_RegistryListener != null)
            {
                m_RegistryListener.Dispose();
            }

            foreach (Thread thread in mThreads)
            {
                if (thread.IsAlive)
                {
                    thread.Abort();
                }
            }
        }

        /// <summary>
        /// True when a process with either of these names is running; the second is the '.vshost'
        /// host name of the same program.
        /// </summary>
        private bool IsWmStarted()
        {
            Process[] wm = Process.GetProcessesByName("WirelessManager");
            Process[] wm_debug = Process.GetProcessesByName("WirelessManager.vshost");

            return wm.Length > 0 || wm_debug.Length > 0;
        }

        /// <summary>
        /// Order matters: the device is opened before initState queries it, SMS mode is set to
        /// Device before data loads, and initProperties builds PhoneBook before callbacks are
        /// registered. If PhoneBook is still null the method returns early, leaving ShowInit true,
        /// the initializing flag set and no callbacks or registry listener.
        /// </summary>
        public void Initialize()
        {
            m_isInitializing = true;

            initWMCore();
            initState();

            m_wmCore.SetSMSMode(SMSMode.Device);

            initProperties();

            if (PhoneBook == null)
            {
                return;
            }

            initEvents();

            ShowInit = false;
            OnPropertyChanged("ShowInit");
            m_isInitializing = false;
            OnPropertyChanged("SMSUtilityState");

            try
            {
                // A launch whose last two arguments are 'ShowSMS <id>' opens that message;
                // example: '... ShowSMS 42' shows the message with ID 42. With fewer than two
                // arguments the index is out of range and the catch logs it.
                string[] comandline = Environment.CommandLine.Split(' ');
                SoldafenDbg.Logg(Severity.INFO, Block.GUI, "SMSManager.Initialize", "CommandLine: " + Environment.CommandLine); 
                if (comandline[comandline.Length - 2].Equals("ShowSMS"))
                {
                    int id = int.Parse(comandline[comandline.Length - 1]);
                    SMSObject sms = this.SMSList.SMSs.Find(s => s.ID == id);
                    if (sms != null)
                    {
                        ShowSMS(sms);
                    }
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.ERROR, Block.GUI, "SMSManager.Initialize", "Failed to read command line arguments: " + e.Message);
            }

            // The listener starts last, once SMSList exists, because its handler looks messages up
            // there.
            m_RegistryListener = new RegistryHandler();
            m_RegistryListener.ShowSms += m_RegistryListener_ShowSms;
            m_RegistryListener.StartListenForShowSms();
        }

        /// <summary>
        /// When getting the ShowSMS from the registry the handler takes care of it.
        /// </summary>
        private void m_RegistryListener_ShowSms(int id)
        {
            // An id of -1 picks the last element of SMSs; any other id is looked up, and an
            // unknown id does nothing.
            SMSObject sms;
            if (id == -1)
            {
                sms = SMSList.SMSs[SMSList.SMSs.Count - 1];
            }
            else
            {
                sms = SMSList.SMSs.Find(s => s.ID == id);
            }
            
            if (sms == null)
            {
                return;
            }
            ShowSMS(sms);
            // Asks listeners to bring the main window forward after the message is selected.
            OnWMCoreEvent("ShowMainWindow");
        }

        /// <summary>
        /// Initializes wmCore as an IDevice
        /// </summary>
        private void initWMCore()
        {
            m_wmCore = Device.GetDeviceInterface();
            m_wmCore.Open();
        }

        /// <summary>
        /// Initialize all the state variables with GetState methods
        /// </summary>
        private void initState()
        {
            // Each query writes its result code into the shared err, so each flag reads the code
            // left by the calls before it. Example: after the radio and wireless queries, 1003
            // marks WMCore as not communicating and any nonzero code marks the device as not
            // responding; after the SIM lock query, 1101 clears the device flag and 1206 the SIM
            // flag.
            int err = 0;
            m_isRadioOn = m_wmCore.GetRadioState(ref err);
            m_isWirelessDisabledActive = ((m_wmCore.GetWirelessDisableState(ref err) == WirelessDisableState.Active));
            m_isWMCoreCommunicating = !(err == 1003);
            m_isDeviceResponding = (err == 0);

            if (m_isWMCoreCommunicating && m_isDeviceResponding)
            {
                m_hasService = m_wmCore.GetNetworkStatus(ref err).hasService;
                m_isPinUnlocked = (m_wmCore.GetSIMLockState(ref err) == LockType.Unlocked);
                m_hasDevice = (err != 1101);
                m_isSimInserted = (err != 1206);
            }
            else
            {
                // m_isSimInserted keeps its previous value on this path.
                m_hasService = false;
                m_isPinUnlocked = false;
                m_hasDevice = false;
            }

            OnPropertyChanged("CanModuleSendSMS");
            OnPropertyChanged("CanEditSettings");
            OnPropertyChanged("SMSUtilityState");
        }

        /// <summary>
        /// Builds settings, loads messages and contacts, creates the phone book on the dispatcher,
        /// binds messages to contacts, then starts a SIM sync and an outbox retry when the module
        /// allows them, and imports legacy data last.
        /// </summary>
        private void initProperties()
        {
            IsResendingOutbox = false;
            Configuration = new SMSConfigObject(m_wmCore);
            Configuration.SmsMaxConcatUpdate += Configuration_SmsMaxConcatUpdate;
            OnPropertyChanged("Configuration");

            int err;
            if (m_isPinUnlocked)
            {
                err = 0;
                // ICCID and notebook sync need an unlocked SIM; when the SIM unlocks later,
                // syncSimSMSStorageWithDiskStorage does the notebook sync.
                SimICCID = m_wmCore.GetICCID(ref err);
                Configuration.SyncNoteBookWithModule();
            }

            m_phoneBookOnDisk = new PhoneBookXmlDataSource();
            m_smsListOnDisk = new SmsXmlDataSource();

            List<SMSObject> diskSms = m_smsListOnDisk.GetSmsOnDisk();
            SMSList = new SMSList(diskSms);
            OnPropertyChanged("SMSList");


            List<PhoneBookPostObject> diskPhoneBook = m_phoneBookOnDisk.GetPosts();

            AutoResetEvent signal = null;
            // PhoneBook is created on the dispatcher thread because its collection is bound to the
            // view. Invoke blocks until the delegate has run, so signal is set when it returns; it
            // stays null only if the delegate never ran, and then the rest is skipped and
            // Initialize stops on the null PhoneBook.
            m_dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(
                () =>
                {
                    m_phoneBook = new PhoneBook(diskPhoneBook);
                    signal = new AutoResetEvent(false);
                    signal.Set();
                }));
            if (signal != null)
            {
                signal.WaitOne();
            }
            else
            {
                return;
            }

            OnPropertyChanged("PhoneBook");

            // Needs the phone book created above.
            SMSList.BindPhoneBookToSMS(PhoneBook);

            NewSMS = new SMSObject();
            // Every replacement of NewSMS attaches this handler again, as SendSMS and
            // SaveSMSToDrafts do.
            NewSMS.SmsMessageTextBoxUpdate += OnSmsMessageTextBoxUpdate;
            Groups = ContactGroups.Instance();
            Groups.SetPhoneBook(PhoneBook.ThePhoneBook);
            SearchManager = new SearchManager(SMSList, PhoneBook, Groups);

            if (m_isPinUnlocked)
            {
                // Runs on a pool thread and shows the busy state through IsResendingOutbox while
                // it works.
                ThreadPool.QueueUserWorkItem(syncSimSMSStorageWithDiskStorage);
            }

            if (CanModuleSendSMS && Configuration.AutoRetrySending)
            {
                AutoRetrySendOutbox();
            }

            // Newest messages first by default.
            SMSList.SortOrder = SmsSortOrder.DateTimeDes;

            PhoneBookSortOrders = new Dictionary<string, PhoneBookSortOrder>();
            PhoneBookSortOrders.Add(Message.SortNameAsc, PhoneBookSortOrder.NameAsc);
            PhoneBookSortOrders.Add(Message.SortNameDesc, PhoneBookSortOrder.NameDes);
            OnPropertyChanged("PhoneBookSortOrders");

            // Reset before initEvents runs in Initialize, so the flag reflects only the
            // registration done there.
            m_isEventsRegistred = false;

            HelpCommand = new HelpCommand(Message.HelpFileURL, Message.GpsHelpFileURL, this);

            SMSList.UpdateCounters(SMSStatus.Inbox);

            // Message texts can change while running; the handler rebuilds the sort labels.
            Message.PropertyChanged += Message_PropertyChanged;
            OnPropertyChanged("SMSUtilityState");

            // Import comes last because AddNorviraSms needs both PhoneBook and SMSList to exist.
            ImportDataFromWm5();
        }

        public event SmsMaxConcatDelegate SmsMaxConcatUpdate;

        /// <summary>
        /// Forwards the setting's concatenation limit change to this class's own listeners.
        /// </summary>
        private void Configuration_SmsMaxConcatUpdate(int index)
        {
            if (SmsMaxConcatUpdate != null)
            {
                SmsMaxConcatUpdate(index);
            }
        }

        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            m_cashedSmsSortOrders = null;
            OnPropertyChanged("SmsSortOrders");
        }

        /// <summary>
        /// Sets up all the events for the module.
        /// </summary>
        private void initEvents()
        {
            // Callbacks and the ping timer are started only when WMCore answered initState.
            if (m_isWMCoreCommunicating)
            {
                // Each call adds one more Elapsed handler; the ping path calls initEvents again
                // only while m_isEventsRegistred is false.
                m_pingWMCoreTimer.Elapsed += new ElapsedEventHandler(OnPingWMCoreTimerElapsed);
                m_pingWMCoreTimer.Start();

                // Each callback is registered with its typed delegate before notifications for
                // that event type start.
                m_wmCore.RegisterCallback(EventType.SMSReceived, (SMSRecivedEventhandler)OnSMSRecivedEvent);
                m_wmCore.StartNotify(EventType.SMSReceived);

                m_wmCore.RegisterCallback(EventType.SMSSent, (SMSSentEventhandler)OnSMSSentEvent);
                m_wmCore.StartNotify(EventType.SMSSent);

                m_wmCore.RegisterCallback(EventType.SMSReceivedClassZero, (SMSRecivedClassZeroEventhandler)OnSMSRecivedClassZeroEvent);
                m_wmCore.StartNotify(EventType.SMSReceivedClassZero);

                m_wmCore.RegisterCallback(EventType.SMSReceivedDeliveryReport, (SMSRecivedDeliveryReportEventhandler)OnSMSRecivedDeliveryReportEvent);
                m_wmCore.StartNotify(EventType.SMSReceivedDeliveryReport);

                m_wmCore.RegisterCallback(EventType.DeviceInserted, (DeviceInsertedEventhandler)OnDeviceInsertedEvent);
                m_wmCore.StartNotify(EventType.DeviceInserted);

                m_wmCore.RegisterCallback(EventType.DeviceCommunicating, (DeviceCommunicatingEventhandler)OnDeviceCommunicatingEvent);
                m_wmCore.StartNotify(EventType.DeviceCommunicating);

                m_wmCore.RegisterCallback(EventType.WirelessDisableChanged, (WirelessDisableStateChangedEventhandler)OnWirelessDisableStateChangedEvent);
                m_wmCore.StartNotify(EventType.WirelessDisableChanged);

                m_wmCore.RegisterCallback(EventType.SMSMemoryFull, (SMSMemoryFullEventhandler)OnSMSMemoryFullEvent);
                m_wmCore.StartNotify(EventType.SMSMemoryFull);

                m_wmCore.RegisterCallback(EventType.SIMLockStatus, (SIMLockStatusEventhandler)OnSIMLockStatusEvent);
                m_wmCore.StartNotify(EventType.SIMLockStatus);

                m_wmCore.RegisterCallback(EventType.NetworkStatus, (NetworkStatusEventhandler)OnNetworkStatusEvent);
                m_wmCore.StartNotify(EventType.NetworkStatus);

                m_wmCore.RegisterCallback(EventType.Radio, (RadioEventhandler)OnRadioEvent);
                m_wmCore.StartNotify(EventType.Radio);

                m_isEventsRegistred = true;
            }
        }

        #region Event SmsMessageTextBoxUpdate

        public event SmsMessageTextBoxUpdateDelegate SmsMessageTextBoxUpdate;

        private void OnSmsMessageTextBoxUpdate(string text)
        {
            if (SmsMessageTextBoxUpdate != null)
            {
                SmsMessageTextBoxUpdate(text);
            }
        }
        #endregion

        #region WMCore Event Handlers

        /// <summary>
        /// Event listener for when a new SMS is recived.
        /// Gets the SMS adds it to the SmsList and saves the SMS on disk.
        /// </summary>
        /// <param name="sender">Class that onvoked the event.</param>
        /// <param name="e">Event arguments containing the recived SMS</param>
        private void OnSMSRecivedEvent(object sender, SMSRecivedEventArgs e)
        {
            // The sender becomes the single receiver entry with Inbox status, linked to a matching
            // contact if there is one.
            SMSObject smsObj = new SMSObject(e.SMS);
            PhoneBookPostObject contact = this.PhoneBook.GetPost(e.SMS.phoneNumber);
            smsObj.Recivers.TheRecivers.Add(new SMSReciverObject() { PhoneNumber = e.SMS.phoneNumber, SMSStatus = SMSStatus.Inbox, PhoneBookPost = contact });
            SMSList.AddSMS(smsObj);
            bool isDiskUpdated = false;
            // A failed disk write is ignored here, but then the SIM copy below is kept.
            try
            {
                m_smsListOnDisk.UpdateSms(smsObj);
                isDiskUpdated = true;
            }
            catch
            {

            }
            int err;
            // The SIM copy is deleted only after the disk write succeeded, when the message is not
            // marked to stay on the SIM and has a SIM index; index 0 means no SIM copy.
            if (isDiskUpdated && !smsObj.IsSMSSavedOnSIM && smsObj.SIMIndex != 0)
            {
                err = 0;
                m_wmCore.DeleteSMS(smsObj.SIMIndex, ref err);
            }

            // The inbox filter is refreshed only while the inbox sub-tab is selected.
            if (SelectedMessageTab == (int)SMSMessageTabs.INBOX)
            {
                SMSList.UpdateFilter(SMSGuiStatus.Inbox);
            }
            OnWMCoreEvent("SMSRecived");


            if (Configuration.PlaySoundOnNewSMS)
            {
                playNewSmsSound();
            }

            SMSList.UpdateCounters(SMSStatus.Inbox);
        }

        /// <summary>
        /// Event listener for when a SMS is sent from the module.
        /// This is where all the sent SMS's statuses get updated.
        /// </summary>
        /// <param name="sender">Class that invoked the event.</param>
        /// <param name="e">Event arguments recived.</param>
        private static object onSMSSentEventLock = new Object();

        private void OnSMSSentEvent(object sender, SMSSentEventArgs e)
        {
            // Static lock serialising sent callbacks, so status updates, the disk write and any
            // resend for one event finish before the next starts.
            lock (onSMSSentEventLock)
            {
                // The callback carries only a delivery reference, so the SMS is found among
                // messages dated within the last five minutes that have a receiver with that
                // reference; SendSMS sets the date when sending.
                IEnumerable<SMSObject> items = from sms in SMSList.SMSs where (sms.Recivers.GetReciver(e.DeliveryReference) != null && (DateTime.Now - sms.DateTime) < TimeSpan.FromMinutes(5)) select sms;

                if (items.Count() == 0)
                {
                    SoldafenDbg.Logg(Severity.ERROR, Block.SMS, "SMSManager.OnSMSSentEvent", "Couldnt find the corresponding SMS");
                    return;
                }

                SMSObject smsObj = items.First();

                SMSReciverObject reciverObj = smsObj.Recivers.GetReciver(e.DeliveryReference);

                // Only error 0 sets Sent; on failure the receiver keeps its pending status, the
                // error code is stored and a resend is tried below.
                if (e.ErrorCode == 0)
                {
                    reciverObj.SMSStatus = SMSStatus.Sent;
                }

                reciverObj.SendErrorCode = e.ErrorCode.ToString();

                reciverObj.MessageReference = e.MessageReference;

                // When UpdateStatus reports true, the waiting flag is cleared, which lets
                // AutoRetrySendOutbox send the message again if it is still in the outbox.
                if (smsObj.UpdateStatus())
                {
                    smsObj.IsWaitingForMessageSentEvent = false;
                }
                // Once sent, the original of a reply is marked as replied when its receiver
                // numbers appear in this message's numbers string.
                if ((smsObj.SMSStatus == SMSStatus.Sent) && (smsObj.ReplyReference != null) &&
                    (smsObj.Recivers.GetReciverNumberString().Contains(smsObj.ReplyReference.Recivers.GetReciverNumberString())))
                {
                    smsObj.ReplyReference.HasReplied = true;
                    m_smsListOnDisk.UpdateSms(smsObj.ReplyReference);
                }

                if (smsObj == SMSToShow)
                {
                    OnPropertyChanged("SMSToShow");
                }

                if ((SelectedTab == (int)SMSGuiTabs.Messages) && ((SelectedMessageTab == (int)SMSMessageTabs.OUTBOX) || (SelectedMessageTab == (int)SMSMessageTabs.SENT)))
                {
                    SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
                }             

                String textWithReplacedPercentSign = smsObj.Text;

                if (textWithReplacedPercentSign != null && textWithReplacedPercentSign.Contains('%'))
                {
                    textWithReplacedPercentSign = textWithReplacedPercentSign.Replace('%', '*');
                    SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SmsManager.OnSMSSentEvent", "Replacing Percent Sign with '*' in received SMS in SoldafenDbg.dll call. (Can be unhandled exception in SoldafenDbg otherwise.)");
                }

                SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SmsManager.OnSMSSentEvent", "OnSMSSentEvent. Receiver: {0}, Text: {1}, DeliveryReference: {2}, Error code: {3}", reciverObj.PhoneNumber, textWithReplacedPercentSign, reciverObj.DeliveryReference, e.ErrorCode);

                m_smsListOnDisk.UpdateSms(smsObj);

                OnWMCoreEvent("SMS Sent");

                // Resends happen only with the radio on; ResendSMSToReceiver caps the attempts.
                if (e.ErrorCode != 0 && m_isRadioOn)
                {
                    ResendSMSToReceiver(smsObj, reciverObj);
                }
            }
        }

        /// <summary>
        /// Event listener for Class Zero SMSs
        /// </summary>
        /// <param name="sender">Class that invoked the event</param>
        /// <param name="e">Arguments for the event containing the Class Zero SMS</param>
        private void OnSMSRecivedClassZeroEvent(object sender, SMSRecivedClassZeroEventArgs e)
        {
            // Class zero messages only go to a popup; they are never added to SMSList or written
            // to disk, and are dropped when the setting is off.
            if (Configuration.ShowClassZeroSMS)
            {
                SMSObject smsObj = new SMSObject();
                smsObj.Text = e.Message;
                smsObj.Recivers.TheRecivers.Add(new SMSReciverObject() { PhoneNumber = e.PhoneNumber, PhoneBookPost = this.PhoneBook.GetPost(e.PhoneNumber) });
                smsObj.DateTime = DateTime.Now;
                this.ClassZeroSMSToShow = smsObj;
                OnWMCoreEvent("ShowClassZeroSms");
            }
        }

        /// <summary>
        /// Event listener for when the delivery report are recived.
        /// </summary>
        /// <param name="sender">Class that invoked the event</param>
        /// <param name="e">Arguments for the event containing the Delivery Report.</param>
        private void OnSMSRecivedDeliveryReportEvent(object sender, SMSRecivedDeliveryReportEventArgs e)
        {
            // Matched by the message reference that OnSMSSentEvent stored on the receiver.
            SMSObject sms = SMSList.Find(e.MessageReference);
            if (sms != null)
            {
                SMSReciverObject reciver = sms.Recivers.GetReciverByMessageRefernece(e.MessageReference);
                if (reciver != null)
                {
                    // Only the time stamp is kept; a later report replaces an earlier one.
                    reciver.DeliveryReport = new DeliveryReportObject();
                    reciver.DeliveryReport.TimeStamp = e.TimeStamp;
                    m_smsListOnDisk.UpdateSms(sms);
                }
            }
        }

        private void OnSMSMemoryFullEvent(object sender, SMSMemoryFullEventArgs e)
        {
            m_isSimStorageFull = e.StorageStatus.simFull;
            if (m_isSimStorageFull)
            {
                MessageBox.Show(Message.SimSmsStorageIsFull, Message.Information, MessageBoxButtons.OK, MessageBoxImage.Information, MessageBoxIcon.SMS);
            }
            // Shown as used/total, e.g. 10 messages in 20 slots gives '10/20'.
            Configuration.SMSMemoryLeft = e.StorageStatus.nbrOfSMSOnSIM + "/" + e.StorageStatus.spaceOnSIM;
        }

        private void OnDeviceInsertedEvent(object sender, DeviceInsertedEventArgs e)
        {
            // Removal clears the PIN and service flags so sending and editing are disabled;
            // insertion marks the module as initializing until the device reports it is
            // communicating.
            m_hasDevice = e.IsInserted;
            m_isInitializing = e.IsInserted;
            if (m_hasDevice == false)
            {
                m_isPinUnlocked = false;
                m_hasService = false;

                this.SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
                OnPropertyChanged("SMSToShow");
            }

            OnPropertyChanged("CanModuleSendSMS");
            OnPropertyChanged("CanEditSettings");
            OnPropertyChanged("SMSUtilityState");
        }

        private void OnDeviceCommunicatingEvent(object sender, DeviceCommunicatingEventArgs e)
        {
            // Re-reads every status flag, then ends the initializing phase started by insertion or
            // resume.
            initState();
            m_isInitializing = false;
            OnPropertyChanged("SMSUtilityState");
        }

        private void OnWirelessDisableStateChangedEvent(object sender, WirelessDisableStateChangedEventArgs e)
        {
            // Any state other than Inactive counts as disabled, while initState counts only
            // Active.
            m_isWirelessDisabledActive = (e.WirelessDisableState != WirelessDisableState.Inactive);
            OnPropertyChanged("SMSUtilityState");
        }

        private void OnSIMLockStatusEvent(object sender, SIMLockStatusEventArgs e)
        {
            m_isPinUnlocked = (e.Lock == LockType.Unlocked);
            // On unlock the radio and wireless states are re-read, a SIM sync is queued and SMS
            // mode is set to Device; a lock only clears the flag.
            if (m_isPinUnlocked)
            {
                int err = 0;
                m_isRadioOn = m_wmCore.GetRadioState(ref err);
                m_isWirelessDisabledActive = ((m_wmCore.GetWirelessDisableState(ref err) == WirelessDisableState.Active));

                ThreadPool.QueueUserWorkItem(syncSimSMSStorageWithDiskStorage);
                m_wmCore.SetSMSMode(SMSMode.Device);
            }
            OnPropertyChanged("CanModuleSendSMS");
            OnPropertyChanged("CanEditSettings");
            OnPropertyChanged("SMSUtilityState");
        }

        private void OnNetworkStatusEvent(object sender, NetworkStatusEventArgs e)
        {
            m_hasService = e.HasService;
            OnPropertyChanged("CanModuleSendSMS");
            OnPropertyChanged("CanEditSettings");
            OnPropertyChanged("SMSUtilityState");
            // Regaining service can start an outbox retry.
            if (CanModuleSendSMS && Configuration.AutoRetrySending)
            {
                AutoRetrySendOutbox();
            }
        }

        private void OnRadioEvent(object sender, RadioEventArgs e)
        {
            m_isRadioOn = e.IsOn;
            // IsTurningOff is stored as the wireless-disabled flag, so a radio turning off shows
            // RadioOff at once.
            m_isWirelessDisabledActive = e.IsTurningOff;
            OnPropertyChanged("CanModuleSendSMS");
            OnPropertyChanged("CanEditSettings");
            OnPropertyChanged("SMSUtilityState");
            SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SmsManager.OnRadioEvent", "RadioOn: {0}, CanModuleSendSMS: {1}, AutoRetrySending: {2}", m_isRadioOn, CanModuleSendSMS, Configuration.AutoRetrySending);
            if (CanModuleSendSMS && Configuration.AutoRetrySending)
            {
                AutoRetrySendOutbox();
            }
        }

        /// <summary>
        /// Checks periodically that WMCore and the device are still responding.
        /// </summary>
        private void OnPingWMCoreTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer fires on a pool thread, so the device checks are posted to the dispatcher
            // and run later at background priority; the timer keeps firing meanwhile.
            m_dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(
                () =>
                {
                    int err = 0;
                    m_wmCore.GetDiagnosis(ref err);

                    // 0 or 1101 count as WMCore answering. If it was marked silent, the link is
                    // restored: SMS mode, callbacks if never registered, and a full status read.
                    // If only the device was silent, its flag is set again. Otherwise the interval
                    // returns to 15 seconds. Codes other than those handled here change nothing.
                    if (err == 0 || err == 1101)
                    {
                        if (!m_isWMCoreCommunicating)
                        {
                            m_isWMCoreCommunicating = true;
                            err = m_wmCore.SetSMSMode(SMSMode.Device);
                            if (!m_isEventsRegistred)
                            {
                                initEvents();
                            }
                            initState();
                            OnPropertyChanged("CanModuleSendSMS");
                            OnPropertyChanged("CanEditSettings");
                        }
                        else if (!m_isDeviceResponding)
                        {
                            m_isDeviceResponding = true;
                            OnPropertyChanged("CanModuleSendSMS");
                            OnPropertyChanged("CanEditSettings");
                        }
                        else
                        {
                            m_pingWMCoreTimer.Interval = 15000;
                        }
                    }
                    else if (err == 1003 || err == 1005)
                    {
                        // For 1003 or 1005, the first time the link is marked lost, the connection
                        // closed and polling sped up to 2 seconds; later ticks close and reopen
                        // the connection until a ping succeeds.
                        if (m_isWMCoreCommunicating)
                        {
                            m_isWMCoreCommunicating = false;
                            OnPropertyChanged("CanModuleSendSMS");
                            OnPropertyChanged("CanEditSettings");
                            m_wmCore.Close();
                            m_pingWMCoreTimer.Interval = 2000;
                        }
                        else
                        {
                            m_wmCore.Close();
                            m_wmCore.Open();
                        }
                    }
                    else if (err == 1006)
                    {
                        // 1006 keeps the link but marks the device as not responding and polls at
                        // the normal rate.
                        m_isDeviceResponding = false;
                        OnPropertyChanged("CanModuleSendSMS");
                        OnPropertyChanged("CanEditSettings");
                        m_pingWMCoreTimer.Interval = 15000;
                    }
                }));
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only resume is handled.
            if (e.Mode == PowerModes.Resume)
            {
                m_isInitializing = true;
                OnPropertyChanged("SMSUtilityState");
            }
        }

        #endregion

        private void playNewSmsSound()
        {
            // The custom file plays only when customization offers the option, the setting is on
            // and the file exists; otherwise the system beep plays.
            if (Customization.SMSShowNewSmsSoundPath && Configuration.UseCustomSound && File.Exists(Configuration.NewSMSSoundPath))
            {
                // Flag 1 is SND_ASYNC, so PlaySound returns without waiting for the sound to end.
                PlaySound(Configuration.NewSMSSoundPath, IntPtr.Zero, 1);
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Imported from winmm.dll; callers here ignore the return value.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool PlaySound(string lpszName, IntPtr hModule, uint dwFlags);


        private void ImportDataFromWm5()
        {
            // Paths are resolved first; when no legacy folder exists they stay empty and
            // File.Exists below is false for both.
            UpdateFilePath();

            // The setting is set to true after a file was found, so later starts skip the import.
            if (!Configuration.Wm5SmsPhoneBookSync)
            {
                bool wasImported = false;

                // Contacts are imported on the dispatcher because the phone book collection is
                // bound to the view.
                if (File.Exists(NorviraPhoneBook))
                {
                    SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.ImportDataFromWm5", "Importing WM5 Phonebook data: {0}", NorviraPhoneBook);
                    m_dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(
                                () => PhoneBook.ImportPhoneBook(NorviraPhoneBook)));

                    wasImported = true;
                }

                if (File.Exists(NorviraSmsMessages))
                {
                    SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.ImportDataFromWm5", "Importing WM5 SMS: {0}", NorviraSmsMessages);
                    ImportNorviraSms();
                    wasImported = true;
                }

                if (wasImported)
                {
                    // Set even when the message file could not be read, since wasImported only
                    // records that a file existed.
                    Configuration.UpdateWm5SmsPhoneBookSync(true);
                }
            }
        }

        private void UpdateFilePath()
        {
            bool isSolvimex = false;
            // The legacy folder is derived from the user data path by cutting it where the
            // searched name starts and appending one of two folder names, preferring the first
            // when it exists. Example: 'C:\Users\a\AppData\Roaming\WirelessManager\' becomes
            // 'C:\Users\a\AppData\Roaming\' plus the folder name and a separator. A match at index
            // 0 or no match leaves the paths empty.
            int wirelessManagerIndex = GlobalProperties.UserDataPath.IndexOf("WirelessManager");
            string path = "";

            if (wirelessManagerIndex > 0)
            {
                path = GlobalProperties.UserDataPath.Remove(wirelessManagerIndex) + @"SOLVIMEX\Wireless Manager" + System.IO.Path.DirectorySeparatorChar;
                if (Directory.Exists(path))
                {
                    isSolvimex = true;
                }
                if (!isSolvimex)
                {
                    path = GlobalProperties.UserDataPath.Remove(wirelessManagerIndex) + @"Calvalin\Wireless Manager" + System.IO.Path.DirectorySeparatorChar;
                }
                if (Directory.Exists(path))
                {
                    NorviraPhoneBook = path + "Phonebook.csv";
                    NorviraSmsMessages = path + "Messages.bin";
                    SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.UpdateFilePath", "WM5 SMS folder: {0}", path);
                }
            }
        }

        /// <summary>
        /// Import of sms from wm5 
        /// </summary>
        private void ImportNorviraSms()
        {
            // Null means the file could not be read; nothing is added then.
            MessageCenter norviraSmsList = DeserializeNorviraSmsList();
            if (norviraSmsList != null)
            {
                AddSmsToSmsList(norviraSmsList);
            }
        }

        private void AddSmsToSmsList(MessageCenter norviraSmsList)
        {
            // Counts are logged only when all three lists are present.
            if (norviraSmsList.ReceivedList != null && norviraSmsList.OutboxList != null && norviraSmsList.SentList != null)
            {
                SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.AddSmsToSmsList", "Number of WM5 SMS to import. Received: {0}, Outbox: {1}, Sent: {2}", norviraSmsList.ReceivedList.Count, norviraSmsList.OutboxList.Count, norviraSmsList.SentList.Count);
            }

            // These loops skip a null list. The check above covers only the log line.
            foreach (TextMessage msg in norviraSmsList.ReceivedList ?? Enumerable.Empty<TextMessage>())
            {
                AddNorviraSms(msg, SMSStatus.InboxRead, SMSGuiStatus.Inbox);
            }

            foreach (TextMessage msg in norviraSmsList.OutboxList ?? Enumerable.Empty<TextMessage>())
            {
                AddNorviraSms(msg, SMSStatus.OutboxSendPending, SMSGuiStatus.Outbox);
            }

            foreach (TextMessage msg in norviraSmsList.SentList ?? Enumerable.Empty<TextMessage>())
            {
                AddNorviraSms(msg, SMSStatus.Sent, SMSGuiStatus.Sent);
            }

            SMSList.UpdateCounters(SMSStatus.Inbox);
        }

        private void AddNorviraSms(TextMessage msg, SMSStatus status, SMSGuiStatus guiStatus)
        {
            // Builds one message with a single receiver carrying the given status and matching
            // contact, adds it to the list and saves it; a disk failure is logged and the message
            // stays in memory only.
            PhoneBookPostObject contact = PhoneBook.GetPost(msg.Address);

            SMSObject smsObj = new SMSObject();
            smsObj.Recivers.TheRecivers.Add(new SMSReciverObject() { PhoneNumber = msg.Address, SMSStatus = status, PhoneBookPost = contact });
            smsObj.Status = guiStatus;
            smsObj.DateTime = msg.DateTime;
            smsObj.Text = msg.Text;
            SMSList.AddSMS(smsObj);
            try
            {
                m_smsListOnDisk.UpdateSms(smsObj);
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.SMS, "SMSManager.AddNorviraSms", "Could not save WM5 SMS  on disc. Phonenumber: {0}, Text: {1}", msg.Address, msg.Text);
            }
        }

        /// <summary>
        /// Deserialize from wm5 / Win7
        /// </summary>
        /// <returns>norviraSmsList</returns>
        private MessageCenter DeserializeNorviraSmsList()
        {
            MessageCenter norviraSmsList = null;
            // The file is opened before the try, so an open failure goes to the caller; read
            // failures inside are logged and give null.
            FileStream inFile = new FileStream(NorviraSmsMessages, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                BinaryFormatter deserializer = new BinaryFormatter();
                // The binder maps legacy type names and rejects types outside its list.
                deserializer.Binder = new OverrideSerializationBinder();
                norviraSmsList = (MessageCenter)deserializer.Deserialize(inFile);
            }
            catch (SerializationException ex)
            {
                SoldafenDbg.LogException(ex, Block.SMS, "SMSManager.DeserializeNorviraSmsList", "Could not deserialize  WM5 SMS message list: {0}", NorviraSmsMessages);
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.SMS, "SMSManager.DeserializeNorviraSmsList", "Could not deserialize  WM5 SMS message list: {0}", NorviraSmsMessages);
            }
            finally
            {
                inFile.Close();
            }

            return norviraSmsList;
        }

        /// <summary>
        /// Synchronizes the in the database with the sim card.
        /// </summary>
        private void syncPhoneBook()
        {
            // Rebuilds which contacts live on the SIM: clears IsSavedOnSim for all, reads the SIM
            // entries, re-marks contacts whose slot and name still match, rebinds or groups the
            // rest, and offers to import entries with no contact. Runs on the SIM sync pool
            // thread, so list additions go through the dispatcher.
            IEnumerable<PhoneBookPostObject> contacts;

            int err = 0;
            PhoneBookStorageStatus pbStorageStatus = m_wmCore.GetPhoneBookStorageStatus(ref err);
            // Retries up to 10 times, 3 seconds apart, while the status query fails; after that
            // the last status is used as it is.
            if (err != 0)
            {
                int numErrorLoops = 0;

                while (err != 0 && numErrorLoops < 10)
                {
                    numErrorLoops++;
                    Thread.Sleep(3000);
                    pbStorageStatus = m_wmCore.GetPhoneBookStorageStatus(ref err);
                }
            }

            // Example: 250 slots with 40 used gives 210 free and '40/250'.
            freePositionsOnSim = pbStorageStatus.spaceOnSIM - pbStorageStatus.nbrOfPostsOnSIM;
            Configuration.PhoneBookMemoryLeft = pbStorageStatus.nbrOfPostsOnSIM + "/" + pbStorageStatus.spaceOnSIM;

            // Indexed directly by SIM slot number, so one extra element lets slots 1 to spaceOnSIM
            // be used without offset.
            PhoneBook.SimIndexUsed = new bool[pbStorageStatus.spaceOnSIM + 1];

            contacts = PhoneBook.ThePhoneBook.Where(p => p.IsSavedOnSim);
            foreach (PhoneBookPostObject post in contacts)
            {
                post.IsSavedOnSim = false;
                m_phoneBookOnDisk.UpdatePost(post);
            }

            List<PhoneBookPostObject> unsavedPosts = new List<PhoneBookPostObject>();
            List<Calvalin.SOLDAFEN.PhoneBookPost> simPosts = m_wmCore.GetPhoneBook(ref err);
            if (simPosts == null)
            {
                return;
            }

            string contactName = "";

            foreach (Calvalin.SOLDAFEN.PhoneBookPost post in simPosts)
            {
                // Entries beyond the reported capacity are skipped, as they would fall outside
                // SimIndexUsed.
                if (post.index > pbStorageStatus.spaceOnSIM)
                {
                    SoldafenDbg.Logg(Severity.ERROR, Block.GUI, "syncPhoneBook", "Invalid Phonebook index");
                    continue;
                }
                PhoneBook.SimIndexUsed[post.index] = true;

                PhoneBookPostObject postObject = PhoneBook.GetPostFromSimId(post.index);

                // SavePostToPhoneBook writes names like 'Anna/M'; with exactly one '/' the part
                // before it is the contact name and the part after it the number type, otherwise
                // the whole name is used.
                string[] nameField = post.name.Split('/');
                if (nameField.Length == 2)
                {
                    contactName = nameField[0];
                }
                else
                {
                    contactName = post.name;
                }

                // Same slot and same name: the contact is still on the SIM.
                if (postObject != null && postObject.Name == contactName)
                {
                    postObject.IsSavedOnSim = true;
                    m_phoneBookOnDisk.UpdatePost(postObject);
                }
                else
                {
                    // The slot no longer belongs to that contact, so its slot id is cleared; then
                    // a contact is looked for by the SIM name and number, and if found takes the
                    // slot.
                    ResetSimId(postObject, post.index);
                    PhoneBookPostObject cutOffPostObject = PhoneBook.GetCutOffSimContact(contactName, post.number);
                    if (cutOffPostObject != null)
                    {
                        cutOffPostObject.IsSavedOnSim = true;
                        UpdateSimId(cutOffPostObject, post.number, post.index);
                        m_phoneBookOnDisk.UpdatePost(cutOffPostObject);
                    }
                    else if (nameField.Length == 2)
                    {
                        // Typed entries with one name are gathered into a single new contact, one
                        // number per letter; entries in LegacyNumberFormat are never merged into.
                        IEnumerable<PhoneBookPostObject> sameNamePosts;
                       
                        sameNamePosts = unsavedPosts.Where(p => p.Name.Equals(nameField[0]) && p.LegacyNumberFormat.Equals(false));

                        if (sameNamePosts.Count() == 0)
                        {
                            postObject = new PhoneBookPostObject() { Name = nameField[0] };
                            unsavedPosts.Add(postObject);
                        }
                        else
                        {
                            postObject = sameNamePosts.First();
                        }
                        // M, H, W and O fill the matching number; T marks a name-only entry with
                        // an empty Other number; any other letter is treated as mobile.
                        switch (nameField[1])
                        {
                            case "M":
                                postObject.MobileNumberSimID = post.index;
                                postObject.MobileNumber = post.number;
                                break;
                            case "H":
                                postObject.HomeNumberSimID = post.index;
                                postObject.HomeNumber = post.number;
                                break;
                            case "W":
                                postObject.WorkNumberSimID = post.index;
                                postObject.WorkNumber = post.number;
                                break;
                            case "O":
                                postObject.OtherNumberSimId = post.index;
                                postObject.OtherNumber = post.number;
                                break;
                            case "T":
                                postObject.OtherNumberSimId = post.index;
                                postObject.OtherNumber = "";
                                break;

                            default:
                                postObject.MobileNumberSimID = post.index;
                                postObject.MobileNumber = post.number;
                                break;
                        }
                    }
                    else
                    {
                        // An entry without the name/letter form becomes a contact with that mobile
                        // number and LegacyNumberFormat set, so SavePostToPhoneBook writes it back
                        // without a suffix.
                        unsavedPosts.Add(new PhoneBookPostObject() { MobileNumberSimID = post.index, Name = post.name, MobileNumber = post.number, LegacyNumberFormat = true });
                    }
                }
            }
            if (unsavedPosts.Count > 0)
            {
                SoldafenDbg.Logg(Severity.INFO, Block.SMS,"SMSManager.syncPhoneBook", "UnsavedContactsFound= " + unsavedPosts.Count);
                string message = Message.ThereAreContactsOnTheSim + " \r\n\r\n " + Message.DoYouWantToCopyThem;
                // On Yes each entry is stored on disk first, then added to the bound list on the
                // dispatcher.
                MessageBoxResult result = MessageBox.Show(message, Message.UnsavedContactsFound + "!", MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.SMS, 400, 200, true, MessageBoxName.ImportContacts);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (PhoneBookPostObject newPost in unsavedPosts)
                    {
                        newPost.IsSavedOnSim = true;
                        m_phoneBookOnDisk.InsertPost(newPost);
                        m_dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(
                              () => PhoneBook.ThePhoneBook.Add(newPost)));
                    }
                }
            }
        }

        private void UpdateSimId(PhoneBookPostObject contact, string number, int id)
        {
            // The slot goes to whichever number equals the SIM number exactly, tried in order
            // mobile, work, home, other; no match leaves all ids unchanged.
            if (number == contact.MobileNumber)
            {
                contact.MobileNumberSimID = id;
            }
            else if (number == contact.WorkNumber)
            {
                contact.WorkNumberSimID = id;
            }
            else if (number == contact.HomeNumber)
            {
                contact.HomeNumberSimID = id;
            }
            else if (number == contact.OtherNumber)
            {
                contact.OtherNumberSimId = id;
            }
        }

        private void ResetSimId(PhoneBookPostObject postObject, int simId)
        {
            // Clears the first id, in order mobile, home, work, other, that points at the slot,
            // and saves the contact only when one was cleared; a null contact is ignored.
            if (postObject != null)
            {
                bool posted = false;
                if (postObject.MobileNumberSimID == simId)
                {
                    posted = true;
                    postObject.MobileNumberSimID = -1;
                }
                else if (postObject.HomeNumberSimID == simId)
                {
                    posted = true;
                    postObject.HomeNumberSimID = -1;
                }
                else if (postObject.WorkNumberSimID == simId)
                {
                    posted = true;
                    postObject.WorkNumberSimID = -1;
                }
                else if (postObject.OtherNumberSimId == simId)
                {
                    posted = true;
                    postObject.OtherNumberSimId = -1;
                }
                if (posted)
                {
                    m_phoneBookOnDisk.UpdatePost(postObject);
                }
            }
        }

        /// <summary>
        /// Checks if the path exists.
        /// </summary>
        /// <param name="path">path to check for existens.</param>
        /// <returns>True if the path exists</returns>
        private bool IsPathValid(string path)
        {
            // Tests write access by creating, writing one byte to and deleting a probe file; any
            // exception gives false. The file name is appended directly, so path needs a trailing
            // separator.
            try
            {
                FileStream stream = File.Open(path + "dfdfdsf.dfsdf.sdf", FileMode.OpenOrCreate);
                stream.WriteByte(12);
                stream.Flush();
                stream.Close();
                stream.Dispose();
                File.Delete(path + "dfdfdsf.dfsdf.sdf");

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        private void LongSmsSupport()
        {
            SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.LongSmsSupport", "LongSmsSupportInitialized: {0}, SmsLongSmsSupportMaxConcatenated: {1}, SmsLongSmsSupportOperator: {2}", Configuration.LongSmsSupportInitialized, Customization.SmsLongSmsSupportMaxConcatenated, Customization.SmsLongSmsSupportOperator);
            // Needs an IMSI, read during SIM sync, a limit of 0 or more and a non-empty prefix
            // list. Example: prefixes '111, 222' and IMSI '2223334444' match the second prefix, so
            // SetLongSmsSupport runs if the limit was never set.
            if (CurrentIMSI != null && Customization.SmsLongSmsSupportMaxConcatenated >= 0 && Customization.SmsLongSmsSupportOperator != "")
            {
                SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.LongSmsSupport", "IMSI: {0}", CurrentIMSI);
                // Prefixes are comma-separated and trimmed before comparison.
                string[] operators = Customization.SmsLongSmsSupportOperator.Split(',');

                foreach (string op in operators)
                {
                    string imsiPrefix = op.Trim();

                    if (!Configuration.LongSmsSupportInitialized)
                    {
                        if (CurrentIMSI.StartsWith(imsiPrefix))
                        {                            
                            SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.LongSmsSupport", "Updating MaxConcatenated.");
                            Configuration.SetLongSmsSupport(Customization.SmsLongSmsSupportMaxConcatenated);
                            break;
                        }
                    }
                    else
                    {
                        // Once initialized, ResetLongSmsSupport runs once, and only when no listed
                        // prefix matches. A match stops the loop.
                        if (CurrentIMSI.StartsWith(imsiPrefix))
                        {
                            break;
                        }
                        else if (!operators.Any(o => CurrentIMSI.StartsWith(o.Trim())))
                        {
                            SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SMSManager.LongSmsSupport", "Reset MaxConcatenated, no customized SIM.");
                            Configuration.ResetLongSmsSupport();
                            break;
                        }
                    }
                }
            }
        }

        #region handle available SIM positions for contacts

        /// <summary>
        /// Checks whether the SIM has enough free positions for the contacts or not. 
        /// </summary>
        private bool AvailablePositionsOnSim(PhoneBookPostObject post, ref bool numbersOnSim)
        {
            // Counts the numbers that would need a new SIM slot (non-empty with slot id below 1)
            // and reserves them from freePositionsOnSim when enough are free; numbersOnSim reports
            // whether any number already has a slot. Example: 3 free, mobile and work new, home
            // stored: 2 needed, 1 left, returns true with numbersOnSim true.
            bool isAvailable = false;
            int nbrOfNewPositions = 0;
            numbersOnSim = false;

            if (!post.MobileNumber.Equals(string.Empty))
            {
                if (post.MobileNumberSimID < 1)
                {
                    nbrOfNewPositions++;
                }
                else
                {
                    numbersOnSim = true;
                }
            }
            if (!post.WorkNumber.Equals(string.Empty))
            {
                if (post.WorkNumberSimID < 1)
                {
                    nbrOfNewPositions++;
                }
                else
                {
                    numbersOnSim = true;
                }
            }
            if (!post.HomeNumber.Equals(string.Empty))
            {
                if (post.HomeNumberSimID < 1)
                {
                    nbrOfNewPositions++;
                }
                else
                {
                    numbersOnSim = true;
                }
            }
            if (!post.OtherNumber.Equals(string.Empty))
            {
                if (post.OtherNumberSimId < 1)
                {
                    nbrOfNewPositions++;
                }
                else
                {
                    numbersOnSim = true;
                }
            }
            if (freePositionsOnSim >= nbrOfNewPositions)
            {
                freePositionsOnSim -= nbrOfNewPositions;
                isAvailable = true;
            }

            return isAvailable;
        }

        /// <summary>
        /// Updates the free number of positions on SIM. It is used when deleting a contact. 
        /// </summary>
        private void UpdateFreePositionsOnSim()
        {
            // Adds one slot per call; callers call it once for each slot they free.
            freePositionsOnSim++;
        }

        #endregion
        
        /// <summary>
        /// Synchronizes the the sim storage with the database.
        /// This method is meant to only be called from a worker thread and only one worker should call it at once.
        /// </summary>
        /// <param name="eventArgs">Not used.</param>
        private bool isSyncingWithSim = false;
        private void syncSimSMSStorageWithDiskStorage(object eventArgs)
        {
            // isSyncingWithSim is set for the whole run, and a call arriving meanwhile returns at
            // once.
            if (isSyncingWithSim)
            {
                return;
            }

            isSyncingWithSim = true;

            try
            {
                // Reconciles SIM messages with the disk store: clears every SIM flag, re-marks
                // messages still on the SIM, inserts ones found only there, removes selected ones
                // from the SIM and finally syncs contacts. The busy state is shown through
                // IsResendingOutbox for the whole run.
                if (m_isPinUnlocked)
                {
                    IsResendingOutbox = true;
                    OnPropertyChanged("IsResendingOutbox");
                    updateIsResending();
                    Configuration.SyncNoteBookWithModule();
                    IEnumerable<SMSObject> sims = SMSList.SMSs.Where(s => s.IsSMSSavedOnSIM);

                    foreach (SMSObject sms in sims)
                    {
                        sms.IsSMSSavedOnSIM = false;
                        m_smsListOnDisk.UpdateSms(sms);
                    }

                    int err = 0;
                    // The IMSI is read before LongSmsSupport, which uses it, and before Find,
                    // which matches messages by it.
                    CurrentIMSI = m_wmCore.GetIMSI(ref err);

                    LongSmsSupport();

                    List<SMSContent> simSmsList = m_wmCore.GetSMSList(ref err);

                    foreach (SMSContent smsContent in simSmsList)
                    {
                        SMSObject smsObj = SMSList.Find(CurrentIMSI, smsContent);
                        if (smsObj != null)
                        {
                            smsObj.IsSMSSavedOnSIM = smsContent.isOnSIM;
                            m_smsListOnDisk.UpdateSms(smsObj);
                        }
                        else
                        {
                            smsObj = new SMSObject(smsContent);
                            smsObj.Recivers.TheRecivers.Add(new SMSReciverObject() { PhoneNumber = smsContent.phoneNumber, PhoneBookPost = this.PhoneBook.GetPost(smsContent.phoneNumber) });
                            SMSList.AddSMS(smsObj);
                            m_smsListOnDisk.InsertSms(smsObj);
                        }

                        // Messages the SIM reports as not stored there, and unread inbox messages,
                        // are deleted from the SIM after being saved to disk; other stored
                        // messages stay.
                        if (!smsContent.isOnSIM || (smsContent.isOnSIM && smsContent.smsStatus == SMSStatus.Inbox))
                        {
                            m_wmCore.DeleteSMS(smsContent.index, ref err);
                            smsObj.IsSMSSavedOnSIM = false;
                            smsObj.SIMIndex = 0;
                            m_smsListOnDisk.UpdateSms(smsObj);
                        }
                    }

                    SMSStorageStatus smsMemoryStatus = m_wmCore.GetSMSStorageStatus(ref err);
                    m_isSimStorageFull = smsMemoryStatus.simFull;

                    // Lists refresh before the contact sync, which can wait on a user question,
                    // and counters after it.
                    SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
                    OnPropertyChanged("SMSToShow");
                    syncPhoneBook();

                    SMSList.UpdateCounters(SMSStatus.Inbox);
                    IsResendingOutbox = false;
                    OnPropertyChanged("IsResendingOutbox");
                    updateIsResending();
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.SMS, "SmsManager.syncSimSMSStorageWithDiskStorage", "Crash");
                IsResendingOutbox = false;
                OnPropertyChanged("IsResendingOutbox");
                updateIsResending();
            }

            // Reached after both success and a logged failure.
            isSyncingWithSim = false;
        }

        private void ValidateFreeSimPositions(PhoneBookPostObject post)
        {
            // When slots run out the contact is kept on disk only, unless some number already has
            // a slot; then IsSavedOnSim stays set and the save goes on.
            if (post.IsSavedOnSim)
            {
                bool numbersOnSim = false;
                if (!AvailablePositionsOnSim(post, ref numbersOnSim))
                {
                    MessageBox.Show(Message.CouldNotSaveContactOnSim, Message.Information, MessageBoxButtons.OK, MessageBoxImage.Information, MessageBoxIcon.SMS);
                    if (!numbersOnSim)
                    {
                        post.IsSavedOnSim = false;
                    }
                }
            }
        }

        public bool SavePostToPhoneBook(PhoneBookPostObject post)
        {
            string message = "";
            // Saves a contact: rejects a blank name, writes each non-empty number to its own SIM
            // slot with '/M', '/W', '/H' or '/O' after the name when the contact is kept on the
            // SIM, or frees its slots otherwise, then stores it on disk, relinks message receivers
            // and group entries and re-adds it to the list. ValidatePhoneBookPost returns true on
            // error, and every save past this check returns true.
            if (ValidatePhoneBookPost(post, ref message))
            {
                MessageBox.Show(message, Message.Information, MessageBoxButtons.OK, MessageBoxImage.Information, MessageBoxIcon.SMS);
                return false;
            }

            int err = 0;
            bool thereWasNoErrorDuringSave = true;
            post.EndEdit();

            ValidateFreeSimPositions(post);

            if (post.IsSavedOnSim)
            {
                bool isSavedOnSim = false;

                // SIM names keep at most the first 16 characters before the suffix.
                String nameWith16Characters = post.Name;
                if (post.Name.Length > 16)
                {
                    nameWith16Characters = post.Name.Substring(0, 16);
                }

                if (!post.MobileNumber.Equals(string.Empty))
                {
                    // A slot id below 1 means no slot yet, so a free one is taken; an existing
                    // slot is overwritten in place.
                    if (post.MobileNumberSimID < 1)
                    {
                        post.MobileNumberSimID = this.PhoneBook.GetFreeSimIndex();
                    }
                    // Legacy contacts keep their bare name on the SIM, as syncPhoneBook read them.
                    if (!post.LegacyNumberFormat)
                    {
                        Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.MobileNumberSimID, name = nameWith16Characters + "/M", number = post.MobileNumber };
                        err = m_wmCore.SavePostToPhoneBook(m);
                    }
                    else
                    {
                        Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.MobileNumberSimID, name = nameWith16Characters, number = post.MobileNumber };
                        err = m_wmCore.SavePostToPhoneBook(m);
                    }

                    // Each successful write marks its slot used; SimIndexUsed is null until a SIM
                    // sync has built it.
                    if (err == 0)
                    {
                        isSavedOnSim = true;
                        if (this.PhoneBook.SimIndexUsed != null)
                        {
                            this.PhoneBook.SimIndexUsed[post.MobileNumberSimID] = true;
                        }
                    }
                }

                if (!post.WorkNumber.Equals(string.Empty))
                {
                    if (post.WorkNumberSimID < 1)
                    {
                        post.WorkNumberSimID = this.PhoneBook.GetFreeSimIndex();
                    }
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.WorkNumberSimID, name = nameWith16Characters + "/W", number = post.WorkNumber };
                    err = m_wmCore.SavePostToPhoneBook(m);

                    if (err == 0)
                    {
                        isSavedOnSim = true;
                        if (this.PhoneBook.SimIndexUsed != null)
                        {
                            this.PhoneBook.SimIndexUsed[post.WorkNumberSimID] = true;
                        }
                    }
                }

                if (!post.HomeNumber.Equals(string.Empty))
                {
                    if (post.HomeNumberSimID < 1)
                    {
                        post.HomeNumberSimID = this.PhoneBook.GetFreeSimIndex();
                    }
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.HomeNumberSimID, name = nameWith16Characters + "/H", number = post.HomeNumber };
                    err = m_wmCore.SavePostToPhoneBook(m);

                    if (err == 0)
                    {
                        isSavedOnSim = true;
                        if (this.PhoneBook.SimIndexUsed != null)
                        {
                            this.PhoneBook.SimIndexUsed[post.HomeNumberSimID] = true;
                        }
                    }
                }

                if (!post.OtherNumber.Equals(string.Empty))
                {
                    if (post.OtherNumberSimId < 1)
                    {
                        post.OtherNumberSimId = this.PhoneBook.GetFreeSimIndex();
                    }
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.OtherNumberSimId, name = nameWith16Characters + "/O", number = post.OtherNumber };
                    err = m_wmCore.SavePostToPhoneBook(m);

                    if (err == 0)
                    {
                        isSavedOnSim = true;
                        if (this.PhoneBook.SimIndexUsed != null)
                        {
                            this.PhoneBook.SimIndexUsed[post.OtherNumberSimId] = true;
                        }
                    }
                }

                // Numbers emptied since the last save free their SIM slots here.
                UpdatePhoneBookPost(post);

                // Uses the mobile slot; the number '*' stands in for the missing phone number on
                // the SIM entry.
                if (!isSavedOnSim)
                {
                    // When no phone number could be saved on the SIM, only the name is saved
                    post.MobileNumber = "";
                    if (post.MobileNumberSimID < 1)
                    {
                        post.MobileNumberSimID = this.PhoneBook.GetFreeSimIndex();
                    }
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost()
                    {
                        index = post.MobileNumberSimID,
                        name = nameWith16Characters + "/" + NoPhoneNumberSymbol,
                        number = "*"
                    };

                    err = m_wmCore.SavePostToPhoneBook(m);

                    if (err == 0)
                    {
                        isSavedOnSim = true;
                        if (this.PhoneBook.SimIndexUsed != null)
                        {
                            this.PhoneBook.SimIndexUsed[post.MobileNumberSimID] = true;
                        }
                    }
                }
            }
            else
            {
                // Not kept on the SIM: every slot the contact holds is freed on the SIM, in
                // SimIndexUsed and in the free counter, and its id set to 0. Nothing happens
                // before a SIM sync has built SimIndexUsed.
                if (this.PhoneBook.SimIndexUsed != null)
                {
                    if (post.MobileNumberSimID > 0)
                    {
                        UpdateFreePositionsOnSim();
                        Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.MobileNumberSimID };
                        m_wmCore.DeletePostInPhoneBook(m);
                        this.PhoneBook.SimIndexUsed[post.MobileNumberSimID] = false;
                        post.MobileNumberSimID = 0;
                    }
                    if (post.WorkNumberSimID > 0)
                    {
                        UpdateFreePositionsOnSim();
                        Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.WorkNumberSimID };
                        m_wmCore.DeletePostInPhoneBook(m);
                        this.PhoneBook.SimIndexUsed[post.WorkNumberSimID] = false;
                        post.WorkNumberSimID = 0;
                    }
                    if (post.HomeNumberSimID > 0)
                    {
                        UpdateFreePositionsOnSim();
                        Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.HomeNumberSimID };
                        m_wmCore.DeletePostInPhoneBook(m);
                        this.PhoneBook.SimIndexUsed[post.HomeNumberSimID] = false;
                        post.HomeNumberSimID = 0;
                    }
                    if (post.OtherNumberSimId > 0)
                    {
                        UpdateFreePositionsOnSim();
                        Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.OtherNumberSimId };
                        m_wmCore.DeletePostInPhoneBook(m);
                        this.PhoneBook.SimIndexUsed[post.OtherNumberSimId] = false;
                        post.OtherNumberSimId = 0;
                    }
                }
            }

            // A negative ID marks a contact not yet stored on disk.
            if (post.ID < 0)
            {
                m_phoneBookOnDisk.InsertPost(post);
            }
            else
            {
                m_phoneBookOnDisk.UpdatePost(post);
            }
       
            PhoneBookStorageStatus pbStorageStatus = m_wmCore.GetPhoneBookStorageStatus(ref err);
            Configuration.PhoneBookMemoryLeft = pbStorageStatus.nbrOfPostsOnSIM + "/" + pbStorageStatus.spaceOnSIM;

            // Relinks receivers: one linked to this contact is unlinked when none of its numbers
            // matches any more, and any receiver whose number matches one of the four numbers is
            // linked to it.
            foreach (SMSObject sms in this.SMSList.SMSs)
            {
                foreach (SMSReciverObject reciver in sms.Recivers.TheRecivers)
                {
                    if (reciver.PhoneBookPost == post)
                    {
                        if (!PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.MobileNumber) && 
                            !PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.HomeNumber) && 
                            !PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.OtherNumber) && 
                            !PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.WorkNumber))
                        { reciver.PhoneBookPost = null; }
                    }
                    if (PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.MobileNumber) || PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.HomeNumber) || PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.OtherNumber) || PhoneBook.IsNbrsMatching(reciver.PhoneNumber, post.WorkNumber))
                    { reciver.PhoneBookPost=post; }
                   
                }
            }

            // For each group in EditGroups the contact's old entry is taken out and added back
            // only when at least one number is chosen for that group.
            if (Customization.ShowGroupsInContact)
            {
                foreach (GroupsHelper groupItem in post.EditGroups)
                {
                    IEnumerable<ContactGroupPost> item = groupItem.ContactGroup.Contacts.Where(g => g.PhoneBookPostID == post.ID);
                    ContactGroupPost templateItem = null;
                    if (item.Count() == 1)
                    {
                        templateItem = item.First();
                        groupItem.ContactGroup.Contacts.Remove(templateItem);
                    }
                    else
                    {
                        templateItem = new ContactGroupPost();
                        templateItem.Contact = post;
                        templateItem.PhoneBookPostID = post.ID;
                    }
                    if (groupItem.MobileNumberIsSelected ||
                        groupItem.WorkNumberIsSelected ||
                        groupItem.HomeNumberIsSelected ||
                        groupItem.OtherNumberIsSelected)
                    {
                        templateItem.UseMobileNumber = groupItem.MobileNumberIsSelected;
                        templateItem.UseWorkNumber = groupItem.WorkNumberIsSelected;
                        templateItem.UseHomeNumber = groupItem.HomeNumberIsSelected;
                        templateItem.UseOtherNumber = groupItem.OtherNumberIsSelected;
                        groupItem.ContactGroup.Contacts.Add(templateItem);
                        ContactGroupsDataSource.UpdateGroup(groupItem.ContactGroup);
                        post.UpdateIsInGroups();
                    }
                }
            }

            // Removing and adding again moves the contact to the end and raises collection
            // notifications for the bound list.
            this.PhoneBook.ThePhoneBook.Remove(post);
            this.PhoneBook.ThePhoneBook.Add(post);
            return thereWasNoErrorDuringSave;
        }
        
        public void AddNumberToPhoneBook(String p_phoneNumber)
        {
            // Creates an empty contact with the number as mobile, switches to the PhoneBook tab
            // and raises NewPostInPhoneBook for the view to edit it.
            PhoneBookPostObject newContact = this.PhoneBook.AddNewPost();
            newContact.MobileNumber = p_phoneNumber;
            this.SelectedTab = (int)SMSGuiTabs.PhoneBook;
            this.OnNewPostInPhoneBook(newContact);
        }

        #region Event NewPostInPhoneBook

        public event NewPostInPhoneBookEventHandler NewPostInPhoneBook;

        private void OnNewPostInPhoneBook(PhoneBookPostObject post)
        {
            if (NewPostInPhoneBook != null)
            {
                NewPostInPhoneBook(post);
            }
        }
        #endregion

        /// <summary>
        /// Clears the list that contains selected contacts and number types (Mobile, Home, Work, Other)
        /// </summary>
        public void ClearSelectedPhoneBookPosts()
        {
            // Clears every contact's check marks, the To text and the selection list;
            // ClearSelectedPhoneBookPosts runs after each send.
            foreach (PhoneBookPostObject post in this.PhoneBook.ThePhoneBook)
            {
                post.HomeNumberIsSelected = false;
                post.MobileNumberIsSelected = false;
                post.WorkNumberIsSelected = false;
                post.OtherNumberIsSelected = false;
            }
            SendToContact = "";
            selectedSmsContactNumberList.Clear();
        }

        /// <summary>
        /// Selects (the same) telephone number(s) in PhoneBook AF that in PhoneBook BF
        /// </summary>
        public void CancelSelectedPhoneBookPosts()
        {
            // Makes every contact's four check marks match selectedSmsContactNumberList again: a
            // mark without a matching entry is cleared and a cleared mark with a matching entry is
            // set. AutoRetrySendOutbox uses this to restore the user's selection after sending.
            foreach (PhoneBookPostObject post in this.PhoneBook.ThePhoneBook)
            {
                if (post.HomeNumberIsSelected)
                {
                    if (ResetNumberIsSelected(post, SelectedPhoneNumber.Home))
                    {
                        post.HomeNumberIsSelected = false;
                    }
                }
                else
                {
                    if (SelectNumberIsSelected(post, SelectedPhoneNumber.Home))
                    {
                        post.HomeNumberIsSelected = true;
                    }
                }
                if (post.WorkNumberIsSelected)
                {
                    if (ResetNumberIsSelected(post, SelectedPhoneNumber.Work))
                    {
                        post.WorkNumberIsSelected = false;
                    }
                }
                else
                {
                    if (SelectNumberIsSelected(post, SelectedPhoneNumber.Work))
                    {
                        post.WorkNumberIsSelected = true;
                    }
                }
                if (post.MobileNumberIsSelected)
                {
                    if (ResetNumberIsSelected(post, SelectedPhoneNumber.Mobile))
                    {
                        post.MobileNumberIsSelected = false;
                    }
                }
                else
                {
                    if (SelectNumberIsSelected(post, SelectedPhoneNumber.Mobile))
                    {
                        post.MobileNumberIsSelected = true;
                    }
                }
                if (post.OtherNumberIsSelected)
                {
                    if (ResetNumberIsSelected(post, SelectedPhoneNumber.Other))
                    {
                        post.OtherNumberIsSelected = false;
                    }
                }
                else
                {
                    if (SelectNumberIsSelected(post, SelectedPhoneNumber.Other))
                    {
                        post.OtherNumberIsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the previous selected numbers are still selected in the Phonebook
        /// </summary>
        /// <param name="item">item from PhoneBook AF</param>
        /// <param name="selectedNumber">item from list with previous slected numbers</param>
        /// <returns>true if a previous selected number IS deselected in PhoneBook</returns> 
        private bool ResetNumberIsSelected(PhoneBookPostObject item, SelectedPhoneNumber selectedNumber)
        {
            // Matches by contact id and number type only; true means no entry remains.
            var itemToReset = false;
            var matchingSelections = from post in selectedSmsContactNumberList where (post.Id == item.ID && post.SelectedNumber == selectedNumber) select post;
            if (matchingSelections.Count() == 0)
            {
                itemToReset = true;
            }
            return itemToReset;
        }

        /// <summary>
        /// Check if a number in PhoneBook BF is already marked selected in PhoneBook AF
        /// </summary>
        /// <param name="item">Item from PhoneBook AF</param>
        /// <param name="selectedNumber">Item from PhoneBook BF</param>
        /// <returns>True if a number in PhoneBook BF is already selected in PhoneBook AF</returns>
        private bool SelectNumberIsSelected(PhoneBookPostObject item, SelectedPhoneNumber selectedNumber)
        {
            // Same match as ResetNumberIsSelected; true means an entry exists.
            var itemToSelect = false;
            var matchingSelections = from post in selectedSmsContactNumberList where (post.Id == item.ID && post.SelectedNumber == selectedNumber) select post;
            if (matchingSelections.Count() > 0)
            {
                itemToSelect = true;
            }
            return itemToSelect;
        }

        /// <summary>
        /// Called when you enter the NewSmsDialog. It gin the dialog the selected numbers
        /// </summary>
        public void UseSelectedPhnoeBookPostsInNewSMS()
        {
            // Turns the checked numbers in the phone book into the To text: rebuilds the selection
            // list from the marks, appends names not already in the To text and stores the numbers
            // in SendToNumbers. The first time, the current selection is kept as the previous one,
            // so ParseContacts can later drop unchecked names.
            if (copySelectedSmsContactNumberList.Count == 0 && selectedSmsContactNumberList.Count > 0 && sendToContact != "")
            {
                copySelectedSmsContactNumberList = GetSelectedSmsContactNumberListCopy();
            }

            selectedSmsContactNumberList.Clear();

            SelectedSmsContactNumber[] selectedSmsContactNumber = null;
            StringBuilder sendToNumbers = new StringBuilder();
            StringBuilder contactNames = new StringBuilder();
            string concactedName = "";

            foreach (PhoneBookPostObject item in this.PhoneBook.ThePhoneBook)
            {
                int nbrOfNumbers = 0;
                if (item.MobileNumberIsSelected)
                {
                    nbrOfNumbers++;
                }
                if (item.HomeNumberIsSelected)
                {
                    nbrOfNumbers++;
                }
                if (item.WorkNumberIsSelected)
                {
                    nbrOfNumbers++;
                }
                if (item.OtherNumberIsSelected)
                {
                    nbrOfNumbers++;
                }

                int itemNumber = 0;
                selectedSmsContactNumber = null;
                selectedSmsContactNumber = new SelectedSmsContactNumber[nbrOfNumbers];

                // A contact with one checked number appears under its plain name; with several,
                // each number appears as the name, a space and the number type text.
                if (nbrOfNumbers == 1)
                {
                    contactNames.Append(item.Name + "; ");
                }
                if (item.MobileNumberIsSelected)
                {
                    concactedName = item.Name + " " + Message.Mobile;
                    sendToNumbers.Append(item.MobileNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.MobileNumber, concactedName, item.ID, SelectedPhoneNumber.Mobile);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.MobileNumber, item.Name, item.ID, SelectedPhoneNumber.Mobile);
                    }
                    itemNumber++;
                }
                if (item.HomeNumberIsSelected)
                {
                    concactedName = item.Name + " " + Message.Home;
                    sendToNumbers.Append(item.HomeNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.HomeNumber, concactedName, item.ID, SelectedPhoneNumber.Home);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.HomeNumber, item.Name, item.ID, SelectedPhoneNumber.Home);
                    }
                    itemNumber++;

                }
                if (item.WorkNumberIsSelected)
                {
                    concactedName = item.Name + " " + Message.Work;
                    sendToNumbers.Append(item.WorkNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.WorkNumber, concactedName, item.ID, SelectedPhoneNumber.Work);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.WorkNumber, item.Name, item.ID, SelectedPhoneNumber.Work);
                    }
                    itemNumber++;
                }
                if (item.OtherNumberIsSelected)
                {
                    concactedName = item.Name + " " + Message.Other;
                    sendToNumbers.Append(item.OtherNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.OtherNumber, concactedName, item.ID, SelectedPhoneNumber.Other);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(item.OtherNumber, item.Name, item.ID, SelectedPhoneNumber.Other);
                    }
                    itemNumber++;
                }
                AddItemToSelectedSmsContactNumberList(selectedSmsContactNumber);
            }

            // Ends the existing To text with '; ' so names can be appended. Example: '0701'
            // becomes '0701; ', while an empty text stays empty because LastIndexOf returns -1,
            // which equals Length - 1.
            string numbers = sendToContact.TrimEnd();

            if (numbers.LastIndexOf(';') != numbers.Length - 1)
            {
                numbers += "; ";
            }

            string phoneBookContactNames = "";

            if (!contactNames.ToString().Equals(string.Empty))
            {
                // Drops only the final space, leaving a trailing ';'.
                phoneBookContactNames = contactNames.ToString().Substring(0, contactNames.Length - 1);
            }

            this.SendToContact = ParseContacts(numbers, phoneBookContactNames, copySelectedSmsContactNumberList);

            if (sendToNumbers.ToString().Equals(string.Empty))
            {
                return;
            }
            // Drops the final ';'.
            this.SendToNumbers = sendToNumbers.ToString().Substring(0, sendToNumbers.Length - 1);
            OnPropertyChanged("SendToNumbers");

            copySelectedSmsContactNumberList = GetSelectedSmsContactNumberListCopy();
        }

        /// <summary>
        /// Concatenates two SmsContactNumber lists to one string of all contacts in the lists.
        /// </summary>
        /// <param name="contactList">The original SmsContactNumber list in SendToContact.</param>
        /// <param name="phoneBookContacts">The new SmsContactNumber list.</param>
        /// <returns> Returns a concatenated string.</returns>
        private string ParseContacts(string contactList, string phoneBookContacts, List<SelectedSmsContactNumber> copySelectedSmsContactNumberList)
        {
            // Appends each new name unless the text already contains 'name;', then removes names
            // whose selection is gone. Example: contactList 'Anna; ' with names 'Anna; Bob;' skips
            // Anna, adds ' Bob; ' and skips the empty last piece, giving 'Anna;  Bob; '.
            string[] contacts = phoneBookContacts.Split(';');

            foreach (String item in contacts)
            {
                String trimmed = item.Trim();

                if (contactList.Contains(trimmed + ";"))
                {
                    continue;
                }

                // Keeps an empty To text from becoming '; ' when there are no names at all.
                if (contactList == "" && phoneBookContacts == "")
                {
                    continue;
                }

                if (contactList.Length != 0)
                {
                    contactList += " " + trimmed + "; ";
                }
                else
                {
                    contactList += trimmed + "; ";
                }
            }

            foreach (SelectedSmsContactNumber item in copySelectedSmsContactNumberList)
            {
                var items = from post in selectedSmsContactNumberList where (post.Name == item.Name && post.Id == item.Id && post.Number == item.Number && post.SelectedNumber == item.SelectedNumber) select post;
                // A name from the previous selection that no longer matches a current selection is
                // cut out at its first 'name;', and leading spaces are trimmed.
                if (items.Count() == 0 && contactList.Contains(item.Name + ";"))
                {
                    int index = contactList.IndexOf(item.Name + ";");
                    contactList = contactList.Remove(index, item.Name.Length + 1).TrimStart();
                }
            }
            return contactList.TrimStart();
        }

        /// <summary>
        /// Makes a copy of all selected numbers in the list.
        /// </summary>
        /// <returns>Returns the copy of SelecteSmsContactNumber items.</returns>
        private List<SelectedSmsContactNumber> GetSelectedSmsContactNumberListCopy()
        {
            // Builds new entries, so the snapshot starts with Added false and is not affected by
            // later changes to the live list.
            List<SelectedSmsContactNumber> previousList = new List<SelectedSmsContactNumber>();

            foreach (SelectedSmsContactNumber item in selectedSmsContactNumberList)
            {
                previousList.Add(new SelectedSmsContactNumber(item.Number, item.Name, item.Id, item.SelectedNumber));
            }
            return previousList;
        }

        private void AddItemToSelectedSmsContactNumberList(SelectedSmsContactNumber[] items)
        {
            // Skips entries equal in name, id, number and type to one already listed; a null array
            // is ignored.
            if (items != null)
            {
                foreach (SelectedSmsContactNumber item in items)
                {
                    var matchingSelections = from post in selectedSmsContactNumberList where (post.Name == item.Name && post.Id == item.Id && post.Number == item.Number && post.SelectedNumber == item.SelectedNumber) select post;
                    if (matchingSelections.Count() == 0)
                    {
                        selectedSmsContactNumberList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new contact to the last position in the send-to list.
        /// </summary>
        /// <param name="contact">A string containing the new contact.</param>
        private void AddContact(String contact)
        {
            // Goes through the SendToContact setter, so each addition is validated.
            SendToContact = SendToContact + contact + "; ";
        }

        public void AddItemToSelectedSmsContactNumberList(String number, PhoneBookPostObject post)
        {
            // Marks which of the contact's numbers matches, tried as mobile, work, home, other,
            // and records the selection under the contact's name. A null post is replaced by a new
            // contact; entries are recorded only for a non-empty name.
            SelectedPhoneNumber selectedNumber = SelectedPhoneNumber.NotDefined;
            if (post == null)
            {
                post = new PhoneBookPostObject();
            }
            if (PhoneBook.IsNbrsMatching(post.MobileNumber, number))
            {
                post.MobileNumberIsSelected = true;
                selectedNumber = SelectedPhoneNumber.Mobile;
            }
            else if (PhoneBook.IsNbrsMatching(post.WorkNumber, number))
            {
                post.WorkNumberIsSelected = true;
                selectedNumber = SelectedPhoneNumber.Work;
            }
            else if (PhoneBook.IsNbrsMatching(post.HomeNumber, number))
            {
                post.HomeNumberIsSelected = true;
                selectedNumber = SelectedPhoneNumber.Home;
            }
            else if (PhoneBook.IsNbrsMatching(post.OtherNumber, number))
            {
                post.OtherNumberIsSelected = true;
                selectedNumber = SelectedPhoneNumber.Other;
            }
            if (post.Name != "")
            {
                selectedSmsContactNumberList.Add(new SelectedSmsContactNumber(number.Trim(), post.Name, post.ID, selectedNumber));
            }
        }     

        public bool DeletePostFromPhoneBook(PhoneBookPostObject post)
        {
            // Asks for confirmation only when the contact has a name. Deletes from disk when it
            // has a positive ID, frees its SIM slots, updates the SIM usage text, removes it from
            // the list and groups, and unlinks message receivers only when the disk delete
            // returned 1.
            if (!post.Name.Equals(string.Empty))
            {
                string message = Message.EraseContact + " " + post.Name + Message.QuestionMark;
                if (MessageBoxResult.No == MessageBox.Show(message, Message.Information, MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.SMS))
                {
                    return false;
                }
            }

            int databaseCode = 0;

            if (post.ID > 0)
            {
                databaseCode = m_phoneBookOnDisk.DeletePost(post);
            }

            if (post.IsSavedOnSim)
            {

                if (post.MobileNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.MobileNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    if (this.PhoneBook.SimIndexUsed != null)
                    {
                        this.PhoneBook.SimIndexUsed[post.MobileNumberSimID] = false;
                    }
                    post.MobileNumberSimID = -1;

                    UpdateFreePositionsOnSim();
                }
                if (post.WorkNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.WorkNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    if (this.PhoneBook.SimIndexUsed != null)
                    {
                        this.PhoneBook.SimIndexUsed[post.WorkNumberSimID] = false;
                    }
                    post.WorkNumberSimID = -1;

                    UpdateFreePositionsOnSim();
                }
                if (post.HomeNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.HomeNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    if (this.PhoneBook.SimIndexUsed != null)
                    {
                        this.PhoneBook.SimIndexUsed[post.HomeNumberSimID] = false;
                    }
                    post.HomeNumberSimID = -1;

                    UpdateFreePositionsOnSim();
                }
                if (post.OtherNumberSimId > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.OtherNumberSimId };
                    m_wmCore.DeletePostInPhoneBook(m);
                    if (this.PhoneBook.SimIndexUsed != null)
                    {
                        this.PhoneBook.SimIndexUsed[post.OtherNumberSimId] = false;
                    }
                    post.OtherNumberSimId = -1;

                    UpdateFreePositionsOnSim();
                }
            }
            
            int err = 0;
            PhoneBookStorageStatus pbStorageStatus = m_wmCore.GetPhoneBookStorageStatus(ref err);
            Configuration.PhoneBookMemoryLeft = pbStorageStatus.nbrOfPostsOnSIM + "/" + pbStorageStatus.spaceOnSIM;

            bool isDeleted = PhoneBook.DeletePost(post);

            Groups.ContactDeletedFromPhonebook(post);
            if (isDeleted)
            {
                if (databaseCode == 1)
                {
                    foreach (SMSObject sms in this.SMSList.SMSs)
                    {
                        foreach (SMSReciverObject reciver in sms.Recivers.TheRecivers)
                        {
                            if (reciver.PhoneBookPost == post)
                            {
                                reciver.PhoneBookPost = null;
                            }
                        }
                    }
                }
            }
            return isDeleted;
        }

        public bool DeletePostFromPhoneBook(int[] ids)
        {
            // Deletes on a new thread without asking, with the busy state shown for the run;
            // returns true at once, before any deletion.
            IsResendingOutbox = true;
            OnPropertyChanged("IsResendingOutbox");
            updateIsResending();
            Thread thread = new Thread(new ThreadStart(
                () =>
                {
                    try
                    {
                        foreach (int id in ids)
                        {
                            PhoneBookPostObject post = this.PhoneBook.GetPostFromId(id);
                            if (post != null)
                            {
                                DeletePostFromPhoneBookNoQuestion(post);
                            }
                        }
                        IsResendingOutbox = false;
                        OnPropertyChanged("IsResendingOutbox");
                        updateIsResending();
                    }
                    catch (Exception ex)
                    {
                        Calvalin.SOLDAFEN.Debug.SoldafenDbg.LogException(ex, Calvalin.SOLDAFEN.Debug.Block.SMS, "SmsManager.DeletePostFromPhoneBook", "Crash");
                        IsResendingOutbox = false;
                        OnPropertyChanged("IsResendingOutbox");
                        updateIsResending();
                    }
                }));
            thread.Start();

            OnPropertyChanged("SMSUtilityState");
            return true;
        }

        private bool DeletePostFromPhoneBookNoQuestion(PhoneBookPostObject post)
        {
            // Same steps as the single delete without the question. The list and group removal is
            // posted to the dispatcher, while disk, SIM and receiver updates run on the calling
            // worker thread. Returns whether the disk delete returned 1.
            int databaseCode = 0;

            if (post.ID > 0)
            {
                databaseCode = m_phoneBookOnDisk.DeletePost(post);
            }

            if (post.IsSavedOnSim && this.PhoneBook.SimIndexUsed != null)
            {

                if (post.MobileNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.MobileNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.MobileNumberSimID] = false;
                    post.MobileNumberSimID = -1;

                    UpdateFreePositionsOnSim();
                }
                if (post.WorkNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.WorkNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.WorkNumberSimID] = false;
                    post.WorkNumberSimID = -1;

                    UpdateFreePositionsOnSim();
                }
                if (post.HomeNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.HomeNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.HomeNumberSimID] = false;
                    post.HomeNumberSimID = -1;

                    UpdateFreePositionsOnSim();
                }
                if (post.OtherNumberSimId > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.OtherNumberSimId };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.OtherNumberSimId] = false;
                    post.OtherNumberSimId = -1;

                    UpdateFreePositionsOnSim();
                }
            }
            
            int err = 0;
            PhoneBookStorageStatus pbStorageStatus = m_wmCore.GetPhoneBookStorageStatus(ref err);
            Configuration.PhoneBookMemoryLeft = pbStorageStatus.nbrOfPostsOnSIM + "/" + pbStorageStatus.spaceOnSIM;

            //To avoid too many calls to OnPropertyChanged("PhoneBook");

            // The groups' member lists are bound in the view too, so they change on the dispatcher
            // thread as well.
            m_dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(
                () => { PhoneBook.DeletePost(post); Groups.ContactDeletedFromPhonebook(post); }));

            if (databaseCode == 1)
            {
                foreach (SMSObject sms in this.SMSList.SMSs)
                {
                    foreach (SMSReciverObject reciver in sms.Recivers.TheRecivers)
                    {
                        if (reciver.PhoneBookPost == post)
                        {
                            reciver.PhoneBookPost = null;
                        }
                    }
                }
            }

            return (databaseCode == 1);
        }

        #region SMS

        public bool SendSMS()
        {
            // Resolves the To text into numbers once; alreadyGotSendToNumbers is true only during
            // the send so ParseNumberString uses these numbers.
            alreadyGotSendToNumbers = false;
            string numbers = GetNumbersFromSendToContact();
            alreadyGotSendToNumbers = true;
            bool returnValue = SendSMS(numbers);
            alreadyGotSendToNumbers = false;
            return returnValue;
        }

        private bool SendSMS(string numbers)
        {
            // Confirms overly long text, rejects an empty receiver list, returns to Messages and
            // shows the message unless resending, builds receivers, sends once per receiver with
            // the configured report and validity settings, then stores the message and starts a
            // fresh NewSMS. The returned value is false on every path.
            if (NewSMS.IsMessageLongerThenAllowedToSend)
            {
                MessageBoxResult messageBoxResult = MessageBox.Show(Message.MessageBoxMessageTooLongText, Message.Information, MessageBoxButtons.YesNo, MessageBoxImage.Information, MessageBoxIcon.SMS);
                if (messageBoxResult == MessageBoxResult.No)
                {
                    return false;
                }
            }

            // Written without notification; SendToNumbers reads it back just below.
            m_sendToNumbers = numbers;

            if (this.SendToNumbers.Equals(string.Empty))
            {
                MessageBox.Show(Message.ErrorMessageNoReciever, Message.Information, MessageBoxButtons.OK, MessageBoxImage.Information, MessageBoxIcon.SMS);
                return false;
            }

            if (!IsResendingOutbox)
            {
                CloseNewSMSDialog();
            }

            // Marked as waiting so AutoRetrySendOutbox skips it until its sent callbacks arrive.
            NewSMS.IsWaitingForMessageSentEvent = true;
            NewSMS.SMSStatus = SMSStatus.OutboxSendPending;

            ParseNumberString();

            if (!IsResendingOutbox)
            {
                ShowSMS(NewSMS);
            }

            bool allOK = false;
            int err = 0;

            NewSMS.IsDeliveryReportRequested = Configuration.DeliveryReport;
            NewSMS.ValidityPeriod = Configuration.ValidityPeriod;

            foreach (SMSReciverObject item in NewSMS.Recivers.TheRecivers)
            {
                // Each receiver's send gets its number with spaces removed; the returned delivery
                // reference is what OnSMSSentEvent uses to find the receiver.
                Calvalin.SOLDAFEN.SMSContent SMSContent = NewSMS.SMSContent;
                SMSContent.phoneNumber = FormatPhoneNumber(item.PhoneNumber);
                item.DeliveryReference = m_wmCore.SendSMS(SMSContent, ref err);
                item.SMSStatus = SMSStatus.OutboxSendPending;
                item.ResendTime = DateTime.Now;

                String textWithReplacedPercentSign = SMSContent.text;

                if (textWithReplacedPercentSign != null && textWithReplacedPercentSign.Contains('%'))
                {
                    textWithReplacedPercentSign = textWithReplacedPercentSign.Replace('%', '*');
                    SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SmsManager.SendSMS", "Replacing Percent Sign with '*' in SMS text in SoldafenDbg.dll call. (Can be unhandled exception in SoldafenDbg otherwise.)");
                }

                SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SmsManager.SendSMS", "SMS sent. Receiver: {0}, Text: {1}, DeliveryReference: {2}", SMSContent.phoneNumber, textWithReplacedPercentSign, item.DeliveryReference);
            }

            // Clearing SMSToShow first forces a change notification even when the same message was
            // shown.
            SMSToShow = null;
            OnPropertyChanged("SMSToShow");

            NewSMS.DateTime = DateTime.Now;


            SMSObject sms = NewSMS;
            SMSToShow = sms;

            OnPropertyChanged("SMSToShow");

            NewSMS = new SMSObject();
            NewSMS.SmsMessageTextBoxUpdate += OnSmsMessageTextBoxUpdate;
            OnPropertyChanged("NewSMS");
            // Drafts and resent outbox messages are already in the list, so only new ones are
            // added.
            if (SMSList.SMSs.IndexOf(sms, 0) < 0)
            {
                SMSList.AddSMS(sms);
            }
            m_smsListOnDisk.UpdateSms(sms);

            if (SelectedTab == (int)SMSGuiTabs.Messages && SelectedMessageTab == (int)SMSMessageTabs.OUTBOX)
            {
                SMSList.UpdateFilter(SMSGuiStatus.Outbox);
            }

            // Clears check marks, the To text and the selection after each send.
            ClearSelectedPhoneBookPosts();

            return allOK;
        }

        private string GetNumbersFromSendToContact()
        {
            String phoneNumbers = "";
            string[] contacts = new string[0];
            // Maps each To entry to a number: first an unused selection with the same display
            // text, then the first contact with exactly that name, else the entry as typed. Each
            // result ends with ';'. Example: 'Anna; 0701' with Anna selected for 0702 gives '0702;
            // 0701;', the typed entry keeping its leading space.
            contacts = sendToContact.Split(';');
            foreach (string item in contacts)
            {
                if (item != "")
                {
                    string formatContact = item.Trim();


                    var SelectedContactNumberList = from post in selectedSmsContactNumberList where (post.Name == formatContact && post.Added == false) select post;

                    if (SelectedContactNumberList.Count() == 0)
                    {
                        string number = "";
                        if (!GetNumberFromPhoneBook(formatContact, out number))
                        {
                            phoneNumbers = phoneNumbers + item + ";";
                        }
                        else
                        {
                            phoneNumbers = phoneNumbers + number + ";";
                        }
                    }
                    else
                    {
                        SelectedSmsContactNumber template = SelectedContactNumberList.First();
                        // Marked so a second entry with the same text takes the next matching
                        // selection.
                        template.Added = true;
                        phoneNumbers = phoneNumbers + template.Number + ";";
                    }
                }
            }

            return phoneNumbers;
        }

        private bool GetNumberFromPhoneBook(string name, out string number)
        {
            bool numberIsSet = false;
            number = "";

            // Uses the first contact with exactly this name that states a number, preferring
            // mobile, then work, home and other.
            foreach (PhoneBookPostObject phoneBookItem in this.PhoneBook.ThePhoneBook)
            {
                if (name == phoneBookItem.Name)
                {
                    if (phoneBookItem.MobileNumberStated)
                    {
                        number = phoneBookItem.MobileNumber;
                        numberIsSet = true;
                        break;
                    }
                    else if (phoneBookItem.WorkNumberStated)
                    {
                        number = phoneBookItem.WorkNumber;
                        numberIsSet = true;
                        break;
                    }
                    else if (phoneBookItem.HomeNumberStated)
                    {
                        number = phoneBookItem.HomeNumber;
                        numberIsSet = true;
                        break;
                    }
                    else if (phoneBookItem.OtherNumberStated)
                    {
                        number = phoneBookItem.OtherNumber;
                        numberIsSet = true;
                        break;
                    }
                }
            }
            return numberIsSet;
        }

        private string FormatPhoneNumber(string newPhoneNumber)
        {
            // Only spaces are removed; other characters go to the device unchanged.
            return newPhoneNumber.Replace(" ", "");
        }

        /// <summary>
        /// Parses the string containing numbers and strores them in the SMSObject.
        /// </summary>
        private void ParseNumberString()
        {
            // Replaces NewSMS's receivers with one per non-empty number, each linked to its
            // contact and given the message's current status, then empties SendToNumbers. With no
            // numbers it returns before the receivers are touched.
            if (!alreadyGotSendToNumbers)
            {
                m_sendToNumbers = GetNumbersFromSendToContact();
            }
            if (SendToNumbers == null ||
                SendToNumbers.Equals(""))
            {
                return;
            }

            NewSMS.Recivers.TheRecivers.Clear();
            foreach (var i in SendToNumbers.Split(';'))
            {
                string currentPhoneNumber = i.Trim();

                if (!currentPhoneNumber.Equals(string.Empty))
                {
                    PhoneBookPostObject post = PhoneBook.GetPost(currentPhoneNumber);
                    NewSMS.Recivers.TheRecivers.Add(new SMSReciverObject() { PhoneNumber = currentPhoneNumber, PhoneBookPost = post, SMSStatus = NewSMS.SMSStatus });
                }
            }

            this.SendToNumbers = string.Empty;
        }

        public bool SaveSMSToDrafts()
        {
            // OutboxFailed is the status that RecoverFromTrash maps back to Draft.
            NewSMS.SMSStatus = SMSStatus.OutboxFailed;

            m_sendToNumbers = GetNumbersFromSendToContact();

            bool emptySendList = false;
            if (m_sendToNumbers == "")
            {
                emptySendList = true;
            }

            // As in SendSMS, the numbers taken above are used; a second pass would map the
            // entries it marked as taken to other numbers.
            alreadyGotSendToNumbers = true;
            ParseNumberString();
            alreadyGotSendToNumbers = false;

            NewSMS.DateTime = DateTime.Now;

            SMSObject sms = this.NewSMS;
            // ParseNumberString leaves earlier receivers in place when there are no numbers, so
            // they are cleared here.
            if (emptySendList)
            {
                sms.Recivers.TheRecivers.Clear();
            }

            NewSMS = new SMSObject();
            NewSMS.SmsMessageTextBoxUpdate += OnSmsMessageTextBoxUpdate;
            OnPropertyChanged("NewSMS");
            // An edited draft is already in the list.
            if (SMSList.SMSs.IndexOf(sms, 0) < 0)
            {
                this.SMSList.AddSMS(sms);
            }
            m_smsListOnDisk.UpdateSms(sms);

            // Switching to the Draft sub-tab refilters the list through the SelectedMessageTab
            // setter.
            SelectedTab = (int)SMSGuiTabs.Messages;
            SelectedMessageTab = (int)SMSMessageTabs.DRAFT;
            SMSList.UpdateFilter(SMSGuiStatus.Draft);
            
            this.CloseNewSMSDialog();
            return true;
        }

        /// <summary>
        /// Starts a new instance of the New SMS dialog with the choosen SMS as a Draft to be sent, removes the Draft option set
        /// in the NewSMS dialog. 
        /// </summary>
        /// <param name="p_sms">The SMSObject to edit in New SMS dialog.</param>
        public void EditDraft(SMSObject p_sms)
        {
            // Loads the draft into NewSMS and appends its receivers to the To text and the
            // selection, contacts by name and others by number.
            NewSMS = p_sms;

            foreach (SMSReciverObject item in p_sms.Recivers.TheRecivers)
            {
                PhoneBookPostObject post = item.PhoneBookPost;
                String phoneNumber = item.PhoneNumber;
                AddItemToSelectedSmsContactNumberList(phoneNumber, post);
                if (post != null)
                {
                    AddContact(post.Name);
                }
                else
                {
                    AddContact(phoneNumber);
                }
            }

            OnPropertyChanged("NewSMS");
            ShowNewSMSDialog();
        }

        /// <summary>
        /// Sends an existing SMS object.
        /// </summary>
        /// <param name="p_sms">The SMS object to be sent.</param>
        public bool SendDraft(SMSObject p_sms)
        {
            // Sends the given message object itself; its receivers are rebuilt from its number
            // string.
            NewSMS = p_sms;
            SendToContact = p_sms.Recivers.GetReciverNumberString();
            return SendSMS();
        }

        /// <summary>
        /// Resens a SMS
        /// </summary>
        /// <param name="p_sms">The SMS to resend.</param>
        public bool ResendSMS(SMSObject p_sms)
        {
            // Sends a new message with the same text to the same numbers; the original is left
            // untouched.
            NewSMS = new SMSObject();
            SendToContact = p_sms.Recivers.GetReciverNumberString();
            NewSMS.Text = p_sms.Text;
            return SendSMS();
        }

        public void ResendSMSToReceiver(SMSObject smsObj, SMSReciverObject reciver)
        {
            DateTime CurrentTime = DateTime.Now;
            int err = 0;
            TimeSpan timeDiff;
            int secDiff;
            try
            {
                //Find time diff
                timeDiff = (CurrentTime - reciver.ResendTime);
                // Resends with a cap: the counter resets when the last send was more than
                // ResetResendTimerTime seconds ago, and a send happens only while it is below
                // NoOfResendAttemps. Example: with a cap of 3, repeated failures in quick
                // succession send at most 3 more times.
                secDiff = (int)timeDiff.TotalSeconds;
                if (secDiff > SMSReciverObject.ResetResendTimerTime)
                {
                    reciver.ResendCounter = 0;
                }
                if (reciver.ResendCounter < SMSReciverObject.NoOfResendAttemps)
                {
                    Calvalin.SOLDAFEN.SMSContent SMSContent = smsObj.SMSContent;
                    SMSContent.phoneNumber = FormatPhoneNumber(reciver.PhoneNumber);
                    // The new delivery reference replaces the old one, so the next sent callback
                    // finds this receiver by it.
                    reciver.DeliveryReference = m_wmCore.SendSMS(SMSContent, ref err);
                    SoldafenDbg.Logg(Severity.INFO, Block.SMS, "SmsManager.ResendSMSToReceiver", "Resending SMS. Receiver: {0}, Text: {1}, DeliveryReference: {2}, Resend attempt: {3}", SMSContent.phoneNumber, SMSContent.text, reciver.DeliveryReference, reciver.ResendCounter);
                    reciver.ResendTime = DateTime.Now;
                    reciver.ResendCounter++;
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.LogException(e, Block.SMS, "SmsManager.ResendSMSToReceiver", "Could not resend SMS.", "");
            }
        }

        public void EditForwardMessage(SMSObject p_sms)
        {
            NewSMS = p_sms;
            OnPropertyChanged("NewSMS");
            ShowNewSMSDialog();
        }

        /// <summary>
        /// Clears the text written in the new SMS text box and the To: box
        /// </summary>
        public void ClearSmsText()
        {
            // Going through SendToContact also validates the empty text.
            NewSMS.Text = "";
            SendToContact = "";
            OnPropertyChanged("NewSMS");        
        }

        public void ShowSMS(SMSObject sms)
        {
            if (sms == null)
            {
                return;
            }

            // Clearing SMSToShow first forces a change notification even for the same message; the
            // SIM storage button is then disabled only when the SIM is full and the message is not
            // on it.
            SMSToShow = null;
            OnPropertyChanged("SMSToShow");

            ShowSingleSms = true;

            this.SMSToShow = sms;
            if (!sms.IsSMSSavedOnSIM && m_isSimStorageFull)
            {
                IsSimStorageButtonEnabled = false;
            }
            else
            {
                IsSimStorageButtonEnabled = true;
            }
            OnPropertyChanged("IsSimStorageButtonEnabled");
            OnPropertyChanged("ShowSingleSms");
            OnPropertyChanged("SMSToShow");
        }

        /// <summary>
        /// Closes SMS that you open in the listview.
        /// </summary>
        public void CloseReplySMS()
        {
            // Marks an unread inbox message as read on close, without the reply-request question
            // of CloseSMS.
            if (this.SMSToShow != null)
            {
                if (this.SMSToShow.SMSStatus == SMSStatus.Inbox)
                {
                    this.SMSToShow.SMSStatus = SMSStatus.InboxRead;
                    m_smsListOnDisk.UpdateSms(this.SMSToShow);
                    this.SMSList.UpdateCounters(SMSStatus.Inbox);
                }
            }

            SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);

            this.SMSToShow = null;
            ShowSingleSms = false;
            OnPropertyChanged("ShowSingleSms");
            OnPropertyChanged("SMSToShow");
        }

        /// <summary>
        /// Closes SMS that you open in the listview.
        /// </summary>
        public void CloseSMS()
        {
            if (this.SMSToShow != null)
            {
                if (this.SMSToShow.SMSStatus == SMSStatus.Inbox)
                {
                    this.SMSToShow.SMSStatus = SMSStatus.InboxRead;
                    m_smsListOnDisk.UpdateSms(this.SMSToShow);
                    this.SMSList.UpdateCounters(SMSStatus.Inbox);
                }
                // An unanswered reply request asks the user; Yes opens a reply addressed to the
                // sender, quoting the text if configured, and returns with the message still
                // shown.
                if (this.SMSToShow.IsReplyRequested && this.SMSToShow.HasReplied == false)
                {
                    MessageBoxResult result = MessageBox.Show(SmsMessage.Instance().MessageBoxReplyRequestReplyText, SmsMessage.Instance().MessageBoxReplyRequestHeading, MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.SMS);
                    if (result == MessageBoxResult.Yes)
                    {
                        SMSReciverObject senderReciver = SMSToShow.Recivers.GetFirst();
                        if (senderReciver != null)
                        {
                            PhoneBookPostObject post = senderReciver.PhoneBookPost;
                            String phoneNumber = SMSToShow.Recivers.GetFirst().PhoneNumber;
                            AddItemToSelectedSmsContactNumberList(phoneNumber, post);

                            if (post != null)
                            {
                                SendToContact = post.Name;
                            }
                            else
                            {
                                SendToContact = phoneNumber;
                            }
                        }

                        if (Configuration.IncludeSMSBodyInReply)
                        {
                            NewSMS.Text = SMSToShow.Text;
                        }
                        else
                        {
                            NewSMS.Text = "";
                        }

                        // ReplyReference lets OnSMSSentEvent mark the original as replied once the
                        // reply is sent.
                        NewSMS.ReplyReference = SMSToShow;
                        ShowNewSMSDialog();

                        return;
                    }
                }
            }

            SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);

            this.SMSToShow = null;
            ShowSingleSms = false;
            OnPropertyChanged("ShowSingleSms");
            OnPropertyChanged("SMSToShow");
        }

        /// <summary>
        /// Toggles if the sms is supposed to saved on the sims sms storage.
        /// </summary>
        /// <param name="sms">Sms that should be saved on the site.</param>
        public void ToggleSimStoredClick(SMSObject sms)
        {
            Thread thread = new Thread(new ThreadStart(
                () =>
                {
                    // Runs on a new thread with IsProcessing set. A failed delete keeps the SIM
                    // flag set; a save stores the SIM index returned. Either way storage usage and
                    // the disk copy are updated.
                    sms.IsProcessing = true;
                    int err = 0;
                    if (sms.IsSMSSavedOnSIM)
                    {
                        m_wmCore.DeleteSMS(sms.SIMIndex, ref err);
                    
                        sms.IsSMSSavedOnSIM = err != 0;
                        if (!sms.IsSMSSavedOnSIM)
                        {
                            sms.SIMIndex = 0;
                        }
                    }
                    else
                    {
                        if (!m_isSimStorageFull)
                        {
                            sms.SIMIndex = m_wmCore.SaveSMS(sms.SMSContent, ref err);
                            sms.IsSMSSavedOnSIM = err == 0;
                        }
                        else
                        {
                            MessageBox.Show(Message.SimSmsStorageIsFull, Message.Information, MessageBoxButtons.OK, MessageBoxImage.Information, MessageBoxIcon.SMS);
                        }
                    }

                    SMSStorageStatus smsMemoryStatus = m_wmCore.GetSMSStorageStatus(ref err);
                    m_isSimStorageFull = smsMemoryStatus.simFull;
                    Configuration.SMSMemoryLeft = smsMemoryStatus.nbrOfSMSOnSIM + "/" + smsMemoryStatus.spaceOnSIM;

                    m_smsListOnDisk.UpdateSms(sms);
                    sms.IsProcessing = false;
                }));
            thread.Start();
            // Finished threads are pruned after each start; Dispose aborts the rest.
            mThreads.Add(thread);

            mThreads.RemoveAll(
                tr => !tr.IsAlive
                );
        }

        public void ShowNewSMSDialog()
        {
            SelectedTab = (int)SMSGuiTabs.NewMessage;
            ShowSingleSms = false;
            OnPropertyChanged("ShowSingleSms");
        }

        public void CloseNewSMSDialog()
        {
            SelectedTab = (int)SMSGuiTabs.Messages;
            ShowNewSms = false;
            OnPropertyChanged("ShowNewSms");
        }

        public void CloseClassZeroSMS()
        {
            this.ClassZeroSMSToShow = null;
            ShowClassZeroSms = false;
            OnPropertyChanged("ShowClassZeroSms");
            OnPropertyChanged("ClassZeroSMSToShow");
        }

        #endregion

        public void SaveVCard(SMSObject sms)
        {
            // The contact is added to the list first; SavePostToPhoneBook then removes and re-adds
            // it, and its result is stored on the message.
            this.PhoneBook.ThePhoneBook.Add(sms.VCardContact);
            sms.IsVCardSavedToPhoneBook = SavePostToPhoneBook(sms.VCardContact);
            sms.SMSStatus = SMSStatus.InboxRead;
            m_smsListOnDisk.UpdateSms(sms);
        }
        
        public void DeleteSMS()
        {
            SMSToShow.IsProcessing = true;
            // In Trash, deletes permanently from list, disk and SIM after a reply-request check;
            // elsewhere moves the message to Trash and removes its SIM copy. SMSToShow must be
            // set.
            if (this.SMSToShow.Status == SMSGuiStatus.Trash)
            {
                if (this.SMSToShow != null && this.SMSToShow.IsReplyRequested && this.SMSToShow.HasReplied == false)
                {
                    MessageBoxResult result = MessageBox.Show(SmsMessage.Instance().MessageBoxReplyRequestDeleteText, SmsMessage.Instance().MessageBoxReplyRequestHeading, MessageBoxButtons.YesNo, MessageBoxImage.Error, MessageBoxIcon.SMS);
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                SMSList.SMSs.Remove(this.SMSToShow);
                m_smsListOnDisk.DeleteSms(this.SMSToShow);

                if (this.SMSToShow.IsSMSSavedOnSIM)
                {
                    int err = 0;
                    m_wmCore.DeleteSMS(this.SMSToShow.SIMIndex, ref err);
                    SMSStorageStatus smsMemoryStatus = m_wmCore.GetSMSStorageStatus(ref err);
                    Configuration.SMSMemoryLeft = smsMemoryStatus.nbrOfSMSOnSIM + "/" + smsMemoryStatus.spaceOnSIM;
                }

                SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
                SMSToShow.IsProcessing = false;
                SMSToShow = null;

                ShowSingleSms = false;
                OnPropertyChanged("ShowSingleSms");
            }
            else
            {
                this.SMSToShow.Status = SMSGuiStatus.Trash;
                m_smsListOnDisk.UpdateSms(this.SMSToShow);

                if (this.SMSToShow.IsSMSSavedOnSIM)
                {
                    int err = 0;
                    m_wmCore.DeleteSMS(this.SMSToShow.SIMIndex, ref err);
                    SMSStorageStatus smsMemoryStatus = m_wmCore.GetSMSStorageStatus(ref err);
                    Configuration.SMSMemoryLeft = smsMemoryStatus.nbrOfSMSOnSIM + "/" + smsMemoryStatus.spaceOnSIM;
                    if (err == 0)
                    {
                        this.SMSToShow.IsSMSSavedOnSIM = false;
                    }
                    if (!this.SMSToShow.IsSMSSavedOnSIM)
                    {
                        this.SMSToShow.SIMIndex = 0;
                    }
                }
                OnPropertyChanged("SMSToShow");
                SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
                SMSToShow.IsProcessing = false;
            }
            SMSList.UpdateCounters();
        }

        public void DeleteMultipleSMS(System.Collections.IList list, bool movedToTrash, bool showDeleteAllMessages, bool showDeleteSeveralMessages)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            // Only a single selected message with an unanswered reply request triggers the
            // question.
            if (list.Count == 1)
            {
                SMSObject sms = (SMSObject)list[0];
                if (sms.IsReplyRequested && sms.HasReplied == false)
                {
                    MessageBoxResult result = MessageBox.Show(SmsMessage.Instance().MessageBoxReplyRequestDeleteText, SmsMessage.Instance().MessageBoxReplyRequestHeading, MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.SMS);
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }
                }
            }

            // In Trash, or when movedToTrash is false, deletion is permanent after a question
            // chosen by the two flags; otherwise messages move to Trash and leave the SIM.
            if (this.SelectedMessageTab == (int)SMSMessageTabs.TRASH || !movedToTrash)
            {
                string question;
                if (showDeleteAllMessages)
                {
                    question = Message.DeleteAllSmsQuestion;
                }
                else if (showDeleteSeveralMessages)
                {
                    question = Message.DeleteMultipleSmsQuestion;
                }
                else
                {
                    question = Message.DeleteSmsQuestion;
                }
                MessageBoxResult result = MessageBox.Show(question, Message.DeleteMessages, MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.SMS);
                if (result == MessageBoxResult.Yes)
                {
                    int err = 0;
                    foreach (object item in list)
                    {
                        SMSObject sms = item as SMSObject;
                        if (sms != null)
                        {
                            this.SMSList.SMSs.Remove(sms);
                            m_smsListOnDisk.DeleteSms(sms);
                            if (sms.IsSMSSavedOnSIM)
                            {
                                m_wmCore.DeleteSMS(sms.SIMIndex, ref err);
                            }
                        }
                    }
                    SMSStorageStatus smsMemoryStatus = m_wmCore.GetSMSStorageStatus(ref err);
                    Configuration.SMSMemoryLeft = smsMemoryStatus.nbrOfSMSOnSIM + "/" + smsMemoryStatus.spaceOnSIM;

                    SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
                }
            }
            else
            {
                int err = 0;
                foreach (object item in list)
                {
                    SMSObject sms = item as SMSObject;
                    if (sms != null)
                    {
                        if (sms.IsSMSSavedOnSIM)
                        {
                            m_wmCore.DeleteSMS(sms.SIMIndex, ref err);
                            if (err == 0)
                            {
                                sms.IsSMSSavedOnSIM = false;
                            } 
                            if (!sms.IsSMSSavedOnSIM)
                            {
                                sms.SIMIndex = 0;
                            }
                        }
                        sms.Status = SMSGuiStatus.Trash;
                        m_smsListOnDisk.UpdateSms(sms);
                    }
                }
                SMSStorageStatus statusAfter = m_wmCore.GetSMSStorageStatus(ref err);
                Configuration.SMSMemoryLeft = statusAfter.nbrOfSMSOnSIM + "/" + statusAfter.spaceOnSIM;
                SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
            }
            SMSList.UpdateCounters();
        }

        public void RecoverFromTrash(System.Collections.IList list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            foreach (object item in list)
            {
                SMSObject sms = item as SMSObject;
                if (sms != null && sms.Status == SMSGuiStatus.Trash)
                {
                    // The SMS status tells where a message came from: unread and read go to Inbox,
                    // Sent to Sent, pending to Outbox and OutboxFailed to Draft; any other status
                    // keeps Trash but is still saved.
                    switch (sms.SMSStatus)
                    {
                        case SMSStatus.Inbox:
                            sms.Status = SMSGuiStatus.Inbox;
                            break;
                        case SMSStatus.InboxRead:
                            sms.Status = SMSGuiStatus.Inbox;
                            break;
                        case SMSStatus.Sent:
                            sms.Status = SMSGuiStatus.Sent;
                            break;
                        case SMSStatus.OutboxSendPending:
                            sms.Status = SMSGuiStatus.Outbox;
                            break;
                        case SMSStatus.OutboxFailed:
                            sms.Status = SMSGuiStatus.Draft;
                            break;
                    }
                    m_smsListOnDisk.UpdateSms(sms);
                }
            }

            SMSList.UpdateLists((SMSGuiTabs)SelectedTab, (SMSMessageTabs)SelectedMessageTab);
            SMSList.UpdateCounters();
        }


        public void SendSMSToGroup(ContactGroupObject cgo)
        {
            // Same steps as UseSelectedPhnoeBookPostsInNewSMS but driven by the group's chosen
            // number flags instead of check marks; the existing To text is kept and the New
            // Message tab opens.
            selectedSmsContactNumberList.Clear();
            SelectedSmsContactNumber[] selectedSmsContactNumber = null;
            StringBuilder sendToNumbers = new StringBuilder();
            StringBuilder contactNames = new StringBuilder();
            string concactedName = "";
            foreach (ContactGroupPost post in cgo.Contacts)
            {
                int nbrOfNumbers = 0;
                if (post.UseMobileNumber)
                {
                    nbrOfNumbers++;
                }
                if (post.UseHomeNumber)
                {
                    nbrOfNumbers++;
                }
                if (post.UseWorkNumber)
                {
                    nbrOfNumbers++;
                }
                if (post.UseOtherNumber)
                {
                    nbrOfNumbers++;
                }

                int itemNumber = 0;
                selectedSmsContactNumber = null;
                selectedSmsContactNumber = new SelectedSmsContactNumber[nbrOfNumbers];

                if (nbrOfNumbers == 1)
                {
                    contactNames.Append(post.Contact.Name + "; ");
                }
                if (post.UseMobileNumber)
                {
                    concactedName = post.Contact.Name + " " + Message.Mobile;
                    sendToNumbers.Append(post.Contact.MobileNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.MobileNumber, concactedName, post.Contact.ID, SelectedPhoneNumber.Mobile);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.MobileNumber, post.Contact.Name, post.Contact.ID, SelectedPhoneNumber.Mobile);
                    }
                    itemNumber++;
                }
                if (post.UseHomeNumber)
                {
                    concactedName = post.Contact.Name + " " + Message.Home;
                    sendToNumbers.Append(post.Contact.HomeNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.HomeNumber, concactedName, post.Contact.ID, SelectedPhoneNumber.Home);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.HomeNumber, post.Contact.Name, post.Contact.ID, SelectedPhoneNumber.Home);
                    }
                    itemNumber++;

                }
                if (post.UseWorkNumber)
                {
                    concactedName = post.Contact.Name + " " + Message.Work;
                    sendToNumbers.Append(post.Contact.WorkNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.WorkNumber, concactedName, post.Contact.ID, SelectedPhoneNumber.Work);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.WorkNumber, post.Contact.Name, post.Contact.ID, SelectedPhoneNumber.Work);
                    }
                    itemNumber++;
                }
                if (post.UseOtherNumber)
                {
                    concactedName = post.Contact.Name + " " + Message.Other;
                    sendToNumbers.Append(post.Contact.OtherNumber + ";");
                    if (nbrOfNumbers > 1)
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.OtherNumber, concactedName, post.Contact.ID, SelectedPhoneNumber.Other);
                        contactNames.Append(concactedName + "; ");
                    }
                    else
                    {
                        selectedSmsContactNumber[itemNumber] = new SelectedSmsContactNumber(post.Contact.OtherNumber, post.Contact.Name, post.Contact.ID, SelectedPhoneNumber.Other);
                    }
                    itemNumber++;
                }
                AddItemToSelectedSmsContactNumberList(selectedSmsContactNumber);
            }

            string numbers = sendToContact.TrimEnd();

            if (numbers.LastIndexOf(';') != numbers.Length - 1)
            {
                numbers += "; ";
            }

            string phoneBookContactNames = "";

            if (!contactNames.ToString().Equals(string.Empty))
            {
                phoneBookContactNames = contactNames.ToString().Substring(0, contactNames.Length - 1);
            }

            this.SendToContact = ParseContacts(numbers, phoneBookContactNames, copySelectedSmsContactNumberList);

            if (sendToNumbers.ToString().Equals(string.Empty))
            {
                return;
            }
            this.SendToNumbers = sendToNumbers.ToString().Substring(0, sendToNumbers.Length - 1);
            OnPropertyChanged("SendToNumbers");

            copySelectedSmsContactNumberList = GetSelectedSmsContactNumberListCopy();
            SelectedTab = (int)SMSGuiTabs.NewMessage;
        }

        public void UpdateSmsDataBasePath()
        {
            updateSmsList();
        }

        private void updateSmsList()
        {
            // Replaces the in-memory messages with the store's content, recounts, queues a SIM
            // sync when unlocked and returns to the Inbox.
            List<SMSObject> diskSms = m_smsListOnDisk.GetSmsOnDisk();
            SMSList.SMSs.Clear();
            foreach (SMSObject sms in diskSms)
            {
                SMSList.SMSs.Add(sms);
            }
            SMSList.UpdateCounters();
            if (m_isPinUnlocked)
            {
                ThreadPool.QueueUserWorkItem(syncSimSMSStorageWithDiskStorage);
            }

            SMSList.UpdateFilter(SMSGuiStatus.Inbox);
            SelectedMessageTab = (int)SMSMessageTabs.INBOX;
            OnPropertyChanged("SMSUtilityState");
        }

        private void updateIsResending()
        {
            // Each contact raises IsResendingOutbox itself, so per-contact bindings refresh when
            // the static flag changes.
            OnPropertyChanged("SMSUtilityState");
            foreach (PhoneBookPostObject pbo in this.PhoneBook.ThePhoneBook)
            {
                pbo.RaisePropertyChanged("IsResendingOutbox");
            }
        }

        private void AutoRetrySendOutbox()
        {
            // SendDraft overwrites NewSMS, SendToNumbers, the To text and the contact selections,
            // so they are saved here and restored afterwards.
            SMSObject saveSms = NewSMS;
            string saveSendTo = SendToNumbers;
            string saveSendToContact = sendToContact;
            List<SelectedSmsContactNumber> saveSelected = GetSelectedSmsContactNumberListCopy();
            bool sentDraft = false;
            IsResendingOutbox = true;
            OnPropertyChanged("IsResendingOutbox");
            updateIsResending();

            // Every outbox message not waiting for a sent callback is sent again through
            // SendDraft.
            foreach (SMSObject sms in SMSList.GetFilteredList(SMSGuiStatus.Outbox))
            {
                if (!sms.IsWaitingForMessageSentEvent)
                {
                    SendDraft(sms);
                    sentDraft = true;
                }
            }
            IsResendingOutbox = false;
            OnPropertyChanged("IsResendingOutbox");
            updateIsResending();
            NewSMS = saveSms;
            SendToNumbers = saveSendTo;
            // Selections are restored only when something was sent, since only then did SendSMS
            // clear them.
            if (sentDraft)
            {
                selectedSmsContactNumberList = saveSelected;
                CancelSelectedPhoneBookPosts();
                // Written to the field directly so the restored text is not validated again.
                sendToContact = saveSendToContact;
                OnPropertyChanged("SendToContact");
            }
            OnPropertyChanged("NewSMS");
        }

        #region PhoneBook Post validation & saving

        private bool ValidatePhoneBookPost(PhoneBookPostObject post, ref string errorMessage)
        {
            // Returns true when the contact is invalid; the only check is a blank name.
            errorMessage = "";
            bool error = false;

            if (post.Name.Trim() == "")
            {
                errorMessage = Message.StateName;
                error = true;
            }
            if (error == true)
            {
                errorMessage = errorMessage + "!";
            }
            return error;
        }

        private void UpdatePhoneBookPost(PhoneBookPostObject post)
        {
            // Frees the SIM slot of each number that has been emptied while the contact stays on
            // the SIM.
            if (post.IsSavedOnSim && PhoneBook.SimIndexUsed != null)
            {
                if (post.MobileNumber.Equals(string.Empty) && post.MobileNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.MobileNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.MobileNumberSimID] = false;
                    post.MobileNumberSimID = -1;
                }
                if (post.WorkNumber.Equals(string.Empty) && post.WorkNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.WorkNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.WorkNumberSimID] = false;
                    post.WorkNumberSimID = -1;
                }
                if (post.HomeNumber.Equals(string.Empty) && post.HomeNumberSimID > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.HomeNumberSimID };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.HomeNumberSimID] = false;
                    post.HomeNumberSimID = -1;
                }
                if (post.OtherNumber.Equals(string.Empty) && post.OtherNumberSimId > 0)
                {
                    Calvalin.SOLDAFEN.PhoneBookPost m = new Calvalin.SOLDAFEN.PhoneBookPost() { index = post.OtherNumberSimId };
                    m_wmCore.DeletePostInPhoneBook(m);
                    this.PhoneBook.SimIndexUsed[post.OtherNumberSimId] = false;
                    post.OtherNumberSimId = -1;
                }
            }
        }

        #endregion
    }
}
