/*
 * Keeps a phone book as one XML file under the user data path: a PhoneBook root holding one Post
 * element per contact, each mapped to and from a PhoneBookPostObject. The constructor creates an
 * empty root file when none exists. Each read or write method loads the whole file from disk,
 * reads or edits that in-memory tree and saves it back, so nothing is kept between calls except
 * the static file path. Optional child elements fall back to -1, false or String.Empty when
 * absent, so posts without them still load. Import, export and validation work on a separate file
 * named by the caller, and lookup of a name by number leaves the matching rules to PhoneBook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;
using Logic.Objects;

namespace Logic.DataSource {
    public class PhoneBookXmlDataSource {
        private const string PHONE_BOOK_XML_ROOT_NAME = "PhoneBook";
        private const string PHONE_BOOK_XML_POST_NAME = "Post";
        /// <summary>
        /// The path is built once, by plain string concatenation, when the type is first
        /// initialized, so it uses whatever UserDataPath holds at that moment.
        /// </summary>
        private static string PHONE_BOOK_FILE_NAME = GlobalProperties.UserDataPath + "PhoneBook.xml";

        public PhoneBookXmlDataSource() {
            // Only the file's existence is checked; an existing file is left as it is even if it
            // is empty or malformed, and the load calls in the other methods then fail and take
            // their failure paths.
            if (!File.Exists(PHONE_BOOK_FILE_NAME)) {
                XElement root = new XElement(PHONE_BOOK_XML_ROOT_NAME);
                root.Save(PHONE_BOOK_FILE_NAME);
            }
        }

        /// <summary>
        /// Returns every Post as an object, an empty list when the root has no posts, and null when
        /// the file cannot be loaded or any post fails to parse, so callers must tell null (error)
        /// apart from empty (no contacts).
        /// </summary>
        public List<PhoneBookPostObject> GetPosts() {
            try {
                XElement phoneBookFile = XElement.Load(PHONE_BOOK_FILE_NAME);

                var query = from p in phoneBookFile.Elements(PHONE_BOOK_XML_POST_NAME)
                            select new PhoneBookPostObject(){
                                // ID, Name, MobileNumber, HomeNumber and WorkNumber must exist: a
                                // missing one makes Element return null and reading Value throws,
                                // and a non-numeric ID makes int.Parse throw; either sends the
                                // whole call to the catch below. The later fields are optional,
                                // and OtherNumberSimId is spelled with a lowercase d here just as
                                // InsertPost and UpdatePost write it.
                                ID = int.Parse(p.Element("ID").Value),
                                Name = p.Element("Name").Value,
                                MobileNumber = p.Element("MobileNumber").Value,
                                HomeNumber = p.Element("HomeNumber").Value,
                                WorkNumber = p.Element("WorkNumber").Value,
                                OtherNumber = p.Element("OtherNumber") != null ? p.Element("OtherNumber").Value : String.Empty,
                                MobileNumberSimID = (p.Element("MobileNumberSimID") != null ? int.Parse(p.Element("MobileNumberSimID").Value) : -1),
                                WorkNumberSimID = (p.Element("WorkNumberSimID") != null ? int.Parse(p.Element("WorkNumberSimID").Value) : -1),
                                HomeNumberSimID = (p.Element("HomeNumberSimID") != null ? int.Parse(p.Element("HomeNumberSimID").Value) : -1),
                                OtherNumberSimId = (p.Element("OtherNumberSimId") != null ? int.Parse(p.Element("OtherNumberSimId").Value) : -1),
                                IsSavedOnSim = (p.Element("IsSavedOnSim") != null ? bool.Parse(p.Element("IsSavedOnSim").Value) : false),
                                LegacyNumberFormat = (p.Element("LegacyNumberFormat") != null ? bool.Parse(p.Element("LegacyNumberFormat").Value) : false),
                                EmailAddress = (p.Element("EmailAddress") != null ? p.Element("EmailAddress").Value : String.Empty)
                            };
                // The query is lazy, so ToList is what actually parses the posts; doing it inside
                // the try is what lets parse errors end in the null return instead of reaching the
                // caller.
                return query.ToList();
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Gives the post the next free ID, appends it and saves, changing the ID of the object
        /// passed in. Returns null if the file cannot be loaded; if saving fails, the same object
        /// comes back with ID set to Int32.MinValue.
        /// </summary>
        public PhoneBookPostObject InsertPost(PhoneBookPostObject post) {

            XElement phoneBookFile;
            XElement phoneBookFileBackup;
            try {
                // Loading twice gives two independent trees: one to edit, and an untouched copy
                // that can be written back if saving the edited one throws.
                phoneBookFile = XElement.Load(PHONE_BOOK_FILE_NAME);
                phoneBookFileBackup = XElement.Load(PHONE_BOOK_FILE_NAME);
            }
            catch (Exception e) {
                SoldafenDbg.Logg(Severity.Alert, Block.XT_PHONEBOX, "PhoneBookXmlDataSource.InsertPost", "Couldn't read PhoneBookDatabase " + e.Message);
                return null;
            }

            var query = from p in phoneBookFile.Elements(PHONE_BOOK_XML_POST_NAME)
                        select p;

            // The new ID is one more than the largest stored ID: stored IDs 1, 4 and 2 give 5, and
            // an empty book gives 1. Deleting the post with the highest ID frees that number, so
            // the next insert reuses it. Max parses every ID outside any try, so a non-numeric ID
            // throws to the caller.
            if (query.Count() == 0) {
                post.ID = 1;
            }
            else {
                post.ID = query.Max(p => int.Parse(p.Element("ID").Value)) + 1;
            }

            // Every field is written, the optional ones included, so a post added here carries
            // each element GetPosts reads; bool.ToString gives "True" or "False", which bool.Parse
            // accepts on reading.
            XElement newPost = new XElement(PHONE_BOOK_XML_POST_NAME,
                new XElement("ID", post.ID),
                new XElement("Name", post.Name),
                new XElement("MobileNumber", post.MobileNumber),
                new XElement("HomeNumber", post.HomeNumber),
                new XElement("WorkNumber", post.WorkNumber),
                new XElement("OtherNumber", post.OtherNumber),
                new XElement("MobileNumberSimID", post.MobileNumberSimID.ToString()),
                new XElement("WorkNumberSimID", post.WorkNumberSimID.ToString()),
                new XElement("HomeNumberSimID", post.HomeNumberSimID.ToString()),
                new XElement("OtherNumberSimId", post.OtherNumberSimId.ToString()),
                new XElement("IsSavedOnSim", post.IsSavedOnSim.ToString()),
                new XElement("LegacyNumberFormat", post.LegacyNumberFormat.ToString()),
                new XElement("EmailAddress", post.EmailAddress)
            );
            phoneBookFile.Add(newPost);
            bool isSaved = true;
            try {
                phoneBookFile.Save(PHONE_BOOK_FILE_NAME);
            }
            catch (Exception ex) {
                // The saved backup is the file as it was before this insert; any error while
                // restoring it is ignored, and the failure is still logged and reported through
                // the ID.
                try {
                    phoneBookFileBackup.Save(PHONE_BOOK_FILE_NAME);
                }
                catch { }
                SoldafenDbg.Logg(Severity.Debug, Block.XT_PHONEBOX, "PhoneBookXmlDataSource.InsertPost", ex.Message + " Name = " + post.Name + ", nr =  " + post.MobileNumber);
                isSaved = false;
                // The object is returned whether or not the save worked, so Int32.MinValue in its
                // ID is the only sign to the caller that nothing was stored.
                post.ID = Int32.MinValue;
            }
            if (isSaved) {
                SoldafenDbg.Logg(Severity.Trace, Block.XT_PHONEBOX, "PhoneBookXmlDataSource.InsertPost", "Post Saved to notebook");
            }
            return post;
        }

        /// <summary>
        /// Finds the stored post whose ID text equals p_post.ID and overwrites its fields. With no
        /// match the call goes to InsertPost, which replaces p_post.ID with a new ID. Any
        /// exception, a duplicate ID included, ends in a null return.
        /// </summary>
        public PhoneBookPostObject UpdatePost(PhoneBookPostObject p_post) {
            XElement phoneBookFile;
            try {
                phoneBookFile = XElement.Load(PHONE_BOOK_FILE_NAME);

                var query = from p in phoneBookFile.Elements(PHONE_BOOK_XML_POST_NAME)
                            where ((string)p.Element("ID")).Equals(p_post.ID.ToString())
                            select p;

                if (query.Count() == 0) {
                    return InsertPost(p_post);
                }
                else if (query.Count() != 1) {
                    // Two posts with the same ID are treated as corruption; the exception is
                    // caught by this method's own catch, so the caller sees null, and the file is
                    // not saved.
                    throw new SystemException("XML PhoneBook is corrupted");
                }
                else {
                    foreach (var post in query) {
                        // The required elements are assumed present; if one is missing, setting
                        // its Value throws before anything is saved.
                        post.Element("ID").Value = p_post.ID.ToString();
                        post.Element("Name").Value = p_post.Name;
                        post.Element("MobileNumber").Value = p_post.MobileNumber;
                        post.Element("HomeNumber").Value = p_post.HomeNumber;
                        post.Element("WorkNumber").Value = p_post.WorkNumber;
                        // Each optional element is updated when present and appended otherwise, so
                        // a post lacking these elements gains all of them once it has been
                        // updated.
                        if (post.Element("OtherNumber") != null) {
                            post.Element("OtherNumber").Value = p_post.OtherNumber;
                        }
                        else {
                            post.Add(new XElement("OtherNumber", p_post.OtherNumber));
                        }

                        if (post.Element("MobileNumberSimID") != null) {
                            post.Element("MobileNumberSimID").Value = p_post.MobileNumberSimID.ToString();
                        }
                        else {
                            post.Add(new XElement("MobileNumberSimID", p_post.MobileNumberSimID.ToString()));
                        }
                        if (post.Element("WorkNumberSimID") != null) {
                            post.Element("WorkNumberSimID").Value = p_post.WorkNumberSimID.ToString();
                        }
                        else {
                            post.Add(new XElement("WorkNumberSimID", p_post.WorkNumberSimID.ToString()));
                        }
                        if (post.Element("HomeNumberSimID") != null) {
                            post.Element("HomeNumberSimID").Value = p_post.HomeNumberSimID.ToString();
                        }
                        else {
                            post.Add(new XElement("HomeNumberSimID", p_post.HomeNumberSimID.ToString()));
                        }
                        if (post.Element("OtherNumberSimId") != null) {
                            post.Element("OtherNumberSimId").Value = p_post.OtherNumberSimId.ToString();
                        }
                        else {
                            post.Add(new XElement("OtherNumberSimId", p_post.OtherNumberSimId.ToString()));
                        }
                        if (post.Element("IsSavedOnSim") != null) {
                            post.Element("IsSavedOnSim").Value = p_post.IsSavedOnSim.ToString();
                        }
                        else {
                            post.Add(new XElement("IsSavedOnSim", p_post.IsSavedOnSim.ToString()));
                        }
                        if (post.Element("LegacyNumberFormat") != null) {
                            post.Element("LegacyNumberFormat").Value = p_post.LegacyNumberFormat.ToString();
                        } else {
                            post.Add(new XElement("LegacyNumberFormat", p_post.LegacyNumberFormat.ToString()));
                        }
                        if (post.Element("EmailAddress")!=null) {
                            post.Element("EmailAddress").Value = p_post.EmailAddress;
                        }
                        else {
                            post.Add(new XElement("EmailAddress", p_post.EmailAddress));
                        }
                    }
                    // Saving comes only after every field has been set; if it throws, the method
                    // returns null rather than p_post.
                    phoneBookFile.Save(PHONE_BOOK_FILE_NAME);
                    return p_post;
                }
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Returns 1 when exactly one matching post was removed and the file saved, and 0
        /// otherwise: no match, a load or save failure, or duplicate IDs all give 0.
        /// </summary>
        public int DeletePost(PhoneBookPostObject p_post) {
            XElement phoneBookFile;
            try {
                phoneBookFile = XElement.Load(PHONE_BOOK_FILE_NAME);

                var query = from p in phoneBookFile.Elements(PHONE_BOOK_XML_POST_NAME)
                            where ((string)p.Element("ID")).Equals(p_post.ID.ToString())
                            select p;

                // Count runs the query over all posts again each time it is called, once here and
                // once more in the next check.
                if (query.Count() == 0) {
                    return 0;
                }
                else if (query.Count() != 1) {
                    throw new SystemException("XML PhoneBook is corrupted");
                }
                else {
                    foreach (var post in query) {
                        post.Remove();
                    }
                    phoneBookFile.Save(PHONE_BOOK_FILE_NAME);
                    return 1;
                }
            }
            catch {
            }
            return 0;
        }

        /// <summary>
        /// Returns "" when the file cannot be loaded, the number itself when no stored number
        /// matches, and otherwise the name of the post PhoneBook.BestMatch picks.
        /// </summary>
        public static string GetPhoneBookNameFromNumber(string number) {
            XElement phoneBookFile;
            try {
                phoneBookFile = XElement.Load(PHONE_BOOK_FILE_NAME);
            } catch(Exception ex) {
                SoldafenDbg.LogException(ex, Block.XT_PHONEBOX, "GetPhoneBookNameFromNumber", "Could not load PhoneBook.xml. Number: {0}", number);
                return "";
            }

            // Unlike GetPosts this query has no try around it, so a post missing a required
            // element or with a non-numeric ID throws out of Count or the loop below to the
            // caller.
            var query = from p in phoneBookFile.Elements(PHONE_BOOK_XML_POST_NAME)
                        select new PhoneBookPostObject() {
                            ID = int.Parse(p.Element("ID").Value),
                            Name = p.Element("Name").Value,
                            MobileNumber = p.Element("MobileNumber").Value,
                            HomeNumber = p.Element("HomeNumber").Value,
                            WorkNumber = p.Element("WorkNumber").Value,
                            OtherNumber = p.Element("OtherNumber") != null ? p.Element("OtherNumber").Value : String.Empty,
                            MobileNumberSimID = (p.Element("MobileNumberSimID") != null ? int.Parse(p.Element("MobileNumberSimID").Value) : -1),
                            WorkNumberSimID = (p.Element("WorkNumberSimID") != null ? int.Parse(p.Element("WorkNumberSimID").Value) : -1),
                            HomeNumberSimID = (p.Element("HomeNumberSimID") != null ? int.Parse(p.Element("HomeNumberSimID").Value) : -1),
                            OtherNumberSimId = (p.Element("OtherNumberSimId") != null ? int.Parse(p.Element("OtherNumberSimId").Value) : -1),
                            IsSavedOnSim = (p.Element("IsSavedOnSim") != null ? bool.Parse(p.Element("IsSavedOnSim").Value) : false),
                            LegacyNumberFormat = (p.Element("LegacyNumberFormat") != null ? bool.Parse(p.Element("LegacyNumberFormat").Value) : false),
                            EmailAddress = (p.Element("EmailAddress") != null ? p.Element("EmailAddress").Value : String.Empty)
                        };
            if (query.Count() == 0) {
                return number;
            }
            // Keys are the stored number strings. If two posts hold the same matching number, only
            // the first in file order is kept: two posts both with mobile "0701" leave only the
            // earlier one. A post gets one entry for each of its numbers that matches.
            Dictionary<string, PhoneBookPostObject> postDictionary = new Dictionary<string, PhoneBookPostObject>();
            foreach (PhoneBookPostObject post in query) {
                if (PhoneBook.IsNbrsMatching(number, post.MobileNumber) && !postDictionary.ContainsKey(post.MobileNumber)) {
                    postDictionary.Add(post.MobileNumber, post);
                }
                if (PhoneBook.IsNbrsMatching(number, post.WorkNumber) && !postDictionary.ContainsKey(post.WorkNumber)) {
                    postDictionary.Add(post.WorkNumber, post);
                }
                if (PhoneBook.IsNbrsMatching(number, post.HomeNumber) && !postDictionary.ContainsKey(post.HomeNumber)) {
                    postDictionary.Add(post.HomeNumber, post);
                }
                if (PhoneBook.IsNbrsMatching(number, post.OtherNumber) && !postDictionary.ContainsKey(post.OtherNumber)) {
                    postDictionary.Add(post.OtherNumber, post);
                }
            }
            if (postDictionary.Count > 0) {
                // Choosing among the matching candidates is left to PhoneBook.BestMatch; a null
                // result falls back to returning the number unchanged.
                PhoneBookPostObject bestMatchPost = PhoneBook.BestMatch(number, postDictionary);
                if (bestMatchPost != null) {
                    return bestMatchPost.Name;
                }
                else {
                    return number;
                }
            }
            else {
                return number;
            }
        }

        /// <summary>
        /// Treats a missing element as no match; otherwise compares the element's text with the
        /// number, passing the element value as the first argument.
        /// </summary>
        private static bool isNumberMatching(XElement x, string number) {
            if (x == null) {
                return false;
            }
            return PhoneBook.IsNbrsMatching(x.Value, number);
        }

        /// <summary>
        /// Reads a file the caller chooses, with DTD processing prohibited and no resolver: a
        /// document containing a DOCTYPE raises XmlException instead of being processed, and no
        /// external references are fetched. The reader is disposed after XElement.Load has built
        /// the tree.
        /// </summary>
        private static XElement LoadExternalFile(string fileURL) {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(fileURL, settings)) {
                return XElement.Load(reader);
            }
        }

        /// <summary>
        /// Reads only the contact fields: IDs, names, numbers, LegacyNumberFormat and EmailAddress.
        /// SIM IDs and IsSavedOnSim are not set here and keep whatever PhoneBookPostObject gives
        /// them. Any load or parse failure returns null.
        /// </summary>
        public static List<PhoneBookPostObject> ImportPhoneBook(string fileURL) {
            try {
                XElement phoneBookFile = LoadExternalFile(fileURL);

                var query = from p in phoneBookFile.Elements(PHONE_BOOK_XML_POST_NAME)
                            select new PhoneBookPostObject() {
                                ID = int.Parse(p.Element("ID").Value),
                                Name = p.Element("Name").Value,
                                MobileNumber = p.Element("MobileNumber").Value,
                                HomeNumber = p.Element("HomeNumber").Value,
                                WorkNumber = p.Element("WorkNumber").Value,
                                OtherNumber = p.Element("OtherNumber") != null ? p.Element("OtherNumber").Value : String.Empty,
                                LegacyNumberFormat = (p.Element("LegacyNumberFormat") != null ? bool.Parse(p.Element("LegacyNumberFormat").Value) : false),
                                EmailAddress = (p.Element("EmailAddress") != null ? p.Element("EmailAddress").Value : String.Empty)
                            };
                // As in GetPosts, ToList forces the lazy query while still inside the try, so
                // parse errors end in the null return.
                return query.ToList();
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Writes the given posts to a new file at fileURL, replacing any file already there. IDs
        /// are positions counted from 0 instead of each post's own ID: three posts get 0, 1 and 2.
        /// The SIM fields are left out, matching what ImportPhoneBook reads. Any exception returns
        /// false.
        /// </summary>
        public static bool ExportPhoneBook(ObservableCollection<PhoneBookPostObject> posts, string fileURL) {
            try {
                XElement root = new XElement(PHONE_BOOK_XML_ROOT_NAME);
                int i = 0;
                foreach (PhoneBookPostObject p in posts) {
                    XElement post = new XElement(PHONE_BOOK_XML_POST_NAME,
                    new XElement("ID", i),
                    new XElement("Name", p.Name),
                    new XElement("MobileNumber", p.MobileNumber),
                    new XElement("HomeNumber", p.HomeNumber),
                    new XElement("WorkNumber", p.WorkNumber),
                    new XElement("OtherNumber", p.OtherNumber),
                    new XElement("LegacyNumberFormat", p.LegacyNumberFormat),
                    new XElement("EmailAddress", p.EmailAddress)
                    );
                    i++;
                    root.Add(post);
                }
                root.Save(fileURL);
                return true;
            }
            catch {
            }
            return false;

        }

        /// <summary>
        /// Only checks that the file can be read as XML under the same reader settings as import;
        /// the Post structure is not checked, so a file that passes here can still make
        /// ImportPhoneBook return null.
        /// </summary>
        public static bool IsXMLValid(string fileURL) {
            try {
                XElement phoneBookFile = LoadExternalFile(fileURL);
                return true;
            }
            catch {
            }
            return false;
        }
    }
}
