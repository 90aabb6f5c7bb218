/*
 * Collects the old PIN, the new PIN and its confirmation, and asks the SIM to change the PIN. On
 * each key event it checks all three fields: OK is enabled only when every field passes PIN
 * validation, and Clean is enabled when any field has text. Submitting or cancelling clears all
 * three fields and disables both buttons. Cancel also resets the SIM lock status to Valid. When
 * the PIN tab becomes visible, focus moves to the old-PIN box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvalin.SOLDAFEN;
using Logic;
using Logic.Enums;
 
namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for ChangePinUserControl.xaml
    /// </summary>
    public partial class ChangePinUserControl : UserControl
    {
        private WMManager m_wmManager;

        public ChangePinUserControl()
        {
            InitializeComponent();
            
            // Uses the singleton rather than an injected manager, so it shares state with other
            // users of WMManager.Instance().
            m_wmManager = WMManager.Instance();
            this.DataContext = m_wmManager;
        }

        private void ChangePinOkButtonClick(object sender, RoutedEventArgs e)
        {
            // The three values are passed as typed, and the fields are then cleared so no PIN
            // stays in the controls.
            m_wmManager.SIM.ChangePinCode(SimOldPin.Password, SimChangeNewPin.Password, SimChangeNewPinTest.Password);
            SimOldPin.Password = string.Empty;
            SimChangeNewPin.Password = string.Empty;
            SimChangeNewPinTest.Password = string.Empty;
            SetFocus();
            ChangePinOkButton.IsEnabled = false;
            ChangePinCleanButton.IsEnabled = false;
        }

        private void CancelChangePinButtonClick(object sender, RoutedEventArgs e)
        {
            SimOldPin.Password = string.Empty;
            SimChangeNewPin.Password = string.Empty;
            SimChangeNewPinTest.Password = string.Empty;
            ChangePinCleanButton.IsEnabled = false;
            ChangePinOkButton.IsEnabled = false;
            // Resetting to Valid leaves the PIN-change flow when the user cancels.
            m_wmManager.SIM.SimLockStatus = SimLockStatus.Valid;

        }

        private void StartChangeThePinButtonClick(object sender, RoutedEventArgs e)
        {
            SimOldPin.Password = string.Empty;
            SimChangeNewPin.Password = string.Empty;
            SimChangeNewPinTest.Password = string.Empty;
        }

        private void VerifyChangePin(object sender, KeyEventArgs e)
        {
            // Previous error messages are cleared on every keystroke before the fields are checked
            // again.
            m_wmManager.SIM.ErrorText = string.Empty;
            m_wmManager.SIM.ChangeLockErrorText = string.Empty;

            if (m_wmManager.SIM.ValidateUnlockCode(SimOldPin.Password, LockType.Pin) &&
                m_wmManager.SIM.ValidateUnlockCode(SimChangeNewPin.Password, LockType.Pin) &&
                m_wmManager.SIM.ValidateUnlockCode(SimChangeNewPinTest.Password, LockType.Pin))
            {
                ChangePinOkButton.IsEnabled = true;
            }
            else
            {
                ChangePinOkButton.IsEnabled = false;
            }

            // Clean becomes available as soon as any field holds a character, even when the input
            // is not yet valid.
            if (SimOldPin.Password.Length > 0 ||
                SimChangeNewPin.Password.Length > 0 ||
                SimChangeNewPinTest.Password.Length > 0)
            {
                ChangePinCleanButton.IsEnabled = true;
            }
            else
            {
                ChangePinCleanButton.IsEnabled = false;
            }
        }
        public delegate void OnSetFocus();

        public void SetFocus()
        {
                SimOldPin.Focus();
        }

        private void StackPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(pinTab.IsVisible)
            {
            // The focus call is queued on the dispatcher, so it runs after the current visibility
            // change has been processed rather than inside it.
            SimOldPin.Dispatcher.BeginInvoke(new OnSetFocus(SetFocus));
            }
        }
    }
}
