using System;
using System.Collections.Generic;
using System.Linq;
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
        }

        [Fact]
        public void SelectionModeFollowsTheDevice()
        {
            IDevice device = ModemHelper.OpenDevice();
            NetworkSelection selection = ScanNetworks(device);
            Assert.True(ModemHelper.WaitFor(() => !selection.IsUpdatingNetworkList));
            NetworkDataObject partner = selection.NetworkList.First(n => n.Availability == WMMessage.Instance().PLMNAvabilityAvailable);
            try
            {
                // As NetworkSelection.SetManualPlmnSelection sends the chosen network.
                Assert.Equal(0, device.SetPLMNSelectionMode(1, new PLMNData { networkCode = partner.NetworkCode, rat = partner.RAT }));

                Assert.True(ModemHelper.WaitFor(() => !selection.IsAutomaticSelected));
            }
            finally
            {
                device.SetPLMNSelectionMode(0, new PLMNData());
            }
            Assert.True(ModemHelper.WaitFor(() => selection.IsAutomaticSelected));
        }

        [Fact]
        public void MessageKeptOnTheSimIsFoundAgainBySimSync()
        {
            IDevice device = ModemHelper.OpenDevice();
            int error = 0;
            SMSObject sms = new SMSObject();
            sms.Text = "Keep me";
            // As SMSManager.ToggleSimStoredClick keeps a message on the SIM.
            sms.SIMIndex = device.SaveSMS(sms.SMSContent, ref error);
            sms.IsSMSSavedOnSIM = error == 0;
            try
            {
                Assert.True(sms.IsSMSSavedOnSIM);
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
        }
    }
}
