/*
 * Runs a hidden WPF window that owns the tray icon and coordinates the client. The constructor
 * picks either the single-app manager or the WMManager singleton and builds the tray menu and main
 * window. It subscribes to property changes and core events, then queues manager initialisation on
 * the dispatcher. Property changes swap the tray icon and rebuild the menu. Core events open
 * dialogs, show SMS balloon tips or tear everything down on "Dispose". Closing the main window
 * only hides it.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Forms;
using Logic;
using Logic.Common;
using Logic.Lang;
using WirelessManager;
using Logic.Customization;
using Logic.Enums;
using Logic.Controls;
using Logic.Events;
using Logic.Objects;
using MessageBox = Logic.Controls.MessageBox;
using Calvalin.SOLDAFEN.Debug;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using System.Timers;

namespace WMClient
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        #region Member variables
        /// <summary>
        /// Set only in single-app mode and null otherwise; NotifyIcon_BalloonTipClicked uses this
        /// to choose how an SMS is shown.
        /// </summary>
        private Logic.SingleAppManager m_saManager;
        private Window m_wmWindow;
        private WMManager m_wmManager;
        private TrayIcon m_trayIcon;
        private ContextMenu m_contextMenu;
        private MenuItem m_openWMContextMenuItem;
        private MenuItem m_connectionContextMenuItem;
        private MenuItem m_radioContextMenuItem;
        private MenuItem m_exitContextMenuItem;
        /// <summary>
        /// Static flag that allows one multiple-profiles dialog at a time; it is set before the
        /// dialog is queued and cleared after ShowDialog returns.
        /// </summary>
        private static bool mIsShowingMultipleWindow = false;
        /// <summary>
        /// ID taken from the last "SMSRecived" message and passed on when the balloon tip is
        /// clicked; -1 means none and is restored after every click.
        /// </summary>
        private int mLastKnownSmsID = -1;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public Window1()
        {
            // Set before anything else so message boxes can marshal to this window's dispatcher.
            MessageBox.MainDispatcher = this.Dispatcher;
            
            InitializeComponent();
            // This window stays hidden; it only hosts the tray icon and the event handlers.
            Hide();
             
            if (WMCustomization.Instance().RunInSingleAppMode)
            {
                m_saManager = new Logic.SingleAppManager();
                m_wmManager = m_saManager.WMManager as WMManager;
            }
            else
            {
                m_wmManager = WMManager.Instance();
            }
            
            // Init... context menu
            m_contextMenu = new System.Windows.Forms.ContextMenu();
            // Index fixes each item's position, while updateContextMenu decides which items are
            // present.
            m_openWMContextMenuItem = new System.Windows.Forms.MenuItem()
            {
                Text = m_wmManager.Message.ContextMenuOpenWM + " " + WMCustomization.Instance().WMApplicationTitle,
                Index = 0
            };
            m_openWMContextMenuItem.Click += new System.EventHandler(openWMMenuItem_Click);

            m_connectionContextMenuItem = new System.Windows.Forms.MenuItem()
            {
                Index = 1
            };
            m_connectionContextMenuItem.Click += new System.EventHandler(connectionMenuItem_Click);

            m_radioContextMenuItem = new System.Windows.Forms.MenuItem()
            {
                Index = 2
            };
            m_radioContextMenuItem.Click += new System.EventHandler(radioMenuItem_Click);

            m_exitContextMenuItem = new System.Windows.Forms.MenuItem()
            {
                Text = m_wmManager.Message.ContextMenuExitWM + " " + WMCustomization.Instance().WMApplicationTitle,
                Index = 3
            };
            m_exitContextMenuItem.Click += new System.EventHandler(exitMenuItem_Click);

            //Adding two standard context menu items
            m_contextMenu.MenuItems.Add(m_openWMContextMenuItem);
            // Open and Exit are the only default items; the connection and radio items are added
            // only by updateContextMenu.
            m_contextMenu.MenuItems.Add(m_exitContextMenuItem);

            //Create TrayIcon and add context menu
            m_trayIcon = new Logic.Controls.TrayIcon( new StatusWindow(m_wmManager), this.Dispatcher );
            // Default icon first; a few lines below it is replaced by the SIM or connection status
            // icon.
            m_trayIcon.NotifyIcon.Icon = WMManager.GetDefaultIcon();
            m_trayIcon.NotifyIcon.Visible = true;
            m_trayIcon.NotifyIcon.ContextMenu = m_contextMenu;
            m_trayIcon.NotifyIcon.BalloonTipClicked += new System.EventHandler(NotifyIcon_BalloonTipClicked);
            m_trayIcon.NotifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(NotifyIconMouseDoubleClick);
            m_trayIcon.MouseOverChanged += new MouseOverTrayIconStatusChangedEvent(m_trayIcon_MouseOverChanged);

            // Builds the menu for the current TrayContextMenuState and reassigns it to the
            // NotifyIcon.
            updateContextMenu();

            //End: Create TrayIcon
            if (m_wmManager.ModuleState < ModuleState.TestMode)
            {
                m_trayIcon.NotifyIcon.Icon = m_wmManager.SIM.StatusIcon;
            }
            else
            {
                m_trayIcon.NotifyIcon.Icon = m_wmManager.Connection.StatusIcon;
            }

            //Adding WMWindow
            if( m_wmManager.Customization.RunInSingleAppMode )
            {
                m_wmWindow = new WirelessManager.SingleAppMainWindow(m_saManager);
            }
            else
            {
                m_wmWindow = new WMWindow(m_wmManager);
            }
            // Minimizing hides the main window to the tray, and closing it is cancelled and turned
            // into a hide.
            m_wmWindow.StateChanged += new EventHandler(m_wmWindow_StateChanged);
            m_wmWindow.Closing += new CancelEventHandler(m_wmWindow_Closing);

            // One handler serves manager, connection and SIM changes and filters them by property
            // name.
            m_wmManager.PropertyChanged += new PropertyChangedEventHandler(this.OnModuleStatePropertyChanged);
            m_wmManager.Connection.PropertyChanged += new PropertyChangedEventHandler(OnModuleStatePropertyChanged);
            m_wmManager.SIM.PropertyChanged += new PropertyChangedEventHandler(OnModuleStatePropertyChanged);
            m_wmManager.WMCoreEvent += new WMCoreEventHandler(OnWMCoreEvent);

            // Main Application Window
            System.Windows.Application.Current.MainWindow = m_wmWindow;

            #region Check command line argument
            try
            {
                // Takes the last space-separated token of the raw command line: for "WMClient.exe
                // showgui" that is "showgui", which shows the main window at startup. Any failure
                // is only logged as a warning.
                string[] cmdArgs = System.Environment.CommandLine.Split( ' ' );
                SoldafenDbg.Logg( Severity.INFORM, Block.BLOCK_FRAMEWORK, "Window1.Window1", "CommandLine argument: " + cmdArgs[cmdArgs.Length-1] );
                if (cmdArgs[cmdArgs.Length - 1].Equals("showgui"))
                {
                    this.ShowWMWindow();
                }
            }
            catch (Exception err)
            {
                SoldafenDbg.Logg(Severity.WARNING, Block.BLOCK_FRAMEWORK, "Window1.Window1", "Failed to read command line arguments: " + err.Message);
            }
            #endregion

            // Manager initialisation is queued at background priority, so it runs after the
            // constructor returns and higher-priority dispatcher work is done.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() => { m_wmManager.InitializeComponent(); }));

            Closing += new CancelEventHandler(OnWindow1Closing);
            // On resume from sleep, OnPowerModeChanged gives the tray icon a fresh status window.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerModeChanged);
        }

        #endregion

        void Config_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The connection item is disabled while IsRatRecentlyChanged is true or a radio config
            // is being applied; the radio item is disabled only while applying. For example,
            // IsRatRecentlyChanged false with applying true disables both items.
            if (e.PropertyName.Equals("IsRatRecentlyChanged") || e.PropertyName.Equals("IsApplyingRadioConfig"))
            {
                bool applyingConfig = m_wmManager.Connection.Config.IsApplyingRadioConfig;
                m_connectionContextMenuItem.Enabled = !m_wmManager.Connection.Config.IsRatRecentlyChanged && !applyingConfig;
                m_radioContextMenuItem.Enabled = !applyingConfig;
            }
        }

        #region Event functions
        private void m_trayIcon_MouseOverChanged(bool isMouseOver)
        {
            try
            {
                // Only while connected is hovering reported to the manager as GUI visible. Leaving
                // the icon reports not visible only when the main window is not showing, so an
                // open window keeps the GUI visible.
                if (m_wmManager.Connection.Connected)
                {
                    if (isMouseOver)
                    {
                        m_wmManager.WmGuiVisible(true);
                    }
                    else if(m_wmWindow.Visibility != Visibility.Visible)
                    {
                        m_wmManager.WmGuiVisible(false);
                    }

                }
            }
            catch (Exception err)
            {
                SoldafenDbg.LogException(err, Block.BLOCK_FRAMEWORK, "Window1.m_trayIcon_MouseOverChanged", "Exception: ");
            }
        }

        private void OnWMCoreEvent(object sender, WMCoreEventArgs e)
        {
            if (e.Message.Equals("MultipleAutoProfilesFound"))
            {
                // The flag drops repeated events while a dialog is already queued or open.
                if (!mIsShowingMultipleWindow)
                {
                    mIsShowingMultipleWindow = true;
                    // ShowDialog blocks inside the queued callback until the user closes the
                    // dialog, and then the flag is reset.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(() =>
                    {
                        MultipleProfilesWindow multipleWindow = new MultipleProfilesWindow(m_wmManager);
                        multipleWindow.ShowDialog();
                        mIsShowingMultipleWindow = false;
                    }));
                }
            }
            else if (e.Message.Equals("ShowGUI"))
            {
                ShowWMWindow();
            }
            else if (e.Message.Equals("ShowClassZeroSms"))
            {
                // The SMS is taken and the property cleared before display, so the same message is
                // not picked up again.
                var sms = m_wmManager.ClassZeroSMS;
                m_wmManager.ClassZeroSMS = null;
                // Invoke blocks the caller until a borderless, transparent, topmost window is
                // built and shown; it takes the control's size and closes on its ClosePressed
                // event.
                this.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.DataBind,
                    new System.Threading.ThreadStart(() =>
                    {
                        var window = new System.Windows.Window();
                        window.WindowStyle = System.Windows.WindowStyle.None;
                        window.AllowsTransparency = true;
                        window.Background = System.Windows.Media.Brushes.Transparent;
                        window.Topmost = true;

                        var control = new SMSUtility.UserControls.ViewClassZeroSMSControl(sms);
                        control.ClosePressed += (object o, EventArgs ea) => { window.Close(); };

                        window.Height = control.Height;
                        window.Width = control.Width;
                        window.Content = control;
                        window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        window.ShowInTaskbar = false;
                        window.Show();
                    }));
            }
            else
            {
                // Other messages are read as "SMSRecived;sender;text;id". For example,
                // "SMSRecived;123;Hi;7" shows a balloon whose body is the sender label plus "123",
                // a line break and "Hi", and stores 7 as the last ID. An empty sender uses the
                // generic SMS title, and int.Parse throws on a non-numeric ID.
                string[] smsFields = e.Message.Split(new Char[] { ';' });
                if (smsFields.Length == 4 && smsFields[0].Equals("SMSRecived"))
                {
                    string title = SmsMessage.Instance().SMS;
                    if (smsFields[1] != "")
                    {
                        title = WMMessage.Instance().NewSmsSender + " " + smsFields[1];
                    }

                    string message = title + "\r\n" + smsFields[2];
                    mLastKnownSmsID = int.Parse(smsFields[3]);

                    m_trayIcon.NotifyIcon.ShowBalloonTip(10000, WMMessage.Instance().NewSmsRecieved, message, ToolTipIcon.Info);
                }

                // Teardown order: hide and dispose the tray icon, close both windows while
                // ignoring errors, shut down the application, then dispose the manager for the
                // current mode. Closing this window also runs OnWindow1Closing, which disposes the
                // same manager.
                if (e.Message.Equals("Dispose"))
                {
                    m_trayIcon.NotifyIcon.Visible = false;
                    m_trayIcon.NotifyIcon.Dispose();

                    if (this.IsLoaded)
                    {
                        try { Close(); }
                        catch { }
                    }

                    if (m_wmWindow.IsLoaded)
                    {
                        try { m_wmWindow.Close(); }
                        catch { }
                    }
                    System.Windows.Application.Current.Shutdown();

                    if (m_wmManager.Customization.RunInSingleAppMode)
                    {
                        if (m_saManager != null)
                        {
                            m_saManager.Dispose();
                        }
                    }
                    else
                    {
                        m_wmManager.Dispose();
                    }
                }

            }
        }

        private void NotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            // The SMS is shown one of three ways. Single-app mode shows the SMS screen in the main
            // window. A running SMS utility is signalled through the registry with the ID.
            // Otherwise SMSUtility is started with "ShowSMS <id>". In every case the ID is reset
            // to -1 afterwards.
            if (m_saManager != null)
            {
                // The single-app window has the SMS screen in place of the SMS utility.
                m_saManager.Execute("ShowSMS");
                ShowWMWindow();
            }
            else if(WMManager.IsSmsUtilityStarted())
            {
                RegistryHandler.TriggerShowSms( mLastKnownSmsID );
            }
            else
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = GlobalProperties.ApplicationPath + "SMSUtility";
                startInfo.Arguments = " ShowSMS " + mLastKnownSmsID;
                // Disposing the Process object releases only the local handle; the started utility
                // keeps running.
                using(Process smsUtilityProcess = new Process())
                {
                    smsUtilityProcess.StartInfo = startInfo;
                    smsUtilityProcess.Start();
                }
            }
            mLastKnownSmsID = -1;
        }

        private void OnModuleStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Either property re-evaluates the icon with the same TestMode threshold as the
            // constructor; failures are only logged.
            if(e.PropertyName.Equals("ModuleState") || e.PropertyName.Equals("StatusIcon"))
            {       
                try
                {
                    if (m_wmManager.ModuleState < ModuleState.TestMode)
                    {
                        m_trayIcon.NotifyIcon.Icon = m_wmManager.SIM.StatusIcon;
                    }
                    else
                    {
                        m_trayIcon.NotifyIcon.Icon = m_wmManager.Connection.StatusIcon;
                    }
                }
                catch (Exception err)
                {
                    SoldafenDbg.Logg(Severity.WARNING, Block.BLOCK_FRAMEWORK, "Window1.OnModuleStatePropertyChanged", "Exception: " + err.Message);
                }
            }
            if (e.PropertyName.Equals("TrayContextMenuState"))
            {
                updateContextMenu();
            }
            // When Config is replaced, Config_PropertyChanged is attached to the new object so the
            // menu enable states follow it.
            if (e.PropertyName.Equals("Config"))
            {
                m_wmManager.Connection.Config.PropertyChanged += new PropertyChangedEventHandler(Config_PropertyChanged);
            }
        }

        private void exitMenuItem_Click(object sender, System.EventArgs e)
        {
            // The exit item disposes m_wmManager in either mode, while OnWindow1Closing disposes
            // m_saManager in single-app mode.
            m_wmManager.Dispose();
        }

        private void OnWindow1Closing(object sender, CancelEventArgs e)
        {
            if(m_wmManager.Customization.RunInSingleAppMode)
            {
                m_saManager.Dispose();
            }
            else
            {
                m_wmManager.Dispose();
            }
        }

        private void m_wmWindow_Closing(object sender, CancelEventArgs e)
        {
            // The close is cancelled and becomes a hide: the GUI is reported invisible at once,
            // and a one-shot 10 ms timer hides the window after the Closing handler has returned.
            m_wmManager.WmGuiVisible(false);
            e.Cancel = true;
            System.Timers.Timer hideTimer = new System.Timers.Timer(10);
            hideTimer.AutoReset = false;
            hideTimer.Elapsed += new ElapsedEventHandler(HideTimer_Elapsed);
            hideTimer.Start();
        }

        void HideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so hiding the window and stopping
            // data-counter polling are marshalled to the UI dispatcher with Invoke.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {
                m_wmWindow.Hide();
                m_wmManager.StopPollingDataCounters();

            }));
        }

        private void m_wmWindow_StateChanged(object sender, EventArgs e)
        {
            // A minimized window is hidden to the tray; ShowWMWindow later restores it to Normal.
            if (m_wmWindow.WindowState == WindowState.Minimized)
            {
                m_wmWindow.Hide();
            }
        }

        private void NotifyIconMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowWMWindow();
        }

        private void openWMMenuItem_Click(object sender, System.EventArgs e)
        {
            ShowWMWindow();
        }

        private void connectionMenuItem_Click(object sender, System.EventArgs e)
        {
            m_wmManager.Connection.Connect();
        }

        private void radioMenuItem_Click(object sender, System.EventArgs e)
        {
            // CellularOff turns the radio on, and any other menu state turns it off; either way
            // the radio config is then applied.
            if (m_wmManager.TrayContextMenuState == TrayContextMenuState.CellularOff)
            {
                m_wmManager.Connection.Config.IsRadioStateOn = true;
                m_wmManager.Connection.Config.ApplyRadioConfig();
            }
            else
            {
                m_wmManager.Connection.Config.IsRadioStateOn = false;
                m_wmManager.Connection.Config.ApplyRadioConfig();
            }
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Resume)
            {
                // A fresh status window replaces the tray icon's old one after the system resumes.
                m_trayIcon.UpdateWindow(new StatusWindow(m_wmManager));
            }
        }
        #endregion

        #region HelperFunctions
        /// <summary>
        /// Handles the visibility and state of the WMWindow
        /// </summary>
        private void ShowWMWindow()
        {
            m_wmWindow.Show();
            // The window may have been hidden while minimized, so its state is reset to Normal
            // before activating and reporting the GUI as visible.
            m_wmWindow.WindowState = WindowState.Normal;
            m_wmWindow.Activate();
            m_wmManager.WmGuiVisible(true);
        }

        /// <summary>
        /// updateContextMenu
        /// </summary>
        private void updateContextMenu()
        {
            // The menu is rebuilt each time with Open first and Exit last. Unknown, or any state
            // not listed, adds nothing between them. CellularOff and CellularOn add only the radio
            // item, labelled turn on or turn off, and only when WMFunctionShowRadioSetting is set.
            // Each connection state adds the connection item labelled Connect, Disconnect or
            // Cancel, plus a turn-off-radio item. For example, DisconnectStart with the radio
            // setting on gives Open, Disconnect, Turn off radio, Exit.
            m_contextMenu.MenuItems.Clear();
            m_contextMenu.MenuItems.Add(m_openWMContextMenuItem);

            if (m_wmManager.TrayContextMenuState == TrayContextMenuState.Unknown)
            {
                //Do nothing(Dont add any context menu items)
            }
            else if (m_wmManager.TrayContextMenuState == TrayContextMenuState.CellularOff)
            {
                if (WMCustomization.Instance().WMFunctionShowRadioSetting)
                {
                    m_radioContextMenuItem.Text = m_wmManager.Message.ContextMenuTurnOnRadio;
                    m_contextMenu.MenuItems.Add(m_radioContextMenuItem);
                }
            }
            else if (m_wmManager.TrayContextMenuState == TrayContextMenuState.CellularOn)
            {
                if (WMCustomization.Instance().WMFunctionShowRadioSetting)
                {
                    m_radioContextMenuItem.Text = m_wmManager.Message.ContextMenuTurnOffRadio;
                    m_contextMenu.MenuItems.Add(m_radioContextMenuItem);
                }
            }
            else if (m_wmManager.TrayContextMenuState == TrayContextMenuState.ConnectStart)
            {
                m_connectionContextMenuItem.Text = m_wmManager.Message.ConnectionButtonTextConnect;
                m_contextMenu.MenuItems.Add(m_connectionContextMenuItem);
                if (WMCustomization.Instance().WMFunctionShowRadioSetting)
                {
                    m_radioContextMenuItem.Text = m_wmManager.Message.ContextMenuTurnOffRadio;
                    m_contextMenu.MenuItems.Add(m_radioContextMenuItem);
                }
            }
            else if (m_wmManager.TrayContextMenuState == TrayContextMenuState.DisconnectStart)
            {
                m_connectionContextMenuItem.Text = m_wmManager.Message.ConnectionButtonTextDisconnect;
                m_contextMenu.MenuItems.Add(m_connectionContextMenuItem);
                if (WMCustomization.Instance().WMFunctionShowRadioSetting)
                {
                    m_radioContextMenuItem.Text = m_wmManager.Message.ContextMenuTurnOffRadio;
                    m_contextMenu.MenuItems.Add(m_radioContextMenuItem);
                }
            }
            else if (m_wmManager.TrayContextMenuState == TrayContextMenuState.CancelConnection)
            {
                m_connectionContextMenuItem.Text = m_wmManager.Message.Cancel;
                m_contextMenu.MenuItems.Add(m_connectionContextMenuItem);
                if (WMCustomization.Instance().WMFunctionShowRadioSetting)
                {
                    m_radioContextMenuItem.Text = m_wmManager.Message.ContextMenuTurnOffRadio;
                    m_contextMenu.MenuItems.Add(m_radioContextMenuItem);
                }
            }

            m_contextMenu.MenuItems.Add(m_exitContextMenuItem);
            // Reassigned so the NotifyIcon holds the rebuilt menu.
            m_trayIcon.NotifyIcon.ContextMenu = m_contextMenu;
        }
        #endregion
    }
}
