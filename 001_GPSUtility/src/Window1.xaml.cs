/*
 * Main window: on Loaded it makes sure a GPS manager exists, shows a GpsMainUserControl sharing
 * that manager, and subscribes to the manager's WMCoreEvent and to system power-mode changes. An
 * OpenGUI message restores and activates the window. A system suspend closes the manager's NMEA
 * reader. Closing the window disposes the manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Block = Calvalin.SOLDAFEN.Debug.Block;
using System.Windows.Input;
using Calvalin.SOLDAFEN.Debug;
using Logic;
using Logic.Common;
using Logic.Enums;
using Logic.Objects;
using System.Windows.Threading;
using System.Threading;
using Logic.Controls;
using Logic.Events;
using Logic.Objects.WMCORE;
using Microsoft.Win32;

namespace GPSUtility
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window
    {
        private GPSInterface m_gpsManager;

        public Window1(GPSInterface p_gpsManager)
        {
            // Both constructors hand this window's dispatcher to Logic.Controls.MessageBox before
            // anything else.
            Logic.Controls.MessageBox.MainDispatcher = this.Dispatcher;
            m_gpsManager = p_gpsManager;
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(Window1_Loaded);
            this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
        }

        /// <summary>
        /// This constructor leaves m_gpsManager null; Window1_Loaded then creates a GPSManager.
        /// </summary>
        public Window1()
        {
            Logic.Controls.MessageBox.MainDispatcher = this.Dispatcher;
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(Window1_Loaded);
            this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only Suspend is handled; other power modes leave the reader as it is, and nothing
            // here reopens it.
            if (e.Mode == PowerModes.Suspend)
            {
                m_gpsManager.NMEAReader.Close();
                SoldafenDbg.Logg(Severity.DEBUG, Block.GPSM, "GpsUtility.OnPowerModeChanged", "Power mode change: Suspend. Will try to close NMEA serial port.");
            }
        }
        
        private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.m_gpsManager.HelpCommand.Execute("GPSManager");
        }     

        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            SoldafenDbg.Logg(Severity.DEBUG, Block.GPSM, "GPSManager.Window.Loaded", "GPS Main Window Loaded, Init GpsManager..");
            if (m_gpsManager == null)
            {
                m_gpsManager = new GPSManager();
            }

            // The child control gets the same manager instance, so both views share its state.
            this.content.Content = new GpsMainUserControl(m_gpsManager);

            this.DataContext = m_gpsManager;
            // Closed is wired only once the window has loaded, and it is what disposes the
            // manager.
            this.Closed += new EventHandler(Window1_Closed);

            m_gpsManager.WMCoreEvent += new WMCoreEventHandler(m_gpsManager_WMCoreEvent);
            //Windows is about to change mode (suspend or hybernate)
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);
            
            m_gpsManager.SelectedGuiTab = (int)GPSGuiTabs.Status;
            SoldafenDbg.Logg(Severity.DEBUG, Block.GPSM, "GPSManager.Window.Loaded", "GPS Main Window Loaded, Init GpsManager Done.");
        }

        void m_gpsManager_WMCoreEvent(object sender, WMCoreEventArgs e)
        {
            if (e.Message.Equals("OpenGUI"))
            {
                // Restoring and activating the window are posted to this window's dispatcher, so
                // they run on its thread whatever thread raised the event.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate
                    {
                        this.WindowState = System.Windows.WindowState.Normal;
                        this.Activate();
                    });

            }
        }

        void Window1_Closed(object sender, EventArgs e)
        {
            // The manager is disposed here for both constructors, including one passed in by the
            // caller.
            m_gpsManager.Dispose();
        }
    }
}
