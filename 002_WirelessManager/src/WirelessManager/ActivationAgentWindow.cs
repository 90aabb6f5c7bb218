/*
 * Small window whose grid binds to the manager and offers two buttons. The system button opens a
 * modal About dialog after refreshing information, and the close button closes this window.
 */
using System.Windows;
using System.Windows.Controls;
using Logic;
using Logic.Lang;


namespace WirelessManager
{
    public partial class ActivationAgentWindow : Window
    {
        WMInterface m_wmManager;
        bool mIsShowingAboutWindow = false;

        #region Constructors
        public ActivationAgentWindow(WMInterface p_wmManager)
        {
            this.InitializeComponent();
            m_wmManager = p_wmManager;
            // Only the grid gets the manager as data context, not the whole window.
            theGrid.DataContext = m_wmManager;
        }
        #endregion

        #region System Button

        void SystemButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag stops a second About dialog opening while one is already showing.
            if (!mIsShowingAboutWindow)
            {
                mIsShowingAboutWindow = true;

                Window aboutWindow = new WMClient.AboutWindow(new WirelessManager.UserControls.AboutControl(m_wmManager), m_wmManager);

                // Information is refreshed through the singleton, not through m_wmManager, before
                // the dialog appears.
                WMManager.Instance().UpdateInformation();

                aboutWindow.Height = 400;
                aboutWindow.Title = WMMessage.Instance().SettingsHeaderVersion;
                aboutWindow.ShowDialog();
                // ShowDialog returns only after the About dialog closes, so the flag clears then.
                mIsShowingAboutWindow = false;
            }
        }
        #endregion

        #region CloseButton
        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
             Close();
        }
        #endregion

    }
}
