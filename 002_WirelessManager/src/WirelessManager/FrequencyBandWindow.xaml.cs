/*
 * Window bound to the manager for frequency band settings. However it closes, the Closed handler
 * sends "Cancel" to the FrequencyBand command.
 */
using System.Windows;
using System.Windows.Controls;
using Logic;

namespace WirelessManager
{
    public partial class FrequencyBandWindow : Window
    {

        WMInterface m_wmManager;

        #region Constructors
        public FrequencyBandWindow(WMInterface wmManager)
        {
            this.InitializeComponent();
            m_wmManager = wmManager;
            this.DataContext = m_wmManager;
            this.Closed += new System.EventHandler(FrequencyBandWindow_Closed);
        }

        void FrequencyBandWindow_Closed(object sender, System.EventArgs e)
        {
            // The cancel is sent only when the interface is backed by a concrete WMManager.
            WMManager wmCoreManager = m_wmManager as WMManager;
            if (wmCoreManager != null)
            {
                wmCoreManager.FrequencyBand.Execute("Cancel");
            }
        }
        #endregion

        void CancelClick(object sender, RoutedEventArgs e)
        {
            // Closing raises Closed, so the cancel runs in that handler.
            Close();
        }
    }
}
