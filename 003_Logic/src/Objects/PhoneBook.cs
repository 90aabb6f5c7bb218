using System;
using System.Collections.Generic;
using System.Linq;
using Logic.Enums;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.IO;
using Logic.DataSource;

namespace Logic.Objects
{
    /// <summary>
    /// The phone book that contains post objects.
    /// </summary>
    public class PhoneBook : BindableObject
    {
        private ObservableCollection<PhoneBookPostObject> m_thePhoneBook;
        private PhoneBookSortOrder m_sortOrder;
        private CollectionViewSource m_data;
        private string m_searchName = "";

        public PhoneBookSortOrder SortOrder
        {
            get { return m_sortOrder; }
            set 
            { 
                if (value != m_sortOrder)
                {
                    m_sortOrder = value;
                    OnPropertyChanged("SortOrder");
                    FilterPhoneBook();
                }
            }
        }

        public string SearchName
        {
            get { return m_searchName; }
            set 
            {
                if (value != m_searchName)
                {
                    m_searchName = value;
                    OnPropertyChanged("SearchName");
                    FilterPhoneBook();
                }
            }
        }

        public ObservableCollection<PhoneBookPostObject> ThePhoneBook
        {
            get { return m_thePhoneBook; }
        }

        public System.ComponentModel.ICollectionView FilteredPhoneBook
        {
            get { return m_data.View; }
        }

        public bool[] SimIndexUsed { get; set; }

        /// <summary>
        /// Written by GetFreeSimIndex but never read in the shown code.
        /// </summary>
        private int m_lastFreeIndex = 1;

        /// <summary>
        /// Creates a new PhoneBook object instance.
        /// </summary>
        /// <param name="p_diskPhoneBook">A list of PhoneBookPostObjects containing the physical phone book</param>
        public PhoneBook(List<PhoneBookPostObject> p_diskPhoneBook)
        {
            m_thePhoneBook = new ObservableCollection<PhoneBookPostObject>();

            m_data = new CollectionViewSource();
            // The view sorts by Name in the direction SortOrder gives, see FilterPhoneBook.
            m_data.Source = m_thePhoneBook;
            SortDescription sd = new SortDescription();
            sd.PropertyName = "Name";
            m_data.SortDescriptions.Add(sd);

            if (p_diskPhoneBook != null)
            {
                foreach (PhoneBookPostObject post in p_diskPhoneBook)
                {
                    m_thePhoneBook.Add(post);
                }
            }
        }

        /// <summary>
        /// Shows the contacts whose name starts with SearchName (case ignored, as the search box
        /// of the messages does), and those being edited, such as a new one, sorted by name as
        /// SortOrder says.
        /// </summary>
        public void FilterPhoneBook()
        {
            // Sorting first: a change of the source's sort applies its own settings to the view again.
            m_data.SortDescriptions[0] = new SortDescription("Name", (m_sortOrder == PhoneBookSortOrder.NameDes) ? ListSortDirection.Descending : ListSortDirection.Ascending);
            m_data.View.Filter = (m_searchName.Length == 0) ? null : new Predicate<object>(p => ((PhoneBookPostObject)p).IsEditing || ((PhoneBookPostObject)p).Name.StartsWith(m_searchName, StringComparison.CurrentCultureIgnoreCase));
        }
        /// <summary>
        /// Adds a new post item to the phone book. Does not add it to the disk PhoneBook.
        /// </summary>
        public PhoneBookPostObject AddNewPost()
        {
            PhoneBookPostObject newPost = new PhoneBookPostObject();

            // The new post is left in edit mode; DeletePost ends the edit before removing it.
            newPost.BeginEdit();

            m_thePhoneBook.Add(newPost);

            return newPost;
        }

        public int PhoneBookLength
        {
            get { return m_thePhoneBook.Count; }
        }

        public bool DeletePost(PhoneBookPostObject post)
        {
            post.EndEdit();
            return m_thePhoneBook.Remove(post);
        }

