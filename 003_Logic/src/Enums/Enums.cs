namespace Logic.Enums
{
    /// <summary>
    /// Customer variant of the texts. Message and its subclasses switch on it; Generic is the only
    /// variant the Instance() factories create.
    /// </summary>
    public enum Customizations
    {
        Generic
    }

    /// <summary>
    /// State of the module as WMManager evaluates it. The declaration order is compared with
    /// &lt; and &gt;=, so it must not be changed:
    /// - every state from NoService on means the radio is present (WMManager tray menu),
    /// - ReadyToCommunicate is the highest state (the Connected and TestMode thresholds).
    /// WMManager's names are the canonical ones. The other views use older spellings, which
    /// are declared below as aliases with the same value.
    /// </summary>
    public enum ModuleState
    {
        Initialization,
        WMCoreNotResponding,
        ModuleNotInserted,
        ModuleNotResponding,
        W_Disabled,
        SimError,
        SimLocked,
        NoService,
        RadioOff,
        Searching,
        NoProfile,
        ReadyToCommunicate,

        // Spellings used by WmMainUserControl
        INIT = Initialization,
        WM_WARNINGS = WMCoreNotResponding,
        MODULE_NOT_FOUND = ModuleNotInserted,
        MODULE_NOT_STARTED = ModuleNotResponding,
        WM_DISABLED = W_Disabled,
        WM_ERROR = SimError,
        SIM_LOCK_LOGIN = SimLocked,
        NO_NETWORK = NoService,
        RADIO_SWITCH_OFF = RadioOff,
        WM_SEARCHING_NETWORK = Searching,
        NO_PROFILE = NoProfile,
        WM_OK = ReadyToCommunicate,

        // Spellings used by the WMClient views
        Initializing = Initialization,
        Connecting = Searching,
        Connected = ReadyToCommunicate,
        TestMode = ReadyToCommunicate
    }

    /// <summary>
    /// Constants of the mobility manager vocabulary, expressed in ModuleState values so that they
    /// can be compared with WMInterface.ModuleState.
    /// </summary>
    public static class WMEnums
    {
        public static class MMGRMessageContext
        {
            /// <summary>
            /// The first state in which the radio is active. Every state below it has no radio.
            /// </summary>
            public const ModuleState Activating = ModuleState.NoService;
        }
    }

    /// <summary>
    /// The numeric value is the index of the page in the SIM lock view (SimManager.SimTabIndex),
    /// so the order must follow the pages: login, new PIN after PUK, change PIN.
    /// </summary>
    public enum SimLockStatus
    {
        Locked,
        ChangePinAfterPukUnlocked,
        ChangePin,
        Valid
    }

    /// <summary>
    /// Stored as an int in WMConfiguration.xml, so existing values must keep their numbers.
    /// LangNone means that no language has been chosen; English is then used.
    /// </summary>
    public enum SupportedLanguages
    {
        LangNone,
        English
    }

    /// <summary>
    /// Items offered by the tray icon's context menu. WMManager's names are the canonical ones;
    /// the WMClient tray menu reads the same states under the names of its menu actions.
    /// </summary>
    public enum TrayContextMenuState
    {
        RadioNotAvailible,
        RadioOn,
        RadioOff,
        RadioOnConnectionOn,
        RadioOnConnectionOff,
        RadioOnConnectionCancel,

        // Spellings used by WMClient.Window1
        Unknown = RadioNotAvailible,
        CellularOn = RadioOn,
        CellularOff = RadioOff,
        DisconnectStart = RadioOnConnectionOn,
        ConnectStart = RadioOnConnectionOff,
        CancelConnection = RadioOnConnectionCancel
    }

    /// <summary>
    /// GPS fix intervals offered in the GUI. The stored interval and this enum are converted by
    /// cast in both directions, so each value is the interval in seconds; 0 is a single fix.
    /// </summary>
    public enum GpsIntervalState
    {
        SingelShot = 0,
        FixInterval1 = 1,
        FixInterval2 = 2,
        FixInterval10 = 10,
        FixInterval20 = 20,
        FixInterval40 = 40,
        FixInterval60 = 60
    }

    /// <summary>
    /// Folder of a message. Stored as an int in the message file, and a new message gets the
    /// default value, so Inbox must stay 0.
    /// </summary>
    public enum SMSGuiStatus
    {
        Inbox,
        Draft,
        Sent,
        Outbox,
        Trash
    }

    /// <summary>
    /// Tabs of the SMS utility; the value is the tab index (SMSManager.SelectedTab).
    /// </summary>
    public enum SMSGuiTabs
    {
        Messages,
        NewMessage,
        PhoneBook,
        Configuration,
        Search
    }

    /// <summary>
    /// Folder lists under Messages; the value is the list index (SMSManager.SelectedMessageTab).
    /// </summary>
    public enum SMSMessageTabs
    {
        INBOX,
        DRAFT,
        SENT,
        OUTBOX,
        TRASH
    }

    /// <summary>
    /// State of the SMS utility as SMSManager evaluates it. SMSManager's names are the canonical
    /// ones; the state control reads the same states under older names, declared as aliases.
    /// </summary>
    public enum SMSUtilityState
    {
        RadioOff,
        SimNotAvailable,
        SimLocked,
        ReadingFromSim,
        UpdatingFolders,
        ReadyToSendSMS,

        // Spellings used by SmsUtilityStateControl
        SearchingForSIM = SimNotAvailable,
        WaitingForSIM = SimLocked,
        GUIDAreadUpdating = ReadingFromSim,
        Updating = UpdatingFolders,
        Normal = ReadyToSendSMS
    }

    public enum PhoneBookSortOrder
    {
        NameAsc,
        NameDes
    }

    public enum SmsSortOrder
    {
        DateTimeAsc,
        DateTimeDes,
        NameAsc,
        NameDes
    }

    /// <summary>
    /// Tabs of the WirelessManager settings dialog; the value is the tab index
    /// (WMManager.SelectedSettingsTab).
    /// </summary>
    public enum SettingTabs
    {
        SIM,
        Radio,
        Profiles,
        Network,
        Connection
    }

    /// <summary>
    /// Tabs of the WirelessManager main window; the value is the tab index
    /// (WMManager.SelectedGUITab).
    /// </summary>
    public enum WMGuiTabs
    {
        Connection,
        Usage,
        Settings,
        About
    }

    /// <summary>
    /// Tabs of the GPS utility; the value is the tab index (GPSManager.SelectedGuiTab).
    /// </summary>
    public enum GPSGuiTabs
    {
        Status,
        Position,
        Settings
    }
}
