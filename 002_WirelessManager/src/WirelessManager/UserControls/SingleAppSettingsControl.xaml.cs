/*
 * Builds the settings view from one single-app manager by filling three content areas: connection
 * settings from its WMManager, SMS configuration from its SMSManager, and language selection from
 * the manager itself.
 */
using System.Windows;
using System.Windows.Controls;
using Logic;
using Logic.Controls;
using SMSUtility.UserControls;

namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for SingleAppSettingsControl.xaml
    /// </summary>
    public partial class SingleAppSettingsControl : UserControl
    {
        public SingleAppSettingsControl(SingleAppInterface p_saManager)
        {
            InitializeComponent();
            ConnectionSettingsContent.Content = new BasicSettingsControlControl(p_saManager.WMManager);           
            SmsSettingsContent.Content = new ConfigControl(p_saManager.SMSManager);
            LanguageSettingsContent.Content = new SelectLanguageUserControl(p_saManager);
        }
    }
}
