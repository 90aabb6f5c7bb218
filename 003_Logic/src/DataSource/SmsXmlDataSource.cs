/*
 * Keeps the SMS messages as SMS elements under an SMSList root in an XML file whose location
 * GetSMSDataSourceNameSafe chooses. Each public call reloads the file, changes the in-memory tree,
 * and saves the whole file, all under one static lock. Any call creates an empty file first if
 * none exists. Messages are matched by their ID element text. New IDs are one more than the
 * highest stored ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Logic.Objects;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;
using System.IO;
using Logic.Customization;

namespace Logic.DataSource
{
    /// <summary>
    /// Handles the SMS XML data source
    /// </summary>
    public class SmsXmlDataSource
    {
        /// <summary>
        /// The lock is shared by all instances, so only one SmsXmlDataSource instance reads or
        /// writes the message file at a time.
        /// </summary>
        private static object m_lock = new object();

        /// <summary>
        /// Appended with no separator, so UserDataPath must end in one.
        /// </summary>
        static string SMS_FILE_NAME = GlobalProperties.UserDataPath + "SmsList.xml";
        const string SMS_XML_ROOT_NAME = "SMSList";
        const string SMS_XML_POST_NAME = "SMS";

        /// <summary>
        ///Ctor, creates the data source file if it doesn't exist
        /// </summary>
        public SmsXmlDataSource()
        {
            // GetSMSDataSourceName already creates the file when it is missing; this check only
            // repeats that on the same path.
            if (!File.Exists(GetSMSDataSourceName()))
            {
                XElement root = new XElement(SMS_XML_ROOT_NAME);
                root.Save(GetSMSDataSourceName());
            }
        }

        /// <summary>
        /// Get all sms:es on disk
        /// </summary>
        /// <returns>SMS: es</returns>
        public List<SMSObject> GetSmsOnDisk()
        {
            // Load and the ToList that forces the lazy query both run under the lock. An SMSObject
            // built from an element cannot see a half-written file from another call in this
            // process.
            lock ( m_lock)
            {
                XElement root;
                try
                {
                    root = XElement.Load(GetSMSDataSourceName());
                }
                catch (Exception ex)
                {
                    SoldafenDbg.Logg(Severity.CRITICAL, Block.XML_LOGIC, "SmsXmlDataSource.GetSmsOnDisk", "Couldn't read SMSDatabase " + ex.Message);
                    handleReadError();
                    // A read failure is logged and returned as an empty list, which looks the same
                    // as a file with no messages.
                    return new List<SMSObject>();
                }
                
                IEnumerable<SMSObject> smsList = from p in root.Elements(SMS_XML_POST_NAME)
                                                 select new SMSObject(p);
                return smsList.ToList();
            }
        }

        /// <summary>
        /// Insert a Sms in the datasource
        /// </summary>
        /// <param name="sms">Sms to insert</param>
        /// <returns>ID of inserted SMS</returns>
        public SMSObject InsertSms(SMSObject p_sms)
        {
            lock (m_lock)
            {
                XElement root;
                XElement oldroot;
                try
                {
                    // Two independent trees are loaded: root is edited, and oldroot stays as the
                    // unmodified copy to write back if saving root fails.
                    root = XElement.Load(GetSMSDataSourceName());
                    oldroot = XElement.Load(GetSMSDataSourceName());
                }
                catch (Exception ex)
                {
                    SoldafenDbg.Logg(Severity.CRITICAL, Block.XML_LOGIC, "SmsXmlDataSource.InsertSms", "Couldn't read SMSDatabase " + ex.Message);
                    handleReadError();
                    return new SMSObject();
                }

                IEnumerable<XElement> smsList = from p in root.Elements(SMS_XML_POST_NAME)
                                                select p;

                // Get new unike ID
                if (smsList.Count() == 0)
                {
                    p_sms.ID = 1;
                }
                else
                {
                    // IDs are one more than the current maximum. For stored IDs 1, 2 and 5, the
                    // next is 6, so deleted IDs below the maximum are not reused. An element
                    // without a numeric ID makes this throw out of the method.
                    p_sms.ID = smsList.Max(p => int.Parse(p.Element("ID").Value)) + 1;
                }

                // The caller's object is changed in place. It gets its new ID before it is
                // serialized, so the stored element and the returned object agree.
                XElement xmlObj = p_sms.ToXmlElement(SMS_XML_POST_NAME);
                root.Add(xmlObj);

                bool saveOk = true;
                try
                {
                    root.Save(GetSMSDataSourceName());
                }
                catch (System.Exception ex)
                {
                    // try to save backup
                    try
                    {
                        // Tries to restore the previous contents in case the failed save left the
                        // file partly written. A failure here is swallowed so the original error
                        // is still logged.
                        oldroot.Save(GetSMSDataSourceName());
                    }
                    catch
                    {

                    }
                    SoldafenDbg.Logg(Severity.ERROR, Block.XML_LOGIC, "SmsXmlDataSource.InsertSms", ex.Message + " SMSText = " + p_sms.Text + "nr " + p_sms.Recivers.GetReciverNumberString());
                    saveOk = false;
                    // int.MinValue in the returned object's ID tells callers that the message was
                    // not stored.
                    p_sms.ID = int.MinValue;

                }
                if (saveOk)
                {
                    SoldafenDbg.Logg(Severity.INFO, Block.XML_LOGIC, "SmsXmlDataSource.InsertSms", "SMS Saved to notebook");
                }

                return p_sms;
            }
        }

        /// <summary>
        /// Update a sms in the data source, inserts it if it doesn't exist
        /// </summary>
        /// <param name="sms">Sms to update</param>
        /// <returns>The updated SMS</returns>
        public SMSObject UpdateSms(SMSObject p_sms)
        {
            lock (m_lock)
            {
                XElement root;
                try
                {
                    root = XElement.Load(GetSMSDataSourceName());
                }
                catch (Exception ex)
                {
                    SoldafenDbg.Logg(Severity.CRITICAL, Block.XML_LOGIC, "SmsXmlDataSource.UpdateSms", "Couldn't read SMSDatabase " + ex.Message);
                    handleReadError();
                    return new SMSObject();
                }

                // Matching is by text. An ID of 7 matches only the exact text "7", so an element
                // holding " 7" or "07" is not found and the message would be inserted again.
                IEnumerable<XElement> smsList = from p in root.Elements(SMS_XML_POST_NAME)
                                                where ((string)p.Element("ID")).Equals(p_sms.ID.ToString())
                                                select p;

                if (smsList.Count() == 0)
                {
                    // Insert new
                    root.Save(GetSMSDataSourceName());
                    // InsertSms takes m_lock again. Monitor locks can be re-entered by the same
                    // thread, so this does not deadlock, and the insert reloads the file that was
                    // just saved.
                    return InsertSms(p_sms);
                }
                else
                {
                    // More than one element with the same ID is treated as corruption and throws
                    // with nothing saved.
                    if(smsList.Count()!=1)
                    {
                        throw new SystemException("XML SMS List is corrupted"); 
                    }

                    foreach (XElement xmlObj in smsList)
                    {
                        p_sms.UpdateXmlElement(xmlObj);
                    }

                    bool saveOk = true;
                    try
                    {
                        // A save failure here is only logged. Unlike InsertSms, the ID is not
                        // changed, so callers cannot tell success from failure by the returned
                        // object.
                        root.Save(GetSMSDataSourceName());
                    }
                    catch (System.Exception ex)
                    {
                        SoldafenDbg.Logg(Severity.ERROR, Block.XML_LOGIC, "SmsXmlDataSource.UpdateSms", ex.Message + " SMSText = " + p_sms.Text + "nr " + p_sms.Recivers.GetReciverNumberString());
                        saveOk = false;
                    }
                    if (saveOk)
                    {
                        SoldafenDbg.Logg(Severity.INFO, Block.XML_LOGIC, "SmsXmlDataSource.UpdateSms", "SMS UpdateSms to notebook");
                    }
                }

                return p_sms;
            }
        }

        /// <summary>
        /// Deletes a sms from the datasource
        /// </summary>
        /// <param name="sms"></param>
        public int DeleteSms(SMSObject p_sms)
        {
            // Returns the number of removed messages, 1 or 0. A read failure, an unknown ID and a
            // failed save all give 0, and duplicate IDs throw.
            lock (m_lock)
            {
                XElement root;
                try
                {
                    root = XElement.Load(GetSMSDataSourceName());
                }
                catch (Exception ex)
                {
                    SoldafenDbg.Logg(Severity.CRITICAL, Block.XML_LOGIC, "SmsXmlDataSource.DeleteSMS", "Couldn't read SMSDatabase " + ex.Message);
                    handleReadError();
                    return 0;
                }

                IEnumerable<XElement> smsList = from p in root.Elements(SMS_XML_POST_NAME)
                                                where ((string)p.Element("ID")).Equals(p_sms.ID.ToString())
                                                select p;

                if (smsList.Count() == 0)
                {
                   return 0;
                }
                else
                {
                    if (smsList.Count() != 1)
                    {
                        throw new SystemException("XML SMS list is corrupted");
                    }

                    foreach (XElement xmlObj in smsList)
                    {
                        // Exactly one element matches here, because of the check above, so
                        // removing it while the lazy query runs is limited to that single element.
                        xmlObj.Remove();
                    }

                    try
                    {
                        root.Save(GetSMSDataSourceName());
                    }
                    catch (System.Exception ex)
                    {
                        SoldafenDbg.Logg(Severity.ERROR, Block.XML_LOGIC, "SmsXmlDataSource.UpdateSms", "SMS was not deleted " + ex.Message);
                        return 0;

                    }
                    SoldafenDbg.Logg(Severity.INFO, Block.XML_LOGIC, "SmsXmlDataSource.DeleteSms", "SMS Deleted from notebook");
                }

                return 1; // 1 row deleted
            }
        }

        /// <summary>
        /// Handles a read error of the data source
        /// </summary>
        private void handleReadError()
        {
        }


        /// <summary>
        /// Inserts new sms in database and returns assigned Id 
        /// </summary>
        /// <param name="sms"></param>
        /// <returns>ID of inserted SMS</returns>
        internal static int InsertNewSms(SMSObject sms)
        {
            // A fresh instance is enough, because the lock and the file path are static and so
            // shared by all instances.
            SmsXmlDataSource datasource = new SmsXmlDataSource();
            // Routed through UpdateSms, so an ID that already exists in the file updates that
            // message instead of adding a new one. Only an unmatched ID gets a new one.
            SMSObject newSms = datasource.UpdateSms(sms);
            return newSms.ID;
        }

        /// <summary>
        /// Get the data source name
        /// </summary>
        /// <returns></returns>
        private static string GetSMSDataSourceName()
        {
            // The path is worked out again on every call, so a change to the data path setting
            // switches files between calls. Every caller gets a path that exists, because a
            // missing file is created here as an empty SMSList.
            string DataSource = GetSMSDataSourceNameSafe();

            // Create a new data source
            if (!File.Exists(DataSource))
            {
                XElement root = new XElement(SMS_XML_ROOT_NAME);
                root.Save(DataSource);
            }

            return DataSource;
        }

        /// <summary>
        /// The default file is used when the customization hides the data path option, or when the
        /// configuration asks for the default file. Otherwise SmsList.xml is appended straight to
        /// the custom folder, which must end in a separator.
        /// </summary>
        private static string GetSMSDataSourceNameSafe()
        {
            if (!SMSCustomization.Instance().SMSShowSmsDataPath)
            {
                return SMS_FILE_NAME;
            }

            if (SMSConfigObject.UseDefaultSmsXmlFile)
            {
                return SMS_FILE_NAME;
            }
            return SMSConfigObject.CustomSmsXmlFile + "SmsList.xml";
        }
    }
}
