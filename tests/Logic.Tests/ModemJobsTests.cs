using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Calvalin.SOLDAFEN;
using Logic.Lang;
using Logic.Objects;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// Jobs that end in the device: the objects the managers build are driven by the modem that
    /// Device.GetDeviceInterface() gives, and its events are handed on as the managers hand them
    /// on. The modem is one per process, so each test puts back what it changed.
    /// </summary>
    public class ModemJobsTests
    {
        private static NetworkSelection ScanNetworks(IDevice device)
        {
            NetworkSelection selection = new NetworkSelection(device);
            // WMManager hands the scan result and the selection mode to NetworkSelection.
            device.RegisterCallback(EventType.PLMNsIdentified, new PLMNsIdentifiedEventhandler((sender, e) => selection.OnPLMNsIdentifiedEvent(e)));
            device.StartNotify(EventType.PLMNsIdentified);
            device.RegisterCallback(EventType.PLMNSelectionMode, new PLMNSelectionModeEventhandler((sender, e) => selection.OnPLMNSelectionModeEvent(e)));
            device.StartNotify(EventType.PLMNSelectionMode);
            int error = 0;
            selection.CurrentPlmnNetworkCode = device.GetNetworkStatus(ref error).networkCode;
            selection.UpdateNetworkList();
            return selection;
        }

        [Fact]
        public void ProfileMadeCurrentIsListedAndSelected()
        {
            IDevice device = ModemHelper.OpenDevice();
            ProfilesObject profiles = new ProfilesObject();
            profiles.Initialize(device);
            // As WMManager.OnProfileStatusChangedEvent takes the current profile.
            device.RegisterCallback(EventType.ProfileStatusChanged, new ProfileStatusChangedEventhandler((sender, e) =>
            {
                profiles.CurrentProfile.ID = e.Profiles[0].id;
                profiles.CurrentProfile.ProfileName = e.Profiles[0].profileName;
                profiles.ChoseProfileManual = e.Profiles[0].id != 0;
            }));
            device.StartNotify(EventType.ProfileStatusChanged);

            int error = -1;
            // As ProfilesObject.SaveProfile adds a new profile and SetProfile makes it current.
            int id = device.AddProfile(new Profile { id = -1, profileName = "Office", apn = "office.apn", authenticationProtocols = "00010" }, ref error);
            try
            {
                Assert.Equal(0, error);
                Assert.Equal(0, device.SetCurrentProfile(id));
                Assert.True(ModemHelper.WaitFor(() => profiles.CurrentProfile.ID == id));
                profiles.UpdateProfileList();

                CustomProfile listed = profiles.CustomProfileList.Single(p => p.ID == id);
                Assert.Equal("office.apn", listed.APN);
                Assert.Equal("Office", profiles.CurrentProfile.ProfileName);
                Assert.Same(listed, profiles.CustomProfileList[profiles.SelectedProfileIndex]);
                Assert.False(profiles.HasProfileSelectionChanged);
                Assert.Contains(profiles.SystemProfileList, p => p.ID == (int)SystemProfilesEnum.HPSettings);
                // The current profile can't be deleted.
                Assert.NotEqual(0, device.DeleteProfile(id));
            }
            finally
            {
                device.SetCurrentProfile((int)SystemProfilesEnum.HPSettings);
                device.DeleteProfile(id);
            }
            profiles.UpdateProfileList();
            Assert.DoesNotContain(profiles.CustomProfileList, p => p.ID == id);
        }

        [Fact]
        public void NetworkScanListsNetworksAndPreselectsTheCurrentOne()
        {
            IDevice device = ModemHelper.OpenDevice();
            NetworkSelection selection = ScanNetworks(device);

            Assert.True(ModemHelper.WaitFor(() => !selection.IsUpdatingNetworkList));
            Assert.Equal(string.Empty, selection.ErrorMessage);
            int error = 0;
            Assert.Equal(device.GetOperatorDisplayString(ref error), selection.SelectedNetwork.Name);
            Assert.Equal(WMMessage.Instance().PLMNAvabilityHome, selection.SelectedNetwork.Availability);
            Assert.Contains(selection.NetworkList, n => n.Availability == WMMessage.Instance().PLMNAvabilityForbidden);
        }

        [Fact]
        public void NetworkScanWithTheRadioOffShowsTheDeviceError()
        {
            IDevice device = ModemHelper.OpenDevice();
            int error = 0;
            RadioMode mode = device.GetRadioMode(ref error);
            device.SetRadioState(false, mode);
            try
            {
                NetworkSelection selection = ScanNetworks(device);

                Assert.False(selection.IsUpdatingNetworkList);
                Assert.Null(selection.NetworkList);
                string prefix = WMMessage.Instance().PlmnUpdateListWMCoreError + " ";
                Assert.StartsWith(prefix, selection.ErrorMessage);
                Assert.True(selection.ErrorMessage.Length > prefix.Length);
            }
            finally
            {
                device.SetRadioState(true, mode);
            }
            Assert.True(device.GetNetworkStatus(ref error).hasService);
        }

        [Fact]
        public void ManualSelectionRoamsOnThePartnerAndAutomaticReturnsHome()
        {
            IDevice device = ModemHelper.OpenDevice();
            NetworkSelection selection = ScanNetworks(device);
            Assert.True(ModemHelper.WaitFor(() => !selection.IsUpdatingNetworkList));
            NetworkDataObject partner = selection.NetworkList.First(n => n.Availability == WMMessage.Instance().PLMNAvabilityAvailable);
            NetworkDataObject barred = selection.NetworkList.First(n => n.Availability == WMMessage.Instance().PLMNAvabilityForbidden);
            int error = 0;
            try
            {
                // As NetworkSelection.SetManualPlmnSelection sends the chosen network.
                Assert.NotEqual(0, device.SetPLMNSelectionMode(1, new PLMNData { networkCode = barred.NetworkCode, rat = barred.RAT }));
                Assert.Equal(0, device.SetPLMNSelectionMode(1, new PLMNData { networkCode = partner.NetworkCode, rat = partner.RAT }));

                Assert.True(ModemHelper.WaitFor(() => !selection.IsAutomaticSelected));
                NetworkStatus status = device.GetNetworkStatus(ref error);
                Assert.Equal(RegistrationType.Roaming, status.registration);
                Assert.Equal(partner.Name, device.GetOperatorDisplayString(ref error));
            }
            finally
            {
                device.SetPLMNSelectionMode(0, new PLMNData());
            }
            Assert.True(ModemHelper.WaitFor(() => selection.IsAutomaticSelected));
            Assert.Equal(RegistrationType.DeviceRegisterHome, device.GetNetworkStatus(ref error).registration);
        }

        [Fact]
        public void MessageToOwnNumberIsSentReportedAndReceived()
        {
            IDevice device = ModemHelper.OpenDevice();
            int error = 0;
            string ownNumber = device.GetMSISDN(ref error);
            int simMessages = device.GetSMSStorageStatus(ref error).nbrOfSMSOnSIM;

            SMSObject sms = new SMSObject();
            sms.Text = "Are you there?";
            sms.IsDeliveryReportRequested = true;
            SMSReciverObject receiver = new SMSReciverObject { PhoneNumber = ownNumber, SMSStatus = SMSStatus.OutboxSendPending };
            sms.Recivers.TheRecivers.Add(receiver);
            SMSList list = new SMSList(new List<SMSObject>());
            bool hasSendReturned = false;
            bool? wasSentAfterReturn = null;
            SMSObject received = null;

            // As SMSManager's handlers: the sent message is found by its delivery reference, the
            // report by the message reference, and a received message is taken off the SIM.
            device.RegisterCallback(EventType.SMSSent, new SMSSentEventhandler((sender, e) =>
            {
                SMSReciverObject sent = list.SMSs.SelectMany(s => s.Recivers.TheRecivers).FirstOrDefault(r => r.DeliveryReference == e.DeliveryReference);
                if (sent != null)
                {
                    wasSentAfterReturn = hasSendReturned;
                    sent.MessageReference = e.MessageReference;
                    sent.SMSStatus = e.ErrorCode == 0 ? SMSStatus.Sent : sent.SMSStatus;
                }
            }));
            device.RegisterCallback(EventType.SMSReceivedDeliveryReport, new SMSRecivedDeliveryReportEventhandler((sender, e) =>
            {
                SMSObject reported = list.Find(e.MessageReference);
                if (reported != null)
                {
                    reported.Recivers.TheRecivers.Single(r => r.MessageReference == e.MessageReference).DeliveryReport = new DeliveryReportObject { TimeStamp = e.TimeStamp };
                }
            }));
            device.RegisterCallback(EventType.SMSReceived, new SMSRecivedEventhandler((sender, e) =>
            {
                SMSObject incoming = new SMSObject(e.SMS);
                int deleteError = 0;
                device.DeleteSMS(incoming.SIMIndex, ref deleteError);
                received = incoming;
            }));
            device.StartNotify(EventType.SMSSent);
            device.StartNotify(EventType.SMSReceivedDeliveryReport);
            device.StartNotify(EventType.SMSReceived);

            // As SMSManager.SendSMS sends to each receiver, shows and saves the message (the pause
            // here), and only then lists it.
            SMSContent content = sms.SMSContent;
            content.phoneNumber = receiver.PhoneNumber;
            receiver.DeliveryReference = device.SendSMS(content, ref error);
            Thread.Sleep(100);
            list.AddSMS(sms);
            hasSendReturned = true;

            Assert.True(ModemHelper.WaitFor(() => received != null && receiver.DeliveryReport != null));
            Assert.True(wasSentAfterReturn);
            Assert.Equal(SMSStatus.Sent, receiver.SMSStatus);
            Assert.Equal("Are you there?", received.Text);
            Assert.Equal(ownNumber, received.SMSContent.phoneNumber);
            Assert.True(received.SIMIndex > 0);
            Assert.Equal(simMessages, device.GetSMSStorageStatus(ref error).nbrOfSMSOnSIM);
        }

        [Fact]
        public void MessageKeptOnTheSimIsFoundAgainBySimSync()
        {
            IDevice device = ModemHelper.OpenDevice();
            int error = 0;
            int simMessages = device.GetSMSStorageStatus(ref error).nbrOfSMSOnSIM;
            SMSObject sms = new SMSObject();
            sms.Text = "Keep me";
            // As SMSManager.ToggleSimStoredClick keeps a message on the SIM.
            sms.SIMIndex = device.SaveSMS(sms.SMSContent, ref error);
            sms.IsSMSSavedOnSIM = error == 0;
            try
            {
                Assert.True(sms.IsSMSSavedOnSIM);
                Assert.Equal(simMessages + 1, device.GetSMSStorageStatus(ref error).nbrOfSMSOnSIM);
                // As SMSManager.syncSimSMSStorageWithDiskStorage matches the SIM list.
                SMSList list = new SMSList(new List<SMSObject> { new SMSObject(), sms });
                string imsi = device.GetIMSI(ref error);
                SMSContent onSim = device.GetSMSList(ref error).Single(c => c.text == "Keep me");
                Assert.True(onSim.isOnSIM);
                Assert.Same(sms, list.Find(imsi, onSim));
            }
            finally
            {
                device.DeleteSMS(sms.SIMIndex, ref error);
            }
            Assert.Equal(0, error);
            Assert.Equal(simMessages, device.GetSMSStorageStatus(ref error).nbrOfSMSOnSIM);
        }
    }
}
