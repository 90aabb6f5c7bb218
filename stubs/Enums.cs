// Stand-in for the enums and constants of the device core SDK (Calvalin.SOLDAFEN); the real ones can't be had here.
namespace Calvalin.SOLDAFEN
{
    /// <summary>
    /// Notification types for IDevice.RegisterCallback/StartNotify/StopNotify. Spellings used for
    /// the same notification in different files share a value.
    /// </summary>
    public enum EventType
    {
        DeviceInserted = 0,
        DeviceInsertedEvent = DeviceInserted,
        Inserted = DeviceInserted,
        DeviceCommunicating = 1,
        Communicating = DeviceCommunicating,
        ConnectionStatus = 2,
        DataCounters = 3,
        FacidilityLock = 4,
        NetworkStatus = 5,
        PLMNSelectionMode = 6,
        PLMNsIdentified = 7,
        ManuelPLMNSelectionAllowedChanged = 8,
        Radio = 9,
        SignalStrength = 10,
        SIMLockStatus = 11,
        SIMUnlock = 12,
        SIMUnlockRetry = 13,
        SMSRecived = 14,
        SMSReceived = SMSRecived,
        SMSRecivedClassZero = 15,
        SMSReceivedClassZero = SMSRecivedClassZero,
        SMSReceivedDeliveryReport = 16,
        SMSSent = 17,
        SMSMemoryFull = 18,
        ProfileStatusChanged = 19,
        WirelessDisableStateChanged = 20,
        WirelessDisableChanged = WirelessDisableStateChanged,
        SATUpdatedNotification = 21,
        GenericServiceUpdater = 22,
        ProvisioningDocumentRecived = 23,
        ProvisioningDocumentReceived = ProvisioningDocumentRecived,
        GPSModeChanged = 24,
        GPSStatus = 25,
        GPSSuplNotify = 26,
        GPSStateChanged = 27,
        CertificateUnknown = 28,
        GpsSuplConfigUpdated = 29
    }

    public enum Availability
    {
        Unknown = 0,
        Available = 1,
        Home = 2,
        Forbidden = 3
    }

    public enum CalvalinErrorCode
    {
        ERC_ERROR_API_CALLS_NOT_SUPPORTED = 1013
    }

    public enum CertificateUnknownAppIdType
    {
        AppId_SUPL = 0
    }

