// Stand-in for the modem behind the device core SDK: an in-process simulated modem (the real device and core can't be had here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Calvalin.SOLDAFEN
{
    /// <summary>
    /// The simulated modem returned by Device.GetDeviceInterface(). It keeps its state in plain
    /// fields: getters answer from them, setters store into them.
    /// </summary>
    public class SimulatedModem : IDevice
    {
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_PASSWORD_WRONG = 1207;

        private readonly object m_lock = new object();

        // Notifications
        private readonly Dictionary<EventType, List<Delegate>> m_callbacks = new Dictionary<EventType, List<Delegate>>();
        private readonly List<EventType> m_startedNotifications = new List<EventType>();
        private bool m_isOpen;

        // Identity
        private string m_firmwareVersion = "1.0.0";
        private string m_firmwareBuildDate = "2010-01-01";
        private string m_firmwareCustomization = "Standard";
        private string m_driverVersion = "1.0.0";
        private string m_deviceType = "Simulated modem";
        private string m_hardwareVersion = "1.0";
        private string m_imei = "350000000000001";
        private string m_imsi = "240990000000001";
        private string m_iccid = "89460990000000000001";
        private string m_msisdn = "+46700000001";
        private int m_mncLength = 2;
        private string m_operatorName = "Simulated Operator";
        private string m_networkCode = "24099";

        // SIM
        private string m_pin = "1234";
        private string m_puk = "12345678";
        private bool m_pinLockEnabled;
        private LockType m_lockType = LockType.Unlocked;

        // Radio and network
        private DeviceState m_deviceState = DeviceState.Ready;
        private bool m_radioOn = true;
        private RadioMode m_radioMode = RadioMode.RadioAutoPreferred3G;
        private bool m_autoRadioOn = true;
        private bool m_sleepRadioOn;
        private WirelessDisableState m_wirelessDisableState = WirelessDisableState.Enabled;
        private List<FrequencyBand> m_frequencyBands = new List<FrequencyBand>();
        private RegistrationType m_registration = RegistrationType.DeviceRegisterHome;
        private ServiceType m_service = ServiceType.DeviceServiceUmts;
        private int m_rssiBars = 4;
        private int m_plmnSelectionMode;
        private PLMNData m_selectedPlmn;

        // Connection
        private ConnectionState m_connectionState = ConnectionState.Disconnected;
        private bool m_autoConnect;
        private bool m_autoConnectAfterSleep;
        private string m_ipAddress = string.Empty;
        private string m_dns1 = string.Empty;
        private string m_dns2 = string.Empty;

        // Profiles
        private readonly List<Profile> m_profiles = new List<Profile>();
        private int m_currentProfileId = (int)SystemProfilesEnum.NoProfileSelected;
        private int m_nextProfileId = 1;

        // SMS and phone book
        private SMSMode m_smsMode = SMSMode.Device;
        private SMSConfig m_smsConfig;
        private readonly List<SMSContent> m_simSms = new List<SMSContent>();
        private int m_simSmsSpace = 20;
        private int m_nextMessageReference = 1;
        private readonly List<PhoneBookPost> m_phoneBook = new List<PhoneBookPost>();
        private int m_phoneBookSpace = 100;

        // GPS
        private GpsSupport m_gpsSupport;
        private GpsState m_gpsState;
        private int m_gpsPort = 5;
        private GpsSuplConfig m_gpsSuplConfig;
        private GpsAutoSensingConfig m_gpsAutoSensingConfig;

        public SimulatedModem()
        {
            m_smsConfig.serviceCenter = "+46700000000";
            m_smsConfig.validityPeriod = SMSValidityPeriod.One_week;
            m_gpsSupport.standAlone = true;
            m_gpsSupport.supl = true;
            m_gpsState.gpsStatus = GPSStatus.gpsStatusOff;
            m_gpsState.gpsMode = GPSMode.gpsModeOff;
            m_gpsSuplConfig.authenticationProtocols = "00001";
        }

        public int Open()
        {
            m_isOpen = true;
            return ERROR_SUCCESS;
        }

        public void Close()
        {
            m_isOpen = false;
        }

        public void Dispose()
        {
            m_isOpen = false;
        }

        #region Notifications

        public void StartNotify(EventType type)
        {
            lock (m_lock)
            {
                if (!m_startedNotifications.Contains(type))
                {
                    m_startedNotifications.Add(type);
                }
            }
        }

        public void StopNotify(EventType type)
        {
            lock (m_lock)
            {
                m_startedNotifications.Remove(type);
            }
        }

        private void addCallback(EventType type, Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            lock (m_lock)
            {
                List<Delegate> handlers;
                if (!m_callbacks.TryGetValue(type, out handlers))
                {
                    handlers = new List<Delegate>();
                    m_callbacks.Add(type, handlers);
                }
                handlers.Add(handler);
            }
        }

        public void RegisterCallback(EventType type, CertificateUnknownEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ConnectionStatisticsEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ConnectionStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, DeviceCommunicatingEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, DeviceInsertedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, FacilityLockEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSModeChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSStateChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSSuplNotifyEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GenericUpdaterEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GpsSuplConfigUpdatedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, NetworkStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, PLMNSelectionModeEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, PLMNsIdentifiedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ProfileStatusChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ProvisioningDocumentRecivedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, RadioEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SATUpdatedNotificationEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SIMLockStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SIMUnlockEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SIMUnlockRetryEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSMemoryFullEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSRecivedClassZeroEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSRecivedDeliveryReportEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSRecivedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSSentEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SignalStrengthEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, WirelessDisableStateChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        #endregion

        #region Device identity and state

        public Diagnosis GetDiagnosis(ref int error)
        {
            error = ERROR_SUCCESS;
            Diagnosis diagnosis = new Diagnosis();
            diagnosis.deviceState = m_deviceState;
            return diagnosis;
        }

        public string GetFirmwareVersion(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_firmwareVersion;
        }

        public string GetFirmwareBuildDate(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_firmwareBuildDate;
        }

        public string GetFirmwareCustomization(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_firmwareCustomization;
        }

        public string GetDriverVersion(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_driverVersion;
        }

        public string GetDeviceType(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_deviceType;
        }

        public string GetHardwareVersion(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_hardwareVersion;
        }

        public string GetIMEI(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_imei;
        }

        public string GetIMSI(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_imsi;
        }

        public string GetICCID(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_iccid;
        }

        public string GetMSISDN(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_msisdn;
        }

        public int GetMNCLength(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_mncLength;
        }

        public string GetErrorMessage(int errorCode, ref int error)
        {
            error = ERROR_SUCCESS;
            return "Error " + errorCode;
        }

        #endregion

        #region Radio

        public bool GetRadioState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_radioOn;
        }

        public void SetRadioState(bool on, RadioMode mode)
        {
            m_radioOn = on;
            m_radioMode = mode;
        }

        public RadioMode GetRadioMode(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_radioMode;
        }

        public bool GetAutoRadioState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_autoRadioOn;
        }

        public void SetAutoRadioState(bool on, RadioMode mode)
        {
            m_autoRadioOn = on;
            m_radioMode = mode;
        }

        public bool GetSleepRadioState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_sleepRadioOn;
        }

        public void SetSleepRadioState(bool on)
        {
            m_sleepRadioOn = on;
        }

        public WirelessDisableState GetWirelessDisableState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_wirelessDisableState;
        }

        public List<FrequencyBand> GetFrequencyBands(ref int error)
        {
            error = ERROR_SUCCESS;
            return new List<FrequencyBand>(m_frequencyBands);
        }

        public int SetFrequencyBands(List<FrequencyBand> bands)
        {
            m_frequencyBands = new List<FrequencyBand>(bands);
            return ERROR_SUCCESS;
        }

        #endregion

        #region Network

        public NetworkStatus GetNetworkStatus(ref int error)
        {
            error = ERROR_SUCCESS;
            NetworkStatus status = new NetworkStatus();
            status.hasService = m_radioOn;
            status.registration = m_registration;
            status.service = m_service;
            status.networkCode = m_networkCode;
            status.OperatorName = m_operatorName;
            return status;
        }

        public string GetOperatorDisplayString(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_operatorName;
        }

        public int GetRssiBar(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_rssiBars;
        }

        public int GetPLMNSelection()
        {
            return m_plmnSelectionMode;
        }

        public int GetPLMNSelectionMode(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_plmnSelectionMode;
        }

        public int SetPLMNSelectionMode(int mode, PLMNData plmn)
        {
            m_plmnSelectionMode = mode;
            m_selectedPlmn = plmn;
            return ERROR_SUCCESS;
        }

        public bool GetIsManualPLMNSelectionModeAllowed(ref int error)
        {
            error = ERROR_SUCCESS;
            return true;
        }

        #endregion

        #region Connection

        public int Connect(ConnectionType type)
        {
            m_connectionState = ConnectionState.Connected;
            return ERROR_SUCCESS;
        }

        public int Disconnect()
        {
            m_connectionState = ConnectionState.Disconnected;
            return ERROR_SUCCESS;
        }

        public ConnectionState GetConnectionState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_connectionState;
        }

        public bool GetAutoConnect(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_autoConnect;
        }

        public void SetAutoConnect(bool on)
        {
            m_autoConnect = on;
        }

        public bool GetAutoconnectAfterSleep(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_autoConnectAfterSleep;
        }

        public void SetAutoconnectAfterSleep(bool on)
        {
            m_autoConnectAfterSleep = on;
        }

        public string GetIPAddress(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_ipAddress;
        }

        public int GetDNSAddress(ref string dns1, ref string dns2)
        {
            dns1 = m_dns1;
            dns2 = m_dns2;
            return ERROR_SUCCESS;
        }

        public void ResetAccumulativeStatistics(ref int error)
        {
            error = ERROR_SUCCESS;
        }

        #endregion

        #region Profiles

        public CurrentProfile GetCurrentProfile(ref int error)
        {
            error = ERROR_SUCCESS;
            CurrentProfile current = new CurrentProfile();
            current.id = m_currentProfileId;
            lock (m_lock)
            {
                foreach (Profile profile in m_profiles)
                {
                    if (profile.id == m_currentProfileId)
                    {
                        current.profileName = profile.profileName;
                        current.apn = profile.apn;
                    }
                }
            }
            return current;
        }

        public int SetCurrentProfile(int id)
        {
            m_currentProfileId = id;
            return ERROR_SUCCESS;
        }

        public ArrayList GetProfileList(ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                return new ArrayList(m_profiles);
            }
        }

        public int AddProfile(Profile profile, ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                profile.id = m_nextProfileId++;
                m_profiles.Add(profile);
                return profile.id;
            }
        }

        public int ModifyProfile(Profile profile)
        {
            lock (m_lock)
            {
                int index = m_profiles.FindIndex(p => p.id == profile.id);
                if (index >= 0)
                {
                    m_profiles[index] = profile;
                }
            }
            return ERROR_SUCCESS;
        }

        public int DeleteProfile(int id)
        {
            lock (m_lock)
            {
                m_profiles.RemoveAll(p => p.id == id);
            }
            return ERROR_SUCCESS;
        }

        #endregion

        #region SIM

        public LockType GetSIMLockState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_lockType;
        }

        public SimlockFacilityState GetSIMLock(SimUnlockType type, ref int error)
        {
            error = ERROR_SUCCESS;
            return m_pinLockEnabled ? SimlockFacilityState.FacilityActive : SimlockFacilityState.FacilityNotActive;
        }

        public int SetSIMLock(SimUnlockType type, bool enable, string pin)
        {
            if (pin != m_pin)
            {
                return ERROR_PASSWORD_WRONG;
            }
            m_pinLockEnabled = enable;
            return ERROR_SUCCESS;
        }

        public int SetSIMPassword(string oldPin, string newPin)
        {
            if (oldPin != m_pin)
            {
                return ERROR_PASSWORD_WRONG;
            }
            m_pin = newPin;
            return ERROR_SUCCESS;
        }

        public int SIMVerify(SimUnlockType type, string code, string newCode)
        {
            if (type == SimUnlockType.ePukOneLock)
            {
                // For the PUK the code is the new PIN and newCode the PUK.
                if (newCode != m_puk)
                {
                    return ERROR_PASSWORD_WRONG;
                }
                m_pin = code;
            }
            else if (code != m_pin)
            {
                return ERROR_PASSWORD_WRONG;
            }
            m_lockType = LockType.Unlocked;
            return ERROR_SUCCESS;
        }

        #endregion

        #region SMS and phone book

        public int SetSMSMode(SMSMode mode)
        {
            m_smsMode = mode;
            return ERROR_SUCCESS;
        }

        public SMSConfig GetSMSConfig(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_smsConfig;
        }

        public void SetSMSConfig(SMSConfig config)
        {
            m_smsConfig = config;
        }

        public SMSConfig SetSMSDefaultConfig(out int error)
        {
            error = ERROR_SUCCESS;
            SMSConfig config = new SMSConfig();
            config.serviceCenter = m_smsConfig.serviceCenter;
            config.validityPeriod = SMSValidityPeriod.One_week;
            m_smsConfig = config;
            return m_smsConfig;
        }

        public SMSStorageStatus GetSMSStorageStatus(ref int error)
        {
            error = ERROR_SUCCESS;
            SMSStorageStatus status = new SMSStorageStatus();
            lock (m_lock)
            {
                status.nbrOfSMSOnSIM = m_simSms.Count;
            }
            status.spaceOnSIM = m_simSmsSpace;
            status.simFull = status.nbrOfSMSOnSIM >= status.spaceOnSIM;
            return status;
        }

        public List<SMSContent> GetSMSList(ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                return new List<SMSContent>(m_simSms);
            }
        }

        public int SendSMS(SMSContent sms, ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                return m_nextMessageReference++;
            }
        }

        public int SaveSMS(SMSContent sms, ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                sms.index = firstFreeIndex(m_simSms.ConvertAll(s => s.index));
                sms.isOnSIM = true;
                m_simSms.Add(sms);
                return sms.index;
            }
        }

        public void DeleteSMS(int index, ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                m_simSms.RemoveAll(s => s.index == index);
            }
        }

        public List<PhoneBookPost> GetPhoneBook(ref int error)
        {
            error = ERROR_SUCCESS;
            lock (m_lock)
            {
                return new List<PhoneBookPost>(m_phoneBook);
            }
        }

        public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int error)
        {
            error = ERROR_SUCCESS;
            PhoneBookStorageStatus status = new PhoneBookStorageStatus();
            lock (m_lock)
            {
                status.nbrOfPostsOnSIM = m_phoneBook.Count;
            }
            status.spaceOnSIM = m_phoneBookSpace;
            return status;
        }

        public int SavePostToPhoneBook(PhoneBookPost post)
        {
            lock (m_lock)
            {
                int index = m_phoneBook.FindIndex(p => p.index == post.index);
                if (index >= 0)
                {
                    m_phoneBook[index] = post;
                    return post.index;
                }
                post.index = firstFreeIndex(m_phoneBook.ConvertAll(p => p.index));
                m_phoneBook.Add(post);
                return post.index;
            }
        }

        public void DeletePostInPhoneBook(PhoneBookPost post)
        {
            lock (m_lock)
            {
                m_phoneBook.RemoveAll(p => p.index == post.index);
            }
        }

        /// <summary>
        /// SIM storage indexes start at 1.
        /// </summary>
        private static int firstFreeIndex(List<int> usedIndexes)
        {
            int index = 1;
            while (usedIndexes.Contains(index))
            {
                index++;
            }
            return index;
        }

        #endregion

        #region GPS

        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            m_gpsState.gpsMode = mode;
            m_gpsState.fixInterval = fixInterval;
            m_gpsState.gpsStatus = GPSStatus.gpsStatusIdle;
            return ERROR_SUCCESS;
        }

        public int DisableGPS()
        {
            m_gpsState.gpsStatus = GPSStatus.gpsStatusOff;
            return ERROR_SUCCESS;
        }

        public GpsSupport GetGpsSupport(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_gpsSupport;
        }

        public GpsState GetGpsState(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_gpsState;
        }

        public int GetGPSPort(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_gpsPort;
        }

        public GpsSuplConfig GetGpsSuplConfig(ref int error)
        {
            error = ERROR_SUCCESS;
            return m_gpsSuplConfig;
        }

        public int SetGpsSuplConfig(GpsSuplConfig config)
        {
            m_gpsSuplConfig = config;
            return ERROR_SUCCESS;
        }

        public GpsAutoSensingConfig GetGpsAutoSensingConfig(out int error)
        {
            error = ERROR_SUCCESS;
            return m_gpsAutoSensingConfig;
        }

        public void SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
        {
            m_gpsAutoSensingConfig = config;
        }

        public void VerifySuplNotification(int reference, bool accepted)
        {
        }

        public void VerifyUnknownCertificate(int reference, bool accepted)
        {
        }

        public void VerifyProvisioningDocument(int messageId, bool accepted, string pin)
        {
        }

        #endregion
    }
}
