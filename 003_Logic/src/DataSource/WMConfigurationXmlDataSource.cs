using System;
using System.IO;
using System.Xml.Linq;
using Logic.Common;
using Logic.Enums;
using Calvalin.SOLDAFEN.Debug;

namespace Logic.DataSource
{
    public class WMConfigurationXmlDataSource
    {
        #region Private variables

        /// <summary>
        /// The path is fixed once, when the class is first used, from
        /// GlobalProperties.UserDataPath, so a later change to that property is not picked up.
        /// </summary>
        private static string CONFIG_FILE_NAME = GlobalProperties.UserDataPath + "WMConfiguration.xml";
        private const string CONFIG_XML_ROOT_NAME = "WMConfiguration";
        private const string CONFIG_XML_POST_NAME = "Configuration";
        private const string CONFIG_XML_LASTMCCANDMNC = "LastMNCAndMCC";
        private const string CONFIG_XML_LANGUAGE = "Language";

        #endregion Private variables

        #region Public methods

        /// <summary>
        /// Only the missing-file case is handled here. The static methods repeat this check, so
        /// they also work without an instance.
        /// </summary>
        public WMConfigurationXmlDataSource()
        {
            // Ensure that file exist
            if (!File.Exists(CONFIG_FILE_NAME))
            {
                // Create new
                XElement newConfiguration =
                    new XElement(CONFIG_XML_ROOT_NAME,
                        new XElement(CONFIG_XML_POST_NAME)
                    );
                newConfiguration.Save(CONFIG_FILE_NAME);
            }
        }

        public static string GetLastMccAndMnc()
        {
            XElement configurationXml = GetWmSettingsXml();

            // Element(CONFIG_XML_POST_NAME) returns null when a well-formed file lacks that child,
            // and the chained call then throws. Only missing or unparsable files are repaired.
            XElement lastMccAndMncElement = configurationXml.Element(CONFIG_XML_POST_NAME).Element(CONFIG_XML_LASTMCCANDMNC);
            if (lastMccAndMncElement == null)
            {
                // A missing element yields an empty string, not null, so callers cannot tell an
                // unset value from an empty one.
                return "";
            }
            else
            {
                return lastMccAndMncElement.Value;
            }
        }

        public static void SetLastMccAndMnc(string mccAndmnc)
        {
            XElement configurationXml = GetWmSettingsXml();
            XElement lastMccAndMncElement = configurationXml.Element(CONFIG_XML_POST_NAME).Element(CONFIG_XML_LASTMCCANDMNC);
            if (lastMccAndMncElement == null)
            {
                configurationXml.Element(CONFIG_XML_POST_NAME).Add(new XElement(CONFIG_XML_LASTMCCANDMNC, mccAndmnc));
            }
            else
            {
                lastMccAndMncElement.Value = mccAndmnc;
            }
            // Every setter rewrites the whole file. Concurrent writers can overwrite each other's
            // changes.
            configurationXml.Save(CONFIG_FILE_NAME);
        }

        public static SupportedLanguages GetLanguage()
        {
            XElement configurationXml = GetWmSettingsXml();
            XElement languageElement = configurationXml.Element(CONFIG_XML_POST_NAME).Element(CONFIG_XML_LANGUAGE);
            if (languageElement == null)
            {
                return SupportedLanguages.LangNone;
            }
            else
            {
                // The stored text must be an integer. Any other text makes int.Parse throw, and
                // GetWmSettingsXml does not catch that. The number is cast to the enum without a
                // range check.
                return (SupportedLanguages)int.Parse(languageElement.Value);
            }
        }

        public static void SetLanguage(SupportedLanguages lang)
        {
            XElement configurationXml = GetWmSettingsXml();
            // The second load replaces the document from the line above, so the missing-file and
            // damaged-file recovery in GetWmSettingsXml does not protect this read.
            configurationXml = XElement.Load(CONFIG_FILE_NAME);
            XElement languageElement = configurationXml.Element(CONFIG_XML_POST_NAME).Element(CONFIG_XML_LANGUAGE);
            if (languageElement == null)
            {
                configurationXml.Element(CONFIG_XML_POST_NAME).Add(new XElement(CONFIG_XML_LANGUAGE, ((int)lang).ToString()));
            }
            else
            {
                languageElement.Value = ((int)lang).ToString();
            }
            configurationXml.Save(CONFIG_FILE_NAME);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Get the configuration XML.
        /// </summary>
        private static XElement GetWmSettingsXml()
        {
            if (!File.Exists(CONFIG_FILE_NAME))
            {
                // Create file
                CreateDefaultWmXml();
            }

            XElement xXmlDoc = null;

            // If more than one user tries to open the file at the same time,
            // a second try will be made, if it fails, we will end up here again.
            while (xXmlDoc == null)
            {
                try
                {
                    // A load that fails for a reason other than file access rewrites the file with
                    // defaults, so any stored operator code and language are lost and the next pass
                    // loads the empty layout. If the file stays locked or the rewrite itself keeps
                    // failing, this loop never ends.
                    xXmlDoc = XElement.Load(CONFIG_FILE_NAME);
                }
                catch (IOException) when (File.Exists(CONFIG_FILE_NAME))
                {
                    // The file is held by another user; try again without touching it.
                }
                catch (Exception ex)
                {
                    SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.Major, Calvalin.SOLDAFEN.Debug.Block.BLO_ProfileManager, "ProfileManager.GetProfileSettingsXml", "The xml file was corruped: " + ex.Message + " A new file with default settings is created");
                    CreateDefaultWmXml();
                }
            }

            return xXmlDoc;
        }

        /// <summary>
        /// Creates a default configuration XML
        /// </summary>
        private static void CreateDefaultWmXml()
        {
            XElement newConfiguration =
                new XElement(CONFIG_XML_ROOT_NAME,
                        new XElement(CONFIG_XML_POST_NAME)
                    );
            newConfiguration.Save(CONFIG_FILE_NAME);
        }

        #endregion Private methods
    }
}
