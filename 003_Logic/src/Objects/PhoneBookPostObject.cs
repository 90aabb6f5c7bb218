/*
 * Holds one phone-book contact for data binding: a name, an email address and four phone numbers
 * (mobile, home, work, other), each number with a SIM id and a selection flag. Most setters raise
 * a change notification only when the value actually differs. Group membership comes from the
 * shared ContactGroups instance. IsInGroups lists the names of groups holding a post for this
 * contact's ID, while EditGroups builds one GroupsHelper row per group, carrying the stored
 * per-number choices. Both lists are built on first read and refreshed only when their Update
 * methods are called again.
 */
using System;
using System.Linq;
using Logic.Lang;
using Logic.PhoneLog;
using Logic.Customization;
using System.Collections.ObjectModel;

namespace Logic.Objects
{
    public class PhoneBookPostObject : BindableObject
    {
        /// <summary>
        /// The constructor sets the string fields to empty. The Stated properties read Length and
        /// the group builders call Equals on them, so a null set through a setter makes those reads
        /// throw.
        /// </summary>
        private String m_name;
        private String m_mobileNumber;
        private String m_homeNumber;
        private String m_workNumber;
        private Boolean m_workNumberIsSelected;
        private Boolean m_homeNumberIsSelected;
        private Boolean m_mobileNumberIsSelected;

        /// <summary>
        /// Null means the list was never built. The IsInGroups getter uses that null to trigger the
        /// first build, and later reads return the same instance.
        /// </summary>
        private ObservableCollection<GroupsHelper> m_isInGroups;
        /// <summary>
        /// Same lazy scheme as m_isInGroups, but filled with one editable row per group rather than
        /// only the groups the contact belongs to.
        /// </summary>
        private ObservableCollection<GroupsHelper> m_editGroups;

        private Boolean m_showGroups;
        
        /// <summary>
        /// Starts at -1. Both group builders match contacts by comparing this to each post's
        /// PhoneBookPostID, so it has to hold the contact's real id before the lists are built or
        /// rebuilt.
        /// </summary>
        public int ID { get; set; }

        private int otherNumberSimId;
        private String otherNumber;
        private String m_emailAddress;
        private Boolean otherNumberIsSelected;

        /// <summary>
        /// After the first read, the list is not refreshed on its own. Changes in ContactGroups or
        /// to ID appear only after UpdateIsInGroups is called again.
        /// </summary>
        public ObservableCollection<GroupsHelper> IsInGroups
        {
            get
            {
                if (m_isInGroups == null)
                {
                    UpdateIsInGroups();
                }
                return m_isInGroups;
            }
        }
        /// <summary>
        /// Built on first read like IsInGroups. Later edits to the numbers or to the groups need an
        /// explicit UpdateEditGroups call to show up in the rows.
        /// </summary>
        public ObservableCollection<GroupsHelper> EditGroups
        {
            get
            {
                if (m_editGroups == null)
                {
                    UpdateEditGroups();
                }
                return m_editGroups;
            }
        }
        public Boolean ShowGroups
        {
            get { return m_showGroups; }
            set
            {
                if (value != m_showGroups)
                {
                    m_showGroups = value;
                    OnPropertyChanged("ShowGroups");
                }
            }
        }

        /// <summary>
        /// All SIM ids start at -1 from the constructor.
        /// </summary>
        public int MobileNumberSimID { get; set; }
        public int WorkNumberSimID { get; set; }
        public int HomeNumberSimID { get; set; }

        /// <summary>
        /// Unlike the number setters, this one raises no change notification.
        /// </summary>
        public int OtherNumberSimId
        {
            get
            {
                return otherNumberSimId;
            }
            set
            {
                otherNumberSimId = value;
            }
        }

