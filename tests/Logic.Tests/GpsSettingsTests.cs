/*
 * Integration tests drive GpsConfigObject and SuplConfig against a real modem from
 * ModemHelper.OpenDevice and the real configuration file under the user data path. The constructor
 * saves the file's bytes and the device's SUPL and auto-sensing configs, and Dispose writes them
 * back. xUnit builds a fresh instance for each test, so every test may overwrite both. Most tests
 * build a configuration with InitConfiguration, which writes a known saved file first, then set
 * properties and run a named command through Execute. Results are checked in up to three places:
 * the object, the file read back by a new GpsConfigurationXmlDataSource, and the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Calvalin.SOLDAFEN;
using Logic.Common;
using Logic.DataSource;
using Logic.Enums;
using Logic.Objects;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// GPS jobs "choose mode", "choose fix interval", "start-up options" and "assisted settings":
    /// GpsConfigObject and SuplConfig as GPSManager joins them, the saved file and the modem. Each
    /// test puts back the user's GpsConfiguration.xml and the modem's GPS configs.
    /// </summary>
    public class GpsSettingsTests : IDisposable
    {
        /// <summary>
        /// The tests assume GpsConfigurationXmlDataSource uses this path:
        /// UnreadableConfigurationFileIsNotTaken writes raw XML here and expects the data source to
        /// read it.
        /// </summary>
        private static readonly string m_file = GlobalProperties.UserDataPath + "GpsConfiguration.xml";
        /// <summary>
        /// Null when no file existed before the test, so Dispose deletes whatever the test created
        /// instead of restoring bytes.
        /// </summary>
        private readonly byte[] m_savedFile;
        private readonly IDevice m_device;
        private readonly GpsSuplConfig m_savedSuplConfig;
        private readonly GpsAutoSensingConfig m_savedAutoSensingConfig;

        public GpsSettingsTests()
        {
            // Taken before any test code runs, so it holds the user's file and not one written by
            // a test.
            m_savedFile = File.Exists(m_file) ? File.ReadAllBytes(m_file) : null;
            m_device = ModemHelper.OpenDevice();
            int error = 0;
            // The error codes are not checked; whatever structs come back are written back
            // unchanged in Dispose.
            m_savedSuplConfig = m_device.GetGpsSuplConfig(ref error);
            m_savedAutoSensingConfig = m_device.GetGpsAutoSensingConfig(out error);
        }

        public void Dispose()
        {
            m_device.SetGpsSuplConfig(m_savedSuplConfig);
            m_device.SetGpsAutoSensingConfig(m_savedAutoSensingConfig);
            // With no saved bytes, the file a test created is removed so the user's state stays
            // file-less.
            if (m_savedFile != null)
            {
                File.WriteAllBytes(m_file, m_savedFile);
            }
            else
            {
                // File.Delete does not throw when the file is missing, so a test that never wrote
                // the file still disposes cleanly.
                File.Delete(m_file);
            }
        }

        /// <summary>
        /// The configuration as GPSManager.initState builds it: saved file, device support, Init.
        /// GPSManager's constructor loads the WPF customization, so the manager is taken without it;
        /// the configuration reads only its GpsSupport, and keeps the dispatcher unused.
        /// </summary>
        private GpsConfigObject InitConfiguration(GpsSupport support, GPSMode savedMode, int savedInterval)
        {
            // Init reads this file, so writing it first makes the starting mode and interval known
            // instead of the user's. The last flag is the accepted licence, as
            // ConfigurationFileKeepsTheAcceptedLicense shows; false here means a licence not yet
            // accepted.
            new GpsConfigurationXmlDataSource().WriteConfiguration(savedMode, savedInterval, false, false);
            // No constructor runs, so every field is left at its default; only GpsSupport is set
            // below.
            GPSManager manager = (GPSManager)FormatterServices.GetUninitializedObject(typeof(GPSManager));
            manager.GpsSupport = support;
            GpsConfigObject configuration = new GpsConfigObject();
            // The SuplConfig is built around the same configuration object it is passed into.
            configuration.Init(m_device, null, manager, new SuplConfig(configuration));
            return configuration;
        }

        private static GpsSupport Support(bool supl, bool lto, bool singleShot)
        {
            // Standalone support is always on; only the three assisted features vary, in the order
            // supl, lto, singleShot.
            return new GpsSupport { standAlone = true, supl = supl, lto = lto, singleShot = singleShot };
        }

        [Fact]
        public void ConfigurationFileKeepsTheAcceptedLicense()
        {
            GpsConfigurationXmlDataSource dataSource = new GpsConfigurationXmlDataSource();

            // Only the last argument is true, and it must survive a write and a read.
            dataSource.WriteConfiguration(GPSMode.GPS_MODE_STANDALONE, 1, false, true);

            Assert.True(dataSource.ReadConfiguration().HasAcceptedLicense);
        }

        [Fact]
        public void UnreadableConfigurationFileIsNotTaken()
        {
            GpsConfigurationXmlDataSource dataSource = new GpsConfigurationXmlDataSource();

            // A fix interval that is not a number makes ReadConfiguration return null instead of
            // throwing.
            File.WriteAllText(m_file, "<GpsConfiguration><Configuration><GpsFixInterval>ten</GpsFixInterval></Configuration></GpsConfiguration>");
            Assert.Null(dataSource.ReadConfiguration());

            File.WriteAllText(m_file, "<GpsConfiguration><Configuration/><Configuration/></GpsConfiguration>");
            // Two Configuration elements make the write fail. Assert.Throws matches the exact
            // type, so a derived exception would fail this test.
            Assert.Throws<SystemException>(() => dataSource.WriteConfiguration(GPSMode.GPS_MODE_STANDALONE, 1, false, false));
        }

        /// <summary>
        /// First start: the new configuration file holds no mode, so the mode is standalone and LTO
        /// reaches the device only after its licence was accepted.
        /// </summary>
        [Fact]
        public void NewConfigurationFileStartsStandaloneBeforeLtoLicence()
        {
            // With no file, Init must create a new one and start from it.
            File.Delete(m_file);
            GPSManager manager = (GPSManager)FormatterServices.GetUninitializedObject(typeof(GPSManager));
            // LTO is the only assisted feature, so MSB is the only assisted mode open, and it
            // waits for the licence.
            manager.GpsSupport = Support(false, true, false);
            GpsConfigObject configuration = new GpsConfigObject();
            configuration.Init(m_device, null, manager, new SuplConfig(configuration));

            int error = 0;
            Assert.Equal(GPSMode.GPS_MODE_STANDALONE, configuration.SelectedGpsMode);
            Assert.False(configuration.HasAcceptedLicense);
            // The device was told standalone as well, because the licence in the new file is not
            // accepted.
            Assert.Equal(GPSMode.GPS_MODE_STANDALONE, m_device.GetGpsAutoSensingConfig(out error).gpsMode);
        }

        [Fact]
        public void AppliedAssistedModeReachesFileAndDevice()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);

            configuration.IsStandaloneSelected = false;
            // The command is found by its name string; the name must match what GpsConfigObject
            // registers.
            configuration.Execute("ApplyMode");

            int error = 0;
            Assert.Equal(GPSMode.GPS_MODE_MSA, new GpsConfigurationXmlDataSource().ReadConfiguration().SelectedGpsMode);
            Assert.True(m_device.GetGpsSuplConfig(ref error).enableSupl);
            Assert.Equal(GPSMode.GPS_MODE_MSA, m_device.GetGpsAutoSensingConfig(out error).gpsMode);
            // After applying, the mode tab counts as unchanged.
            Assert.False(configuration.HasModeTabChanged);
        }

        [Theory]
        [InlineData(true, false, false, GPSMode.GPS_MODE_MSA)]
        [InlineData(false, true, false, GPSMode.GPS_MODE_MSB)]
        [InlineData(true, true, false, GPSMode.GPS_MODE_MSB)]
        [InlineData(true, true, true, GPSMode.GPS_MODE_MSA)]
        public void AssistedChoiceGivesModeTheDeviceSupports(bool supl, bool lto, bool suplChosen, GPSMode expected)
        {
            GpsConfigObject configuration = InitConfiguration(Support(supl, lto, false), GPSMode.GPS_MODE_STANDALONE, 1);

            // IsSuplSelected is set before standalone is left, so the assisted mode is derived
            // with the SUPL choice already known.
            configuration.IsSuplSelected = suplChosen;
            // Traced from the cases: SUPL only gives MSA; LTO only gives MSB; with both, MSB
            // unless SUPL was chosen, which gives MSA.
            configuration.IsStandaloneSelected = false;

            Assert.Equal(expected, configuration.SelectedGpsMode);
        }

        [Fact]
        public void AppliedFixIntervalReachesFileAndDevice()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);

            // Choosing in the GUI only marks a change; GpsFixInterval stays 1 until
            // ApplyFixInterval runs.
            configuration.GuiFixInterval = GpsIntervalState.FixInterval20;
            Assert.True(configuration.HasGuiFixIntervalChanged);
            configuration.Execute("ApplyFixInterval");

            int error = 0;
            Assert.Equal(20, configuration.GpsFixInterval);
            Assert.Equal(20, new GpsConfigurationXmlDataSource().ReadConfiguration().GpsFixInterval);
            // The device field is spelled fixInterrval, as the struct declares it.
            Assert.Equal(20, m_device.GetGpsAutoSensingConfig(out error).fixInterrval);
            Assert.False(configuration.HasGuiFixIntervalChanged);
        }

        [Fact]
        public void SuplModeHasNoOneSecondInterval()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);
            // In standalone, the one-second interval is offered.
            Assert.Contains(GpsIntervalState.FixInterval1, configuration.Intervals.Values);

            configuration.IsStandaloneSelected = false;

            // The saved interval 1 is raised to the next offered value, 2, at once, and the
            // object's interval follows before any apply.
            Assert.Equal(GpsIntervalState.FixInterval2, configuration.GuiFixInterval);
            Assert.Equal(2, configuration.GpsFixInterval);
            Assert.DoesNotContain(GpsIntervalState.FixInterval1, configuration.Intervals.Values);
        }

        /// <summary>
        /// Choosing assisted (MSA) raises the interval 1 to 2; cancelling the assisted settings, or
        /// leaving the settings tab, gives back the applied 1 that the file and device still hold.
        /// </summary>
        [Fact]
        public void CancelledAssistedModeKeepsTheAppliedFixInterval()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);

            configuration.IsStandaloneSelected = false;
            // Only the pop-up settings are rejected here; the interval must still fall back to the
            // applied 1.
            configuration.RejectPopUpSettings();
            Assert.Equal(GpsIntervalState.FixInterval1, configuration.GuiFixInterval);
            Assert.Equal(1, configuration.GpsFixInterval);
            Assert.False(configuration.HasGuiFixIntervalChanged);

            configuration.IsStandaloneSelected = false;
            // A second assisted choice raises the interval again, then RejectAllChanges must undo
            // it too.
            configuration.RejectAllChanges();
            Assert.Equal(GpsIntervalState.FixInterval1, configuration.GuiFixInterval);
            Assert.Equal(1, configuration.GpsFixInterval);
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 1)]
        public void SingleShotIsOfferedOnlyWhenSupported(bool singleShot, int expectedInterval)
        {
            // The saved interval 0 is kept only when single shot is supported; without it the
            // interval becomes 1 and Init writes that 1 back to the file.
            GpsConfigObject configuration = InitConfiguration(Support(false, false, singleShot), GPSMode.GPS_MODE_STANDALONE, 0);

            Assert.Equal(singleShot, configuration.Intervals.ContainsValue(GpsIntervalState.SingelShot));
            Assert.Equal(expectedInterval, configuration.GpsFixInterval);
            Assert.Equal(expectedInterval, new GpsConfigurationXmlDataSource().ReadConfiguration().GpsFixInterval);
        }

        [Fact]
        public void AppliedStartUpOptionsReachFileAndDevice()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);

            configuration.StartGpsAtStartup = true;
            // Two start-up options are changed together, and one apply must send the first to the
            // file and the second to the device.
            configuration.IsAutoSensingEnabled = true;
            Assert.True(configuration.HasStartUpTabChanged);
            configuration.Execute("ApplyStartUp");

            int error = 0;
            Assert.True(new GpsConfigurationXmlDataSource().ReadConfiguration().StartGpsAtStartup);
            Assert.True(m_device.GetGpsAutoSensingConfig(out error).isAutoSensingEnabled);
            Assert.False(configuration.HasStartUpTabChanged);
        }

        /// <summary>
        /// Assisted settings after a restart: the device's SUPL config, read as GPSManager.initState
        /// reads it, gives "Automatic SLP address" back when its SLP address is empty.
        /// </summary>
        [Fact]
        public void AssistedSettingsReadAutomaticSlpAddressBackFromDevice()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);
            // An empty SLP address on the device is what the assisted settings must read back as
            // automatic.
            m_device.SetGpsSuplConfig(new GpsSuplConfig { enableSupl = true, slpAddress = string.Empty, apn = "internet" });
            // A separate SuplConfig reads the device struct, as after a restart, not the one Init
            // built.
            SuplConfig suplConfig = new SuplConfig(configuration);

            int error = 0;
            suplConfig.SetGpsSuplConfigStruct(m_device.GetGpsSuplConfig(ref error));

            Assert.True(suplConfig.IsSlpAddressAutoConfig);
        }

        [Fact]
        public void CancelledSuplEditGetsBackTheDeviceSettings()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);
            SuplConfig suplConfig = new SuplConfig(configuration);
            suplConfig.SetGpsSuplConfigStruct(new GpsSuplConfig
            {
                enableSupl = true, slpAddress = "slp.example.net", apn = "internet",
                userName = string.Empty, password = string.Empty, authenticationProtocols = "00001"
            });

            // BeginEdit saves the current values; CancelEdit below restores them.
            suplConfig.BeginEdit();
            suplConfig.SLPAddress = "other.example.net";
            suplConfig.AuthNone = false;
            suplConfig.AuthMsCHAPv2 = true;
            Assert.True(suplConfig.HasChanged);
            // Clearing AuthNone and setting AuthMsCHAPv2 moves the one set flag from the last
            // position of the protocol string to the first.
            Assert.Equal("10000", suplConfig.GetGpsSuplConfigStruct().authenticationProtocols);
            suplConfig.CancelEdit();

            Assert.Equal("slp.example.net", suplConfig.SLPAddress);
            Assert.Equal("00001", suplConfig.GetGpsSuplConfigStruct().authenticationProtocols);
            // After the cancel, both the SLP address and the protocol string are back and nothing
            // counts as changed.
            Assert.False(suplConfig.HasChanged);
        }

        [Fact]
        public void ChangesAreRaisedUnderNamesThatExist()
        {
            GpsConfigObject configuration = InitConfiguration(Support(true, false, false), GPSMode.GPS_MODE_STANDALONE, 1);
            SuplConfig suplConfig = new SuplConfig(configuration);
            // Every string field is given a value, so the later edits start from empty strings.
            suplConfig.SetGpsSuplConfigStruct(new GpsSuplConfig { slpAddress = string.Empty, userName = string.Empty, password = string.Empty, apn = string.Empty });
            List<string> raised = new List<string>();
            // Names raised by both objects go into one list, in the order raised.
            configuration.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            suplConfig.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            configuration.IsStandaloneSelected = false;
            configuration.IsSuplSelected = true;
            suplConfig.SLPAddress = "slp.example.net";
            suplConfig.AuthPAP = true;

            // The public property names of both types; Except leaves every raised name that
            // matches no property, so the list must be empty.
            IEnumerable<string> names = typeof(GpsConfigObject).GetProperties().Concat(typeof(SuplConfig).GetProperties()).Select(p => p.Name);
            Assert.Empty(raised.Except(names));
            // Leaving standalone also raises the pop-up and fix-interval change flags, since the
            // interval rises from 1 to 2.
            Assert.Contains("HasPopUpChanged", raised);
            Assert.Contains("HasGuiFixIntervalChanged", raised);
        }
    }
}
