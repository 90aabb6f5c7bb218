// Stand-in for the data records of the device core SDK (Calvalin.SOLDAFEN); the real ones can't be had here.
using System;

namespace Calvalin.SOLDAFEN
{
    public struct CurrentProfile
    {
        public int id;
        public string profileName;
        public string apn;
    }

    public struct Diagnosis
    {
        public DeviceState deviceState;
    }

    public struct FrequencyBand
    {
        public FrequencyBands type;
        public bool isEnabled;
    }

    public struct GpsAutoSensingConfig
    {
        public bool isAutoSensingEnabled;
        public GPSMode gpsMode;
        public int fixInterrval;
    }

    public struct GpsState
    {
        public GPSStatus gpsStatus;
        public GPSMode gpsMode;
        public int fixInterval;
        public GPSAgpsStatus gpsAgpsStatus;
        public GpsTemperatureStatus gpsTemperature;
    }

    public struct GpsSuplConfig
    {
        public bool enableSupl;
        public bool allowNetworkInitiatedSupl;
        public bool isAutomaticSuplConfigUsed;
        public string slpAddress;
        public string userName;
        public string password;
        public string apn;
        /// <summary>
        /// Five '0'/'1' flags, one per authentication protocol; index 4 is "none".
        /// </summary>
        public string authenticationProtocols;
    }

    public struct GpsSupport
    {
        public bool standAlone;
        public bool lto;
        public bool supl;
        public bool singleShot;
    }

    public struct NetworkData
    {
        public Availability availability;
        public string name;
        public string networkCode;
        public int rat;
    }

    public struct NetworkStatus
    {
        public bool hasService;
        public RegistrationType registration;
        public ServiceType service;
        public string networkCode;
        public string OperatorName;
    }

    public struct PLMNData
    {
        public string networkCode;
        public int rat;
    }

    public struct PhoneBookPost
    {
        public int index;
        public string name;
        public string number;
    }

    public struct PhoneBookStorageStatus
    {
        public int nbrOfPostsOnSIM;
        public int spaceOnSIM;
    }

    public struct Profile
    {
        public int id;
        public string name;
        public string password;
        public string apn;
        public string profileName;
        public string authenticationProtocols;
        public bool askForPwd;
        public string dns1;
        public string dns2;
        public string staticIP;
    }

    public struct SMSConfig
    {
        public string serviceCenter;
        public SMSValidityPeriod validityPeriod;
        public bool deliveryReport;
        public bool requestReply;
        public SMSConnectionType connectionType;
    }

    public struct SMSContent
    {
        public string text;
        public string phoneNumber;
        public DateTime dateTime;
        public int index;
        public bool isOnSIM;
        public bool deliveryReport;
        public bool replyRequest;
        public SMSStatus smsStatus;
        public SMSValidityPeriod validityPeriod;
        public SMSClass smsClass;
        public SMSAttachment smsAttachment;
    }

    public struct SMSStorageStatus
    {
        public bool simFull;
        public int nbrOfSMSOnSIM;
        public int spaceOnSIM;
    }
}