        /// <summary>
        /// Imports a phone book in XML format or CSV format and store it in the database
        /// CSV format: contact_name/type,number
        /// types: M = Mobile, W = Work, H = Home, O = Other
        /// </summary>
        /// <param name="filePath">The path to the XML file containing the phone book</param>
        /// <returns>True if import was success, otherwise flase</returns>
        public bool ImportPhoneBook(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            List<PhoneBookPostObject> tmpContactList = new List<PhoneBookPostObject>();
            if (PhoneBookXmlDataSource.IsXMLValid(filePath))
            {
                tmpContactList = PhoneBookXmlDataSource.ImportPhoneBook(filePath);
                if (tmpContactList == null)
                {
                    return false;
                }
            }
            else
            {
                //file is a cvs file
                //read from disk
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader readText = new StreamReader(fs);
                while (!readText.EndOfStream)
                {
                    string line = readText.ReadLine();
                    //file format is csv (Name,Number)
                    string[] arr = null;
                    // Quoted fields: the separator between them is swapped for a placeholder and
                    // the line, without its outer quotes, splits only there. "Smith, J","123"
                    // gives Smith, J and 123; O'Brien,123 has no quoted separator and splits at
                    // its comma.
                    if(line.Contains('"') || line.Contains("'"))
                    {
                        line = line.Replace("\",\"", "#1827#");
                        line = line.Replace("','", "#1827#");
                        arr = line.Contains("#1827#") ? line.Trim('"', '\'').Split(new string[] { "#1827#" }, StringSplitOptions.None) : line.Split(new char[] { ',' });
                        arr[0] = arr[0].Replace("#1827#", ","); 
                    }
                    else
                    {
                        arr = line.Split(new char[] { ',' });
                    }
                    
                    // Lines that do not split into exactly two fields are skipped without error.
                    if (arr != null && arr.Length == 2 )
                    {
                        // A name of the form Name/X marks the newer export format, where each line
                        // carries one number and X gives its type.
                        string[] nameField = arr[0].Split(new char[] { '/' });
                        
                        string number = arr[1].Replace(" ", "");

                        if (nameField.Length == 2)
                        {
                            //This is a phonebook exported with new format. Add number to existing contact or create a new if no contact with that name exist.

                            //Find existing contact
                            IEnumerable<PhoneBookPostObject> existingContact = tmpContactList.Where(p => p.Name.Equals(nameField[0]) && p.LegacyNumberFormat.Equals(false));
                            PhoneBookPostObject tmpContact;

                            //Check if existing contacts was found, otherwise create a new contact
                            if (existingContact.Count() == 0)
                            {
                                tmpContact = new PhoneBookPostObject();
                                tmpContact.Name = nameField[0];
                                tmpContactList.Add(tmpContact);
                            }
                            else
                            {
                                tmpContact = existingContact.First();
                            }

                            //Add number to correct NumberType
                            switch (nameField[1])
                            {
                                case "M": tmpContact.MobileNumber = number; break;
                                case "H": tmpContact.HomeNumber = number; break;
                                case "W": tmpContact.WorkNumber = number; break;
                                case "O": tmpContact.OtherNumber = number; break;
                                // Unknown type letters are ignored, but the contact is still
                                // created.
                                default: break;
                            }
                        }
                        else
                        {
                            //This is a oldstyle format. Save the number as mobile number
                            //We do not have to check if exported phone book where exported with legacy number mode since they will not exist in oldstyle format
                            tmpContactList.Add(new PhoneBookPostObject() { Name = arr[0], MobileNumber = number, LegacyNumberFormat = true });
                        }
                    }
                }
                readText.Close();
                fs.Close();
            }

            //Import to database
            PhoneBookXmlDataSource db = new PhoneBookXmlDataSource();
            foreach (PhoneBookPostObject item in tmpContactList)
            {
                db.InsertPost(item);
                ThePhoneBook.Add(item);
            }

            return true;
        }

        public bool ExportPhoneBook(string filePath)
        {
            // Matches ".csv" anywhere in the path, not only as the extension; anything else is
            // written as XML.
            if (filePath.Contains(".csv"))
                return ExportPhoneBookCsv(ThePhoneBook, filePath);
            else 
                return PhoneBookXmlDataSource.ExportPhoneBook(ThePhoneBook, filePath);
        }

        public bool ExportPhoneBookCsv(ObservableCollection<PhoneBookPostObject> posts, string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            try
            {
                string s;
                foreach (PhoneBookPostObject post in posts)
                {
                    s = "";
                    // One line per non-empty number in Name/Type,Number form, the format
                    // ImportPhoneBook reads back. A name containing a comma or slash will not
                    // import back as written.
                    if (post.WorkNumber.Length > 0)
                    {
                        s = post.Name + "/W," + post.WorkNumber;
                        sw.WriteLine(s);
                    }
                    if (post.HomeNumber.Length > 0)
                    {
                        s = post.Name + "/H," + post.HomeNumber;
                        sw.WriteLine(s);
                    }
                    if (post.MobileNumber.Length > 0)
                    {
                        s = post.Name + "/M," + post.MobileNumber;
                        sw.WriteLine(s);
                    }
                    if (post.OtherNumber.Length > 0)
                    {
                        s = post.Name + "/O," + post.OtherNumber;
                        sw.WriteLine(s);
                    }
                }
            }
            catch (Exception ex)
            {
                Calvalin.SOLDAFEN.Debug.SoldafenDbg.LogException(ex, Calvalin.SOLDAFEN.Debug.Block.BLOCK_UTIL, "ExportPhoneBookCsv", "Could not save file: {0}", filePath);
                return false;
            }
            finally
            {
                sw.Close();
                fs.Close();
            }
            return true;
        }

