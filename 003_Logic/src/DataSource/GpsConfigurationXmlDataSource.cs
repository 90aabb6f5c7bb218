/*
 * Keeps GPS settings in GpsConfiguration.xml under the user data path as a single Configuration
 * element with four child values: mode, fix interval, start-at-startup and licence acceptance.
 * Creating an instance makes sure the file exists. ReadConfiguration turns the element into a
 * GpsConfigData. WriteConfiguration loads the file, sets or adds each value and saves the whole
 * document.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calvalin.SOLDAFEN;
using Logic.Objects;

namespace Logic.DataSource
{
    public class GpsConfigurationXmlDataSource
    {
        #region fields
        /// <summary>
        /// Static and shared by all instances. It is built by concatenation, so UserDataPath must
        /// end with a directory separator.
        /// </summary>
        private static string CONFIG_FILE_NAME = Logic.Common.GlobalProperties.UserDataPath + @"GpsConfiguration.xml";
        private const string CONFIG_XML_ROOT_NAME = "GpsConfiguration";
        private const string CONFIG_XML_POST_NAME = "Configuration";
        #endregion
        #region constructors
        /// <summary>
        /// Creates the file only when it is missing. The file holds an empty Configuration element,
        /// so ReadConfiguration finds one element and fills every value from its defaults.
        /// </summary>
        public GpsConfigurationXmlDataSource()
        {
            if (!File.Exists(CONFIG_FILE_NAME))
            {
                XElement xmlDoc = new XElement(CONFIG_XML_ROOT_NAME,
                                                new XElement(CONFIG_XML_POST_NAME));
                xmlDoc.Save(CONFIG_FILE_NAME);
            }
        }
        #endregion
        #region Public Methods
        #region Read
        /// <summary>
        /// Returns null on any failure, so callers must check for null. Failures include a missing
        /// or unreadable file, a value that fails to parse, and a file with no Configuration
        /// element. When there are several Configuration elements, the first one is used.
        /// </summary>
        public GpsConfigData ReadConfiguration()
        {
            try
            {
                XElement xmlDoc = XElement.Load(CONFIG_FILE_NAME);
                var config = from p in xmlDoc.Elements(CONFIG_XML_POST_NAME)
                             select new GpsConfigData()
                             {
                                 // Missing values default to standalone mode (the mode tab's default, so
                                 // LTO waits for its licence), fix interval -1, no autostart and licence
                                 // not accepted.
                                 SelectedGpsMode = p.Element("SelectedGpsMode") != null ? (GPSMode)Int32.Parse(p.Element("SelectedGpsMode").Value) : GPSMode.GPS_MODE_STANDALONE,
                                 GpsFixInterval = p.Element("GpsFixInterval") != null ? Int32.Parse(p.Element("GpsFixInterval").Value) : -1,
                                 StartGpsAtStartup = p.Element("StartGpsAtStartup") != null ? Boolean.Parse(p.Element("StartGpsAtStartup").Value) : false,
                                 HasAcceptedLicense = p.Element("HasAcceptedLicense") != null ? Boolean.Parse(p.Element("HasAcceptedLicense").Value) : false
                             };
                // First() throws on an empty sequence, and the catch below turns that into null.
                return config.First();
            }
            catch
            {
                return null;
            }
        }
        #endregion
        #region Write
        /// <summary>
        /// The mode is stored as its integer value, so what a stored file means depends on the
        /// numeric values of GPSMode.
        /// </summary>
        public void WriteConfiguration(GPSMode selectedGpsMode, int gpsFixInterval, bool startGpsAtStartup, bool hasAcceptedLicense)
        {
            XElement xmlDoc = null;
            try
            {
                xmlDoc = XElement.Load(CONFIG_FILE_NAME);
            }
            catch (Exception)
            {
                // A missing or unreadable file is replaced by a fresh document, so the save below
                // overwrites whatever was there.
                xmlDoc = new XElement(CONFIG_XML_ROOT_NAME,
                                        new XElement(CONFIG_XML_POST_NAME));
            }
            var configElement = from p in xmlDoc.Elements(CONFIG_XML_POST_NAME)
                                select p;
            // Zero or several Configuration elements throw before anything is saved. A fresh
            // document always has exactly one.
            if (configElement.Count() != 1)
            {
                throw new SystemException("XML GPS config is corrupted");
            }
            foreach (XElement element in configElement)
            {
                // Each value is updated in place if present and appended otherwise, so any other
                // children of the element are kept.
                if (element.Element("SelectedGpsMode") != null)
                {
                    element.Element("SelectedGpsMode").Value = ((int)selectedGpsMode).ToString();
                }
                else
                {
                    element.Add(new XElement("SelectedGpsMode", ((int)selectedGpsMode).ToString()));
                }

                if (element.Element("GpsFixInterval") != null)
                {
                    element.Element("GpsFixInterval").Value = gpsFixInterval.ToString();
                }
                else
                {
                    element.Add(new XElement("GpsFixInterval", gpsFixInterval.ToString()));
                }

                if (element.Element("StartGpsAtStartup") != null)
                {
                    element.Element("StartGpsAtStartup").Value = startGpsAtStartup.ToString();
                }
                else
                {
                    element.Add(new XElement("StartGpsAtStartup", startGpsAtStartup.ToString()));
                }

                if (element.Element("HasAcceptedLicense") != null)
                {
                    element.Element("HasAcceptedLicense").Value = hasAcceptedLicense.ToString();
                }
                else
                {
                    element.Add(new XElement("HasAcceptedLicense", hasAcceptedLicense.ToString()));
                }

            }
            // Save errors are not caught here and pass to the caller.
            xmlDoc.Save(CONFIG_FILE_NAME);
        }
        #endregion
        #endregion
    }
}
