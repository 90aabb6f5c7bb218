/*
 * Declares the part of GPSManager the GPS views depend on. It offers two change events, read-only
 * handles to help, NMEA, configuration and two SUPL event handlers, the selected tab, and the
 * actions the views trigger.
 */
using System.ComponentModel;
using Logic.Common;
using Logic.Controls;
using Logic.Events;
using Logic.GPS;
using Logic.Objects;

namespace Logic
{
    /// <summary>
    /// What the GPS utility views use of GPSManager.
    /// </summary>
    public interface GPSInterface
    {
        event PropertyChangedEventHandler PropertyChanged;
        event WMCoreEventHandler WMCoreEvent;

        HelpCommand HelpCommand { get; }
        NMEAReader NMEAReader { get; }
        GpsConfigObject Configuration { get; }
        SuplEventHandler CertificatEventHandler { get; }
        SuplEventHandler NotificationEventHandler { get; }
        /// <summary>
        /// Holds a GPSGuiTabs value as an int: 0 is Status, 1 is Position and 2 is Settings.
        /// </summary>
        int SelectedGuiTab { get; set; }

        bool SaveSuplConfig();
        void CancelSuplEdit();
        void EditSuplConfig();
        void EnableDisableGPS();
        void ClearNMEALogg();
        void SaveNMEALogg();
        void HandleSuplEventResponse(MessageBoxResult messageBoxResult, SuplEventObject suplEventObject);
        void Dispose();
    }
}
