using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Calvalin.SOLDAFEN;
using Logic.Common;
using Logic.DataSource;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// SMS job "settings": the settings file as SMSConfigObject applies to it. Reading it back
    /// needs SMSManager (the MaxConcatenated setter asks it), which does not load here, so the file
    /// is read as XML. The user's SmsConfiguration.xml is put back.
    /// </summary>
    public class SmsSettingsTests
    {
        [Fact]
        public void SettingsFileStartsAtTheDefaultsAndKeepsWhatIsApplied()
        {
            string file = GlobalProperties.UserDataPath + "SmsConfiguration.xml";
            byte[] saved = File.Exists(file) ? File.ReadAllBytes(file) : null;
            File.Delete(file);
            try
            {
                SmsConfigurationXmlDataSource store = new SmsConfigurationXmlDataSource();
                XElement config = XElement.Load(file).Element("Configuration");
                // What SMSConfigObject's defaults are, so a new install shows its settings as default.
                Assert.Equal(((int)SMSValidityPeriod.One_week).ToString(), config.Element("ValidityPeriod").Value);
                Assert.Equal(((int)SMSConnectionType.CircuitSwitchedAuto).ToString(), config.Element("ConnectionType").Value);

                // As SMSConfigObject.AcceptSendTabSettings and the others write their snapshot.
                store.WriteConfiguration(new Dictionary<string, object>
                {
                    { "ServiceCenter", "+46705008999" }, { "ValidityPeriod", SMSValidityPeriod.One_day }, { "DeliveryReport", true },
                    { "RequestReply", false }, { "ConnectionType", SMSConnectionType.PacketSwitched }, { "MaxConcatenated", 3 },
                    { "AutoRetrySending", true }, { "ShowClassZeroSMS", false }, { "IncludeSMSBodyInReply", true },
                    { "PlaySoundOnNewSMS", false }, { "ShowAnimationOnNewSMS", true }, { "UseSIMServiceCenterNumber", false },
                    { "UseCustomDataPath", true }, { "SmsDataPath", "/data/sms/" }, { "UseCustomSound", false },
                    { "NewSMSSoundPath", string.Empty }, { "Wm5SmsPhoneBookSync", true }, { "LongSmsSupportInitialized", false }
                });

                config = XElement.Load(file).Element("Configuration");
                Assert.Equal("+46705008999", config.Element("ServiceCenter").Value);
                Assert.Equal("86400", config.Element("ValidityPeriod").Value);
                Assert.Equal(((int)SMSConnectionType.PacketSwitched).ToString(), config.Element("ConnectionType").Value);
                Assert.Equal("3", config.Element("MaxConcatenated").Value);
                Assert.Equal(bool.TrueString, config.Element("DeliveryReport").Value);
                Assert.Equal(bool.FalseString, config.Element("UseSIMServiceCenterNumber").Value);
                Assert.Equal("/data/sms/", config.Element("SmsDataPath").Value);
            }
            finally
            {
                if (saved != null)
                {
                    File.WriteAllBytes(file, saved);
                }
                else
                {
                    File.Delete(file);
                }
            }
        }
    }
}
