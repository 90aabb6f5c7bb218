// Stand-in for the device core SDK's event arguments and their Eventhandler delegates (Calvalin.SOLDAFEN); the real ones can't be had here.
using System;
using System.Collections.Generic;

namespace Calvalin.SOLDAFEN
{
    public class CertificateUnknownEventArgs : EventArgs
    {
        public CertificateUnknownAppIdType AppId { get; set; }
        public int MessageID { get; set; }
    }

    public class ConnectionStatisticsEventArgs : EventArgs
    {
        public ulong RxBytes { get; set; }
        public ulong TxBytes { get; set; }
        public ulong Milliseconds { get; set; }
        public ulong TxRate { get; set; }
        public ulong RxRate { get; set; }
    }

    public class ConnectionStatusEventArgs : EventArgs
    {
        public ConnectionState State { get; set; }
        public string IPAddress { get; set; }
    }

    public class DeviceCommunicatingEventArgs : EventArgs
    {
        public bool IsCommunicating { get; set; }
    }

    public class DeviceInsertedEventArgs : EventArgs
    {
        public bool IsInserted { get; set; }
        public int ErrorCode { get; set; }
    }

    public class FacilityLockEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public bool SIMLockEnabled { get; set; }
        public int PinAttemptsLeft { get; set; }
    }

    public class GPSModeChangedEventArgs : EventArgs
    {
        public GPSMode Mode { get; set; }
        public int FixInterval { get; set; }
    }

    public class GPSStateChangedEventArgs : EventArgs
    {
        public GpsState State { get; set; }
    }

    public class GPSStatusEventArgs : EventArgs
    {
        public GPSStatus Status { get; set; }
    }

    public class GPSSuplNotifyEventArgs : EventArgs
    {
        public GPSSuplNIMessageType MessageType { get; set; }
        public string RequestorIdText { get; set; }
        public string ClientNameText { get; set; }
        public int MessageID { get; set; }
    }

    public class GenericUpdaterEventArgs : EventArgs
    {
        public GenericUpdaterEventType Type { get; set; }
    }

    public class GpsSuplConfigUpdatedEventArgs : EventArgs
    {
        public ProfileStatus ProfileStatus { get; set; }
        public GpsSuplConfig SuplConfig { get; set; }
    }

    public class ManuelPLMNSelectionAllowedChangedEventArgs : EventArgs
    {
        public bool IsAllowed { get; set; }
    }

    public class NetworkStatusEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public bool HasService { get; set; }
        public RegistrationType Registration { get; set; }
        public ServiceType Service { get; set; }
        public string NetworkCode { get; set; }
        public string OperatorName { get; set; }
    }

    public class PLMNSelectionModeEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public int SelectionMode { get; set; }
    }

    public class PLMNsIdentifiedEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public List<NetworkData> Networks { get; set; }
    }

    public class ProfileStatusChangedEventArgs : EventArgs
    {
        public ProfileStatus ProfileStatus { get; set; }
        public List<Profile> Profiles { get; set; }
    }

    public class ProvisioningDocumentRecivedEventArgs : EventArgs
    {
        public bool IsPinRequested { get; set; }
        public int MessageID { get; set; }
    }

    public class RadioEventArgs : EventArgs
    {
        public bool IsOn { get; set; }
        public bool IsTurningOff { get; set; }
        public int ErrorCode { get; set; }
    }

    public class SATUpdatedNotificationEventArgs : EventArgs
    {
    }

    public class SIMLockStatusEventArgs : EventArgs
    {
        public LockType Lock { get; set; }
        public int ErrorCode { get; set; }
    }

    public class SIMUnlockEventArgs : EventArgs
    {
        public bool Success { get; set; }
    }

    public class SIMUnlockRetryEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public int Pin1Attempts { get; set; }
        public int PUK1Attempts { get; set; }
    }

    public class SMSMemoryFullEventArgs : EventArgs
    {
        public SMSStorageStatus StorageStatus { get; set; }
    }

    public class SMSRecivedClassZeroEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class SMSRecivedDeliveryReportEventArgs : EventArgs
    {
        public int MessageReference { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class SMSRecivedEventArgs : EventArgs
    {
        public SMSContent SMS { get; set; }
    }

    public class SMSSentEventArgs : EventArgs
    {
        public int DeliveryReference { get; set; }
        public int ErrorCode { get; set; }
        public int MessageReference { get; set; }
    }

    public class SignalStrengthEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public int Bars { get; set; }
    }

    public class WirelessDisableStateChangedEventArgs : EventArgs
    {
        public WirelessDisableState WirelessDisableState { get; set; }
    }

    // Handlers the device calls for the notifications started with IDevice.StartNotify.
    public delegate void CertificateUnknownEventhandler(object sender, CertificateUnknownEventArgs e);
    public delegate void ConnectionStatisticsEventhandler(object sender, ConnectionStatisticsEventArgs e);
    public delegate void ConnectionStatusEventhandler(object sender, ConnectionStatusEventArgs e);
    public delegate void DeviceCommunicatingEventhandler(object sender, DeviceCommunicatingEventArgs e);
    public delegate void DeviceInsertedEventhandler(object sender, DeviceInsertedEventArgs e);
    public delegate void FacilityLockEventhandler(object sender, FacilityLockEventArgs e);
    public delegate void GPSModeChangedEventhandler(object sender, GPSModeChangedEventArgs e);
    public delegate void GPSStateChangedEventhandler(object sender, GPSStateChangedEventArgs e);
    public delegate void GPSStatusEventhandler(object sender, GPSStatusEventArgs e);
    public delegate void GPSSuplNotifyEventhandler(object sender, GPSSuplNotifyEventArgs e);
    public delegate void GenericUpdaterEventhandler(object sender, GenericUpdaterEventArgs e);
    public delegate void GpsSuplConfigUpdatedEventhandler(object sender, GpsSuplConfigUpdatedEventArgs e);
    public delegate void ManuelPLMNSelectionAllowedChangedEventhandler(object sender, ManuelPLMNSelectionAllowedChangedEventArgs e);
    public delegate void NetworkStatusEventhandler(object sender, NetworkStatusEventArgs e);
    public delegate void PLMNSelectionModeEventhandler(object sender, PLMNSelectionModeEventArgs e);
    public delegate void PLMNsIdentifiedEventhandler(object sender, PLMNsIdentifiedEventArgs e);
    public delegate void ProfileStatusChangedEventhandler(object sender, ProfileStatusChangedEventArgs e);
    public delegate void ProvisioningDocumentRecivedEventhandler(object sender, ProvisioningDocumentRecivedEventArgs e);
    public delegate void RadioEventhandler(object sender, RadioEventArgs e);
    public delegate void SATUpdatedNotificationEventhandler(object sender, SATUpdatedNotificationEventArgs e);
    public delegate void SIMLockStatusEventhandler(object sender, SIMLockStatusEventArgs e);
    public delegate void SIMUnlockEventhandler(object sender, SIMUnlockEventArgs e);
    public delegate void SIMUnlockRetryEventhandler(object sender, SIMUnlockRetryEventArgs e);
    public delegate void SMSMemoryFullEventhandler(object sender, SMSMemoryFullEventArgs e);
    public delegate void SMSRecivedClassZeroEventhandler(object sender, SMSRecivedClassZeroEventArgs e);
    public delegate void SMSRecivedDeliveryReportEventhandler(object sender, SMSRecivedDeliveryReportEventArgs e);
    public delegate void SMSRecivedEventhandler(object sender, SMSRecivedEventArgs e);
    public delegate void SMSSentEventhandler(object sender, SMSSentEventArgs e);
    public delegate void SignalStrengthEventhandler(object sender, SignalStrengthEventArgs e);
    public delegate void WirelessDisableStateChangedEventhandler(object sender, WirelessDisableStateChangedEventArgs e);
}