    /// <summary>
    /// Connection state. The two naming families share values: Disconnected/DeviceIdle,
    /// ConnectAuth/DeviceAttaching, Connected/DeviceConnected.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected = 0,
        DeviceIdle = Disconnected,
        ConnectAuth = 1,
        DeviceAttaching = ConnectAuth,
        DeviceReconnecting = 2,
        Connected = 3,
        DeviceConnected = Connected,
        DownloadComplete = 4,
        NoService = 5
    }

    public enum ConnectionType
    {
        DeviceConnectionNormal = 0
    }

    /// <summary>
    /// Device state in Diagnosis. Ready is the state of a device that is inserted and done
    /// initializing (the callers test only the other three).
    /// </summary>
    public enum DeviceState
    {
        Unknown = 0,
        NotInserted = 1,
        Initializing = 2,
        Ready = 3
    }

    /// <summary>
    /// Device error codes; the callers only cast int status codes to it for their logs.
    /// </summary>
    public enum Errors
    {
        Success = 0
    }

    public enum FrequencyBands
    {
        No_Band = 0,
        WCDMA_I = 1,
        WCDMA_II = 2,
        WCDMA_III = 3,
        WCDMA_IV = 4,
        WCDMA_V = 5,
        WCDMA_VI = 6,
        WCDMA_VII = 7,
        WCDMA_VIII = 8,
        WCDMA_IX = 9,
        WCDMA_X = 10,
        GSM_850 = 11,
        PGSM_900 = 12,
        EGSM_900 = 13,
        DCS_1800 = 14,
        PCS_1900 = 15
    }

    public enum GPSAgpsStatus
    {
        agpsStatusReady = 0,
        agpsStatusTriggered = 1,
        agpsSuplInternalFailure = 2,
        agpsSuplConnectionFailure = 3,
        agpsSuplCommunicationFailure = 4,
        agpsSuplTlsFailure = 5,
        agpsSuplCertFailure = 6,
        agpsSuplProtocolFailure = 7,
        agpsSuplPositionFailure = 8,
        agpsLtoInternalFailure = 9,
        agpsLtoInternetFailure = 10,
        agpsLtoModuleFailure = 11
    }

    /// <summary>
    /// GPS mode. The configuration's family shares values with the device's:
    /// GPS_MODE_STANDALONE/gpsModeStandalone, GPS_MODE_MSA/gpsModeAssistedSmartAlpha (SUPL),
    /// GPS_MODE_MSB/gpsModeAssistedLtoNetwork (LTO). Persisted as int.
    /// </summary>
    public enum GPSMode
    {
        gpsModeOff = 0,
        gpsModeStandalone = 1,
        GPS_MODE_STANDALONE = gpsModeStandalone,
        gpsModeAssistedSmartAlpha = 2,
        GPS_MODE_MSA = gpsModeAssistedSmartAlpha,
        gpsModeAssistedLtoNetwork = 3,
        GPS_MODE_MSB = gpsModeAssistedLtoNetwork,
        GPS_Device = 4
    }

    public enum GPSStatus
    {
        gpsStatusOff = 0,
        gpsStatusTurningOn = 1,
        gpsStatusIdle = 2,
        gpsStatusLocked = 3
    }

    public enum GPSSuplNIMessageType
    {
        eGpsSuplNIMessage_NotifyOnly = 0,
        eGpsSuplNIMessage_VerificationRequired = 1,
        eGpsSuplNIMessage_VerificationRequiredPrivacyOverride = 2,
        eGpsSuplNIMessage_Reserved = 3
    }

    public enum GenericUpdaterEventType
    {
        GenericUpdaterUpdated = 0,
        ModuleInterfaceIPAddressChanged = 1,
        ModuleInterfaceDNSAddressesChanged = 2,
        DisconnectedRoaming = 3,
        DisconnectedNoCoverage = 4
    }

    public enum GpsTemperatureStatus
    {
        gpsTempNormal = 0,
        gpsTempOverheated = 1
    }

    /// <summary>
    /// SIM lock state. The naming families of the different callers share values where they
    /// name the same state (Pin1/ePinOne/Pin/SIM_PIN, Unlocked/eReady/LOCK_SIM_INITIALIZED, ...).
    /// </summary>
    public enum LockType
    {
        Unlocked = 0,
        eReady = Unlocked,
        LOCK_SIM_INITIALIZED = Unlocked,
        Pin1 = 1,
        ePinOne = Pin1,
        Pin = Pin1,
        SIM_PIN = Pin1,
        Puk1 = 2,
        ePukOne = Puk1,
        Pin2 = 3,
        ePinTwo = Pin2,
        Puk2 = 4,
        ePukTwo = Puk2,
        PhoneToSim = 5,
        ePhoneLock = PhoneToSim,
        NetworkPersonalization = 6,
        eNetworkLock = NetworkPersonalization,
        NetworkPersonalizationSubset = 7,
        eNetworkSubLock = NetworkPersonalizationSubset,
        ServiceProviderPersonalization = 8,
        eServiceProviderLock = ServiceProviderPersonalization,
        CorporatePersonalization = 9,
        eCorporateLock = CorporatePersonalization,
        eUsimNetSubLock = 10,
        SimAntitheftLock = 11,
        SIMNotInserted = 12,
        eNoSim = SIMNotInserted,
        LOCK_SIM_NOT_INSERTED = SIMNotInserted,
        Sim_NotResponding = 13,
        LOCK_SIM_PRESENT_ERR_DEVICE_TROUBLE = Sim_NotResponding,
        Sim_Other_Error = 14,
        eErrorUnknown = Sim_Other_Error,
        LOCK_SIM_FAIL = Sim_Other_Error,
        Sim_Blocked = 15,
        LOCK_SIM_PERMANENTLY_BLOCKED = Sim_Blocked,
        eLockedByOtherInstance = 16
    }

    public enum ProfileStatus
    {
        ModuleProfile = 0,
        ProfileFromUserChoice = 1,
        ProvisioningProfile = 2,
        ExternalProfile = 3,
        MultipleProfilesFound = 4
    }

    /// <summary>
    /// Radio access technology; the registry's spellings share values with the device's.
    /// </summary>
    public enum RadioMode
    {
        RadioAutoPreferred3G = 0,
        AUTOMATIC = RadioAutoPreferred3G,
        Radio3GOnly = 1,
        WCDMA_ONLY = Radio3GOnly,
        Radio2GOnly = 2,
        GSM_ONLY = Radio2GOnly
    }

    public enum RegistrationType
    {
        DeviceRegisterNone = 0,
        NotRegistered = DeviceRegisterNone,
        DeviceRegisterHome = 1,
        DeviceRegisterSearching = 2,
        Searching = DeviceRegisterSearching,
        DeviceRegisterDenied = 3,
        DeviceRegisterUnknown = 4,
        DeviceRegisterRoaming = 5,
        Roaming = DeviceRegisterRoaming
    }

    /// <summary>
    /// Attachment kind of an SMS; the callers only store it as an int.
    /// </summary>
    public enum SMSAttachment
    {
    }

    /// <summary>
    /// Message class of an SMS; the callers only store it as an int.
    /// </summary>
    public enum SMSClass
    {
    }

    public enum SMSConnectionType
    {
        ExistingConnection = 0,
        PacketSwitched = 1,
        PacketSwitchedAuto = 2,
        CircuitSwitched = 3,
        CircuitSwitchedAuto = 4
    }

    public enum SMSMode
    {
        Device = 0,
        ReceiveToModule = 1,
        ReceiveToPC = 2,
        WindowsChooseOnFailure = 3
    }

    /// <summary>
    /// Status of an SMS or of one of its recipients. The statuses a recipient can hold are 0 to 4
    /// (the callers count them in an int[5]); the other families share those values, and
    /// OutboxFailed is the draft marker.
    /// </summary>
    public enum SMSStatus
    {
        SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD = 0,
        Inbox = SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD,
        Incomming = SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD,
        SOLDAFEN_SMS_STATUS_RECEIVED_READ = 1,
        InboxRead = SOLDAFEN_SMS_STATUS_RECEIVED_READ,
        IncommingRead = SOLDAFEN_SMS_STATUS_RECEIVED_READ,
        SOLDAFEN_SMS_STATUS_SENT = 2,
        Sent = SOLDAFEN_SMS_STATUS_SENT,
        SOLDAFEN_SMS_STATUS_UNSENT = 3,
        Unsent = SOLDAFEN_SMS_STATUS_UNSENT,
        OutboxSendPending = SOLDAFEN_SMS_STATUS_UNSENT,
        Outgoing = SOLDAFEN_SMS_STATUS_UNSENT,
        SOLDAFEN_SMS_STATUS_DRAFT = 4,
        Draft = SOLDAFEN_SMS_STATUS_DRAFT,
        OutboxFailed = SOLDAFEN_SMS_STATUS_DRAFT
    }

    /// <summary>
    /// Validity period of an SMS in seconds, the value the SMS configuration file stores (one week
    /// is 604800); 0 means not set. The network maximum is 63 weeks.
    /// </summary>
    public enum SMSValidityPeriod
    {
        One_hour = 3600,
        Twelve_hours = 43200,
        One_day = 86400,
        One_week = 604800,
        PerNetworkMaximumTime = 38102400
    }

    /// <summary>
    /// Service type. The converters' family (UNKNOWN, GSM_CSD, ...) and the device family
    /// (DeviceService...) only share Unknown and NoService.
    /// </summary>
    public enum ServiceType
    {
        DeviceServiceUnknown = 0,
        UNKNOWN = DeviceServiceUnknown,
        Unknown = DeviceServiceUnknown,
        DeviceServiceNone = 1,
        NoService = DeviceServiceNone,
        DeviceServiceGprs = 2,
        DeviceServiceEdge = 3,
        DeviceServiceUmts = 4,
        DeviceServiceHspa = 5,
        DeviceServiceThreeG = 6,
        GSM_CSD = 7,
        WCDMA_CSD = 8,
        WCDMA_D = 9,
        CDMA_2000_1X_PACKET = 10,
        CDMA_2000_1xEv_DO_REV0 = 11,
        CDMA_2000_1xEv_DO_REVA = 12
    }

    /// <summary>
    /// Lock (facility) a SIM verify or lock call is about. SimLock is the PIN1 lock.
    /// </summary>
    public enum SimUnlockType
    {
        ePinOneLock = 0,
        SimLock = ePinOneLock,
        ePukOneLock = 1,
        ePhoneLock = 2,
        eNetworkLock = 3,
        eNetworkSubsetLock = 4,
        eServiceProviderLock = 5,
        eCorporateLock = 6,
        eUsimNetSubLock = 7
    }

    public enum SimlockFacilityState
    {
        FacilityNotActive = 0,
        FacilityActive = 1
    }

    public enum SystemProfilesEnum
    {
        NoProfileSelected = -1,
        HPSettings = 0
    }

    /// <summary>
    /// State of the wireless disable switch: Inactive and Enabled both mean the radio is allowed.
    /// </summary>
    public enum WirelessDisableState
    {
        Inactive = 0,
        Enabled = Inactive,
        Active = 1
    }

    public static class CommonValues
    {
        /// <summary>
        /// Error code of a call the device does not support.
        /// </summary>
        public const int NOT_SUPPORTED = (int)CalvalinErrorCode.ERC_ERROR_API_CALLS_NOT_SUPPORTED;
    }
}
