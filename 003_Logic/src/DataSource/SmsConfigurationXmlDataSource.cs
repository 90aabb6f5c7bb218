/*
 * Stores the SMS settings as a single Configuration element under an SMSConfiguration root in an
 * XML file in the user data folder. The constructor writes a file of defaults when none exists, so
 * later loads have something to read. ReadConfiguration turns the element into an SMSConfigObject.
 * WriteConfiguration copies values from a dictionary keyed by element name back into the same
 * element. Both hold one static lock, so a read and a write never overlap inside this process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Logic.Objects;
using System.IO;
using Logic.Common;
using Calvalin.SOLDAFEN.Debug;

namespace Logic.DataSource
{
    /// <summary>
    /// Handles the SMS configuration XML data source
    /// </summary>
    public class SmsConfigurationXmlDataSource
    {
        /// <summary>
        /// Static, so the lock is shared by every instance; the constructor's existence check and
        /// default write run outside it.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Evaluated once, when the type is first used. The name is appended with no separator, so
        /// UserDataPath must already end in one for the file to land inside that folder.
        /// </summary>
        static string CONFIG_FILE_NAME = GlobalProperties.UserDataPath + "SmsConfiguration.xml";
        const string CONFIG_XML_ROOT_NAME = "SMSConfiguration";
        const string CONFIG_XML_POST_NAME = "Configuration";

        /// <summary>
        /// Constructor, creates a default config if none exists
        /// </summary>
        public SmsConfigurationXmlDataSource()
        {
            // Only a missing file is replaced; an existing file that is empty or malformed is left
            // as it is and will fail on load later.
            if (!File.Exists(CONFIG_FILE_NAME))
            {
                // Builds the full default element set. ReadConfiguration treats the later optional
                // elements as absent-tolerant, but files written here always contain them.
                // StatusReport is written but is not read back below.
                XElement root = new XElement(CONFIG_XML_ROOT_NAME, new XElement(CONFIG_XML_POST_NAME,
                    new XElement("ServiceCenter", "new"),
                    new XElement("ValidityPeriod", ((int)Calvalin.SOLDAFEN.SMSValidityPeriod.One_week).ToString()),
                    new XElement("DeliveryReport", RegistryHandler.GetDefaultIsSMSDeliveryReportEnabled()),
                    new XElement("StatusReport", "false"),
                    new XElement("RequestReply", "false"),
                    new XElement("ConnectionType", (int)Calvalin.SOLDAFEN.SMSConnectionType.CircuitSwitchedAuto),
                    new XElement("MaxConcatenated", RegistryHandler.GetDefaultSMSMaxLength()),
                    new XElement("AutoRetrySending", "false"),
                    new XElement("ShowClassZeroSMS", "true"),
                    new XElement("IncludeSMSBodyInReply", "false"),
                    new XElement("PlaySoundOnNewSMS", "false"), 
                    new XElement("ShowAnimationOnNewSMS", "false"),
                    new XElement("UseSIMServiceCenterNumber", "true"),
                    new XElement("UseCustomDataPath", "false"),
                    new XElement("SmsDataPath", string.Empty),
                    new XElement("UseCustomSound", "false"),
                    new XElement("NewSMSSoundPath", string.Empty),
                    new XElement("Wm5SmsPhoneBookSync", "false"),
                    new XElement("LongSmsSupportInitialized", "false")
                    ));

                // Saving creates the file; if the folder does not exist, the save throws out of
                // the constructor.
                root.Save(CONFIG_FILE_NAME);
            }
        }

        /// <summary>
        /// Read the configuration
        /// </summary>
        public SMSConfigObject ReadConfiguration()
        {
            // Loading sits outside the try, so a missing or unparsable file throws to the caller
            // instead of yielding defaults.
            lock (lockObj)
            {
                XElement root = XElement.Load(CONFIG_FILE_NAME);

                try
                {
                    // The query is lazy; nothing is parsed until First() runs below, which keeps
                    // every parse error inside the try. The first eleven elements are required: a
                    // missing one gives a null reference, and a bad value makes int.Parse or
                    // bool.Parse throw. Both land in the catch. The later elements fall back to
                    // fixed defaults when absent, so files from before they existed still load.
                    IEnumerable<SMSConfigObject> smsConfigList = from p in root.Elements(CONFIG_XML_POST_NAME)
                                                                 select new SMSConfigObject()
                                                                 {
                                                                     // bool.Parse ignores case, so both the "false"
                                                                     // written by the constructor and the "True" written
                                                                     // by bool.ToString in WriteConfiguration read back
                                                                     // correctly.
                                                                     ServiceCenter = p.Element("ServiceCenter").Value,
                                                                     ValidityPeriod = (Calvalin.SOLDAFEN.SMSValidityPeriod)int.Parse(p.Element("ValidityPeriod").Value),
                                                                     DeliveryReport = bool.Parse(p.Element("DeliveryReport").Value),
                                                                     RequestReply = bool.Parse(p.Element("RequestReply").Value),
                                                                     ConnectionType = (Calvalin.SOLDAFEN.SMSConnectionType)int.Parse(p.Element("ConnectionType").Value),
                                                                     MaxConcatenated = int.Parse(p.Element("MaxConcatenated").Value),
                                                                     AutoRetrySending = bool.Parse(p.Element("AutoRetrySending").Value),
                                                                     ShowClassZeroSMS = bool.Parse(p.Element("ShowClassZeroSMS").Value),
                                                                     IncludeSMSBodyInReply = bool.Parse(p.Element("IncludeSMSBodyInReply").Value),
                                                                     PlaySoundOnNewSMS = bool.Parse(p.Element("PlaySoundOnNewSMS").Value),
                                                                     ShowAnimationOnNewSMS = bool.Parse(p.Element("ShowAnimationOnNewSMS").Value),
                                                                     UseSIMServiceCenterNumber = p.Element("UseSIMServiceCenterNumber") != null ? bool.Parse(p.Element("UseSIMServiceCenterNumber").Value) : true,
                                                                     UseCustomDataPath = p.Element("UseCustomDataPath") != null ? bool.Parse(p.Element("UseCustomDataPath").Value) : false,
                                                                     SmsDataPath = p.Element("SmsDataPath") != null ? p.Element("SmsDataPath").Value : string.Empty,
                                                                     UseCustomSound = p.Element("UseCustomSound") != null ? bool.Parse(p.Element("UseCustomSound").Value) : false,
                                                                     NewSMSSoundPath = p.Element("NewSMSSoundPath") != null ? p.Element("NewSMSSoundPath").Value : string.Empty,
                                                                     Wm5SmsPhoneBookSync = p.Element("Wm5SmsPhoneBookSync") != null ? bool.Parse(p.Element("Wm5SmsPhoneBookSync").Value) : false,
                                                                     LongSmsSupportInitialized = p.Element("LongSmsSupportInitialized") != null ? bool.Parse(p.Element("LongSmsSupportInitialized").Value) : false
                                                                 };

                    // First throws if the root has no Configuration element; that is also caught
                    // and turned into the default object. Any further Configuration elements are
                    // ignored.
                    return smsConfigList.First();
                }
                catch (Exception ex)
                {
                    // The failure is only logged. The caller cannot tell a default object returned
                    // after an error from a real configuration.
                    SoldafenDbg.Logg(Severity.ERROR, Block.XML_LOGIC, "SmsConfigurationXmlDataSource.ReadConfiguration", "Error in SMS Config XML: " + ex.Message);
                }

                // If error return default
                return new SMSConfigObject();
            }
        }

        /// <summary>
        /// Write the configuration
        /// </summary>
        public void WriteConfiguration(Dictionary<string, object> savedConfigValues)
        {
            // Load, edit and save all happen under the lock, so two writers cannot interleave and
            // lose each other's changes in this process.
            lock (lockObj)
            {
                // A load failure propagates to the caller, and nothing is saved.
                XElement root = XElement.Load(CONFIG_FILE_NAME);

                // Lazy query; each Count() and the foreach below walk the elements again.
                IEnumerable<XElement> smsConfigList = from p in root.Elements(CONFIG_XML_POST_NAME)
                                                      select p;

                // Zero elements pass this check, the loop then does nothing, and the file is saved
                // back unchanged. Two or more elements abort before any change.
                if ((smsConfigList.Count() != 0) && (smsConfigList.Count()!=1))
                {
                    throw new SystemException("XML SMS List is corrupted");
                }

                foreach (XElement value in smsConfigList)
                {
                    if (savedConfigValues != null)
                    {
                        // A null ServiceCenter value is stored as an empty string, not left as the
                        // old text.
                        value.Element("ServiceCenter").Value = (string)savedConfigValues["ServiceCenter"] == null ? string.Empty : (string)savedConfigValues["ServiceCenter"];
                    }
                    // Every lookup below needs the key to be present and the boxed value to be
                    // exactly the cast type. Otherwise the indexer or the cast throws, the method
                    // exits under the lock, and the file is not saved.
                    value.Element("ValidityPeriod").Value = ((int)savedConfigValues["ValidityPeriod"]).ToString();
                    value.Element("DeliveryReport").Value = ((bool)savedConfigValues["DeliveryReport"]).ToString();
                    value.Element("RequestReply").Value = ((bool)savedConfigValues["RequestReply"]).ToString();
                    value.Element("ConnectionType").Value = ((int)savedConfigValues["ConnectionType"]).ToString();
                    value.Element("MaxConcatenated").Value = ((int)savedConfigValues["MaxConcatenated"]).ToString();
                    value.Element("AutoRetrySending").Value = ((bool)savedConfigValues["AutoRetrySending"]).ToString();
                    value.Element("ShowClassZeroSMS").Value = ((bool)savedConfigValues["ShowClassZeroSMS"]).ToString();
                    value.Element("IncludeSMSBodyInReply").Value = ((bool)savedConfigValues["IncludeSMSBodyInReply"]).ToString();
                    value.Element("PlaySoundOnNewSMS").Value = ((bool)savedConfigValues["PlaySoundOnNewSMS"]).ToString();
                    value.Element("ShowAnimationOnNewSMS").Value = ((bool)savedConfigValues["ShowAnimationOnNewSMS"]).ToString();
                    // For each element that older files may lack, an existing element is
                    // overwritten and a missing one is appended, so one write upgrades the file.
                    if (value.Element("UseSIMServiceCenterNumber") != null)
                    {
                        value.Element("UseSIMServiceCenterNumber").Value = ((bool)savedConfigValues["UseSIMServiceCenterNumber"]).ToString();
                    }
                    else
                    {
                        // A missing element is added with the constant true, not the dictionary
                        // value. The saved value only takes effect on a later write, once the
                        // element exists.
                        value.Add(new XElement("UseSIMServiceCenterNumber", true));
                    }

                    if (value.Element("UseCustomDataPath") != null)
                    {
                        value.Element("UseCustomDataPath").Value = ((bool)savedConfigValues["UseCustomDataPath"]).ToString();
                    }
                    else
                    {
                        value.Add(new XElement("UseCustomDataPath", ((bool)savedConfigValues["UseCustomDataPath"]).ToString()));
                    }

                    if (value.Element("SmsDataPath") != null)
                    {
                        // The cast needs a string; a null value here throws when ToString is
                        // called on it.
                        value.Element("SmsDataPath").Value = ((string)savedConfigValues["SmsDataPath"]).ToString();
                    }
                    else
                    {
                        value.Add(new XElement("SmsDataPath", ((string)savedConfigValues["SmsDataPath"]).ToString()));
                    }

                    if (value.Element("UseCustomSound") != null)
                    {
                        value.Element("UseCustomSound").Value = ((bool)savedConfigValues["UseCustomSound"]).ToString();
                    }
                    else
                    {
                        value.Add(new XElement("UseCustomSound", ((bool)savedConfigValues["UseCustomSound"]).ToString()));
                    }

                    if (value.Element("NewSMSSoundPath") != null)
                    {
                        value.Element("NewSMSSoundPath").Value = ((string)savedConfigValues["NewSMSSoundPath"]).ToString();
                    }
                    else
                    {
                        value.Add(new XElement("NewSMSSoundPath", ((string)savedConfigValues["NewSMSSoundPath"]).ToString()));
                    }

                    if (value.Element("Wm5SmsPhoneBookSync") != null)
                    {
                        value.Element("Wm5SmsPhoneBookSync").Value = ((bool)savedConfigValues["Wm5SmsPhoneBookSync"]).ToString();
                    }
                    else
                    {
                        value.Add(new XElement("Wm5SmsPhoneBookSync", ((bool)savedConfigValues["Wm5SmsPhoneBookSync"]).ToString()));
                    }

                    if (value.Element("LongSmsSupportInitialized") != null)
                    {
                        value.Element("LongSmsSupportInitialized").Value = ((bool)savedConfigValues["LongSmsSupportInitialized"]).ToString();
                    }
                    else
                    {
                        value.Add(new XElement("LongSmsSupportInitialized", ((bool)savedConfigValues["LongSmsSupportInitialized"]).ToString()));
                    }
                }

                // The whole document is rewritten in one save, still under the lock.
                root.Save(CONFIG_FILE_NAME);
            }
        }
    }
}
