using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Logic.Lang;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// Embedded resources of Logic: the language tables behind SmsMessage, WMMessage and
    /// GpsMessage, the built-in Customization.xml and the image strips. The message classes
    /// hold no WPF types, so they load under Mono; Customization and its subclasses do not
    /// (ImageSource, Brush), so their XML and images are checked as manifest resources.
    /// </summary>
    public class LanguageResourceTests
    {
        private const string NoMessage = "No Message";

        private static readonly Assembly LogicAssembly = typeof(Message).Assembly;

        /// <summary>
        /// Every text property a message class declares must come from its resource table: the
        /// same text as the neutral resource entry of the same name, never the placeholder.
        /// </summary>
        private static void AssertTextsFromResources(object message, string baseName)
        {
            ResourceManager resources = new ResourceManager(baseName, LogicAssembly);
            PropertyInfo[] properties = message.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.PropertyType == typeof(string))
                .ToArray();
            Assert.NotEmpty(properties);
            foreach (PropertyInfo property in properties)
            {
                string text = (string)property.GetValue(message, null);
                Assert.False(string.IsNullOrEmpty(text), property.Name + " has no text");
                Assert.NotEqual(NoMessage, text);
                Assert.Equal(resources.GetString(property.Name, CultureInfo.InvariantCulture), text);
            }
        }

        private static void AssertDistinct(params string[] texts)
        {
            Assert.Equal(texts.Length, texts.Distinct().Count());
        }

        [Fact]
        public void SmsMessageReadsItsResources()
        {
            SmsMessage message = SmsMessage.Instance();
            AssertTextsFromResources(message, "Logic.Lang.LanguageSMS.SMSLang");
            Assert.Equal("SMS Utility", message.ApplicationTitle);
            Assert.Equal("Cancel", message.Cancel);

            // Texts that key the sort, validity period and connection type dictionaries.
            AssertDistinct(message.SortDateAsc, message.SortDateDesc, message.SortNameAsc, message.SortNameDesc);
            AssertDistinct(message.ComboBoxValPerOneHour, message.ComboBoxValPerTwelveHours,
                message.ComboBoxValPerOneDay, message.ComboBoxValPerOneWeek, message.ComboBoxValPerNetworkMax);
            AssertDistinct(message.ComboBoxConnectionTypePSAuto, message.ComboBoxConnectionTypeCSAuto,
                message.ComboBoxConnectionTypePS, message.ComboBoxConnectionTypeCS);
        }

        [Fact]
        public void WMMessageReadsItsResources()
        {
            WMMessage message = WMMessage.Instance();
            AssertTextsFromResources(message, "Logic.Lang.LanguageWM.WMLang");
            Assert.Equal("Connected", message.ConnectionStatusConnected);
            Assert.Equal("Cancel", message.Cancel);
            Assert.EndsWith("WirelessManager.chm", message.HelpFileURL);
            Assert.EndsWith("GPSUtility.chm", message.GpsHelpFileURL);

            // Texts that key the radio access technology and authentication dictionaries.
            AssertDistinct(message.ConnectionConfigRatThreeGPrefered, message.ConnectionConfigRatThreeG,
                message.ConnectionConfigRatTwoG);
            AssertDistinct(message.ProfileAuthProtNone, message.ProfileAuthProtPAP, message.ProfileAuthProtCHAP,
                message.ProfileAuthProtMsCHAP, message.ProfileAuthProtMsCHAPv2);
        }

        [Fact]
        public void GpsMessageReadsItsResources()
        {
            GpsMessage message = GpsMessage.Instance();
            AssertTextsFromResources(message, "Logic.Lang.LanguageGPS.GPSLang");
            Assert.Equal("Start", message.BtnStart);

            // Com is also the serial port prefix (GPSManager.GPSCOMPort).
            Assert.Equal("COM", message.Com);
            // Texts that key the fix interval dictionary.
            AssertDistinct(message.FixInterval1, message.FixInterval2, message.FixInterval10,
                message.FixInterval20, message.FixInterval40, message.FixInterval60, message.SingleShot);
            // A SaveFileDialog filter: pairs of description and pattern.
            Assert.Equal(0, message.SaveNMEALogFilter.Split('|').Length % 2);
        }

        [Fact]
        public void CustomizationXmlIsEmbeddedAndParses()
        {
            using (Stream stream = LogicAssembly.GetManifestResourceStream("Logic.Customization.Customization.xml"))
            {
                Assert.NotNull(stream);
                XElement root = XElement.Load(new StreamReader(stream));
                Assert.Equal("Customization", root.Name.LocalName);

                // Values are read by property name from the root's children.
                Assert.Equal("true", root.Element("RunInSingleAppMode").Value);
                Assert.Equal("true", root.Element("GPSShowNoFixTimerPopUp").Value);
                Assert.Equal("Wireless Manager", root.Element("WMApplicationTitle").Value);
                Assert.Equal(12, int.Parse(root.Element("WMButtonTextFontSize").Value));

                // XAML values (brushes, font weights, styles, templates, grids) are XML text.
                List<XElement> xaml = root.Elements().Where(e => e.Value.StartsWith("<")).ToList();
                Assert.NotEmpty(xaml);
                foreach (XElement element in xaml)
                {
                    XElement.Parse(element.Value);
                }
            }
        }

        [Theory]
        [InlineData("Logic.Resources.mainIcons.png", 13)]
        [InlineData("Logic.Resources.trayIcon.png", 9)]
        public void ImageStripsAreEmbeddedWithWholeFrames(string name, int frames)
        {
            using (Stream stream = LogicAssembly.GetManifestResourceStream(name))
            {
                Assert.NotNull(stream);
                // PNG header: 8-byte signature, IHDR length and type, then big-endian width.
                byte[] header = new byte[24];
                Assert.Equal(24, stream.Read(header, 0, 24));
                int width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                Assert.True(width >= frames);
                Assert.Equal(0, width % frames);
            }
        }
    }
}
