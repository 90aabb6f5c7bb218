using System;
using System.Threading;
using Calvalin.SOLDAFEN;
using Logic.Lang;
using Logic.Objects;
using Xunit;

// The tests of this assembly share the one simulated modem of the process, and some of them
// change its radio, profiles or connection, so they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logic.Tests
{
    /// <summary>
    /// The radio settings of the settings dialog and the tray menu, from the
    /// ConnectionConfiguration WMManager builds in Connection.Initialize to the simulated modem.
    /// </summary>
    public class WmRadioTests
    {
        [Fact]
        public void AppliedRadioSettingsReachTheDeviceAndBecomeTheBaseline()
        {
            IDevice device = ModemHelper.OpenDevice();
            ConnectionConfiguration config = new ConnectionConfiguration(WMMessage.Instance(), device);
            config.GetModuleRadioConfig();
            Assert.False(config.HasRadioChanged);
            Assert.False(config.IsRadioNotDefault);
            RadioMode mode = config.RAT;
            int error = 0;
            try
            {
                // As the radio tab's check box and network type list, then Apply.
                config.IsRadioOnAtStartup = false;
                config.RAT = RadioMode.Radio2GOnly;
                Assert.True(config.HasRadioChanged);
                config.ApplyRadioConfig();

                Assert.True(ModemHelper.WaitFor(() => device.GetRadioMode(ref error) == RadioMode.Radio2GOnly && !config.HasRadioChanged));
                Assert.False(device.GetAutoRadioState(ref error));
                Assert.True(device.GetRadioState(ref error));
                Assert.True(config.IsRatRecentlyChanged);
                Assert.True(config.IsRadioNotDefault);
            }
            finally
            {
                config.IsRadioOnAtStartup = true;
                config.RAT = mode;
                config.ApplyRadioConfig();
            }
            Assert.True(ModemHelper.WaitFor(() => device.GetRadioMode(ref error) == mode && device.GetAutoRadioState(ref error) && !config.IsApplyingRadioConfig));
        }

        [Fact]
        public void RadioSwitchedOffFromTheTrayIsReadBackOff()
        {
            IDevice device = ModemHelper.OpenDevice();
            ConnectionConfiguration config = new ConnectionConfiguration(WMMessage.Instance(), device);
            config.GetModuleRadioConfig();
            int error = 0;
            try
            {
                // As Window1.radioMenuItem_Click.
                config.IsRadioStateOn = false;
                config.ApplyRadioConfig();
                Assert.True(ModemHelper.WaitFor(() => !device.GetRadioState(ref error) && !config.HasRadioChanged));

                // The settings dialog reads the module again when it is opened.
                ConnectionConfiguration reopened = new ConnectionConfiguration(WMMessage.Instance(), device);
                reopened.GetModuleRadioConfig();
                Assert.False(reopened.IsRadioStateOn);
                Assert.True(reopened.IsRadioNotDefault);
            }
            finally
            {
                config.IsRadioStateOn = true;
                config.ApplyRadioConfig();
            }
            Assert.True(ModemHelper.WaitFor(() => device.GetRadioState(ref error) && device.GetNetworkStatus(ref error).hasService));
        }
    }
}
