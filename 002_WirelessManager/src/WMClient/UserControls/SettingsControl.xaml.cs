/*
 * Settings page that binds its grid to the shared manager and hosts the PIN change, PLMN list and
 * profile controls. The PLMN and profile controls get the same manager instance. The page opens
 * the frequency band dialog modally and applies the SIM lock toggle using the PIN typed on this
 * page. SIM error texts are cleared whenever the user switches tabs or edits the lock PIN.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WirelessManager;
using WirelessManager.UserControls;
using Logic;

namespace WMClient.UserControls
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        private WMInterface m_wmManager;

        public SettingsControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager;
            // Only the grid gets the manager as its data context, so bindings inside theGrid
            // resolve against it.
            theGrid.DataContext = m_wmManager;
            ChangePinCodeControl.Content = new ChangePinUserControl();
            PLMNListContent.Content = new WirelessManager.UserControls.PLMNListUserControl(m_wmManager);
            ProfilesContent.Content = new WirelessManager.UserControls.ProfileSettingsUserControl(m_wmManager);
            m_wmManager.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(m_wmManager_PropertyChanged);
        }


        private void m_wmManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ModuleState"))
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind,
                    new System.Threading.ThreadStart( () =>
                    {
                        return;
                    }
                ));
            }
        }

        #region UIEvents

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both SIM messages are reset so an error from one tab is not still shown after
            // switching to another.
            WMManager.Instance().SIM.ErrorText = "";
            WMManager.Instance().SIM.ChangeLockErrorText = "";
        }

        private void OpenFrequencyBandClick(object sender, RoutedEventArgs e)
        {
            FrequencyBandWindow window = new FrequencyBandWindow(m_wmManager);
            window.ShowDialog();
        }

        private void ChangePinLockCheckBoxClick(object sender, RoutedEventArgs e)
        {
            // Focus moves to the PIN box so the user can type the code right after ticking the
            // box.
            this.changePinLockSimCode.Focus();
            WMManager.Instance().SIM.ErrorText = string.Empty;
        }

        private void ChangePinLockApplyButtonClick(object sender, RoutedEventArgs e)
        {
            // The password is read here before the box is cleared on the next line; reversing the
            // order would send an empty code.
            WMManager.Instance().SIM.ToggelSimLockEnable(changePinLockSimCode.Password);
            changePinLockSimCode.Password = string.Empty;
            // The box is already empty at this point, so this clears the PIN held in the model as
            // well.
            m_wmManager.SIM.ChangeLockPinCode = changePinLockSimCode.Password;
        }


        private void changePinLockSimCode_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so the typed code is copied to the model on
            // every key release.
            m_wmManager.SIM.ChangeLockPinCode = changePinLockSimCode.Password;
            WMManager.Instance().SIM.ErrorText = string.Empty;
            WMManager.Instance().SIM.ChangeLockErrorText = string.Empty;
        }
        #endregion


    }
}
