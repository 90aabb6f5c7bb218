// Stand-in for the device core SDK's client interface (IDevice, Device); the real one can't be had here.
using System.Collections;
using System.Collections.Generic;

namespace Calvalin.SOLDAFEN
{
    /// <summary>
    /// The device core client. Getters report their status through the error argument (0 is
    /// success); setters and actions return the status.
    /// </summary>
    public interface IDevice
    {
        int Open();
        void Close();
        void Dispose();

        // Notifications
        void StartNotify(EventType type);
        void StopNotify(EventType type);
        void RegisterCallback(EventType type, CertificateUnknownEventhandler handler);
        void RegisterCallback(EventType type, ConnectionStatisticsEventhandler handler);
        void RegisterCallback(EventType type, ConnectionStatusEventhandler handler);
        void RegisterCallback(EventType type, DeviceCommunicatingEventhandler handler);
        void RegisterCallback(EventType type, DeviceInsertedEventhandler handler);
        void RegisterCallback(EventType type, FacilityLockEventhandler handler);
        void RegisterCallback(EventType type, GPSModeChangedEventhandler handler);
        void RegisterCallback(EventType type, GPSStateChangedEventhandler handler);
        void RegisterCallback(EventType type, GPSStatusEventhandler handler);
        void RegisterCallback(EventType type, GPSSuplNotifyEventhandler handler);
        void RegisterCallback(EventType type, GenericUpdaterEventhandler handler);
        void RegisterCallback(EventType type, GpsSuplConfigUpdatedEventhandler handler);
        void RegisterCallback(EventType type, ManuelPLMNSelectionAllowedChangedEventhandler handler);
        void RegisterCallback(EventType type, NetworkStatusEventhandler handler);
        void RegisterCallback(EventType type, PLMNSelectionModeEventhandler handler);
        void RegisterCallback(EventType type, PLMNsIdentifiedEventhandler handler);
        void RegisterCallback(EventType type, ProfileStatusChangedEventhandler handler);
        void RegisterCallback(EventType type, ProvisioningDocumentRecivedEventhandler handler);
        void RegisterCallback(EventType type, RadioEventhandler handler);
        void RegisterCallback(EventType type, SATUpdatedNotificationEventhandler handler);
        void RegisterCallback(EventType type, SIMLockStatusEventhandler handler);
        void RegisterCallback(EventType type, SIMUnlockEventhandler handler);
        void RegisterCallback(EventType type, SIMUnlockRetryEventhandler handler);
        void RegisterCallback(EventType type, SMSMemoryFullEventhandler handler);
        void RegisterCallback(EventType type, SMSRecivedClassZeroEventhandler handler);
        void RegisterCallback(EventType type, SMSRecivedDeliveryReportEventhandler handler);
        void RegisterCallback(EventType type, SMSRecivedEventhandler handler);
        void RegisterCallback(EventType type, SMSSentEventhandler handler);
        void RegisterCallback(EventType type, SignalStrengthEventhandler handler);
        void RegisterCallback(EventType type, WirelessDisableStateChangedEventhandler handler);

        // Device identity and state
        Diagnosis GetDiagnosis(ref int error);
        string GetFirmwareVersion(ref int error);
        string GetFirmwareBuildDate(ref int error);
        string GetFirmwareCustomization(ref int error);
        string GetDriverVersion(ref int error);
        string GetDeviceType(ref int error);
        string GetHardwareVersion(ref int error);
        string GetIMEI(ref int error);
        string GetIMSI(ref int error);
        string GetICCID(ref int error);
        string GetMSISDN(ref int error);
        int GetMNCLength(ref int error);
        string GetErrorMessage(int errorCode, ref int error);

        // Radio
        bool GetRadioState(ref int error);
        void SetRadioState(bool on, RadioMode mode);
        RadioMode GetRadioMode(ref int error);
        bool GetAutoRadioState(ref int error);
        void SetAutoRadioState(bool on, RadioMode mode);
        bool GetSleepRadioState(ref int error);
        void SetSleepRadioState(bool on);
        WirelessDisableState GetWirelessDisableState(ref int error);
        List<FrequencyBand> GetFrequencyBands(ref int error);
        int SetFrequencyBands(List<FrequencyBand> bands);

