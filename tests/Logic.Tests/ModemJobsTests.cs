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
            // WMManager hands the scan result to NetworkSelection.
            device.RegisterCallback(EventType.PLMNsIdentified, new PLMNsIdentifiedEventhandler((sender, e) => selection.OnPLMNsIdentifiedEvent(e)));
            device.StartNotify(EventType.PLMNsIdentified);
            int error = 0;
            selection.CurrentPlmnNetworkCode = device.GetNetworkStatus(ref error).networkCode;
            selection.UpdateNetworkList();
            return selection;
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
                // As SMSManager.syncSimSMSStorageWithDiskStorage matches the SIM list.
                SMSList list = new SMSList(new List<SMSObject> { new SMSObject(), sms });
                string imsi = device.GetIMSI(ref error);
                SMSContent onSim = device.GetSMSList(ref error).Single(c => c.text == "Keep me");
                Assert.Same(sms, list.Find(imsi, onSim));
            }
            finally
            {
                device.DeleteSMS(sms.SIMIndex, ref error);
            }
        }
    }
}
