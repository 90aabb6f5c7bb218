/*
 * Dialog for choosing one profile when several matching profiles are found. The window binds to
 * the manager, and the Set button hands the selected list item to SetProfileAfterMutipleFound,
 * closing only when that call reports success. The Help command opens the manager's help under the
 * "WMMultipleProfiles" key.
 */
using System.Windows;
using Logic;
using Logic.Common;
using Logic.Objects;
using System.Windows.Input;

namespace WMClient
{
    /// <summary>
    /// Interaction logic for MultipleProfilesWindow.xaml
    /// </summary>
    public partial class MultipleProfilesWindow : Window
    {
        private WMInterface m_wmManager;

        #region Constructors
        public MultipleProfilesWindow(WMInterface p_wmManager)
        {
            this.InitializeComponent();
            m_wmManager = p_wmManager;
            this.DataContext = m_wmManager;
            CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
        }

        private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_wmManager.HelpCommand.Execute("WMMultipleProfiles");
        }
        #endregion

        private void SetButtonClick(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null when nothing is selected or the item is not a CustomProfile,
            // and that null is passed on unchanged.
            CustomProfile profile = profileList.SelectedItem as CustomProfile;
            bool bSetProfileAfterMutipleFound = m_wmManager.Connection.Profiles.SetProfileAfterMutipleFound(profile);
            // On false the dialog stays open, so the user can pick again.
            if (bSetProfileAfterMutipleFound)
            {
                this.Close();
            }
        }
    }
}
