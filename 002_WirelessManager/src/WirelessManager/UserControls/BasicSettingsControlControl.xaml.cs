/*
 * Holds the basic settings. It opens the advanced settings dialog on the SIM tab and keeps the
 * save button disabled until a settings checkbox is clicked. Saving goes through the WMManager
 * singleton, not the injected manager, and then disables the button again.
 */
using System.Windows;
using System.Windows.Controls;
using Logic;
using Logic.Command;
using Logic.Enums;
using Logic.Lang;
using WirelessManager.Properties;
using WMClient.UserControls;
 
namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for BasicSettingsControlControl.xaml
    /// </summary>
    public partial class BasicSettingsControlControl : UserControl
    {
        private WMInterface m_wmManager;

        public BasicSettingsControlControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager;
            this.DataContext = m_wmManager;
        }
 
        private void advancedSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            Window dlg = new WMClient.DialogWindow(new WMClient.UserControls.SettingsControl(m_wmManager), m_wmManager);
            dlg.Title = WMMessage.Instance().AdvancedSettings;
            // Set before ShowDialog because ShowDialog blocks until the dialog closes, so the tab
            // choice must already be in place when the dialog appears.
            m_wmManager.SelectedSettingsTab = (int)SettingTabs.SIM;
            dlg.ShowDialog();
        }

        private void SettingsCheckBoxClick(object sender, RoutedEventArgs e)
        {
            saveConfigButton.IsEnabled = true;
        }

        private void SaveConfigButtonClick(object sender, RoutedEventArgs e)
        {
            // Reads the configuration from WMManager.Instance(), which may not be the manager
            // passed to the constructor.
            WMManager.Instance().Connection.Config.SetAutoStart();
            saveConfigButton.IsEnabled = false;
        }

    }
}