        /// <summary>
        /// Searches for a matching post with the idenifier id in the ThePhoneBook list.
        /// </summary>
        /// <param name="id">The post identifier string</param>
        /// <returns>A corresponding post if match was found, null otherwise</returns>
        public PhoneBookPostObject GetPostFromId(int id)
        {
            foreach (PhoneBookPostObject post in ThePhoneBook)
            {
                if (id == post.ID)
                {
                    return post;
                }
            }
            return null;
        }

        /// <summary>
        /// Not called in the shown code; any other sort order leaves the sequence as given.
        /// </summary>
        private IEnumerable<PhoneBookPostObject> sortPhoneBookList(IEnumerable<PhoneBookPostObject> res)
        {
            switch (SortOrder)
            {
                case PhoneBookSortOrder.NameAsc:
                    return res.OrderBy(p => p.Name);
                case PhoneBookSortOrder.NameDes:
                    return res.OrderByDescending(p => p.Name);
                default:
                    return res;
            }
        }

        /// <summary>
        /// Searches for a matching post where there is a matching number using the specified unique SIM id in postobjects list
        /// </summary>
        /// <param name="p_simid">The unique id on the SIM card</param>
        /// <returns>A corresponding post if match was found, null otherwise</returns>
        internal PhoneBookPostObject GetPostFromSimId(int p_simid)
        {
            foreach (PhoneBookPostObject post in ThePhoneBook)
            {
                if ((p_simid == post.MobileNumberSimID) || (p_simid == post.WorkNumberSimID)
                    || (p_simid == post.HomeNumberSimID) || (p_simid == post.OtherNumberSimId))
                {
                    return post;
                }
            }
            return null;
        }

        /// <summary>
        /// Get PhoneBookPostObject out of PhoneBook thats a match
        /// </summary>
        public PhoneBookPostObject GetSimContact(string name, string number)
        {
            PhoneBookPostObject tmpContact = null;

            // Needs an exact name and one of the four numbers to match exactly; the first match in
            // list order wins.
            IEnumerable<PhoneBookPostObject> result = ThePhoneBook.Where(post => post.Name == name && (post.MobileNumber == number || post.HomeNumber == number || post.WorkNumber == number || post.OtherNumber == number));

            if (result.Count() > 0)
            {
                tmpContact = result.First();
            }
            return tmpContact;
        }

        //Used when WM cut off the name
        public PhoneBookPostObject GetCutOffSimContact(string name, string number)
        {
            PhoneBookPostObject tmpContact = null;

            // Prefix match on the name handles names shortened by the device, so several contacts
            // may qualify and the first in list order is used.
            IEnumerable<PhoneBookPostObject> result = ThePhoneBook.Where(post => post.Name.StartsWith(name) && (post.MobileNumber == number || post.HomeNumber == number || post.WorkNumber == number || post.OtherNumber == number));

            if (result.Count() > 0)
            {
                tmpContact = result.First();
            }
            return tmpContact;
        }
        
        /// <summary>
        /// Returns a contact if a number matches in the contact list.
        /// </summary>
        internal PhoneBookPostObject GetPost(string p_number)
        {
            //Dictionary ensures that there will only 1 posts with the same number
            Dictionary<string, PhoneBookPostObject> possibleMatches = new Dictionary<string, PhoneBookPostObject>();

            foreach (PhoneBookPostObject post in ThePhoneBook)
            {
                if (IsNbrsMatching(p_number, post.MobileNumber) && !possibleMatches.ContainsKey(post.MobileNumber))
                {
                    possibleMatches.Add(post.MobileNumber, post);
                }
                if (IsNbrsMatching(p_number, post.WorkNumber) && !possibleMatches.ContainsKey(post.WorkNumber))
                {
                    possibleMatches.Add(post.WorkNumber, post);
                }
                if (IsNbrsMatching(p_number, post.HomeNumber) && !possibleMatches.ContainsKey(post.HomeNumber))
                {
                    possibleMatches.Add(post.HomeNumber, post);
                }
                if (IsNbrsMatching(p_number, post.OtherNumber) && !possibleMatches.ContainsKey(post.OtherNumber))
                {
                    possibleMatches.Add(post.OtherNumber, post);
                }
            }

            if (possibleMatches.Count > 0)
            {
                return BestMatch(p_number, possibleMatches);
            }

            return null;
        }

