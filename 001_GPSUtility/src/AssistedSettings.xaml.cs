using System.Windows;
using System.Windows.Controls;
using Calvalin.SOLDAFEN.Debug;
using Logic;
using Logic.Common;

namespace GPSUtility
{
    /// <summary>
    /// Interaction logic for AssistedSettings.xaml
    /// </summary>
    public partial class AssistedSettings : Window
    {
        private GPSInterface m_gpsManager;

        public AssistedSettings(GPSInterface p_gpsManager)
        {
            m_gpsManager = p_gpsManager;
            this.InitializeComponent();
            this.DataContext = p_gpsManager;
        }

        void ApplySuplBtnClick(object sender, RoutedEventArgs e)
        {
            // The SUPL config is saved first and the mode applied only when the save passed its
            // checks; the window stays open when the save fails, so the user can correct the input.
            bool success = m_gpsManager.SaveSuplConfig();
            if (success)
            {
                m_gpsManager.Configuration.Execute("ApplyMode");
                this.Close();
            }
        }

        void CancelSuplBtnClick(object sender, RoutedEventArgs e)
        {
            m_gpsManager.Configuration.RejectPopUpSettings();
            m_gpsManager.CancelSuplEdit();
            this.Close();
        }


        /// <summary>
        /// This also runs after Apply and Cancel, so RejectPopUpSettings and CancelSuplEdit must
        /// tolerate being called again.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_gpsManager.Configuration != null)
            {
                m_gpsManager.Configuration.RejectPopUpSettings();
            }
            m_gpsManager.CancelSuplEdit();
        }
    }
}