        // Network
        NetworkStatus GetNetworkStatus(ref int error);
        string GetOperatorDisplayString(ref int error);
        int GetRssiBar(ref int error);
        int GetPLMNSelection();
        int GetPLMNSelectionMode(ref int error);
        int SetPLMNSelectionMode(int mode, PLMNData plmn);
        bool GetIsManualPLMNSelectionModeAllowed(ref int error);

        // Connection
        int Connect(ConnectionType type);
        int Disconnect();
        ConnectionState GetConnectionState(ref int error);
        bool GetAutoConnect(ref int error);
        void SetAutoConnect(bool on);
        bool GetAutoconnectAfterSleep(ref int error);
        void SetAutoconnectAfterSleep(bool on);
        string GetIPAddress(ref int error);
        int GetDNSAddress(ref string dns1, ref string dns2);
        void ResetAccumulativeStatistics(ref int error);

        // Profiles
        CurrentProfile GetCurrentProfile(ref int error);
        int SetCurrentProfile(int id);
        ArrayList GetProfileList(ref int error);
        int AddProfile(Profile profile, ref int error);
        int ModifyProfile(Profile profile);
        int DeleteProfile(int id);

        // SIM
        LockType GetSIMLockState(ref int error);
        SimlockFacilityState GetSIMLock(SimUnlockType type, ref int error);
        int SetSIMLock(SimUnlockType type, bool enable, string pin);
        int SetSIMPassword(string oldPin, string newPin);
        /// <summary>
        /// Verifies a code. For ePukOneLock the code is the new PIN and newCode is the PUK.
        /// </summary>
        int SIMVerify(SimUnlockType type, string code, string newCode);

        // SMS and phone book
        int SetSMSMode(SMSMode mode);
        SMSConfig GetSMSConfig(ref int error);
        void SetSMSConfig(SMSConfig config);
        SMSConfig SetSMSDefaultConfig(out int error);
        SMSStorageStatus GetSMSStorageStatus(ref int error);
        List<SMSContent> GetSMSList(ref int error);
        int SendSMS(SMSContent sms, ref int error);
        int SaveSMS(SMSContent sms, ref int error);
        void DeleteSMS(int index, ref int error);
        List<PhoneBookPost> GetPhoneBook(ref int error);
        PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int error);
        int SavePostToPhoneBook(PhoneBookPost post);
        void DeletePostInPhoneBook(PhoneBookPost post);

        // GPS
        int EnableGPS(GPSMode mode, int fixInterval);
        int DisableGPS();
        GpsSupport GetGpsSupport(ref int error);
        GpsState GetGpsState(ref int error);
        int GetGPSPort(ref int error);
        GpsSuplConfig GetGpsSuplConfig(ref int error);
        int SetGpsSuplConfig(GpsSuplConfig config);
        GpsAutoSensingConfig GetGpsAutoSensingConfig(out int error);
        void SetGpsAutoSensingConfig(GpsAutoSensingConfig config);
        void VerifySuplNotification(int reference, bool accepted);
        void VerifyUnknownCertificate(int reference, bool accepted);
        void VerifyProvisioningDocument(int messageId, bool accepted, string pin);
    }

    /// <summary>
    /// The out forms of three getters that some callers use; C# cannot overload ref and out, so
    /// they are extension methods over the ref forms.
    /// </summary>
    public static class IDeviceOutExtensions
    {
        public static string GetMSISDN(this IDevice device, out int error)
        {
            error = 0;
            return device.GetMSISDN(ref error);
        }

        public static SMSConfig GetSMSConfig(this IDevice device, out int error)
        {
            error = 0;
            return device.GetSMSConfig(ref error);
        }

        public static SMSStorageStatus GetSMSStorageStatus(this IDevice device, out int error)
        {
            error = 0;
            return device.GetSMSStorageStatus(ref error);
        }
    }

    /// <summary>
    /// Entry point of the device core client: one device per process.
    /// </summary>
    public static class Device
    {
        private static readonly object m_lock = new object();
        private static IDevice m_device;

        public static IDevice GetDeviceInterface()
        {
            lock (m_lock)
            {
                if (m_device == null)
                {
                    m_device = new SimulatedModem();
                }
                return m_device;
            }
        }
    }
}