        /// <summary>
        /// Int32.MinValue means not yet read; the registry is read once per process and later
        /// changes are ignored.
        /// </summary>
        static int cashedNbrOfDigitsForContactMatch = Int32.MinValue;

        /// <summary>
        /// Checks if two numbers are matching
        /// </summary>
        internal static bool IsNbrsMatching(string nbr1, string nbr2)
        {
            if (cashedNbrOfDigitsForContactMatch == Int32.MinValue)
            {
                cashedNbrOfDigitsForContactMatch = Common.RegistryHandler.GetNbrOfDigitsForContactMatch();
            }
           
            if (nbr1 == null || nbr2 == null || nbr1 == "" || nbr2 == "")
            {
                return false;
            }

            if (nbr1.Equals(nbr2))
            {
                return true;
            }

            // Numbers that are not equal only match on their last N digits, where N is the
            // configured count; with N = 7, 0701234567 and +46701234567 match on 1234567.
            if (nbr1.Length < cashedNbrOfDigitsForContactMatch || nbr2.Length < cashedNbrOfDigitsForContactMatch)
            {
                return false;
            }

            return nbr1.Substring(nbr1.Length - cashedNbrOfDigitsForContactMatch, cashedNbrOfDigitsForContactMatch).Equals(nbr2.Substring(nbr2.Length - cashedNbrOfDigitsForContactMatch, cashedNbrOfDigitsForContactMatch));
        }

        /// <summary>
        /// Removes 00 or + from number
        /// </summary>
        internal static string StripNbr(string p_number)
        {
            //Remove 00 from numbers
            if (p_number.StartsWith("00"))
            {
                p_number = p_number.Substring(2);
            }

            //Remove 0 from start of number and remove + from number
            if (p_number.StartsWith("0") || p_number.StartsWith("+"))
            {
                p_number = p_number.Substring(1);
            }
            return p_number;
        }

        /// <summary>
        /// Narrows candidates by comparing one more trailing digit each round, starting after the
        /// configured count. A candidate is returned at once when either stripped number is shorter
        /// than the configured count or too short for the current digit count, and the first of the
        /// last round's candidates when one more digit would rule out them all.
        /// </summary>
        internal static PhoneBookPostObject BestMatch(string nbr1, Dictionary<string, PhoneBookPostObject> possibleMatches)
        {
            bool match = false;
            int nbrOfMatchingDigits = cashedNbrOfDigitsForContactMatch;
            string nbr2 = String.Empty;
            List<string> toBeRemoved = new List<string>();

            while (possibleMatches.Count > 0)
            {
                nbrOfMatchingDigits++;

                foreach (KeyValuePair<string, PhoneBookPostObject> post in possibleMatches)
                {
                    // nbr1 is stripped again on every pass, so each call can remove further
                    // leading zeros or plus signs.
                    nbr1 = StripNbr(nbr1);
                    nbr2 = StripNbr(post.Key);

                    if (nbr1.Length < cashedNbrOfDigitsForContactMatch || nbr2.Length < cashedNbrOfDigitsForContactMatch)
                    {
                        return post.Value;
                    }

                    if (nbrOfMatchingDigits <= nbr1.Length && nbrOfMatchingDigits <= nbr2.Length)
                    {
                        match = nbr1.Substring(nbr1.Length - nbrOfMatchingDigits).Equals(nbr2.Substring(nbr2.Length - nbrOfMatchingDigits));

                        if (!match)
                        {
                            toBeRemoved.Add(post.Key);
                        }
                    }
                    else
                    {
                        return post.Value;
                    }
                }

                if (toBeRemoved.Count == possibleMatches.Count)
                {
                    break;
                }

                // Removal is deferred because the dictionary cannot be changed while it is being
                // enumerated.
                foreach (string s in toBeRemoved)
                {
                    possibleMatches.Remove(s);
                }
                toBeRemoved.Clear();
            }

            // The candidates left matched on the most trailing digits.
            foreach (KeyValuePair<string, PhoneBookPostObject> post in possibleMatches)
            {
                return post.Value;
            }

            return null;
        }

        internal int GetFreeSimIndex()
        {
            if (SimIndexUsed == null)
            {
                return -1;
            }

            // Index 0 is never handed out; the first unused index from 1 upward is returned, or -1
            // when all are used or no SIM table is set.
            for (int i = 1; i < SimIndexUsed.Length; i++)
            {
                if (!SimIndexUsed[i])
                {
                    m_lastFreeIndex = i;
                    return m_lastFreeIndex;
                }
            }

            return -1;
        }
    }
}
