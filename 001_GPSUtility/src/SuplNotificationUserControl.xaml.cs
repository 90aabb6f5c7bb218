/*
 * Shows the current event of one SuplEventHandler and sends the user's Yes, No or OK answer to the
 * GPS manager. The answer goes together with the handler's CurrentEvent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Calvalin.SOLDAFEN.Debug;
using Logic;
using Logic.Common;
using Logic.Objects;
using Logic.Controls;

namespace GPSUtility
{
    /// <summary>
    /// Interaction logic for SuplNotificationUserControl.xaml
    /// </summary>
    public partial class SuplNotificationUserControl : UserControl
    {
        private SuplEventHandler m_suplEventHandler;
        private GPSInterface m_gpsManager;

        public SuplNotificationUserControl(SuplEventHandler p_suplEventHandler, GPSInterface p_gpsManager)
        {
            this.InitializeComponent();
            m_suplEventHandler = p_suplEventHandler;
            m_gpsManager = p_gpsManager;

            // Bindings resolve against the handler rather than the manager, so separate instances
            // can show separate event streams.
            this.DataContext = m_suplEventHandler;
        }

        void YesBtnClick(object sender, RoutedEventArgs e)
        {
            // CurrentEvent is read at click time, so the answer applies to whichever event the
            // handler holds at that moment.
            m_gpsManager.HandleSuplEventResponse(Logic.Controls.MessageBoxResult.Yes, m_suplEventHandler.CurrentEvent);
        }

        void NoBtnClick(object sender, RoutedEventArgs e)
        {
            m_gpsManager.HandleSuplEventResponse(Logic.Controls.MessageBoxResult.No, m_suplEventHandler.CurrentEvent);
        }

        void OkBtnClick(object sender, RoutedEventArgs e)
        {
            m_gpsManager.HandleSuplEventResponse(Logic.Controls.MessageBoxResult.OK, m_suplEventHandler.CurrentEvent);
        }
    }
}
