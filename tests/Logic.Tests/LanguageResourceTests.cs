using System.IO;
using System.Xml.Linq;
using Logic.Lang;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// Embedded resources of Logic that the programs read at start: the language texts, through
    /// SmsMessage, and the built-in customization. Customization holds WPF types and does not load
    /// under Mono, so its file is read as Customization.UpdateCustomization reads it.
    /// </summary>
    public class LanguageResourceTests
    {
        [Fact]
        public void SmsMessageReadsItsText()
        {
            Assert.Equal("SMS Utility", SmsMessage.Instance().ApplicationTitle);
        }

        [Fact]
        public void BuiltInCustomizationLoads()
        {
            using (Stream stream = typeof(Message).Assembly.GetManifestResourceStream(Logic.Customization.Customization.GENERIC_CUST_XML_PATH))
            {
                Assert.NotNull(stream);
                XElement root = XElement.Load(new StreamReader(stream));
                // UpdateCustomization parses each flag with Boolean.Parse, which stops the start on
                // a malformed value.
                bool.Parse(root.Element("RunInSingleAppMode").Value);
            }
        }
    }
}
