/*
 * Editor for custom connection profiles. Each button passes the profile selected in profilList to
 * the manager's Profiles object. New, save and cancel get back an index that is then selected in
 * the list. Choosing an entry in systemProfileList copies that template into the profile being
 * edited and gives it a unique name. The password box and the auto/manual radio buttons are synced
 * to the model by hand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Logic;
using Logic.Objects;

namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for ProfileSettingsUserControl.xaml
    /// </summary>
    public partial class ProfileSettingsUserControl : UserControl
    {
        private WMInterface m_wmManager;

        public ProfileSettingsUserControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager;
            this.DataContext = m_wmManager;
        }
        private void EditProfileButtonClick(object sender, RoutedEventArgs e)
        {
            // A cast of a null SelectedItem yields null, so with nothing selected EditProfile
            // receives null.
            WMManager.Instance().Connection.Profiles.EditProfile((CustomProfile) profilList.SelectedItem);
        }
        private void DeleteProfileButtonClick(object sender, RoutedEventArgs e)
        {
            WMManager.Instance().Connection.Profiles.DeleteProfile((CustomProfile)profilList.SelectedItem);
            // so that a selection change is raised each time the delete button is pressed, even though the 
            // selected index does not change from 0 since it is a new profile that is selected.
            profilList.SelectedIndex = 0;
        }
        private void NewProfileButtonClick(object sender, RoutedEventArgs e)
        {
            // NewProfile returns the position of the created profile, which is selected so it is
            // shown for editing.
            int newIndex = WMManager.Instance().Connection.Profiles.NewProfile();
            profilList.SelectedIndex = newIndex;
        }
        private void SaveProfileButtonClick(object sender, RoutedEventArgs e)
        {
            int newIndex = WMManager.Instance().Connection.Profiles.SaveProfile((CustomProfile) profilList.SelectedItem);
            // A result of -1 leaves the current selection as it is.
            if (newIndex != -1)
            {
                profilList.SelectedIndex = newIndex;
            }
        }
        private void CancelProfileButtonClick(object sender, RoutedEventArgs e)
        {
            int shownProfile = WMManager.Instance().Connection.Profiles.CancelProfile((CustomProfile) profilList.SelectedItem);
            // CancelProfile decides which profile is shown after cancelling, and that index is
            // selected here.
            profilList.SelectedIndex = shownProfile;
        }
        private void ApplyProfileButtonClick(object sender, RoutedEventArgs e)
        {
            // The as cast gives null when nothing is selected, and null is passed on to
            // SetProfile.
            CustomProfile selected = useProfileList.SelectedItem as CustomProfile;
            WMManager.Instance().Connection.Profiles.SetProfile(selected);
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A template must be chosen, and SelectedProfileIndex must lie inside
            // CustomProfileList, before the indexer below is used.
            if(systemProfileList.SelectedIndex >= 0
               && m_wmManager.Connection.Profiles.SelectedProfileIndex >= 0 
                && m_wmManager.Connection.Profiles.SelectedProfileIndex < m_wmManager.Connection.Profiles.CustomProfileList.Count)
            {
                CustomProfile selected = systemProfileList.SelectedItem as CustomProfile;
                // The template is read before the reset. Resetting to -1 lets the same template be
                // picked again. The reset re-enters this handler, but the first condition then
                // fails, so nothing is copied twice.
                systemProfileList.SelectedIndex = -1;
                CustomProfile editedProfile = m_wmManager.Connection.Profiles.CustomProfileList[
                                                                        m_wmManager.Connection.Profiles.SelectedProfileIndex];
                // Example: template "Home" with other profiles named "Home #1" and "Home #2". The
                // first pass matches #1 and moves to 2, the next pass matches #2 and moves to 3,
                // and a pass with no match ends the loop on "Home #3".
                int extraNo = 1;
                bool free = false;
                while (!free)
                {
                    bool nameChanged = false;
                    // The scan restarts after each match because the list is not ordered by
                    // suffix. The edited profile is skipped so that its own current name never
                    // blocks a suffix.
                    foreach (CustomProfile profile in m_wmManager.Connection.Profiles.CustomProfileList)
                    {
                        if(profile != editedProfile &&
                            profile.ProfileName == selected.ProfileName + " #" + extraNo)
                        {
                            extraNo++;
                            nameChanged = true;
                            break;
                        }
                    }
                    free = !nameChanged;
                }
                editedProfile.ProfileName = selected.ProfileName + " #" + extraNo;
                // All connection fields are copied from the template, so the edited profile takes
                // over its settings as well as its derived name.
                editedProfile.Name = selected.Name;
                editedProfile.APN = selected.APN;
                editedProfile.AskForPassword = selected.AskForPassword;
                editedProfile.AuthenticationProtocols = selected.AuthenticationProtocols;
                editedProfile.Password = selected.Password;
                editedProfile.DNS1 = selected.DNS1;
                editedProfile.DNS2 = selected.DNS2;
                editedProfile.staticIP = selected.staticIP;
            }
        }

        private void profilList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any index other than -1 counts as having a custom profile selected.
            m_wmManager.Connection.Profiles.HasSelectedCustomProfile = !(profilList.SelectedIndex == -1);
            CustomProfile selected = profilList.SelectedItem as CustomProfile;
            // The stored password is loaded into the box by hand. The box is emptied when nothing
            // is selected.
            ProfilePassword.Password = selected == null ? string.Empty : selected.Password;
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so the typed password is copied to the profile
        /// being edited.
        /// </summary>
        private void ProfilePassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            CustomProfile selected = profilList.SelectedItem as CustomProfile;
            // Typed text is written back only while the selected profile is in editing mode.
            if (selected != null && selected.IsEditing)
            {
                selected.Password = ProfilePassword.Password;
            }
        }

        private void AdvancedClick(object sender, RoutedEventArgs e)
        {
            // The advanced settings open in a popup that stays open until OK closes it.
            dialogPopUp.IsOpen = true;
        }

        private void AdvancedOkClick(object sender, RoutedEventArgs e)
        {
            dialogPopUp.IsOpen = false;
        }

        private void AutoRadioButtonClick(object sender, RoutedEventArgs e)
        {
            // Auto and manual profile choice are stored as one flag, which is false for auto and
            // true for manual.
            m_wmManager.Connection.Profiles.ChoseProfileManual = false;
        }

        private void ManRadioButtonClick(object sender, RoutedEventArgs e)
        {
            m_wmManager.Connection.Profiles.ChoseProfileManual = true;
        }

        private void DisconnectButtonClick(object sender, RoutedEventArgs e)
        {
            m_wmManager.Connection.Connect();
        }
    }
}