        public String Name
        {
            get
            {
                return m_name;
            }
            set
            {
                if (value != m_name)
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public String MobileNumber
        {
            get
            {
                return m_mobileNumber;
            }
            set
            {
                if (value != m_mobileNumber)
                {
                    m_mobileNumber = value;
                    OnPropertyChanged("MobileNumber");
                }
            }
        }

        public String HomeNumber
        {
            get
            {
                return m_homeNumber;
            }
            set
            {
                if (value != m_homeNumber)
                {
                    m_homeNumber = value;
                    OnPropertyChanged("HomeNumber");
                }
            }
        }

        public String WorkNumber
        {
            get
            {
                return m_workNumber;
            }
            set
            {
                if (value != m_workNumber)
                {
                    m_workNumber = value;
                    OnPropertyChanged("WorkNumber");
                }
            }
        }

        public String OtherNumber
        {
            get
            {
                return otherNumber;
            }
            set
            {
                if (value != otherNumber)
                {
                    otherNumber = value;
                    OnPropertyChanged("OtherNumber");
                }
            }
        }

        public String EmailAddress
        {
            get
            {
                return m_emailAddress;
            }
            set
            {
                if (value != m_emailAddress)
                {
                    m_emailAddress = value;
                    OnPropertyChanged("EmailAddress");
                }
            }
        }

        public Boolean WorkNumberIsSelected
        {
            get
            {
                return m_workNumberIsSelected;
            }
            set
            {
                if (value != m_workNumberIsSelected)
                {
                    m_workNumberIsSelected = value;
                    OnPropertyChanged("WorkNumberIsSelected");
                }
            }
        }

        public Boolean HomeNumberIsSelected
        {
            get
            {
                return m_homeNumberIsSelected;
            }
            set
            {
                if (value != m_homeNumberIsSelected)
                {
                    m_homeNumberIsSelected = value;
                    OnPropertyChanged("HomeNumberIsSelected");
                }
            }
        }

        public Boolean MobileNumberIsSelected
        {
            get
            {
                return m_mobileNumberIsSelected;
            }
            set
            {
                if (value != m_mobileNumberIsSelected)
                {
                    m_mobileNumberIsSelected = value;
                    OnPropertyChanged("MobileNumberIsSelected");
                }
            }
        }

        public Boolean OtherNumberIsSelected
        {
            get
            {
                return otherNumberIsSelected;
            }
            set
            {
                if (value != otherNumberIsSelected)
                {
                    otherNumberIsSelected = value;
                    OnPropertyChanged("OtherNumberIsSelected");
                }
            }
        }


        /// <summary>
        /// Set once in the constructor from SmsMessage.Instance(), so every contact starts out
        /// pointing at that same returned object.
        /// </summary>
        public SmsMessage Message { get; set; }
        /// <summary>
        /// Fetched from the singleton on every read rather than cached in a field.
        /// </summary>
        public SMSCustomization Customization { get { return SMSCustomization.Instance(); } }


        private Boolean m_isSavedOnSim;
        public Boolean IsSavedOnSim
        {
            get { return m_isSavedOnSim; }
            // Raises a notification on every assignment, even when the value is unchanged.
            set { m_isSavedOnSim = value; OnPropertyChanged("IsSavedOnSim"); }
        }

        private Boolean legacyNumberFormat;
        /// <summary>
        /// Plain flag with no notification; bound views will not see later changes to it.
        /// </summary>
        public Boolean LegacyNumberFormat
        {
            get
            {
                return legacyNumberFormat;
            }
            set
            {
                legacyNumberFormat = value;
            }
        }

        /// <summary>
        /// Reads the static SMSManager flag on each access and never notifies by itself. Callers
        /// can use RaisePropertyChanged("IsSimAvailable") to make bindings re-read it.
        /// </summary>
        public Boolean IsSimAvailable { get { return SMSManager.IsSimAvaible; } }

        /// <summary>
        /// True for any non-empty string, including whitespace-only input. This property and the
        /// other three Stated properties do not notify when their number changes.
        /// </summary>
        public Boolean WorkNumberStated
        {
            get
            {
                if (m_workNumber.Length > 0)
                    return true;
                return false;
            }
        }
        public Boolean MobileNumberStated
        {
            get
            {
                if (m_mobileNumber.Length > 0)
                    return true;
                return false;
            }
        }
        public Boolean HomeNumberStated
        {
            get
            {
                if (m_homeNumber.Length > 0)
                    return true;
                return false;
            }
        }
        public Boolean OtherNumberStated
        {
            get
            {
                if (otherNumber.Length > 0)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Mirrors SMSManager.IsResendingOutbox on each read, with no notification of its own.
        /// </summary>
        public Boolean IsResendingOutbox
        {
            get { 
                return SMSManager.IsResendingOutbox;
            }
        }
        
        /// <summary>
        /// Fills every string with empty and every id with -1, so a new contact has no stated
        /// numbers and matches no real group post.
        /// </summary>
        public PhoneBookPostObject()
        {
            Message = SmsMessage.Instance();
            ID = -1;
            MobileNumberSimID = -1;
            WorkNumberSimID = -1;
            HomeNumberSimID = -1;
            otherNumberSimId = -1;
            m_name = "";
            m_workNumber = "";
            m_mobileNumber = "";
            m_homeNumber = "";
            otherNumber = "";
            legacyNumberFormat = false;
            m_emailAddress = String.Empty;
        }

        /// <summary>
        /// The same collection instance is cleared and refilled, so anything bound to EditGroups
        /// sees the changes. When ShowGroupsInContact is false, the list is left as it was: empty
        /// on first creation, and the previous rows otherwise.
        /// </summary>
        public void UpdateEditGroups()
        {

            if (m_editGroups == null)
                m_editGroups = new ObservableCollection<GroupsHelper>();

            if (Customization.ShowGroupsInContact)
            {
                ContactGroups cgs = ContactGroups.Instance();

                m_editGroups.Clear();
                // get groups   
                foreach (ContactGroupObject cg in cgs.Groups)
                {

                    GroupsHelper gh = new GroupsHelper();
                    gh.Name = cg.Name;

                    // Selects this contact's posts within the current group cg.
                    var q = from g in cg.Contacts where g.PhoneBookPostID == ID select g;

                    // Copies the stored choices only when exactly one post matches. With no match,
                    // or with duplicates (for example two posts with ID 5 in one group, giving
                    // Count 2), all four selection flags keep their default false.
                    if (q.Count() == 1)
                    {
                        ContactGroupPost cgp = q.First();
                        gh.MobileNumberIsSelected = cgp.UseMobileNumber;
                        gh.WorkNumberIsSelected = cgp.UseWorkNumber;
                        gh.HomeNumberIsSelected = cgp.UseHomeNumber;
                        gh.OtherNumberIsSelected = cgp.UseOtherNumber;
                    }

                    // Each row keeps a reference to its source group, so edits made on the row can
                    // be traced back to that group.
                    gh.ContactGroup = cg;
                    // Copied from this contact into every row at build time. If the contact's
                    // numbers change later, these flags stay stale until the next rebuild.
                    gh.MobileNumberStated = !MobileNumber.Equals(String.Empty);
                    gh.WorkNumberStated = !WorkNumber.Equals(String.Empty);
                    gh.HomeNumberStated = !HomeNumber.Equals(String.Empty);
                    gh.OtherNumberStated = !OtherNumber.Equals(String.Empty);

                    m_editGroups.Add(gh);

                }
            }
        }
        /// <summary>
        /// Clears and refills the same collection instance. When ShowGroupsInContact is false, the
        /// list is left untouched.
        /// </summary>
        public void UpdateIsInGroups()
        {
            if (m_isInGroups == null)
                m_isInGroups = new ObservableCollection<GroupsHelper>();

            if (Customization.ShowGroupsInContact)
            {
                ContactGroups cgs = ContactGroups.Instance();

                m_isInGroups.Clear();
                // get groups   
                var query = from cg in cgs.Groups where cg.Contacts.Any<ContactGroupPost>(p => p.PhoneBookPostID == ID) select cg;

                foreach (ContactGroupObject cg in query)
                {
                    GroupsHelper gh = new GroupsHelper();
                    gh.Name = cg.Name;
                    m_isInGroups.Add(gh);
                }
            }
        }
        /// <summary>
        /// Public wrapper for the change notification, for computed properties such as the Stated
        /// ones and IsResendingOutbox, which never raise it on their own.
        /// </summary>
        public void RaisePropertyChanged(string name)
        {
            OnPropertyChanged(name);
        }
    }


    /// <summary>
    /// One row per contact group used by EditGroups. Its selection setters notify on every
    /// assignment, while the Stated properties are plain values set when the row is built.
    /// </summary>
    public class GroupsHelper : WMObject
    {
        public String Name { get; set; }

        private Boolean m_mobile;
        public Boolean MobileNumberIsSelected
        {
            get { return m_mobile; }
            set { m_mobile = value; OnPropertyChanged("MobileNumberIsSelected"); }
        }

        private Boolean m_home;
        public Boolean HomeNumberIsSelected
        {
            get { return m_home; }
            set { m_home = value; OnPropertyChanged("HomeNumberIsSelected"); }
        }

        private Boolean m_otherNumberIsSelected;
        public Boolean OtherNumberIsSelected
        {
            get { return m_otherNumberIsSelected; }
            set { m_otherNumberIsSelected = value; OnPropertyChanged("OtherNumberIsSelected"); }
        }

        private Boolean m_workNumberIsSelected;
        public Boolean WorkNumberIsSelected
        {
            get { return m_workNumberIsSelected; }
            set { m_workNumberIsSelected = value; OnPropertyChanged("WorkNumberIsSelected"); }
        }

        /// <summary>
        /// Unlike the selection flags above, these raise no notification, and only UpdateEditGroups
        /// fills them.
        /// </summary>
        public Boolean MobileNumberStated { get; set; }
        public Boolean WorkNumberStated { get; set; }
        public Boolean HomeNumberStated { get; set; }
        public Boolean OtherNumberStated { get; set; }
        public SMSCustomization Customization { get { return SMSCustomization.Instance(); } }

        /// <summary>
        /// UpdateEditGroups sets this on each row it builds. Rows built by UpdateIsInGroups leave
        /// it null.
        /// </summary>
        public ContactGroupObject ContactGroup { get; set; }
    }

}
