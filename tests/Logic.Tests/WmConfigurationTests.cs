/*
 * Tests of the WMConfiguration.xml store through WMConfigurationXmlDataSource, writing the last
 * operator code and the chosen language. The constructor and Dispose save and put back the user's
 * file around each test.
 */
using System;
using System.IO;
using Logic.Common;
using Logic.DataSource;
using Logic.Enums;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// WMConfiguration.xml: the operator of the last SIM (a new one brings its automatic
    /// profiles) and the language chosen in the settings, both kept for the next start.
    /// </summary>
    public class WmConfigurationTests : IDisposable
    {
        private static readonly string ConfigPath = GlobalProperties.UserDataPath + "WMConfiguration.xml";
        private readonly string m_savedFile;

        public WmConfigurationTests()
        {
            // Null means there was no file, and Dispose then deletes whatever the test wrote.
            m_savedFile = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;
        }

        public void Dispose()
        {
            if (m_savedFile != null)
            {
                File.WriteAllText(ConfigPath, m_savedFile);
            }
            else
            {
                File.Delete(ConfigPath);
            }
        }

        [Fact]
        public void LastOperatorIsKeptBesideTheLanguage()
        {
            WMConfigurationXmlDataSource.SetLanguage(SupportedLanguages.English);
            WMConfigurationXmlDataSource.SetLastMccAndMnc("24001");
            // A second operator code replaces the first, so only the latest is kept.
            WMConfigurationXmlDataSource.SetLastMccAndMnc("310030");

            Assert.Equal("310030", WMConfigurationXmlDataSource.GetLastMccAndMnc());
            // Writing the operator must not lose the language set before it.
            Assert.Equal(SupportedLanguages.English, WMConfigurationXmlDataSource.GetLanguage());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<WMConfiguration><Configur")]
        public void MissingOrDamagedFileMeansNoOperatorAndNoLanguageYet(string content)
        {
            if (content == null)
            {
                File.Delete(ConfigPath);
            }
            else
            {
                // A cut-off document that cannot be parsed must read as no values rather than
                // throw.
                File.WriteAllText(ConfigPath, content);
            }

            Assert.Equal(string.Empty, WMConfigurationXmlDataSource.GetLastMccAndMnc());
            Assert.Equal(SupportedLanguages.LangNone, WMConfigurationXmlDataSource.GetLanguage());
        }
    }
}
