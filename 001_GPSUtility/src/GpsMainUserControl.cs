/*
 * Hosts the main GPS view around a GPSInterface passed in by its owner, binding to it and wiring
 * its event sources only on the first Loaded. Button clicks go straight to manager methods or to
 * named commands on its Configuration. Changes to the manager's IsSearching property start or stop
 * the GPSSearching storyboard. That work is posted to the dispatcher captured in the constructor,
 * so it runs on the control's thread whatever thread raised the event.
 */
using Calvalin.SOLDAFEN.Debug;
using Logic;
using Logic.Common;
using Logic.Enums;
using Logic.WinAPI;
using Logic.WinAPI.Definitions;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Block = Calvalin.SOLDAFEN.Debug.Block;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GPSUtility
{
    /// <summary>
    /// Interaction logic for GpsMainUserControl.xaml
    /// </summary>
    public partial class GpsMainUserControl : UserControl
    {
        private GPSInterface m_gpsManager;
        /// <summary>
        /// Loaded can fire more than once in WPF; this flag keeps OnLoaded from building a second
        /// set of notification controls or subscribing to PropertyChanged twice.
        /// </summary>
        bool m_initialized = false;

        // Search animation
        private Storyboard m_searchAnimation;
        /// <summary>
        /// Set by Begin, so Stop is only called on a storyboard that was started.
        /// </summary>
        private bool m_isSearchAnimationOn = false;

        // Visual
        System.Windows.Threading.Dispatcher m_dispatcher;

        public GpsMainUserControl(GPSInterface p_gpsManager)
        {
            SoldafenDbg.Logg(Severity.DEBUG, Block.GUI, "GpsMainUserControl.GpsMainUserControl", "Creating...");
            m_gpsManager = p_gpsManager;
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));

            // Search animation
            m_searchAnimation = this.Resources["GPSSearching"] as Storyboard;

            // CurrentDispatcher belongs to the thread building the control, and OnPropertyChanged
            // uses it to marshal animation changes back here.
            m_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            SoldafenDbg.Logg(Severity.DEBUG, Block.GUI, "GpsMainUserControl.GpsMainUserControl", "Created...");
        }

        private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.m_gpsManager.HelpCommand.Execute("GPSManager");
        } 

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SoldafenDbg.Logg(Severity.DEBUG, Block.GUI, "GpsMainUserControl.OnLoaded", "Initializing...");
            if (m_initialized == false)
            {
                // A null manager is replaced by a new GPSManager, so the code after this can use
                // m_gpsManager freely.
                if (m_gpsManager == null)
                {
                    m_gpsManager = new GPSManager();
                }
                this.DataContext = m_gpsManager;
                // Both notification slots use the same control type, each bound to a different
                // handler: one for SUPL notifications, one for certificate events.
                SuplNotifyControl.Content = new SuplNotificationUserControl(m_gpsManager.NotificationEventHandler, m_gpsManager);
                CertNotifyControl.Content = new SuplNotificationUserControl(m_gpsManager.CertificatEventHandler, m_gpsManager);
                m_gpsManager.SelectedGuiTab = (int)GPSGuiTabs.Status;

                // The subscription comes after DataContext and the child controls are set, and
                // runs once because of m_initialized.
                m_gpsManager.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                m_initialized = true;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsSearching"))
            {
                m_dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate
                {
                    // IsSearching is read from the concrete GPSManager, so with any other
                    // GPSInterface implementation the animation is never driven.
                    GPSManager gpsManager = m_gpsManager as GPSManager;

                    if (gpsManager == null)
                        return;

                    // Two true notifications in a row call Begin twice, which restarts the
                    // storyboard.
                    if (gpsManager.IsSearching)
                    {
                        m_searchAnimation.Begin();
                        m_isSearchAnimationOn = true;
                    }
                    else
                    {
                        if (m_isSearchAnimationOn)
                        {
                            m_searchAnimation.Stop();
                            m_isSearchAnimationOn = false;
                        }
                    }
                });
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_gpsManager.EnableDisableGPS();
        }

        private void AssisstedSettings_Click(object sender, RoutedEventArgs e)
        {
            // The manager is put into SUPL edit mode before the dialog opens; ShowDialog blocks
            // until the dialog's apply, cancel or closing handlers end that edit.
            m_gpsManager.EditSuplConfig();

            //show another screen
            Window suplSettings = new AssistedSettings(m_gpsManager);
            suplSettings.ShowDialog();
        }

        private void ClearLoggClick(object sender, RoutedEventArgs e)
        {
            m_gpsManager.ClearNMEALogg();
        }

        private void SaveLoggClick(object sender, RoutedEventArgs e)
        {
            m_gpsManager.SaveNMEALogg();
        }

        private void helpButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ApplyStartupOptions(object sender, RoutedEventArgs e)
        {
            // The startup commands run only when the manager is a GPSManager; otherwise the click
            // does nothing.
            GPSManager gps = m_gpsManager as GPSManager;
            if (gps != null)
            {
                gps.Configuration.Execute("ApplyStartUp");
            }
        }

        private void SetDefaultStartupOptions(object sender, RoutedEventArgs e)
        {
            // Same cast guard as ApplyStartupOptions, running the SetDefaultStartUp command
            // instead.
            GPSManager gps = m_gpsManager as GPSManager;
            if (gps != null)
            {
                gps.Configuration.Execute("SetDefaultStartUp");
            }
        }
    }
}
