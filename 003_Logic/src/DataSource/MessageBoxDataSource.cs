/*
 * Remembers, for each message box, whether it should be shown again and what answer the user gave,
 * in MessageBoxes.xml under the user data path. Entries sit under one element per utility (WM, SMS
 * and GPS in a default file). Each entry is named after its message box and holds ShowAgain and
 * Answer children. All methods are static and go through GetMessageBoxesXml, which creates or
 * rebuilds the file before loading it. The ImportContacts box is keyed per SIM by appending
 * "_FromSIM" and the SIM ICCID to its name, so each card keeps its own choice.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Calvalin.SOLDAFEN.Debug;

namespace Logic.DataSource
{
    public class MessageBoxDataSource
    {
        #region fields
        private const string CONFIG_XML_POST_WM = "WM";
        private const string CONFIG_XML_POST_SMS = "SMS";
        private const string CONFIG_XML_POST_GPS = "GPS";
        private const string CONFIG_XML_ROOT_NAME = "MessageBoxes";
        private const string CONFIG_XML_SHOWAGAIN = "ShowAgain";
        private const string CONFIG_XML_ANSWER = "Answer";

        private static string CONFIG_FILE_NAME = Logic.Common.GlobalProperties.UserDataPath + @"MessageBoxes.xml";
        #endregion

        #region constructors
        /// <summary>
        /// Creates the default file only when it is missing. The static methods make the same check
        /// themselves, so they work without an instance.
        /// </summary>
        public MessageBoxDataSource()
        {
            if (!File.Exists(CONFIG_FILE_NAME))
            {
                CreateDefaultMessageBoxesXml();
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns true when no entry or no ShowAgain value is stored, so a box keeps showing until
        /// the user opts out. For ImportContacts with ICCID "abc" the entry name is
        /// "ImportContacts_FromSIMabc"; without an ICCID it is "ImportContacts_FromSIM".
        /// </summary>
        public static bool GetShowMsgBoxAgain(string utility, string msgBoxName)
        {
            if ( msgBoxName.Equals(Logic.Controls.MessageBoxName.ImportContacts.ToString()))
            {
                msgBoxName = msgBoxName + "_FromSIM" + SimICCID();
            }

            XElement xSettings = GetMessageBoxesXml();

            // utility must name an element that exists under the root, and msgBoxName must be a
            // valid XML element name.
            XElement xSetting = xSettings.Element(utility).Element(msgBoxName);

            if (xSetting == null || xSetting.Element(CONFIG_XML_SHOWAGAIN) == null)
            {
                return true;
            }
            return Boolean.Parse(xSetting.Element(CONFIG_XML_SHOWAGAIN).Value);
        }

        public static string GetMsgBoxAnswer(string utility, string msgBoxName)
        {
            if (msgBoxName.Equals(Logic.Controls.MessageBoxName.ImportContacts.ToString()))
            {
                msgBoxName = msgBoxName + "_FromSIM" + SimICCID();
            }

            XElement xSettings = GetMessageBoxesXml();

            XElement xSetting = xSettings.Element(utility).Element(msgBoxName);

            // Returns an empty string when no entry exists for this box.
            if (xSetting == null)
            {
                return string.Empty;
            }

            return xSetting.Element(CONFIG_XML_ANSWER).Value;
        }
        #endregion

        #region Set
        /// <summary>
        /// Creates the entry with both values when it is absent and otherwise overwrites both, then
        /// saves the whole file.
        /// </summary>
        public static void SetShowMsgBoxProperies(string utility, string msgBoxName, bool showMsgBoxAgain, string msgBoxAnswer)
        {
            if (msgBoxName.Equals(Logic.Controls.MessageBoxName.ImportContacts.ToString()))
            {
                msgBoxName = msgBoxName + "_FromSIM" + SimICCID();
            }

            XElement xSettings = GetMessageBoxesXml();
            // Reloads the file already loaded by GetMessageBoxesXml, which has already ensured the
            // file exists.
            xSettings = XElement.Load(CONFIG_FILE_NAME);
            XElement xSetting = xSettings.Element(utility).Element(msgBoxName);

            if (xSetting == null)
            { 
                // Add
                xSettings.Element(utility).Add(new XElement(msgBoxName,
                                                                    new XElement(CONFIG_XML_SHOWAGAIN, showMsgBoxAgain.ToString()),
                                                                    new XElement(CONFIG_XML_ANSWER, msgBoxAnswer)));
            }
            else
            {
                //set
                xSetting.Element(CONFIG_XML_SHOWAGAIN).Value = showMsgBoxAgain.ToString();
                xSetting.Element(CONFIG_XML_ANSWER).Value = msgBoxAnswer;
            }
            xSettings.Save(CONFIG_FILE_NAME);
        }
        #endregion

        #region Reset
        /// <summary>
        /// Empties one utility's element, so every box under it shows again and reports an empty
        /// answer. The file is saved only when there was something to remove, and an unknown
        /// utility is ignored.
        /// </summary>
        public static void ResetMsgBoxProperties(string utility)
        {
            XElement xSettings = GetMessageBoxesXml();

            xSettings = XElement.Load(CONFIG_FILE_NAME);
            
            XElement xSetting = xSettings.Element(utility);

            if (xSetting != null)
            {
                if(xSetting.HasElements)
                {
                    xSetting.RemoveNodes();
                    xSettings.Save(CONFIG_FILE_NAME);
                }
            }
        }
        #endregion

        /// <summary>
        /// Never returns null: the loop ends only once a load succeeds.
        /// </summary>
        private static XElement GetMessageBoxesXml()
        {
            if (!File.Exists(CONFIG_FILE_NAME))
            {
                //message box xml file does not exist, create one with default values and save it
                CreateDefaultMessageBoxesXml();
            }

            XElement xSettings = null;

            // Retries until the file loads, replacing a file that cannot be parsed with defaults,
            // which discards all stored choices.
            while (xSettings == null)
            {
                try
                {
                    xSettings = XElement.Load(CONFIG_FILE_NAME);
                }
                catch (IOException) when (File.Exists(CONFIG_FILE_NAME))
                {
                    // The file is held by another user; try again without touching it.
                }
                catch (Exception e)
                {
                    SoldafenDbg.Logg(Severity.ERROR, Block.SOLDAFEN_IO, "DataSource.MessageBoxDataSource", "The xml file was corruped: " + e.Message + " A new file with default settings is created");
                    CreateDefaultMessageBoxesXml();
                }
            }
            return xSettings;
        }

        /// <summary>
        /// Overwrites any existing file with three empty utility elements, losing every stored
        /// entry.
        /// </summary>
        private static void CreateDefaultMessageBoxesXml()
        {
            XElement xmlDoc = new XElement(CONFIG_XML_ROOT_NAME,
                                            new XElement(CONFIG_XML_POST_WM),
                                            new XElement(CONFIG_XML_POST_SMS),
                                            new XElement(CONFIG_XML_POST_GPS));
            xmlDoc.Save(CONFIG_FILE_NAME);
        }

        /// <summary>
        /// Reads the ICCID from SMSManager on each call, so keys follow whichever SIM is current at
        /// that moment. Null and empty both give an empty string.
        /// </summary>
        private static string SimICCID()
        {
            if (SMSManager.SimICCID == null || SMSManager.SimICCID.Equals(""))
            {
                return "";
            }
            return SMSManager.SimICCID;
        }
    }
}
