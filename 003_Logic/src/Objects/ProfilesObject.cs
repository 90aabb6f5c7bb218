/*
 * Keeps the bindable state of the device's connection profiles: a list of user profiles, a list of
 * system profiles, the current profile, the manual/automatic mode and the selected row indexes,
 * and raises change notifications so bound views refresh. Initialize must hand over the device
 * before any method that reaches m_wmCore is called. UpdateProfileList reads the device's
 * profiles, sorts them by name and, on the dispatcher thread, splits them into the two lists and
 * finds the current profile's row again. Edits go through BeginEdit, EndEdit and CancelEdit on
 * CustomProfile. SaveProfile writes them to the device, while CancelProfile and RejectChanges roll
 * them back. UpdateCustomProfilesFromConnectionProfiles reads an operator CSV and saves profiles
 * matching a network code that are not yet listed.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Logic.Controls;
using System.IO;
using System.Threading;
using Calvalin.SOLDAFEN;
using Logic.Lang;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;

namespace Logic.Objects
{
    /// <summary>
    /// Tha Profile Object
    /// </summary>
    public class ProfilesObject : WMObject
    {
        #region CSV file positions
        /// <summary>
        /// Column indexes in the operator CSV. The first four columns are required.
        /// ReadConnectionProfileCSV reads the later ones only when the line has that many columns.
        /// </summary>
        private const int CONNECTION_PROFILE_CSV_POS_MCC = 0;
        private const int CONNECTION_PROFILE_CSV_POS_HAS_THREE_DIGITS_MNC = 1;
        private const int CONNECTION_PROFILE_CSV_POS_MNCs = 2;
        private const int CONNECTION_PROFILE_CSV_POS_PROFILE_NAME = 3;
        private const int CONNECTION_PROFILE_CSV_POS_APN = 4;
        private const int CONNECTION_PROFILE_CSV_POS_USERNAME = 5;
        private const int CONNECTION_PROFILE_CSV_POS_PASSWORD = 6;
        private const int CONNECTION_PROFILE_CSV_POS_DNS = 7;
        private const int CONNECTION_PROFILE_CSV_POS_AUTOLOAD = 8;
        private const int CONNECTION_PROFILE_CSV_POS_APN2 = 9;
        private const int CONNECTION_PROFILE_CSV_POS_DNS2 = 10;
        private const int CONNECTION_PROFILE_CSV_POS_AUTH_PROTOCOL = 11;

        /// <summary>
        /// Column indexes for a custom profile CSV layout, which starts with an ID and has no MCC
        /// or MNC columns.
        /// </summary>
        private const int CUSTOM_PROFILE_CSV_POS_ID = 0;
        private const int CUSTOM_PROFILE_CSV_POS_PROFILE_NAME = 1;
        private const int CUSTOM_PROFILE_CSV_POS_APN = 2;
        private const int CUSTOM_PROFILE_CSV_POS_USERNAME = 3;
        private const int CUSTOM_PROFILE_CSV_POS_PASSWORD = 4;
        private const int CUSTOM_PROFILE_CSV_POS_DNS = 5;
        private const int CUSTOM_PROFILE_CSV_POS_AUTOLOAD = 6;
        private const int CUSTOM_PROFILE_CSV_POS_APN2 = 7;
        private const int CUSTOM_PROFILE_CSV_POS_DNS2 = 8;
        private const int CUSTOM_PROFILE_CSV_POS_AUTH_PROTOCOL = 9;
        #endregion

        /// <summary>
        /// Dispatcher of the thread that built this object. UpdateProfileList sends list changes to
        /// it, because the collections are bound to the UI.
        /// </summary>
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Null until Initialize is called. Every add, modify, delete, set and list call to the
        /// device goes through it.
        /// </summary>
        private IDevice m_wmCore = null;

        /// <summary>
        /// Set at the end of updateProfileLists. UpdateCustomProfilesFromConnectionProfiles loads
        /// the list first only while this is false.
        /// </summary>
        private bool m_isUpdatedProfileList = false;

        /// <summary>
        /// Setters in this class compare by reference, so only assigning a different instance
        /// raises a change. The constructor assigns an empty instance so getters that read
        /// CurrentProfile.ID have an object to read.
        /// </summary>
        private CustomProfile m_currentProfile;
        /// <summary>
        /// The current Profile
        /// </summary>
        public CustomProfile CurrentProfile
        {
            get { return m_currentProfile; }
            set
            {
                if (value != m_currentProfile)
                {
                    m_currentProfile = value;
                    OnPropertyChanged("CurrentProfile");
                }
            }
        }
        
        private ObservableCollection<CustomProfile> m_customProfileList;
        /// <summary>
        /// The list that contains all the custom profiles
        /// </summary>
        public ObservableCollection<CustomProfile> CustomProfileList
        {
            get { return m_customProfileList; }
            set
            {
                if (value != m_customProfileList)
                {
                    m_customProfileList = value;
                    OnPropertyChanged("CustomProfileList");
                }
            }
        }

        private ObservableCollection<CustomProfile> m_systemProfileList;
        /// <summary>
        /// The list that contains all the system profiles
        /// </summary>
        public ObservableCollection<CustomProfile> SystemProfileList
        {
            get { return m_systemProfileList; }
            set
            {
                if (value != m_systemProfileList)
                {
                    m_systemProfileList = value;
                    OnPropertyChanged("SystemProfileList");
                }
            }
        }

        /// <summary>
        /// Row in CustomProfileList; -1 means no row. HasProfileSelectionChanged reads this value,
        /// so changing it also notifies that property.
        /// </summary>
        private int m_manualSelectedProfileIndex;
        /// <summary>
        /// The index of the manually selected profile
        /// </summary>
        public int ManualSelectedProfileIndex
        {
            get { return m_manualSelectedProfileIndex; }
            set
            {
                if (value != m_manualSelectedProfileIndex)
                {
                    m_manualSelectedProfileIndex = value;
                    OnPropertyChanged("ManualSelectedProfileIndex");
                    OnPropertyChanged("HasProfileSelectionChanged");
                }
            }
        }

        /// <summary>
        /// Tells if the profile selection differs from the current profile
        /// </summary>
        /// <returns>Returns true if HasProfileSelectionChanged, otherwise false</returns>
        public bool HasProfileSelectionChanged
        {
            // Worked cases: current HPSettings in automatic mode gives false; HPSettings in manual
            // mode gives true; custom ID 5 in automatic mode gives true; custom ID 5 in manual
            // mode gives false only if the chosen row holds ID 5. NoProfileSelected in manual mode
            // falls through to the row check.
            get
            {
                if ((CurrentProfile.ID == (int)SystemProfilesEnum.HPSettings) && (ChoseProfileManual == false))
                    return false;
                if ((CurrentProfile.ID == (int)SystemProfilesEnum.NoProfileSelected) && (ChoseProfileManual == false))
                    return false;
                if ((CurrentProfile.ID == (int)SystemProfilesEnum.HPSettings) && (ChoseProfileManual == true))
                    return true;
                if ((CurrentProfile.ID != (int)SystemProfilesEnum.HPSettings) && (ChoseProfileManual == false))
                    return true;
                // Manual mode with a custom current profile is unchanged only when the chosen row
                // holds the current ID. An index equal to Count is how updateProfileLists reports
                // "current not found", and -1 is "nothing chosen", hence the bound checks.
                if ((ManualSelectedProfileIndex >= 0) && (ManualSelectedProfileIndex < CustomProfileList.Count) && CurrentProfile.ID != ((int)SystemProfilesEnum.HPSettings) &&
                   (CustomProfileList[ManualSelectedProfileIndex].ID == CurrentProfile.ID))
                    return false;
                return true;
            }
        }

        private bool m_choseProfileManual;
        /// <summary>
        /// A boolean that decides if you have choosen a profile manully or not
        /// </summary>
        public bool ChoseProfileManual
        {
            get { return m_choseProfileManual; }
            set
            {
                // HasProfileSelectionChanged depends on this flag, so both notifications are
                // raised.
                if (value != m_choseProfileManual)
                {
                    m_choseProfileManual = value;
                    OnPropertyChanged("ChoseProfileManual");
                    OnPropertyChanged("HasProfileSelectionChanged");
                }
            }
        }

        private int m_selectedProfileIndex;
        /// <summary>
        /// The selected index
        /// </summary>
        public int SelectedProfileIndex
        {
            get { return m_selectedProfileIndex; }
            set
            {
                // Setting this index also raises HasSelectedCustomProfile so bindings re-read it.
                // The flag's own value changes only through its setter.
                if (value != m_selectedProfileIndex)
                {
                    m_selectedProfileIndex = value;
                    OnPropertyChanged("SelectedProfileIndex");
                    OnPropertyChanged("HasSelectedCustomProfile");
                }
            }
        }

        private bool m_HasSelectedCustomProfile;
        /// <summary>
        /// if HasSelectedCustomProfile, true if it has a CustomProfile
        /// </summary>
        public bool HasSelectedCustomProfile
        {
            get { return m_HasSelectedCustomProfile; }
            set
            {
                if (m_HasSelectedCustomProfile != value)
                {
                    m_HasSelectedCustomProfile = value;
                    OnPropertyChanged("HasSelectedCustomProfile");
                }
            }
        }

        /// <summary>
        /// A list with all the Authentication Protocols
        /// </summary>
        public Dictionary<string, string> AuthenticationProtocols
        {
            // Keyed by the localized display text. Each value is a five-character flag string with
            // a single '1', the same layout that ReadConnectionProfileCSV builds from protocol
            // names.
            get;
            set;
        }

        /// <summary>
        /// Shared source of the localized texts used for captions, messages and the protocol keys.
        /// </summary>
        private WMMessage m_message = WMMessage.Instance();

        /// <summary>
        /// If the user is showing the multiple window 
        /// </summary>
        public bool IsShowingMultipleWindow
        {
            // SetProfileAfterMutipleFound clears this once a profile has been chosen.
            get;
            set;
        }

        /// <summary>
        /// The matching Profile list
        /// </summary>
        public List<CustomProfile> MultipleProfilesList
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProfilesObject()
        {
            // Dispatcher.CurrentDispatcher belongs to the constructing thread, so the object has
            // to be built on the UI thread for the marshalling in UpdateProfileList to reach the
            // bound lists.
            CurrentProfile = new CustomProfile();
            CustomProfileList = new ObservableCollection<CustomProfile>();
            SystemProfileList = new ObservableCollection<CustomProfile>();
            m_dispatcher = Dispatcher.CurrentDispatcher;

            AuthenticationProtocols = new Dictionary<string, string>();
            // Dictionary.Add throws on a repeated key, so the five localized texts must all
            // differ.
            AuthenticationProtocols.Add(m_message.ProfileAuthProtNone, "00001");
            AuthenticationProtocols.Add(m_message.ProfileAuthProtPAP, "00010");
            AuthenticationProtocols.Add(m_message.ProfileAuthProtCHAP, "00100");
            AuthenticationProtocols.Add(m_message.ProfileAuthProtMsCHAP, "01000");
            AuthenticationProtocols.Add(m_message.ProfileAuthProtMsCHAPv2, "10000");
        }

        /// <summary>
        /// Initializes the ProfilesObject with a IDevice
        /// </summary>
        /// <param name="p_wmCore"></param>
        public void Initialize(IDevice p_wmCore)
        {
            m_wmCore = p_wmCore;
        }

        /// <summary>
        /// Method that handles the editing of the profile
        /// </summary>
        public void EditProfile(CustomProfile customProfile)
        {
            // Only opens the edit. SaveProfile commits it, and CancelProfile or RejectChanges roll
            // it back.
            customProfile.BeginEdit();
        }

        /// <summary>
        /// Method that deletes the profile
        /// </summary>
        public void DeleteProfile(CustomProfile customProfile)
        {
            // The profile in use cannot be deleted. The match is by ID, not by reference, so a
            // copy with the same ID is refused too.
            if (CurrentProfile.ID == customProfile.ID)
            {
                MessageBox.Show(m_message.ProfilesMessageCantDeleteSelected, m_message.SettingsHeaderProfiles,
                MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Information, MessageBoxIcon.WM);
                return;
            }
            int ret = m_wmCore.DeleteProfile(customProfile.ID);
            // The row is removed only after the device confirms the delete.
            if (ret == 0)
            {
                CustomProfileList.Remove(customProfile);
            }
            else
            {
                //Show message box error
                MessageBox.Show(m_message.ProfileDeleteWMCoreError + " " + m_wmCore.GetErrorMessage(ret, ref ret),
                    m_message.Error, MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, MessageBoxIcon.WM);
                // After a failed delete, the list is reloaded so it matches what the device still
                // holds.
                UpdateProfileList();
            }

        }

        /// <summary>
        /// Method handling New Profride
        /// </summary>
        /// <returns>Returns the index of the new profile</returns>
        public int NewProfile()
        {
            // ID -1 marks the profile as unsaved. SaveProfile adds it on the device, and
            // CancelProfile removes it from the list. The returned index is its appended position,
            // before any sorting.
            CustomProfile customProfile = new CustomProfile() { ID = -1, ProfileName = m_message.ProfileNewProfileDefaultName };
            CustomProfileList.Add(customProfile);
            customProfile.BeginEdit();
            return CustomProfileList.Count - 1;
        }

        /// <summary>
        /// Method for saving a WM Profile
        /// </summary>
        /// <param name="customProfile">The custom profile</param>
        /// <returns>the index it was saved on</returns>
        public int SaveProfile(CustomProfile customProfile)
        {
            // An empty name is rejected before the device or the edit state is touched; -1 tells
            // the caller nothing was saved.
            if (customProfile.ProfileName.Equals(string.Empty))
            {
                MessageBox.Show(m_message.MessageBoxProfileNameMissingText, m_message.MessageBoxMissingInformationHeader, MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, MessageBoxIcon.WM);
                return -1;
            }
            // The profile being saved is usually already in the list, so a count of 1 is itself.
            // For example, two rows named "Work" give 2 and are rejected. The match is exact,
            // unlike CustomProfileExist, which trims.
            if (CustomProfileList.Where(c => c.ProfileName == customProfile.ProfileName).Count() > 1)
            {
                MessageBox.Show(m_message.MessageBoxProfileNameExistsText, m_message.MessageBoxMissingInformationHeader, MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, MessageBoxIcon.WM);
                return -1;
            }
            customProfile.DNS1 = ValidateIPAddress(customProfile.DNS1);
            customProfile.DNS2 = ValidateIPAddress(customProfile.DNS2);
            customProfile.staticIP = ValidateIPAddress(customProfile.staticIP);
            if (customProfile.DNS1 != null)
                customProfile.DNS1 = customProfile.DNS1.Replace(" ", ""); //Remove any whitespaces
            if (customProfile.DNS2 != null)
                customProfile.DNS2 = customProfile.DNS2.Replace(" ", ""); //Remove any whitespaces
            if (customProfile.staticIP != null)
                customProfile.staticIP = customProfile.staticIP.Replace(" ", ""); //Remove any whitespaces

            // Copy of the edited values in the device's own profile type.
            Profile deviceProfile = new Profile()
            {
                id = customProfile.ID,
                name = customProfile.Name,
                password = customProfile.Password,
                apn = customProfile.APN,
                profileName = customProfile.ProfileName,
                authenticationProtocols = customProfile.AuthenticationProtocols,
                askForPwd = customProfile.AskForPassword,
                dns1 = customProfile.DNS1,
                dns2 = customProfile.DNS2,
                staticIP = customProfile.staticIP,
            };
            int ret = 0;
            // For a new profile, AddProfile returns the assigned ID and reports status through
            // ret; an existing profile is modified by ID.
            if (customProfile.ID == -1)//This means it's a new profile
            {
                customProfile.ID = m_wmCore.AddProfile(deviceProfile, ref ret);
            }
            else
            {
                ret = m_wmCore.ModifyProfile(deviceProfile);
            }
            if (ret == 0)
            {
                // The edit is committed only when the device accepted it.
                customProfile.EndEdit();
                //Set the Current Profile name in case we save the current profile
                if (CurrentProfile.ID == customProfile.ID)
                {
                    SetProfile(customProfile);
                    Calvalin.SOLDAFEN.CurrentProfile curProf = m_wmCore.GetCurrentProfile(ref ret);

                    this.CurrentProfile.ProfileName = curProf.profileName;
                    this.CurrentProfile.APN = curProf.apn;
                }
            }
            else
            {
                //Show Error message
                MessageBox.Show(m_message.ProfileSaveWMCoreError + " " + m_wmCore.GetErrorMessage(ret, ref ret),
                    m_message.Error, MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, MessageBoxIcon.WM);

                //in case of error - reset to the last correct settings
                CancelProfile(customProfile);
            }
            // The list is re-sorted by name in place with Clear and Add, so bindings keep the same
            // collection instance. The returned index is after sorting, and it is -1 when a failed
            // new profile was removed by CancelProfile. Clear sets the "profile in use" list bound
            // to ManualSelectedProfileIndex to -1, so the profile chosen there is chosen again.
            CustomProfile manualProfile = CustomProfileList.ElementAtOrDefault(ManualSelectedProfileIndex);
            // OrderBy is a stable sort, so profiles with equal names keep their relative order.
            List<CustomProfile> profileList = CustomProfileList.OrderBy(p => p.ProfileName).ToList();

            CustomProfileList.Clear();
            foreach (CustomProfile profile in profileList)
            {
                CustomProfileList.Add(profile);
            }
            ManualSelectedProfileIndex = CustomProfileList.IndexOf(manualProfile);

            return CustomProfileList.IndexOf(customProfile);
        }

        /// <summary>
        /// Validates DNS' and static IP's
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        private string ValidateIPAddress(string ipAddress)
        {
            string validatedString = "";

            if (ipAddress != null)
            {
                try
                {
                    string[] nums = ipAddress.Replace(" ", "").Split('.');
                    // Four non-blank parts need no filling. Their content is not checked to be
                    // numeric.
                    if ((nums.Count() == 4) && (nums[0].Length > 0) && (nums[1].Length > 0) && (nums[2].Length > 0) && (nums[3].Length > 0))
                        return ipAddress; // no changes needed

                    int index = 0;
                    bool hasNum = false;
                    foreach (string num in nums)
                    {
                        if (num.Length > 0)
                            hasNum = true;
                        string tmp = num;
                        if (tmp.Length == 0)
                            tmp = "0";
                        validatedString += tmp;
                        // A dot is appended after each of the first three parts only. For an input
                        // with fewer or more than four parts, the result keeps that part count.
                        if (index < 3)
                            validatedString += ".";
                        index++;

                    }
                    // Input of only dots and spaces is returned as given, not turned into zeros.
                    if (!hasNum)
                        validatedString = ipAddress;//return the unvalidatedString - only blank spaces in the list
                }
                catch (Exception e)
                {
                    // On any exception the input is returned unchanged and the failure is logged.
                    validatedString = ipAddress; //something went wrong - return the unvalidatedString   
                    SoldafenDbg.LogException(e, Block.BlockGui, "ProfileSettingsUserControl.ValidateIPAddress", "Exception when validating IP address: {0}", new object[] { ipAddress });
                }
            }
            return validatedString;
        }

        /// <summary>
        /// Method that returns true if a Custom Profile already exist in The Custom ProfileList
        /// </summary>
        /// <param name="profileName">the profile name</param>
        /// <returns>true if exist otherwise false</returns>
        public bool CustomProfileExist(string profileName)
        {
            // Leading and trailing spaces are ignored on both sides, but letter case must match.
            IEnumerable<CustomProfile> temp = CustomProfileList.Where(cust => cust.ProfileName.Trim().Equals(profileName.Trim()));
            if (temp.Count() > 0)//found match
                return true;
            return false;
        }

        /// <summary>
        /// CancelProfile returns the index of the profile
        /// </summary>
        /// <param name="customProfile">The custom profile</param>
        /// <returns>the index of the profile</returns>
        public int CancelProfile(CustomProfile customProfile)
        {
            // The rollback runs first so the profile holds its last committed values before it is
            // looked up.
            customProfile.CancelEdit();
            if (customProfile.ID == -1)//Profile has  not been saved
            {
                CustomProfileList.Remove(customProfile); //remove profile
                // The removed profile no longer has a row, so 0 is returned as the row to show.
                return 0;                                //return index
            }
            else
                return CustomProfileList.IndexOf(customProfile);//return index
        }

        /// <summary>
        /// SetProfile
        /// </summary>
        /// <param name="cp">the custom profile</param>
        /// <returns>returns true if successful, otherwise false</returns>
        public bool SetProfile(CustomProfile cp)
        {
            // Stays 0 in automatic mode, and 0 is what is sent to the device then. In manual mode
            // only a saved profile with a positive ID is accepted, so an unsaved profile (ID -1)
            // is refused.
            int id = 0;

            if (ChoseProfileManual)
            {
                if (cp != null)
                {
                    if (cp.ID > 0)
                    {
                        id = cp.ID;
                    }
                    else
                    {
                        MessageBox.Show(m_message.ProfileErrorIdNotFound, m_message.Error,
                        MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, MessageBoxIcon.WM);
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(m_message.ProfileErrorNoProfileSelected,
                        m_message.SettingsHeaderProfiles, MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Information, MessageBoxIcon.WM);
                    return false;
                }
            }

            //Set current profile in WMC
            int ret = m_wmCore.SetCurrentProfile(id);

            // A non-zero status is shown with the device's error text, and false is returned.
            if (ret != 0)
            {
                //Show Error message
                MessageBox.Show(m_message.ProfileErrorWmCoreError + " " +
                    m_wmCore.GetErrorMessage(ret, ref ret), m_message.Error,
                    MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, MessageBoxIcon.WM);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Preforms a reload of the ProfilesLists
        /// </summary>
        public void UpdateProfileList()
        {
            // Each device Profile is copied into a CustomProfile and the copies are sorted by name
            // before the bound lists are touched.
            int ret = 0;
            ArrayList profiles = m_wmCore.GetProfileList(ref ret);

            List<CustomProfile> profileList = new List<CustomProfile>();

            //Populate profile list
            foreach (Profile p in profiles)
            {
                profileList.Add(new CustomProfile()
                {
                    ID = p.id,
                    Name = p.name,
                    Password = p.password,
                    APN = p.apn,
                    ProfileName = p.profileName,
                    AuthenticationProtocols = p.authenticationProtocols,
                    AskForPassword = p.askForPwd,
                    DNS1 = p.dns1,
                    DNS2 = p.dns2,
                    staticIP = p.staticIP,
                });
            }
            //Sort by profile name
            profileList = profileList.OrderBy(p => p.ProfileName).ToList();

            // On the dispatcher thread the lists change at once. From any other thread the change
            // is queued at DataBind priority, so the lists and the loaded flag still hold their
            // old state when this method returns.
            if (m_dispatcher.Thread == Thread.CurrentThread)
            {
                updateProfileLists(profileList);
            }
            else
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.DataBind, new ThreadStart(() =>
                            {
                                updateProfileLists(profileList);
                            }));
            }
        }

        /// <summary>
        /// Profiles with the HPSettings ID go to SystemProfileList and all others to
        /// CustomProfileList, in the sorted order they arrive in.
        /// </summary>
        private void updateProfileLists(List<CustomProfile> profileList)
        {
            CustomProfileList.Clear();
            SystemProfileList.Clear();
            foreach (CustomProfile cust in profileList)
            {
                if (cust.ID == (int)SystemProfilesEnum.HPSettings)
                    SystemProfileList.Add(cust);
                else
                    CustomProfileList.Add(cust);
            }

            //Set the list index for the Combo box
            if (CurrentProfile.ID > 0)
            {
                int idx = 0;
                foreach (CustomProfile prof in CustomProfileList)
                {
                    if (prof.ID == CurrentProfile.ID)
                        break;
                    idx++;
                }
                SelectedProfileIndex = idx;
                ManualSelectedProfileIndex = SelectedProfileIndex;
            }

            m_isUpdatedProfileList = true;
        }

        #region Method when Multiple MCC/MNC
        /// <summary>
        /// SetProfile
        /// </summary>
        /// <param name="cp"></param>
        /// <returns>returns true if successful, otherwise false</returns>
        public bool SetProfileAfterMutipleFound(CustomProfile cp)
        {
            // Handles the profile chosen among several operator matches. A profile whose trimmed
            // name is already listed is swapped for the listed entry and selected. Otherwise it is
            // added and saved as new, and SaveProfile's sorted index becomes the selection. Then
            // manual mode is set and the profile is applied on the device.
            if (cp != null)
            {
                IsShowingMultipleWindow = false;
                // ID -1 makes SaveProfile add the profile on the device instead of modifying an
                // existing one.
                cp.ID = -1; //The profile is new so set ID to -1
                if (CustomProfileExist(cp.ProfileName)) //Check existance of the profile
                {
                    cp = CustomProfileList.First(p => p.ProfileName.Trim().Equals(cp.ProfileName.Trim()));
                    SelectedProfileIndex = ManualSelectedProfileIndex = CustomProfileList.IndexOf(cp);
                }
                else
                {
                    CustomProfileList.Add(cp);
                    ManualSelectedProfileIndex = SaveProfile(cp);
                    SelectedProfileIndex = ManualSelectedProfileIndex;
                }
                ChoseProfileManual = true; //Since we've choosen one it should be set to true
                return SetProfile(cp);
            }

            MessageBox.Show(m_message.ChooseProfile,
                       m_message.SettingsHeaderProfiles, MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Information, MessageBoxIcon.WM);
            return false;
        }
        #endregion 

        /// <summary>
        /// Appends without saving to the device or sorting, then finds the current profile's row by
        /// the same scan as updateProfileLists.
        /// </summary>
        public void AddProvisioningProfile(CustomProfile cp)
        {
            if (cp != null)
            {
                CustomProfileList.Add(cp);
                //Set the list index for the Combo box
                if (CurrentProfile.ID > 0)
                {
                    int idx = 0;
                    foreach (CustomProfile prof in CustomProfileList)
                    {
                        if (prof.ID == CurrentProfile.ID)
                            break;
                        idx++;
                    }
                    SelectedProfileIndex = idx;
                    ManualSelectedProfileIndex = SelectedProfileIndex;
                }
            }
        }

        /// <summary>
        /// Call to update binding at the UI side
        /// </summary>
        /// <param name="name"></param>
        public void RaisePropertyChanged(string name)
        {
            // Public pass-through so other code can make bindings re-read any property by name.
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Used to reset a failed / Cancel save operation
        /// </summary>
        public void RejectChanges()
        {
            // Every row's pending edit is rolled back, not just the one being edited.
            foreach (CustomProfile cust in CustomProfileList)
            {
                cust.CancelEdit();
            }
            if (CurrentProfile != null)
            {
                // Mode follows the current profile: HPSettings means automatic, and any other ID,
                // NoProfileSelected included, means manual.
                ChoseProfileManual = CurrentProfile.ID == (int)SystemProfilesEnum.HPSettings ? false : true;
                //Set the list index for the Combo box
                if (CurrentProfile.ID > 0)
                {
                    int idx = 0;
                    foreach (CustomProfile prof in CustomProfileList)
                    {
                        if (prof.ID == CurrentProfile.ID)
                            break;
                        idx++;
                    }
                    SelectedProfileIndex = idx;
                    ManualSelectedProfileIndex = SelectedProfileIndex;
                }
            }
        }



        /// <summary>
        /// Parse the mcc and mnc to see if there is any matching profiles in the file
        /// </summary>
        /// <param name="mccAndMnc">the mcc and mnc</param>
        public void UpdateCustomProfilesFromConnectionProfiles(string mccAndMnc)
        {
            // mccAndMnc is the MCC digits followed by the zero-padded MNC, for example "24001" for
            // MCC 240 and MNC 1 with two MNC digits.
            SoldafenDbg.Logg(Severity.DebugInfo, Block.BlockApp, "ProfilesObject.UpdateCustomProfilesFromConnectionProfiles", "Updating CustomProfile List for MccAndMnc = {0}", new object[] { mccAndMnc });

            // If that load was queued to the dispatcher, the lists may still be unfilled during
            // the checks below.
            if (!m_isUpdatedProfileList) //means there was a load of the profile list has not jet been made
                UpdateProfileList();

            List<CsvProfile> profiles = ReadConnectionProfileCSV(PROFILE_LIST_FILE_PATH);
            List<CsvProfile> foundMatchProfiles = new List<CsvProfile>();
            foreach (CsvProfile profile in profiles)
            {
                // A line listing the same MNC twice is matched twice. The name check below skips
                // the second copy, because the first copy is already in the list by then.
                foreach (int configMnc in profile.MNCs)
                {
                    string profileMccAndMnc = profile.MCC + MncString(configMnc, profile.HasThreeDigitMNC);
                    if (mccAndMnc.Equals(profileMccAndMnc))
                        foundMatchProfiles.Add(profile);
                }
            }

            foreach (CsvProfile foundProfile in foundMatchProfiles)
            {
                // Only account fields are copied; the CSV's DNS, second APN and autoload values
                // are not used.
                CustomProfile p = new CustomProfile()
                {
                    AskForPassword = false, // Only in manual mode
                    Name = foundProfile.UserName,
                    Password = foundProfile.Password,
                    APN = foundProfile.APN,
                    AuthenticationProtocols = foundProfile.AuthProtocol,
                    ProfileName = foundProfile.ProfileName,
                };

                // SaveProfile runs before p is in CustomProfileList. Its re-sort leaves p out, and
                // the Add below then appends p at the end.
                if (!this.CustomProfileExist(p.ProfileName)) //if the profile name do not exist, add it
                {
                    this.SaveProfile(p);//Save CurrentProfile
                    CustomProfileList.Add(p);
                    SoldafenDbg.Logg(Severity.DebugInfo, Block.BlockApp, "ProfilesObject.UpdateCustomProfilesFromConnectionProfiles", "Found a new Profile that matches the MccAndMnc, adding it to the customprofile list. ID = {0}, Name = {1}, APN = {2}", new object[] { p.ID, p.Name, p.APN });
                }
            }
        }

        /// <summary>
        /// Left-pads with zeros to 2 or 3 digits. Example: 1 gives "01", or "001" with three
        /// digits; longer values such as 123 are returned unchanged.
        /// </summary>
        private string MncString(int mnc, bool hasThreeDigitMnc)
        {
            string mncString = mnc.ToString();

            // The loop has an empty body; the padding happens in its step expression.
            for (int targetLength = (hasThreeDigitMnc ? 3 : 2); mncString.Length < targetLength; mncString = "0" + mncString) ;
            return mncString;
        }

        /// <summary>
        /// Lines starting with ';' and empty lines are skipped. Fields are split on commas with no
        /// quoting. A line with fewer than four columns throws inside the try and is silently
        /// dropped. A missing file is logged and gives an empty list.
        /// </summary>
        private List<CsvProfile> ReadConnectionProfileCSV(string filePath)
        {
            List<CsvProfile> ret = new List<CsvProfile>();
            if (File.Exists(filePath))
            {
                StreamReader reader = new StreamReader(filePath);
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (!line.StartsWith(";") && !line.Equals(String.Empty))
                    {
                        string[] words = line.Split(',');
                        try
                        {
                            CsvProfile p = new CsvProfile();
                            // A field that does not parse leaves the value at 0.
                            int.TryParse(words[CONNECTION_PROFILE_CSV_POS_MCC], out p.MCC);
                            // Only an exact "T" means three MNC digits; anything else means two.
                            p.HasThreeDigitMNC = words[CONNECTION_PROFILE_CSV_POS_HAS_THREE_DIGITS_MNC].Equals("T") ? true : false;
                            string[] mncs = words[CONNECTION_PROFILE_CSV_POS_MNCs].Split(';');
                            p.MNCs = new List<int>();
                            int mnc;
                            foreach (string str in mncs)
                            {
                                // MNC entries that are not numeric are skipped, so a line can end
                                // up with no MNCs and then never match.
                                if (int.TryParse(str, out mnc))
                                    p.MNCs.Add(mnc);
                            }
                            p.ProfileName = words[CONNECTION_PROFILE_CSV_POS_PROFILE_NAME];
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_APN)
                                p.APN = words[CONNECTION_PROFILE_CSV_POS_APN];
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_USERNAME)
                                p.UserName = words[CONNECTION_PROFILE_CSV_POS_USERNAME];
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_PASSWORD)
                                p.Password = words[CONNECTION_PROFILE_CSV_POS_PASSWORD];
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_DNS)
                                p.DNS = words[CONNECTION_PROFILE_CSV_POS_DNS];
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_AUTOLOAD)
                                int.TryParse(words[CONNECTION_PROFILE_CSV_POS_AUTOLOAD], out p.AutoLoad);
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_APN2)
                                p.APN2 = words[CONNECTION_PROFILE_CSV_POS_APN2];
                            if (words.Length > CONNECTION_PROFILE_CSV_POS_DNS2)
                                p.DNS2 = words[CONNECTION_PROFILE_CSV_POS_DNS2];
                            // Starts from five '0' characters. Each protocol name sets one
                            // position: index 4 for none through index 0 for ms-chapv2, the same
                            // layout as the AuthenticationProtocols values. Example: "pap;chap"
                            // gives "00110". Unknown names are ignored.
                            p.AuthProtocol = "00000";
                            if ((words.Length > CONNECTION_PROFILE_CSV_POS_AUTH_PROTOCOL) && (!words[CONNECTION_PROFILE_CSV_POS_AUTH_PROTOCOL].Equals(String.Empty)))
                            {
                                string[] protocols = words[CONNECTION_PROFILE_CSV_POS_AUTH_PROTOCOL].Split(';');
                                foreach (string proto in protocols)
                                {
                                    switch (proto)
                                    {
                                        case "none":
                                            // Insert followed by Remove replaces exactly one
                                            // character. Example: "00000" becomes "000001" and
                                            // then "00001".
                                            p.AuthProtocol = p.AuthProtocol.Insert(4, "1").Remove(5, 1);
                                            break;
                                        case "pap":
                                            p.AuthProtocol = p.AuthProtocol.Insert(3, "1").Remove(4, 1);
                                            break;
                                        case "chap":
                                            p.AuthProtocol = p.AuthProtocol.Insert(2, "1").Remove(3, 1);
                                            break;
                                        case "ms-chap":
                                            p.AuthProtocol = p.AuthProtocol.Insert(1, "1").Remove(2, 1);
                                            break;
                                        case "ms-chapv2":
                                            p.AuthProtocol = p.AuthProtocol.Insert(0, "1").Remove(1, 1);
                                            break;
                                    }
                                }
                            }
                            ret.Add(p);
                        }
                        catch
                        { }
                    }
                }
                // Parse errors are caught per line inside the loop, so they do not stop the reader
                // from being closed here.
                reader.Close();
                reader.Dispose();
            }
            else
                SoldafenDbg.Logg(Severity.DebugError, Block.BlockUtility, "ProfileManager.ReadConnectionProfileCSV", "Couldn't find: " + filePath);

            return ret;
        }

        /// <summary>
        /// One parsed CSV line. It uses fields rather than properties so that int.TryParse can
        /// write into them with out.
        /// </summary>
        class CsvProfile
        {
            public int ID = 0;
            public int MCC = 0;
            public bool HasThreeDigitMNC = false;
            public int AutoLoad = 0;


            public List<int> MNCs = new List<int>();
            public string ProfileName = "";
            public string APN = "";
            public string UserName = "";
            public string Password = "";
            public string DNS = "";
            public string APN2 = "";
            public string DNS2 = "";
            public string AuthProtocol = "";
        }

        /// <summary>
        /// location of the ConnectionProfiles.csv in the MIC/WMCore directory
        /// </summary>
        private static string PROFILE_LIST_FILE_PATH = RegistryManager.WMCorePath + "ConnectionProfiles.csv";
    }
}
