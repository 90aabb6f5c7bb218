/*
 * Hosts a SIM unlock form and a form to set a new PIN after a PUK, both bound to the manager.
 * Key-up handlers re-validate the entered codes through the manager's SIM object and enable each
 * OK button only while the input passes. The click handlers send the codes, then clear the boxes
 * and disable the button again. The unlock password box takes keyboard focus when loaded and again
 * each time it becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WirelessManager.UserControls;
using Logic;
using Calvalin.SOLDAFEN;
using System.Threading;

namespace WMClient.UserControls
{
    /// <summary>
    /// Interaction logic for SimLoginControl.xaml
    /// </summary>
    public partial class SimLoginControl : UserControl
    {
        private WMInterface m_wmManager;

        public SimLoginControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager;
            theGrid.DataContext = m_wmManager;
            ChangePin.Content = new ChangePinUserControl();
            password.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnPasswordIsVisibleChanged);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(password);
        }

        private void UnlockTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // This runs on every key release, so the button follows the current text, and any
            // entry that fails validation disables it.
            if (m_wmManager.SIM.ValidateUnlockCode(password.Password))
            {
                UnlockOkButton.IsEnabled = true;
            }
            else
            {
                UnlockOkButton.IsEnabled = false;
            }
        }

        private void UnlockOkButtonClick(object sender, RoutedEventArgs e)
        {
            m_wmManager.SIM.UnlockSim(password.Password);
            password.Password = string.Empty;
            UnlockOkButton.IsEnabled = false;
        }

        private void VerifyChangePin(object sender, KeyEventArgs e)
        {
            // Each box is validated separately against SIM_PIN rules, and both entries are then
            // handed to ChangePinCode together.
            if (m_wmManager.SIM.ValidateUnlockCode(SimNewPin.Password, LockType.SIM_PIN)
                && m_wmManager.SIM.ValidateUnlockCode(SimNewPinTest.Password, LockType.SIM_PIN))
            {
                ChangePinAfterPukOkButton.IsEnabled = true;
            }
            else
            {
                ChangePinAfterPukOkButton.IsEnabled = false;
            }
        }

        private void ChangePinAfterPukOkButtonClick(object sender, RoutedEventArgs e)
        {
            m_wmManager.SIM.ChangePinCode("1234",SimNewPin.Password, SimNewPinTest.Password);
            SimNewPin.Password = string.Empty;
            SimNewPinTest.Password = string.Empty;
            this.ChangePinAfterPukOkButton.IsEnabled = false;
        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void OnPasswordIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // Focus is deferred to Background priority so it runs after the higher-priority
                // layout and render work for the now-visible box.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate()
                { password.Focus(); });
            }
        }
    }
}
