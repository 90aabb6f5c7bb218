/*
 * Keeps the runtime state of a wireless modem manager and exposes it to a WPF GUI through
 * INotifyPropertyChanged. A lazily created singleton is built by Instance() on the UI thread,
 * which captures that thread's Dispatcher. InitializeComponent() must then run before anything
 * that touches the device core. It opens the core, registers a callback for each core event type,
 * and starts a ping timer that watches whether the core and device are still alive. Event
 * callbacks and the timer update a set of private flags and then call setModuleState. That method
 * marshals to the dispatcher and turns the flags into one ModuleState and a matching tray menu
 * state, from which the status texts are derived. Dispose() unhooks system events, restores the
 * SMS mode and releases the core, the registry listener and the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.MAPI;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Logic.Common;
using Logic.Controls;
using Logic.Customization;
using Logic.DataSource;
using Logic.Enums;
using Logic.Events;
using Logic.Lang;
using Logic.Objects;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
using MessageBox = Logic.Controls.MessageBox;
using MessageBoxImage = Logic.Controls.MessageBoxImage;
using MessageBoxResult = Logic.Controls.MessageBoxResult;

namespace Logic
{
    /// <summary>
    /// The WMManager is the main class used for controlling the WirelessManager. 
    /// It holds all of the runtime data associated with WirelessManager.
    /// In addition the class contains objects and public members that are
    /// bound directly to the GUI with WPF databinding.
    /// </summary>
    public class WMManager : INotifyPropertyChanged, WMInterface
    {
        #region constants
        /// <summary>
        /// Milliseconds per second; InitializeComponent uses it to build the first ping interval of
        /// 15 * 1000 = 15000 ms.
        /// </summary>
        private const int SECONDS = 1000;
        /// <summary>
        /// Ping interval in milliseconds: 15 s while the core answers and 2 s right after the core
        /// is found to be gone, so its return is noticed quickly.
        /// </summary>
        private const double TIME_PER_PING_SUCCESS = 15000;
        private const double TIME_PER_PING_FAILED = 2000;
        /// <summary>
        /// Index of the settings tab whose selection clears the network selection error message in
        /// SelectedSettingsTab.
        /// </summary>
        private const int SELECTED_SETTINGS_TAB_REGION_SELECTION = 3;
        /// <summary>
        /// DEFAULT_Profile is the index of the profile entry read from event profile lists. A
        /// profile id equal to NO_PROFILE_CHOSE makes ChoseProfileManual false. NO_PROFILE is
        /// written as the profile name when no profile is set.
        /// </summary>
        private const int DEFAULT_Profile = 0;
        private const int NO_PROFILE_CHOSE = 0;
        private const string NO_PROFILE = "";

        /// <summary>
        /// Result codes returned by core calls, either directly or through a ref parameter, and
        /// carried in event args. Each is compared against m_lastError or e.ErrorCode.
        /// </summary>
        private const int ERROR_CODE_SUCCESS = 0;
        private const int ERROR_CODE_WIRELESSDISABLE_INITIALIZING = 1001;
        private const int ERROR_CODE_DEVICE_NOT_RESPONDING = 1006;
        private const int ERROR_CODE_PASSWORD_WRONG = 1207;
        private const int ERROR_CODE_INCORRECT_OR_BLOCKED_PASSWD = 1208;
        private const int ERROR_CODE_SIM_PUK_ADMIN_REQUIRED = 1210;
        private const int ERROR_CODE_SIM_PUK_ADMIN_LOGIN_DENIED = 1211;
        private const int ERROR_CODE_PROFILE_NOT_DEFINED = 1300;
        private const int ERROR_CODE_PROFILE_DOWNLOAD_ON_GOING = 1301;

        /// <summary>
        /// Message strings passed to WMCoreEvent listeners. SMS_RECIVED is extended with further
        /// fields joined by ';' before it is raised.
        /// </summary>
        private const string SHOW_GUI = "ShowGUI";
        private const string CLOSE_SETTINGS = "CloseSettingsDialog";
        private const string SMS_RECIVED = "SMSRecived";
        private const string SHOW_CLASS_ZERO_SMS = "ShowClassZeroSms";
        private const string MULTIPLE_AUTO_PROFILES_FOUND = "MultipleAutoProfilesFound";
        private const string DISPOSE = "Dispose";
        #endregion

        //private objects
        private static WMManager m_instance;
        /// <summary>
        /// Core interface; it stays null until InitializeComponent runs, and Dispose checks for
        /// null because of this.
        /// </summary>
        private IDevice m_wmCore;

        //Private members
        private bool m_isRadioOn;
        /// <summary>
        /// When either m_isInitializing or m_initGui is true, setModuleStateThreadSafe shows
        /// Initialization whatever the other flags say.
        /// </summary>
        private bool m_isInitializing;
        /// <summary>
        /// Also set true on resume and on suspend. It is cleared by the two-minute reset timer or
        /// by initialize when it finishes.
        /// </summary>
        private bool m_initGui; /* used to disable gui on resume and screen unlock */
        /// <summary>
        /// These flags are the inputs to the priority ladder in setModuleStateThreadSafe. Event
        /// callbacks and the ping handler write them, and setModuleState is called after each
        /// change.
        /// </summary>
        private bool m_hasService;
        private bool m_isDeviceInserted;
        private bool m_isDeviceResponding;
        private bool m_isWMCoreCommunicating;
        private bool m_isWirelessDisableActive;
        private bool m_isProfileSet;
        private bool m_isSearching;
        /// <summary>
        /// Shared error slot filled by many core calls through ref. Each call overwrites the
        /// previous value, so it must be read right after the call whose result matters.
        /// </summary>
        private int m_lastError;
        /// <summary>
        /// This System.Timers timer fires on a thread-pool thread; its handler posts all its work
        /// to m_dispatcher.
        /// </summary>
        private Timer m_pingWMCoreTimer;
        /// <summary>
        /// Dispatcher of the thread that constructed the singleton. setModuleState and several
        /// handlers marshal their GUI-bound updates to it.
        /// </summary>
        private readonly Dispatcher m_dispatcher;
        /// <summary>
        /// Makes InitializeComponent run its body once only.
        /// </summary>
        private bool m_hasInitializedComponent;
        /// <summary>
        /// Becomes true only when initEvents ran while the core was communicating. The ping handler
        /// registers events later if this is still false.
        /// </summary>
        private bool m_isEventsRegistered;
        /// <summary>
        /// Created in InitializeComponent; its ShowWmMainWindow event asks listeners to show the
        /// main window.
        /// </summary>
        private RegistryHandler m_regListener;
        /// <summary>
        /// Guards Dispose against running its teardown twice.
        /// </summary>
        private bool m_isDisposed;

        //public "properties"
        private ModuleState m_moduleState;
        /// <summary>
        /// Backing field of TrayContextMenuState; it is recomputed by setTrayContextMenuState after
        /// each module or connection state change.
        /// </summary>
        private TrayContextMenuState m_trayContextMenuState;
        /// <summary>
        /// Tab indices bound two-way to the GUI; each setter raises PropertyChanged only when the
        /// value really changes.
        /// </summary>
        private int m_selectedSettingsTab;
        private int m_selectedGUITab;
        private int m_selectedUsageTab;

        #region PublicMembers

        /// <summary>
        /// Sub-objects bound by the GUI. They are created in the constructor and are given the core
        /// interface only in InitializeComponent.
        /// </summary>
        public SimManager SIM { get; set; }
        public ConnectionObject Connection { get; set; }
        public InformationObject Information { get; set; }
        public WMMessage Message { get; set; }
        public WMCustomization Customization { get; set; }
        /// <summary>
        /// Forwards to the component's own singleton, so every access returns the same instance.
        /// </summary>
        public HpCaslComponent CaslComponent { get { return HpCaslComponent.Instance; } }
        public ICommand HelpCommand { get; set; }
        /// <summary>
        /// Setter acts only on a real change: it logs the new state and raises ModuleState,
        /// LongStatusText and ShortStatusText. Both status texts are computed from ModuleState, so
        /// without the extra two notifications bound text would go stale.
        /// </summary>
        public ModuleState ModuleState
        {
            get { return m_moduleState; }
            set
            {
                if (value != m_moduleState)
                {
                    m_moduleState = value;
                    SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.setModuleState",
                        "ModuleState = " + value.ToString());
                    OnPropertyChanged("ModuleState");   //notify GUI
                    OnPropertyChanged("LongStatusText");//notify GUI
                    OnPropertyChanged("ShortStatusText");//notify GUI
                }
            }
        }
        /// <summary>
        /// Raises PropertyChanged only when the menu state actually changes, so repeated
        /// recomputation in setTrayContextMenuState costs no GUI refresh.
        /// </summary>
        public TrayContextMenuState TrayContextMenuState
        {
            get { return m_trayContextMenuState; }
            set
            {
                if (value != m_trayContextMenuState && m_trayContextMenuState != value)
                {
                    m_trayContextMenuState = value;
                    OnPropertyChanged("TrayContextMenuState");   //notify GUI
                }
            }
        }
        /// <summary>
        /// Selecting the region selection tab clears the network selection error message first. An
        /// error from an earlier attempt is then not shown again on that tab.
        /// </summary>
        public int SelectedSettingsTab
        {
            get { return m_selectedSettingsTab; }
            set
            {
                if (m_selectedSettingsTab != value)
                {
                    m_selectedSettingsTab = value;
                    // Example: switching from tab 1 to tab 3 clears the message; switching back to
                    // tab 3 while already on it does nothing, because of the change check above.
                    if (m_selectedSettingsTab == SELECTED_SETTINGS_TAB_REGION_SELECTION)
                    {
                        Connection.NetworkSelection.ErrorMessage = string.Empty;
                    }
                    OnPropertyChanged("SelectedSettingsTab");
                }
            }
        }
        /// <summary>
        /// Plain change-notifying property; OnSIMLockStatusEvent sets it to the Connection tab when
        /// a PUK is required.
        /// </summary>
        public int SelectedGUITab
        {
            get { return m_selectedGUITab; }
            set
            {
                if (m_selectedGUITab != value)
                {
                    m_selectedGUITab = value;
                    OnPropertyChanged("SelectedGUITab");
                }
            }
        }
        public int SelectedUsageTab
        {
            get { return m_selectedUsageTab; }
            set
            {
                if (m_selectedUsageTab != value)
                {
                    m_selectedUsageTab = value;
                    OnPropertyChanged("SelectedUsageTab");
                }
            }
        }
        /// <summary>
        /// Protected so that creation goes through Instance. Message is created first because
        /// SimManager, ConnectionObject and HelpCommand take it or its URLs. The constructor never
        /// touches the core. With m_isInitializing set true, the setModuleState call at the end
        /// resolves to Initialization.
        /// </summary>
        protected WMManager()
        {
            m_hasInitializedComponent = false;
            // Dispatcher.CurrentDispatcher belongs to the calling thread. The thread that first
            // calls Instance therefore becomes the thread every state update is marshalled to.
            m_dispatcher = Dispatcher.CurrentDispatcher;
            Message = WMMessage.Instance();
            // Language changes re-raise the status text properties so that bound text is reloaded
            // in the new language.
            Message.LanguageChanged += OnLanguageChanged;
            Customization = WMCustomization.Instance();
            SIM = new SimManager(Message);
            Connection = new ConnectionObject(Message);
            FrequencyBand = new FrequencyBandObject();
            Information = new InformationObject();
            // Set before setModuleState so that the tray menu starts as unavailable until the core
            // reports otherwise.
            TrayContextMenuState = TrayContextMenuState.RadioNotAvailible;
            m_isInitializing = true;
            setModuleState();
            WMCustomization.Instance();
            HelpCommand = new HelpCommand(Message.HelpFileURL, Message.GpsHelpFileURL, this);
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Lazy singleton without locking. The first call should come from the UI thread, since
        /// that call's thread is captured as the dispatcher.
        /// </summary>
        public static WMManager Instance()
        {
            if (m_instance == null)
            {
                m_instance = new WMManager();
            }
            return m_instance;
        }

        /// <summary>
        /// The core and the connection configuration exist only once InitializeComponent has run;
        /// before that only the listeners are told.
        /// </summary>
        public void Dispose()
        {
            // Teardown order matters. System events are unhooked first so that no power or session
            // callback reaches a half-disposed object. The connection may be closed and SMS
            // delivery handed back to the module while the core is still open. Listeners get
            // DISPOSE before the core is disposed. The core, the registry listener and the ping
            // timer are released last.
            if (!m_isDisposed)
            {
                SimToolkit.Dispose();
                SystemEvents.PowerModeChanged -= OnSystemPowerModeChanged;
                SystemEvents.SessionEnding -= OnSessionEnding;
                m_isDisposed = true;
                if (m_wmCore != null)
                {
                    Connection.Dispose();
                    // Disconnects on exit only when the customization asks for it and a connection
                    // is actually up.
                    if (Customization.WMCloseConnectionWhenExitWM && Connection.Connected)
                    {
                        m_wmCore.Disconnect();
                    }
                    // When an SMS utility process is running, the receive mode is left as it is so
                    // that the utility keeps getting messages on the PC.
                    if (!IsSmsUtilityStarted())
                    {
                        m_wmCore.SetSMSMode(SMSMode.ReceiveToModule);
                    }
                }
                // Raised while the core still exists, so listeners can still use it during their
                // own cleanup.
                OnWMCoreEvent(DISPOSE);
                if (m_wmCore != null)
                {
                    m_wmCore.Dispose();
                }
                if (m_regListener != null)
                {
                    m_regListener.Dispose();
                }
                if (m_pingWMCoreTimer != null)
                {
                    SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.Dispose",
                        "Dispose the WMManager");
                    // Stopping before Dispose keeps Elapsed from being raised again; the field is
                    // nulled so that a second pass skips this block.
                    m_pingWMCoreTimer.Stop();
                    m_pingWMCoreTimer.Dispose();
                    m_pingWMCoreTimer = null;
                }
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Joins the About menu text and the application title with a space; any exception while
        /// building it yields an empty string.
        /// </summary>
        public string AboutWindowTitle
        {
            get
            {
                string retStr = String.Empty;
                try
                {
                    retStr = Message.WMMenuAbout + " " + Customization.WMApplicationTitle;
                }
                catch { }
                return retStr;
            }
        }

        public string AboutCopyrightText
        {
            get
            {
                string retStr = String.Empty;
                try
                {
                    var startYear = 2007;
                    var thisYear = DateTime.Now.Year;
                    retStr = Message.Copyright + ' ' +
                            Customization.AboutCopyrightText + ", " +
                            startYear.ToString() + "-" + thisYear.ToString();
                }
                catch { }
                return retStr;
            }
        }

        /// <summary>
        /// Short status text for ModuleState. SimError is refined by SIM.LockType,
        /// ReadyToCommunicate shows the connection's own status text, and a state not listed here
        /// returns an empty string.
        /// </summary>
        public string ShortStatusText
        {
            get
            {
                string retStr = string.Empty;
                switch (ModuleState)
                {
                    case ModuleState.Initialization:
                        retStr = Message.StatusWindowInfoTextInitializing;
                        break;
                    case ModuleState.ModuleNotInserted:
                        retStr = Message.StatusWindowInfoTextNotFound;
                        break;
                    case ModuleState.ModuleNotResponding:
                        retStr = Message.StatusWindowInfoTextNotResponding;
                        break;
                    case ModuleState.WMCoreNotResponding:
                        retStr = Message.StatusWindowInfoTextNotResponding;
                        break;
                    case ModuleState.W_Disabled:
                        retStr = Message.StatusWindowInfoTextRadioOff;
                        break;
                    case ModuleState.RadioOff:
                        retStr = Message.StatusWindowInfoTextRadioOff;
                        break;
                    case ModuleState.NoService:
                        retStr = Message.StatusWindowInfoTextNoService;
                        break;
                    case ModuleState.NoProfile:
                        retStr = Message.StatusWindowInfoTextNoProfile;
                        break;
                    // Unlocked can occur together with SimError because OnSIMUnlockEvent sets that
                    // pair directly; the success text is shown in that case.
                    case ModuleState.SimError:
                        switch (SIM.LockType)
                        {
                            case LockType.Sim_NotResponding:
                                retStr = Message.StatusWindowInfoTextSimNotResponding;
                                break;
                            case LockType.SIMNotInserted:
                                retStr = Message.StatusWindowInfoTextNoSim;
                                break;
                            case LockType.Sim_Other_Error:
                                retStr = Message.StatusWindowInfoTextSimError;
                                break;
                            case LockType.Sim_Blocked:
                                retStr = Message.StatusWindowInfoTextSimBlocked;
                                break;
                            case LockType.Unlocked:
                                retStr = Message.StatusWindowInfoTextSuccess;
                                break;
                            default:
                                retStr = Message.StatusWindowInfoTextSimError;
                                break;
                        }
                        break;
                    case ModuleState.SimLocked:
                        retStr = Message.StatusWindowInfoTextSimLocked;
                        break;
                    case ModuleState.Searching:
                        retStr = Message.StatusWindowInfoTextSearchingForNetwork;
                        break;
                    // Delegates to Connection.StatusText, so the text follows the connection state
                    // rather than the module state.
                    case ModuleState.ReadyToCommunicate:
                        retStr = Connection.StatusText;
                        break;
                }
                return retStr;
            }
        }
        /// <summary>
        /// Longer explanatory text for the same states. ReadyToCommunicate deliberately yields an
        /// empty string, and so does any SimLocked lock type not listed in the inner switch.
        /// </summary>
        public string LongStatusText
        {
            get
            {
                string retStr = string.Empty;
                switch (ModuleState)
                {
                    case ModuleState.Initialization:
                        retStr = Message.ModuleInfoInitialization;
                        break;
                    case ModuleState.ModuleNotInserted:
                        retStr = Message.ModuleInfoDeviceNotFound;
                        break;
                    case ModuleState.ModuleNotResponding:
                        retStr = Message.ModuleInfoDeviceNotResponding;
                        break;
                    case ModuleState.WMCoreNotResponding:
                        retStr = Message.ModuleInfoWMCoreNotResponding;
                        break;
                    case ModuleState.W_Disabled:
                        retStr = Message.ModuleInfoWDisabled;
                        break;
                    case ModuleState.RadioOff:
                        retStr = Message.ConnectionRadioOff;
                        break;
                    case ModuleState.NoService:
                        retStr = Message.ConnectionNoService;
                        break;
                    case ModuleState.NoProfile:
                        retStr = Message.ConnectionNoProfile;
                        break;
                    // Same lock type refinement as in ShortStatusText, but it picks the longer
                    // info texts; Unlocked gives the success text set up by OnSIMUnlockEvent.
                    case ModuleState.SimError:
                        switch (SIM.LockType)
                        {
                            case LockType.Sim_NotResponding:
                                retStr = Message.SimNotRespondingInfoText;
                                break;
                            case LockType.SIMNotInserted:
                                retStr = Message.SimInfoTextNoSim;
                                break;
                            case LockType.Sim_Other_Error:
                                retStr = Message.SimInfoTextOther;
                                break;
                            case LockType.Sim_Blocked:
                                retStr = Message.SimInfoTextBlocked;
                                break;
                            case LockType.Unlocked:
                                retStr = Message.SimSuccessText;
                                break;
                            default:
                                retStr = Message.SimErrorInfoText;
                                break;
                        }
                        break;
                    // Each lock type maps to its own login or info text so the GUI can tell the
                    // user which code or lock is needed.
                    case ModuleState.SimLocked:
                        switch (SIM.LockType)
                        {
                            case LockType.Pin1:
                                retStr = Message.SimPinLoginText;
                                break;
                            case LockType.Puk1:
                                retStr = Message.SimPukLoginText;
                                break;
                            case LockType.Pin2:
                                retStr = Message.SimInfoTextPinTwo;
                                break;
                            case LockType.Puk2:
                                retStr = Message.SimInfoTextPukTwo;
                                break;
                            case LockType.PhoneToSim:
                                retStr = Message.SimInfoTextPhone;
                                break;
                            case LockType.NetworkPersonalization:
                                retStr = Message.SimInfoTextNetwork;
                                break;
                            case LockType.NetworkPersonalizationSubset:
                                retStr = Message.SimInfoTextNetworkSubset;
                                break;
                            case LockType.ServiceProviderPersonalization:
                                retStr = Message.SimInfoTextServiceProvider;
                                break;
                            case LockType.CorporatePersonalization:
                                retStr = Message.SimInfoTextCorporate;
                                break;
                            case LockType.SimAntitheftLock:
                                retStr = Message.SimInfoTextExtended;
                                break;
                        }
                        break;
                    case ModuleState.Searching:
                        retStr = Message.ConnectionSearching;
                        break;
                    case ModuleState.ReadyToCommunicate:
                        break;
                }
                return retStr;
            }
        }

        /// <summary>
        /// Shows "No" when the radio is off or when W_Disable is active, even if the radio itself
        /// reports on.
        /// </summary>
        public string IsRadioOnString
        {
            get
            {
                if (!m_isRadioOn || m_isWirelessDisableActive)
                {
                    return Message.No;
                }
                return Message.Yes;
            }
        }

        /// <summary>
        /// True only when the OS build number is at least 7000 and the registry reports the core as
        /// capable. For example, a build number of 7601 with a capable core gives true, and the
        /// same build with any other capability value gives false.
        /// </summary>
        public bool IsWinSevenApi
        {
            get
            {
                var version = System.Environment.OSVersion.Version;
                var isWinSeven = version.Build >= 7000;
                return isWinSeven &&
                    RegistryManager.WMCoreCapability == WMCoreCaps.Capable;
            }
        }

        /// <summary>
        /// Checks for the executable by plain string concatenation, so
        /// GlobalProperties.ApplicationPath must already end with a directory separator for the
        /// file to be found.
        /// </summary>
        public bool IsSmsUtilityAviable
        {
            get
            {
                return File.Exists(GlobalProperties.ApplicationPath + "SMSUtility.exe");
            }
        }

        public bool IsGpsUtilityAviable
        {
            get
            {
                return File.Exists(GlobalProperties.ApplicationPath + "GPSUtility.exe");
            }
        }

        public FrequencyBandObject FrequencyBand { get; set; }

        public SimToolkitComponent SimToolkit { get { return SimToolkitComponent.Instance; } }

        #endregion

        #region databinding
        // INotifyPropertyChanged support - to notify WPF
        // when changes to specified properties occur.
        // Part of databinding support
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Wraps the name in event args. Callers pass the exact property name that the XAML
        /// bindings use.
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The handler is copied to a local first so that an unsubscribe on another thread between
        /// the null check and the call cannot cause a null reference.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        public event WMCoreEventHandler WMCoreEvent;
        /// <summary>
        /// Raises the string-keyed message event that the GUI layer uses for window actions such as
        /// showing the GUI, closing settings or showing an SMS.
        /// </summary>
        protected void OnWMCoreEvent(string message)
        {
            WMCoreEventHandler handler = WMCoreEvent;
            if (handler != null) handler(this, new WMCoreEventArgs(message));
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Runs once. The core is obtained and handed to the sub-objects, and the ping timer is
        /// created, before Open is called. Open decides whether initEvents and initialize do any
        /// work, since both check m_isWMCoreCommunicating. Version and build-date lookups are best
        /// effort. The system events and the timer are started before the first queries. The
        /// registry listener and the switch of SMS delivery to the PC come last. If the core is
        /// down at start, the ping handler later registers the events and initializes.
        /// </summary>
        public void InitializeComponent()
        {
            if (!m_hasInitializedComponent)
            {
                m_isEventsRegistered = false;
                m_wmCore = Device.GetDeviceInterface();
                Connection.Initialize(m_wmCore);
                SIM.Initialize(m_wmCore);
                FrequencyBand.Initialize(m_wmCore);
                CaslComponent.InitializeComponent();
                OnPropertyChanged("ModuleState");
                m_pingWMCoreTimer = new Timer(15 * SECONDS);
                m_lastError = m_wmCore.Open();
                m_isWMCoreCommunicating = m_lastError == ERROR_CODE_SUCCESS;
                try
                {
                    var app = Assembly.GetEntryAssembly();
                    Information.WirelessManagerVersion =
                        RegistryHandler.GetInstalledWMVersion();
                    Information.WirelessManagerBuildDate =
                        File.GetCreationTime(app.Location).ToShortDateString();
                }
                catch { }
                SystemEvents.PowerModeChanged += OnSystemPowerModeChanged;
                SystemEvents.SessionEnding += OnSessionEnding;
                Connection.SleepRadioStateChanged += OnSleepRadioStateChanged;
                m_pingWMCoreTimer.Elapsed += OnPingWMCoreTimerElapsed;
                m_pingWMCoreTimer.Start();
                initEvents();
                initialize();
                SimToolkit.Initialize(m_wmCore);
                m_hasInitializedComponent = true;
                m_regListener = new RegistryHandler();
                m_regListener.ShowWmMainWindow += OnRegListenerShowGUI;
                m_regListener.StartListenForShowGui();
                m_wmCore.SetSMSMode(SMSMode.ReceiveToPC);
            }
        }

        /// <summary>
        /// Gets initial values for various data from WMCore
        /// </summary>
        private void initialize()
        {
            // Setting m_initGui here makes any setModuleState call that arrives from an event
            // thread during the queries below show Initialization instead of a half-built state.
            m_initGui = true;
            if (m_isWMCoreCommunicating)
            {
                // Diagnosis fills m_lastError; the responding check two lines down reads that
                // value before any other call overwrites it.
                var diagnosis = m_wmCore.GetDiagnosis(ref m_lastError);
                m_isDeviceInserted = diagnosis.deviceState != DeviceState.NotInserted;
                m_isInitializing = diagnosis.deviceState == DeviceState.Initializing;
                // Example: the device is inserted and the diagnosis returns the
                // device-not-responding code, so m_isDeviceResponding is false and the state
                // becomes ModuleNotResponding.
                m_isDeviceResponding = m_isDeviceInserted && (m_lastError != ERROR_CODE_DEVICE_NOT_RESPONDING);
                //update statuses
                if (m_isDeviceInserted && m_isDeviceResponding && !m_isInitializing)
                {
                    // May block in a retry loop while the core is still preparing the W_Disable
                    // state; any value other than Enabled counts as disabled.
                    WirelessDisableState wirelessDisableState = GetValidWirelessDisableState();
                    m_isWirelessDisableActive = wirelessDisableState != WirelessDisableState.Enabled;
                    SIM.LockType = m_wmCore.GetSIMLockState(ref m_lastError);
                    m_isRadioOn = m_wmCore.GetRadioState(ref m_lastError);
                    // The returned profile is discarded; only the error code left in m_lastError
                    // is used, to decide whether a profile is set.
                    m_wmCore.GetCurrentProfile(ref m_lastError);
                    // A profile counts as set unless the core reports it as not defined or still
                    // downloading. Any other code, including other failures, counts as set.
                    m_isProfileSet = (m_lastError != ERROR_CODE_PROFILE_NOT_DEFINED) && (m_lastError != ERROR_CODE_PROFILE_DOWNLOAD_ON_GOING);
                    NetworkStatus networkStatus = m_wmCore.GetNetworkStatus(ref m_lastError);
                    m_hasService = networkStatus.hasService;
                    m_isSearching = networkStatus.registration == RegistrationType.Searching;
                    // Reads firmware and device data, plus SIM, profile and connection data when
                    // the SIM is unlocked; these calls block on the core.
                    UpdateInformation();
                    UpdateAccumulateStatistics();
                }
            }
            else
            {
                // With the core unreachable, the initializing flag is cleared so that the state
                // falls through to WMCoreNotResponding instead of staying at Initialization.
                m_isInitializing = false;
            }
            // Cleared before the final state update so that the ladder now uses the real flags
            // gathered above.
            m_initGui = false;
            setModuleState();
        }

        /// <summary> Wait and try get W_Disable state if Core is not done yet </summary>
        private WirelessDisableState GetValidWirelessDisableState()
        {
            // Polls the core every 250 ms for as long as it keeps answering with the
            // W_Disable-initializing code, blocking the calling thread meanwhile. Any other code
            // ends the loop and returns the last state read.
            WirelessDisableState wirelessDisableState =
                m_wmCore.GetWirelessDisableState(ref m_lastError);
            while (m_lastError == ERROR_CODE_WIRELESSDISABLE_INITIALIZING)
            {
                Thread.Sleep(250);
                SoldafenDbg.Logg(Severity.Page, Block.BL_WM_MANAGER,
                    "WMManager.GetValidWirelessDisableState", "Retry get W_Disable info");
                wirelessDisableState = m_wmCore.GetWirelessDisableState(ref m_lastError);
            }
            return wirelessDisableState;
        }

        private void UpdateAccumulateStatistics()
        {
            int error = 0;
            if (error == ERROR_CODE_SUCCESS)
            {
                return;
            }
            SoldafenDbg.Logg(Severity.Critical, Block.BL_WM_STATISTICS,
                        "WmManager.UpdateAccumulateStatistics",
                        "Couldn't get accumulate statistics from WmCore. Error code: {0}",
                        error.ToString());
        }

        /// <summary>
        /// Each event type is registered and then notification is started, so the callback is in
        /// place before the first event. DataCounters is registered but not started here;
        /// StartPollingDataCounters starts it when the GUI is visible and a connection is up.
        /// Nothing happens while the core is not communicating.
        /// </summary>
        private void initEvents()
        {
            if (m_isWMCoreCommunicating)
            {
                // Registered without StartNotify; see StartPollingDataCounters and
                // StopPollingDataCounters.
                m_wmCore.RegisterCallback(EventType.DataCounters,
                    OnConnectionStatisticsEvent);
                m_wmCore.RegisterCallback(EventType.ConnectionStatus,
                    OnConnectionStatusEvent);
                m_wmCore.StartNotify(EventType.ConnectionStatus);
                m_wmCore.RegisterCallback(EventType.Communicating,
                    OnDeviceCommunicatingEvent);
                m_wmCore.StartNotify(EventType.Communicating);
                m_wmCore.RegisterCallback(EventType.Inserted,
                    OnDeviceInsertedEvent);
                m_wmCore.StartNotify(EventType.Inserted);
                m_wmCore.RegisterCallback(EventType.FacidilityLock,
                    OnFacilityLockEvent);
                m_wmCore.StartNotify(EventType.FacidilityLock);
                m_wmCore.RegisterCallback(EventType.NetworkStatus,
                    OnNetworkStatusEvent);
                m_wmCore.StartNotify(EventType.NetworkStatus);
                m_wmCore.RegisterCallback(EventType.PLMNSelectionMode,
                    OnPLMNSelectionModeEvent);
                m_wmCore.StartNotify(EventType.PLMNSelectionMode);
                m_wmCore.RegisterCallback(EventType.PLMNsIdentified,
                    OnPLMNsIdentifiedEvent);
                m_wmCore.StartNotify(EventType.PLMNsIdentified);
                m_wmCore.RegisterCallback(EventType.Radio,
                    OnRadioEvent);
                m_wmCore.StartNotify(EventType.Radio);
                m_wmCore.RegisterCallback(EventType.SignalStrength,
                    OnSignalStrengthEvent);
                m_wmCore.StartNotify(EventType.SignalStrength);
                m_wmCore.RegisterCallback(EventType.SIMLockStatus,
                    OnSIMLockStatusEvent);
                m_wmCore.StartNotify(EventType.SIMLockStatus);
                m_wmCore.RegisterCallback(EventType.SIMUnlock,
                    OnSIMUnlockEvent);
                m_wmCore.StartNotify(EventType.SIMUnlock);
                m_wmCore.RegisterCallback(EventType.SIMUnlockRetry,
                    OnSIMUnlockRetryEvent);
                m_wmCore.StartNotify(EventType.SIMUnlockRetry);
                m_wmCore.RegisterCallback(EventType.SMSRecived,
                    OnSMSRecivedEvent);
                m_wmCore.StartNotify(EventType.SMSRecived);
                m_wmCore.RegisterCallback(EventType.ProfileStatusChanged,
                    OnProfileStatusChangedEvent);
                m_wmCore.StartNotify(EventType.ProfileStatusChanged);
                m_wmCore.RegisterCallback(EventType.WirelessDisableStateChanged,
                    OnWirelessDisableStateChangedEvent);
                m_wmCore.StartNotify(EventType.WirelessDisableStateChanged);
                m_wmCore.RegisterCallback(EventType.ManuelPLMNSelectionAllowedChanged,
                    OnManuellPLMNSelectionAllowedChanged);
                m_wmCore.StartNotify(EventType.ManuelPLMNSelectionAllowedChanged);
                m_wmCore.RegisterCallback(EventType.SATUpdatedNotification,
                    OnSATUpdatedNotification);
                m_wmCore.StartNotify(EventType.SATUpdatedNotification);
                m_wmCore.RegisterCallback(EventType.GenericServiceUpdater,
                    OnGenericUpdaterEvent);
                m_wmCore.StartNotify(EventType.GenericServiceUpdater);

                m_wmCore.RegisterCallback(EventType.ProvisioningDocumentRecived, OnProvisioningDocumentRecivedEvent);
                m_wmCore.StartNotify(EventType.ProvisioningDocumentRecived);

                m_wmCore.RegisterCallback(EventType.SMSRecivedClassZero, OnSMSRecivedClassZeroEvent);
                m_wmCore.StartNotify(EventType.SMSRecivedClassZero);

                // Set only after all registrations, so a core that was down at start gets its
                // events registered later by the ping handler.
                m_isEventsRegistered = true;
            }
        }

        #endregion

        #region events
        /// <summary>
        /// Copies the core's session counters into the bound statistics object; an exception from
        /// the setters is logged with every received value instead of propagating into the core
        /// callback.
        /// </summary>
        private void OnConnectionStatisticsEvent(
            Object sender, ConnectionStatisticsEventArgs e)
        {
            try
            {
                Connection.Statistics.SessionDownload = e.RxBytes;
                Connection.Statistics.SessionUpload = e.TxBytes;
                Connection.Statistics.SessionTime = e.Milliseconds;
                Connection.Statistics.SessionUploadRate = e.TxRate;
                Connection.Statistics.SessionDownloadRate = e.RxRate;
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BL_WM_MANAGER, "WMManager.OnConnectionStatisticsEvent",
                    "Exception when reciving statistics event. RxBytes: {0}, TxBytes: {1}, " +
                    "Milleseconds: {2}, TxRate: {3}, RxRate: {4} ", e.RxBytes, e.TxBytes, e.Milliseconds, e.TxRate, e.RxRate);
            }
        }
        /// <summary>
        /// Updates the connection state and IP. DNS servers are queried only when the registry
        /// reports the core as capable; otherwise both DNS fields are cleared.
        /// </summary>
        private void OnConnectionStatusEvent(
            Object sender, ConnectionStatusEventArgs e)
        {
            setConnectionState(e.State);
            Information.NetworkIP = e.IPAddress;
            if (RegistryManager.WMCoreCapability == WMCoreCaps.Capable)
            {
                string nameServer1 = "";
                string nameServer2 = "";
                m_wmCore.GetDNSAddress(ref nameServer1, ref nameServer2);
                Information.NetworkDNS1 = nameServer1;
                Information.NetworkDNS2 = nameServer2;
            }
            else
            {
                Information.NetworkDNS1 = "";
                Information.NetworkDNS2 = "";
            }
        }
        /// <summary>
        /// A communicating notification triggers a full re-read of the device state through
        /// initialize.
        /// </summary>
        private void OnDeviceCommunicatingEvent(Object sender, DeviceCommunicatingEventArgs e)
        {
            initialize();
        }
        /// <summary>
        /// Updates insertion and clears the displayed network data when the device goes away.
        /// Afterwards the module counts as initializing while inserted, and service is unknown,
        /// until later events say otherwise.
        /// </summary>
        private void OnDeviceInsertedEvent(Object sender, DeviceInsertedEventArgs e)
        {
            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_INITIALIZATION, "WMManager.OnDeviceInsertedEvent",
                "Initializing, Inserted = {0}", e.IsInserted);
            m_isDeviceInserted = e.IsInserted;
            // Within two minutes of a resume, or while asleep, m_initGui is left to the power
            // handlers and the reset timer. mResumeTime defaults to DateTime.MinValue, so before
            // any resume this condition holds whenever the system is awake.
            if (!mIsInSleep && DateTime.Now - mResumeTime > TimeSpan.FromMinutes(2))
            {
                m_initGui = m_isDeviceInserted;
            }
            /* We get an inserted event before we lose connection, take action */
            if (!m_isDeviceInserted)
            {
                // On removal the SIM, radio, registration, operator and IP fields are reset, so
                // the GUI shows no data left over from the removed device.
                SIM.LockType = LockType.Sim_NotResponding;
                m_isRadioOn = false;
                OnPropertyChanged("IsRadioOnString");
                Connection.Registration = RegistrationType.NotRegistered;
                Connection.Service = ServiceType.Unknown;
                Connection.NetworkSelection.CurrentPlmnNetworkName = String.Empty;
                Connection.NetworkSelection.CurrentPlmnNetworkCode = String.Empty;
                Connection.ConnectionState = ConnectionState.NoService;
                Information.NetworkIP = String.Empty;
                Information.NetworkDNS1 = String.Empty;
                Information.NetworkDNS2 = String.Empty;
            }
            // Insertion starts a new initialization phase that lasts until the ping handler or a
            // diagnosis reports the device as ready; removal ends it.
            m_isInitializing = m_isDeviceInserted;
            // Service is unknown after an insertion change, so it is assumed lost and searching
            // until the next network status event.
            m_hasService = false;
            m_isSearching = true;
            m_lastError = e.ErrorCode;
            setModuleState();
        }

        /// <summary>
        /// Success means the facility lock change went through: the PIN dialog is closed, the SIM
        /// is treated as unlocked and the lock-enabled flag is stored. The blocked-password code
        /// switches to PUK entry. Any other code only updates the attempts left.
        /// </summary>
        private void OnFacilityLockEvent(Object sender, FacilityLockEventArgs e)
        {
            if (e.ErrorCode == ERROR_CODE_SUCCESS)
            {
                SIM.DoneViewingTheChangePinDialog();
                SIM.LockType = LockType.Unlocked;
                // This state update runs before SimLockStatus and SimLockEnabled change below, so
                // it is based on the lock type alone.
                setModuleState();
                SIM.SimLockStatus = SimLockStatus.ChangePin;
                SIM.SimLockEnabled = e.SIMLockEnabled;
                m_lastError = e.ErrorCode;
            }
            else if (e.ErrorCode == ERROR_CODE_INCORRECT_OR_BLOCKED_PASSWD)
            {
                // A blocked password means PUK entry is now required, so the lock type switches to
                // Puk1 and the state becomes SimLocked.
                SIM.LockType = LockType.Puk1;
                setModuleState();
            }
            else
            {
                SIM.PinAttemptsLeft = e.PinAttemptsLeft;
            }
        }
        /// <summary>
        /// Stores the radio state, refreshes the Yes/No text that depends on it and re-evaluates
        /// the module state.
        /// </summary>
        private void OnRadioEvent(Object sender, RadioEventArgs e)
        {
            m_isRadioOn = e.IsOn;
            OnPropertyChanged("IsRadioOnString");
            m_lastError = e.ErrorCode;
            setModuleState();
        }

        /// <summary>
        /// Handles registration and service changes. It refreshes connection data and the operator
        /// name and retries the signal bar query. This may block the callback thread for several
        /// seconds.
        /// </summary>
        private void OnNetworkStatusEvent(Object sender, NetworkStatusEventArgs e)
        {
            // m_hasService still holds the previous value here, so this detects the change from no
            // service to service: it refreshes the connection state and starts a new session
            // count.
            if (!m_hasService && e.HasService)
            {
                setConnectionState(m_wmCore.GetConnectionState(ref m_lastError));
                Connection.Statistics.ResetSession();
            }
            m_hasService = e.HasService;
            m_isSearching = e.Registration == RegistrationType.Searching;
            m_lastError = e.ErrorCode;
            setModuleState();
            // IsRoaming is updated further down, so here it still holds the previous value. The
            // call runs only when the registration has just become roaming, a connection is up and
            // RoamingAgreed returns false.
            if (!Connection.IsRoaming && e.Registration == RegistrationType.Roaming && Connection.Connected &&
                !Connection.RoamingAgreed())
            {
                Connection.Connect();
            }
            Connection.Service = e.Service;
            Connection.Registration = e.Registration;
            // An active W_Disable overrides whatever service and registration the event reported.
            if (m_isWirelessDisableActive)
            {
                /* Radio off */
                Connection.Service = ServiceType.NoService;
                Connection.Registration = RegistrationType.NotRegistered;
            }
            Connection.NetworkSelection.CurrentPlmnNetworkCode = e.NetworkCode;
            Connection.NetworkSelection.CurrentPlmnNetworkName = e.OperatorName;
            Connection.IsRoaming = e.Registration == RegistrationType.Roaming;

            // The operator name query is repeated at most twice more, and only when the core
            // answers with the device-not-responding code.
            if (m_hasService)
            {
                int error = 0;
                Connection.Operator = m_wmCore.GetOperatorDisplayString(ref error);
                if (error == ERROR_CODE_DEVICE_NOT_RESPONDING)
                {
                    Connection.Operator = m_wmCore.GetOperatorDisplayString(ref error);
                    if (error == ERROR_CODE_DEVICE_NOT_RESPONDING)
                    {
                        Connection.Operator = m_wmCore.GetOperatorDisplayString(ref error);
                    }
                }

                // Up to three attempts with a 5 s sleep after each failure, returning on the first
                // success. Three failures block the callback thread for 15 s and leave the last
                // returned value in RSSIBarIndex.
                for (var retry = 0; retry < 3; ++retry)
                {
                    Connection.RSSIBarIndex = m_wmCore.GetRssiBar(ref error);
                    if (error == ERROR_CODE_SUCCESS) return;
                    Thread.Sleep(5000);
                }
            }
        }
        /// <summary>
        /// PLMN selection and search results are handled entirely by the network selection object.
        /// </summary>
        private void OnPLMNSelectionModeEvent(Object sender, PLMNSelectionModeEventArgs e)
        {
            Connection.NetworkSelection.OnPLMNSelectionModeEvent(e);
        }
        private void OnPLMNsIdentifiedEvent(Object sender, PLMNsIdentifiedEventArgs e)
        {
            Connection.NetworkSelection.OnPLMNsIdentifiedEvent(e);
        }

        /// <summary>
        /// Failed signal readings are ignored, so the last good bar count stays visible.
        /// </summary>
        private void OnSignalStrengthEvent(Object sender, SignalStrengthEventArgs e)
        {
            if (e.ErrorCode == ERROR_CODE_SUCCESS)
            {
                Connection.RSSIBarIndex = e.Bars;
            }
        }
        /// <summary>
        /// Stores the new lock type, clears the SIM error text and re-reads the network status
        /// before re-evaluating the module state. An unlock outside initialization then pulls the
        /// data that needs an unlocked SIM, and a PUK requirement pulls the user back to the
        /// connection view.
        /// </summary>
        private void OnSIMLockStatusEvent(Object sender, SIMLockStatusEventArgs e)
        {
            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.OnSIMLockStatusEvent",
                        "SIM.LockType = " + SIM.LockType);
            // The 500 ms pause applies only when leaving Pin1 for a state that is not another PIN
            // or PUK prompt, which is the case after a correct PIN.
            if (SIM.LockType == LockType.Pin1 &&
                e.Lock != LockType.Pin1 &&
                e.Lock != LockType.Pin2 &&
                e.Lock != LockType.Puk1 &&
                e.Lock != LockType.Puk2 &&
                e.Lock != LockType.PhoneToSim)
            {
                /* When entering PIN wait a little while before update the display */
                Thread.Sleep(500);
            }
            SIM.LockType = e.Lock;
            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.OnSIMLockStatusEvent",
                        "SIM.LockType = " + SIM.LockType);
            /* Clear the errortext */
            SIM.ErrorText = string.Empty;
            // The event's code is overwritten at once by GetNetworkStatus, so the state update
            // below sees the network query result.
            m_lastError = e.ErrorCode;
            NetworkStatus status = m_wmCore.GetNetworkStatus(ref m_lastError);
            m_hasService = status.hasService;
            m_isSearching = status.registration == RegistrationType.Searching;
            setModuleState();
            /* This event occurres Sim.LockType = Unlocked if a Sim was initially locked and later unlocked */
            if (e.Lock == LockType.Unlocked && ModuleState != ModuleState.Initialization)
            {
                /* The SIM was locked at start and we entered the correct PIN and
                 * should start updateInformation, later disapere when done
                 */
                updatePinUnlockInformation();
            }
            // Closes any open settings dialog and switches to the Connection tab, where the PUK
            // prompt is shown.
            if (e.Lock == LockType.Puk1)
            {
                OnWMCoreEvent(CLOSE_SETTINGS);
                SelectedGUITab = (int)WMGuiTabs.Connection;
            }
        }

        /// <summary>
        /// Failed unlocks are ignored here; retry information comes through OnSIMUnlockRetryEvent.
        /// </summary>
        private void OnSIMUnlockEvent(Object sender, SIMUnlockEventArgs e)
        {
            if (e.Success)
            {
                // After a PUK unlock that requires a new PIN, the change-PIN step is requested
                // instead of marking the SIM unlocked.
                if (SIM.ShouldViewChangePinDialog)
                {
                    SIM.SimLockStatus = SimLockStatus.ChangePinAfterPukUnlocked;
                    SIM.ErrorText = String.Empty;
                }
                else
                {
                    // ModuleState is set directly rather than through setModuleState. The pair
                    // SimError with Unlocked makes both status properties show the success texts
                    // until the next state update replaces them.
                    SIM.LockType = LockType.Unlocked;
                    ModuleState = ModuleState.SimError;
                }
            }
        }

        /// <summary>
        /// Wrong or blocked password codes show the attempts left for whichever code was being
        /// entered. Admin denial and admin requirement have their own texts, and any other failure
        /// uses the core's own error message. Success leaves ErrorText unchanged.
        /// </summary>
        private void OnSIMUnlockRetryEvent(Object sender, SIMUnlockRetryEventArgs e)
        {
            if ((e.ErrorCode == ERROR_CODE_PASSWORD_WRONG) ||
                (e.ErrorCode == ERROR_CODE_INCORRECT_OR_BLOCKED_PASSWD))
            {
                //Wrong password entered, update dialog with new info
                if ((SIM.LockType == LockType.Pin1) ||
                    (SIM.LockType == LockType.NetworkPersonalization))
                {
                    //PIN1
                    SIM.ErrorText = e.Pin1Attempts + Message.SimVerifyAttemptsLeft;
                }
                else
                {
                    //PUK1
                    SIM.ErrorText = e.PUK1Attempts + Message.SimVerifyAttemptsLeft;
                }
            }
            else if (e.ErrorCode == ERROR_CODE_SIM_PUK_ADMIN_LOGIN_DENIED)
            {
                SIM.ErrorText = Message.SimPukAdminDenied;
            }
            else if (e.ErrorCode == ERROR_CODE_SIM_PUK_ADMIN_REQUIRED)
            {
                SIM.ErrorText = Message.SimPukAdminRequired;
            }
            else if (e.ErrorCode != ERROR_CODE_SUCCESS)
            {
                // The nested error from GetErrorMessage is not checked; whatever string comes back
                // is shown.
                int error = 0;
                SIM.ErrorText = m_wmCore.GetErrorMessage(e.ErrorCode, ref error);
            }
        }

        private void OnSMSRecivedEvent(Object sender, SMSRecivedEventArgs e)
        {
            // -1 is sent when the SMS utility is running or storing failed. In single-app mode
            // the SMS utility's manager runs in this process and stores the message itself.
            var index = -1;

            // Stores the SMS here only when no SMS utility process is running and single-app mode
            // is off. Otherwise index stays -1, as the comment above describes.
            if (!IsSmsUtilityStarted() && !Customization.RunInSingleAppMode)
            {
                var sms = new SMSObject(e.SMS);
                // The sender number is recorded as the single receiver entry with no phone book
                // link.
                sms.Recivers.TheRecivers.Add(
                    new SMSReciverObject
                    {
                        PhoneNumber = e.SMS.phoneNumber,
                        SMSStatus = SMSStatus.Unsent,
                        PhoneBookPost = null
                    }
                );
                var wasInserted = false;
                try
                {
                    // A failure while storing is swallowed; index stays -1 and wasInserted stays
                    // false, so the copy on the SIM is kept.
                    index = SmsXmlDataSource.InsertNewSms(sms);
                    wasInserted = true;
                }
                catch { }
                // Once stored locally, a message that is not meant to stay on the SIM is deleted
                // from its SIM slot. Slot 0 is never deleted.
                if (wasInserted && !sms.IsSMSSavedOnSIM && sms.SIMIndex != 0)
                {
                    var error = 0;
                    m_wmCore.DeleteSMS(sms.SIMIndex, ref error);
                }
            }

            string phoneBookNameFromNumber = "";
            if (e != null)
            {
                // Looks up a display name for the sender; an unknown number gives whatever the
                // phone book source returns for no match.
                phoneBookNameFromNumber = PhoneBookXmlDataSource.GetPhoneBookNameFromNumber(e.SMS.phoneNumber);
            }

            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.OnSmsRecived",
                    "SMSRecived, show ballon");
            // Fields are joined with ';' in a fixed order. Example: no phone book name, text "hi"
            // and index -1 give "SMSRecived;;hi;-1".
            OnWMCoreEvent(SMS_RECIVED + ";" + phoneBookNameFromNumber
                + ";" + e.SMS.text + ";" + index);
        }

        /// <summary>
        /// Set on the dispatcher thread just before SHOW_CLASS_ZERO_SMS is raised; listeners read
        /// the message to display from here.
        /// </summary>
        public SMSObject ClassZeroSMS { get; set; }

        /// <summary>
        /// Runs synchronously on the dispatcher. Class zero messages are dropped when an SMS
        /// utility is running or the configuration turns their display off. Otherwise a received
        /// message with its date and phone book name is built and listeners are told to show it.
        /// </summary>
        private void OnSMSRecivedClassZeroEvent(Object sender, SMSRecivedClassZeroEventArgs e)
        {
            m_dispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(delegate
                {
                    if (IsSmsUtilityStarted() || !ShouldClassZeroMessagesBeDisplayed()) return;

                    SMSObject sms = new SMSObject();
                    sms.Text = e.Message;
                    sms.Recivers.TheRecivers.Add(new SMSReciverObject
                    {
                        PhoneNumber = e.PhoneNumber,
                        PhoneBookPost = new PhoneBookPostObject
                        {
                            Name = PhoneBookXmlDataSource.GetPhoneBookNameFromNumber(e.PhoneNumber),
                            MobileNumber = e.PhoneNumber
                        }
                    });
                    sms.DateTime = DateTime.Now;

                    ClassZeroSMS = sms;
                    OnWMCoreEvent(SHOW_CLASS_ZERO_SMS);
                }));
        }

        private bool ShouldClassZeroMessagesBeDisplayed()
        {
            // The SMS configuration is read again on each class zero message, so a changed setting
            // applies without a restart.
            var smsConfigDataSource = new SmsConfigurationXmlDataSource();
            return smsConfigDataSource.ReadConfiguration().ShowClassZeroSMS;
        }

        /// <summary>
        /// Static check by process name. It tests two spellings that differ in case, and a match on
        /// either one counts as running.
        /// </summary>
        public static bool IsSmsUtilityStarted()
        {
            var smsUtilitySOLDAFENProcess = Process.GetProcessesByName("SMSUtility");
            var isSmsUtilitySOLDAFENStarted = (smsUtilitySOLDAFENProcess != null && smsUtilitySOLDAFENProcess.Length != 0);

            var smsUtilityWMProcess = Process.GetProcessesByName("SmsUtility");
            var isSmsUtilityWMStarted = (smsUtilityWMProcess != null && smsUtilityWMProcess.Length != 0);

            return (isSmsUtilitySOLDAFENStarted || isSmsUtilityWMStarted);
        }

        /// <summary>
        /// ModuleProfile, ProfileFromUserChoice and ProvisioningProfile count as a set profile;
        /// every other status counts as none. MultipleProfilesFound fills a list and asks the GUI
        /// for a choice. The current profile fields are filled from the first entry or cleared, and
        /// a provisioning profile is also added to the profile list.
        /// </summary>
        private void OnProfileStatusChangedEvent(Object sender, ProfileStatusChangedEventArgs e)
        {
            if (e.ProfileStatus == ProfileStatus.ModuleProfile ||
                e.ProfileStatus == ProfileStatus.ProfileFromUserChoice ||
                    e.ProfileStatus == ProfileStatus.ProvisioningProfile)
            {
                m_isProfileSet = true;
            }
            else
            {
                m_isProfileSet = false;
            }
            setModuleState();

            if (e.ProfileStatus == ProfileStatus.MultipleProfilesFound)
            {
                // The list is rebuilt from the event each time, replacing any earlier candidates.
                Connection.Profiles.MultipleProfilesList = new List<CustomProfile>();
                foreach (var profile in e.Profiles)
                {
                    var cp = new CustomProfile
                    {
                         AskForPassword = profile.askForPwd,
                         Name = profile.name,
                         Password = profile.password,
                         APN = profile.apn,
                         AuthenticationProtocols = profile.authenticationProtocols,
                         ProfileName = profile.profileName
                    };
                    Connection.Profiles.MultipleProfilesList.Add(cp);
                }
                // The flag keeps a second MultipleProfilesFound event from opening another
                // selection window while one is showing.
                if (!Connection.Profiles.IsShowingMultipleWindow)
                {
                    Connection.Profiles.IsShowingMultipleWindow = true;
                    OnWMCoreEvent(MULTIPLE_AUTO_PROFILES_FOUND);
                }
            }

            if (e.ProfileStatus == ProfileStatus.ModuleProfile ||
                e.ProfileStatus == ProfileStatus.ProfileFromUserChoice ||
                    e.ProfileStatus == ProfileStatus.ProvisioningProfile)
            {
                /* if the module has a profile set, update GUI profile data*/
                if (e.Profiles.Count > DEFAULT_Profile)
                {
                    // Only the first entry of e.Profiles is used. A profile id of 0 leaves
                    // ChoseProfileManual false, any other id sets it true.
                    Connection.Profiles.CurrentProfile.ProfileName = e.Profiles[DEFAULT_Profile].profileName;
                    Connection.Profiles.CurrentProfile.APN = e.Profiles[DEFAULT_Profile].apn;
                    Connection.Profiles.CurrentProfile.ID = e.Profiles[DEFAULT_Profile].id;
                    Connection.Profiles.ChoseProfileManual = (e.Profiles[DEFAULT_Profile].id != NO_PROFILE_CHOSE);
                    Connection.Profiles.RaisePropertyChanged("HasProfileSelectionChanged");
                }
                else
                {
                    SoldafenDbg.Logg(Severity.Critical, Block.BL_WM_MANAGER, "WMManager.OnProfileStatusChangedEvent",
                              "No profile Info recived");
                }
                m_isProfileSet = true;
            }
            else
            {
                // With no profile set, the fields are blanked and the id becomes -1, which differs
                // from the automatic id 0.
                Connection.Profiles.CurrentProfile.ProfileName = NO_PROFILE;
                Connection.Profiles.CurrentProfile.APN = "";
                Connection.Profiles.CurrentProfile.ID = -1;
                Connection.Profiles.RaisePropertyChanged("HasProfileSelectionChanged");

                // If there's an EXTERNAL profile we are no longer allowed to change profile
                if (e.ProfileStatus == ProfileStatus.ExternalProfile)
                {
                    // An external profile turns manual choice off; every other unset status allows
                    // it.
                    Connection.Profiles.ChoseProfileManual = false;
                }
                else
                {
                    Connection.Profiles.ChoseProfileManual = true;
                }
                m_isProfileSet = false;
            }
            // A provisioning profile is copied with its credentials and queued to the dispatcher
            // at Background priority, so the profile list is changed on the UI thread.
            if (e.ProfileStatus == ProfileStatus.ProvisioningProfile && (e.Profiles.Count > DEFAULT_Profile))
            {
                var cp = new CustomProfile
                {
                    ID = e.Profiles[DEFAULT_Profile].id,
                    AskForPassword = e.Profiles[DEFAULT_Profile].askForPwd,
                    Name = e.Profiles[DEFAULT_Profile].name,
                    Password = e.Profiles[DEFAULT_Profile].password,
                    APN = e.Profiles[DEFAULT_Profile].apn,
                    AuthenticationProtocols = e.Profiles[DEFAULT_Profile].authenticationProtocols,
                    ProfileName = e.Profiles[DEFAULT_Profile].profileName
                };

                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
                    Connection.Profiles.AddProvisioningProfile(cp);
                }));
            }
        }
        /// <summary>
        /// Ping timer callback. All work is posted to the dispatcher, so core calls and flag
        /// changes run on the UI thread rather than the timer thread. The diagnosis error code
        /// decides between the recovery, device-check and core-lost paths.
        /// </summary>
        private void OnPingWMCoreTimerElapsed(object sender, ElapsedEventArgs e)
        {
            m_dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                int error = 0;
                Diagnosis diagnosis = m_wmCore.GetDiagnosis(ref error);
                // Codes not listed in this switch change nothing, and the timer keeps its current
                // interval.
                switch (error)
                {
                    case ERROR_CODE_SUCCESS:
                    // These two codes are handled exactly like success.
                    case 1101:
                    case 1809:
                        /* Everything works */
                        if (!m_isWMCoreCommunicating)
                        {
                            // The core answers again after being lost or being down at start.
                            // Events are registered if they never were. Otherwise initialize runs
                            // once after the restart. The early return skips the device check and
                            // the interval reset, so at least one more tick runs at the short
                            // interval.
                            m_isWMCoreCommunicating = true;
                            if (!m_isEventsRegistered)
                            {
                                initEvents();
                                initialize();
                                m_wmCore.SetSMSMode(SMSMode.ReceiveToPC);
                                // Setting the flag here keeps the block below from running
                                // initialize a second time on the same tick.
                                mIsInitDoneAfterACoreRestart = true;
                            }
                            if (!mIsInitDoneAfterACoreRestart)
                            {
                                initialize();
                                m_wmCore.SetSMSMode(SMSMode.ReceiveToPC);
                                mIsInitDoneAfterACoreRestart = true;
                            }
                            return;
                        }
                        else if (!m_isDeviceResponding)
                        {
                            // A working diagnosis clears the not-responding state left by the
                            // device-not-responding code; the device check waits until the next
                            // tick.
                            m_isDeviceResponding = true;
                            setModuleState();
                            return;
                        }
                        // The diagnosis is compared with the stored flags, and state is pushed
                        // only when insertion or initialization actually changed, so a steady
                        // device causes no GUI updates.
                        bool wasInserted = diagnosis.deviceState != DeviceState.NotInserted;
                        bool wasInitializing = diagnosis.deviceState == DeviceState.Initializing;
                        /* Check if the device has change state */
                        if (wasInserted != m_isDeviceInserted ||
                            wasInitializing != m_isInitializing)
                        {
                            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_INITIALIZATION,
                                "WMManager.OnPingWMCoreTimerElapsed",
                                "Initializing, Ping IsInitialized = {0}", wasInitializing);
                            m_isDeviceInserted = wasInserted;
                            m_isInitializing = wasInitializing;
                            setModuleState();
                        }
                        // A working core restores the normal 15 s ping interval.
                        this.m_pingWMCoreTimer.Interval = TIME_PER_PING_SUCCESS;
                        break;
                    // On the first tick with one of these codes, the core is marked lost and
                    // closed, and pinging speeds up to 2 s. Each later tick closes and reopens the
                    // core. A successful reopen marks the module as initializing, but
                    // communicating stays false until a later tick gets a working code and takes
                    // the recovery path.
                    case 1003:
                    case 1005:
                        /* WMCore is gone/unresponding for a too long period, see if it's back and initialize */
                        if (this.m_isWMCoreCommunicating)
                        {
                            this.m_isWMCoreCommunicating = false;
                            setModuleState();
                            m_wmCore.Close();
                            // Clearing this flag makes the recovery path run initialize again once
                            // the core is back.
                            mIsInitDoneAfterACoreRestart = false;
                            this.m_pingWMCoreTimer.Interval = TIME_PER_PING_FAILED;
                            return;
                        }
                        m_wmCore.Close();
                        int result = m_wmCore.Open();
                        if (result == ERROR_CODE_SUCCESS)
                        {
                            m_isInitializing = true;
                            setModuleState();
                        }
                        break;
                    // Only the device is unresponsive, not the core; the flag drives
                    // ModuleNotResponding and the interval stays at 15 s.
                    case ERROR_CODE_DEVICE_NOT_RESPONDING:
                        /* The module is unresponding */
                        m_isDeviceResponding = false;
                        setModuleState();
                        this.m_pingWMCoreTimer.Interval = TIME_PER_PING_SUCCESS;
                        break;
                }
            }));
        }

        /// <summary>
        /// True while no re-initialization is pending; it is false between losing the core and the
        /// first successful ping after that.
        /// </summary>
        private bool mIsInitDoneAfterACoreRestart = true;
        /// <summary>
        /// Time of the last resume. Its default is DateTime.MinValue, so the two-minute check in
        /// OnDeviceInsertedEvent passes before any resume.
        /// </summary>
        private DateTime mResumeTime = new DateTime();
        /// <summary>
        /// True between suspend and resume; while true, device insertion events do not change
        /// m_initGui.
        /// </summary>
        private bool mIsInSleep = false;
        /// <summary>
        /// One-shot timer created on the first resume and reused afterwards; it clears m_initGui
        /// two minutes after the latest resume.
        /// </summary>
        private Timer mResetInitTimer;
        /// <summary>
        /// Tracks whether the session counters were already reset for the current connection, so
        /// that repeated Connected states do not reset them again.
        /// </summary>
        private bool hasResetLastSession = false;

        /// <summary>
        /// On resume and on suspend the GUI is forced into Initialization. After a resume, the
        /// reset timer ends that state two minutes later unless another suspend stops it first.
        /// </summary>
        private void OnSystemPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_INITIALIZATION, "WMManager.OnSystemPowerModeChanged",
                 "Initializing, Mode = {0}", e.Mode);
            if (e.Mode == PowerModes.Resume)
            {
                mResumeTime = DateTime.Now;
                mIsInSleep = false;
                m_initGui = true;
                setModuleState();
                if (mResetInitTimer == null)
                {
                    mResetInitTimer = new Timer(TimeSpan.FromMinutes(2).TotalMilliseconds);
                    // AutoReset false makes it fire once per Start; each resume calls Start again,
                    // so the two minutes count from the latest resume.
                    mResetInitTimer.AutoReset = false;
                    mResetInitTimer.Elapsed += OnResetInitTimerElapsed;
                }
                mResetInitTimer.Start();
            }
            if (e.Mode == PowerModes.Suspend)
            {
                if (mResetInitTimer != null)
                {
                    // Stopping the timer on suspend keeps Initialization in place through the
                    // sleep; the next resume starts the countdown again.
                    mResetInitTimer.Stop();
                }
                mIsInSleep = true;
                m_initGui = true;
                setModuleState();
            }
        }

        private void OnResetInitTimerElapsed(object sender, ElapsedEventArgs e)
        {
            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_INITIALIZATION, "WMManager.OnResetInitTimerElapsed",
                "Initializing, Reset Init timer elapsed");
            // Ends the post-resume initialization window so the ladder uses the real flags again;
            // called on a timer thread, setModuleState marshals the update.
            m_initGui = false;
            setModuleState();
        }

        private void OnSleepRadioStateChanged(bool isSleepRadioStateOn)
        {
            // The sleep radio state only affects the tray menu, so only that state is recomputed.
            setTrayContextMenuState();
        }

        private void OnWirelessDisableStateChangedEvent(object sender, WirelessDisableStateChangedEventArgs e)
        {
            // Any state other than Enabled counts as W_Disable active, which gives the state
            // W_Disabled and makes the radio text show "No".
            m_isWirelessDisableActive = e.WirelessDisableState != WirelessDisableState.Enabled;
            OnPropertyChanged("IsRadioOnString");
            setModuleState();
        }

        private void OnRegListenerShowGUI()
        {
            // The registry listener raises this on its own thread; SHOW_GUI is posted so that
            // listeners run on the UI thread.
            m_dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart
            (delegate
            {
                OnWMCoreEvent(SHOW_GUI);
            }
            ));
        }

        /// <summary>
        /// Event callback for ManuelPLMNSelectionAllowedChanged
        /// </summary>
        private void OnManuellPLMNSelectionAllowedChanged(object sender, ManuelPLMNSelectionAllowedChangedEventArgs e)
        {
            // The network selection object is updated first. If manual selection is no longer
            // allowed while manual mode is in use, Connect is called when connected and the mode
            // is set to 0, the value updateConnection reads as automatic.
            Connection.NetworkSelection.OnManuellPLMNSelectionAllowedChanged(e);
            if (!e.IsAllowed && Connection.NetworkSelection.IsAutomaticSelected == false)
            {
                if (Connection.Connected)
                {
                    Connection.Connect();
                }
                m_wmCore.SetPLMNSelectionMode(0, new PLMNData());
            }
        }

        /// <summary>
        /// Event callback for SATUpdatedNotification, updates the IMSI
        /// </summary>
        private void OnSATUpdatedNotification(object sender, SATUpdatedNotificationEventArgs e)
        {
            // A SIM toolkit update may change the IMSI, so it is re-read together with the
            // operator customization that depends on it.
            updateImsi();
        }

        private void OnLanguageChanged()
        {
            // Status and radio texts come from Message, so they are re-raised when the language
            // changes.
            OnPropertyChanged("LongStatusText");
            OnPropertyChanged("ShortStatusText");
            OnPropertyChanged("IsRadioOnString");
        }

        private void OnGenericUpdaterEvent(object sender, GenericUpdaterEventArgs e)
        {
            //event recived but without event data... refresh entire module setup
            if (e.Type == GenericUpdaterEventType.GenericUpdaterUpdated)
            {
                // A general update carries no details, so the whole connection configuration is
                // read again from the module.
                Connection.Config.GetModuleConnectionConfig();
            }
            else if (e.Type == GenericUpdaterEventType.ModuleInterfaceIPAddressChanged)
            {
                int error = 0;
                // Only the IP address changed; the error from the call is not checked.
                Information.NetworkIP = m_wmCore.GetIPAddress(ref error);
            }
            else if ((e.Type == GenericUpdaterEventType.ModuleInterfaceDNSAddressesChanged) ||
                    (e.Type == GenericUpdaterEventType.DisconnectedRoaming) ||
                    (e.Type == GenericUpdaterEventType.DisconnectedNoCoverage))
            {
                // DNS changes and the two disconnect kinds all re-read both name servers.
                string nameServer1 = "";
                string nameServer2 = "";

                m_wmCore.GetDNSAddress(ref nameServer1, ref nameServer2);
                Information.NetworkDNS1 = nameServer1;
                Information.NetworkDNS2 = nameServer2;
            }
            else
            {
                SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.OnGenericUpdaterEvent",
                    "Event = {0}", e.Type);
            }
        }

        /// <summary>
        /// Shows a modal prompt on the callback's thread and always answers the core with the
        /// message id. When a PIN is requested, an empty entry counts as declined; otherwise Yes
        /// accepts and any other result declines.
        /// </summary>
        private void OnProvisioningDocumentRecivedEvent(object sender, ProvisioningDocumentRecivedEventArgs e)
        {
            string pin = string.Empty;
            bool accepted = false;
            if (e.IsPinRequested)
            {
                pin = MessageBox.ShowPinRequest(Message.ProvisioningMessage, Message.ProvisioningMessageTitle);
                accepted = !pin.Equals(string.Empty);
            }
            else
            {
                var result = MessageBox.Show(Message.ProvisioningMessage, Message.ProvisioningMessageTitle,
                    MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.WM);
                accepted = (result == MessageBoxResult.Yes);
            }

            m_wmCore.VerifyProvisioningDocument(e.MessageID, accepted, pin);
        }

        /// <summary>
        /// Disconnects only when the session ends by logoff, closing on exit is configured, a
        /// connection is up and IsWinSevenApi is true; other end reasons only log.
        /// </summary>
        private void OnSessionEnding(object sender, SessionEndingEventArgs e)
        {
            SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER,
                        "WMManager.OnSessionEnding",
                        "Session Ending event recived, Reason = {0}", e.Reason);
            // Disconnect if a connection is up and logoff/shutdown to save battery
            if (e.Reason == SessionEndReasons.Logoff &&
                this.Customization.WMCloseConnectionWhenExitWM &&
                this.Connection.Connected &&
                IsWinSevenApi)
            {
                SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER,
                            "WMManager.OnSessionEnding",
                            "System Connected Disconnect, Reason = {0}", e.Reason);
                m_wmCore.Disconnect();
            }
        }

        #endregion

        #region PublicActions
        /// <summary>
        /// Call this function when the GUI or part of the GUI is shown.
        /// </summary>
        public void UpdateInformation()
        {
            // Module data is read in every case; SIM-dependent data, connection data and the
            // profile are read only when the SIM is unlocked.
            updateIsCommunicatingInformation();
            if (SIM.LockType == LockType.Unlocked)
            {
                updatePinUnlockInformation();
                updateConnection();
            }
        }

        /// <summary>
        /// The module will have a state when the GUI is up and running
        /// where more events are available, i.e. dc statistics event
        /// </summary>
        public void StartPollingDataCounters()
        {
            // Does nothing before InitializeComponent or while no connection is up;
            // setConnectionState calls it again when a connection comes up.
            if (m_wmCore != null && Connection.Connected)
            {
                m_wmCore.StartNotify(EventType.DataCounters);
            }
        }
        public void StopPollingDataCounters()
        {
            // Uses m_wmCore without a null check, so it must not be called before
            // InitializeComponent.
            m_wmCore.StopNotify(EventType.DataCounters);
        }
        /// <summary>
        /// GUI visibility switches the data counter events, so counters stream only while they can
        /// be seen.
        /// </summary>
        public void WmGuiVisible(bool visible)
        {
            if (visible)
            {
                StartPollingDataCounters();
            }
            else
            {
                StopPollingDataCounters();
            }
        }

        public void OpenNewInstanceOfSMSUtility()
        {
            try
            {
                // Starts the executable by a path without extension; a failure to start is logged
                // instead of thrown.
                Process.Start(GlobalProperties.ApplicationPath + "SMSUtility");
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BL_WM_MANAGER,
                    "WMManager.OpenNewInstanceOfSMSUtility", "Could not open the GPS Utility");
            }
        }

        public void OpenNewInstanceOfGPSUtility()
        {
            try
            {
                // Same pattern as the SMS utility launcher, for the GPS utility executable.
                Process.Start(GlobalProperties.ApplicationPath + "GPSUtility");
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BL_WM_MANAGER,
                    "WMManager.OpenNewInstanceOfGPSUtility", "Could not open the GPS Utility");
            }
        }

        public static Icon GetDefaultIcon()
        {
            // Static, so the default icon can be read without the manager instance; it comes from
            // the customization singleton.
            var customization = WMCustomization.Instance();
            return customization.IconInit;
        }

        public void ResetAccumulateStatistics()
        {
            var error = 0;
            // The core's error code is ignored; the local history is cleared whether or not the
            // core reset succeeded.
            m_wmCore.ResetAccumulativeStatistics(ref error);
            //wanted to Initialize the accumstat event but a reset is good enough
            Connection.Statistics.ResetHistory();
        }
        #endregion

        #region PrivateActions

        /// <summary>
        /// Serializes setModuleState callers across the core callback, timer and dispatcher
        /// threads.
        /// </summary>
        private object m_lockToUpdateModuleState = new object();
        /// <summary>
        /// This function start the update the ModuleState property in the main
        /// thread async or sync depending on the thread access for the call to the
        /// function.
        /// For thread-safety and making sure only one thread access this function
        /// at the time we have locked the function with a lock object.
        /// </summary>
        private void setModuleState()
        {
            // Only one caller at a time may pass; each waits 100 ms inside the lock. On the
            // dispatcher thread the state is evaluated at once. Other threads post it at
            // Background priority, so it reads the flag values current when it runs, not those at
            // posting time.
            lock (m_lockToUpdateModuleState)
            {
                Thread.Sleep(100);
                if (m_dispatcher.Thread == Thread.CurrentThread)
                {
                    setModuleStateThreadSafe();
                }
                else
                {
                    m_dispatcher.BeginInvoke(
                        DispatcherPriority.Background, new ThreadStart(setModuleStateThreadSafe));
                }
            }
        }

        /// <summary>
        /// Update the ModuleState in the main thread.
        /// </summary>
        private void setModuleStateThreadSafe()
        {
            // Priority ladder where the first match wins: Initialization, core not responding,
            // module not inserted, module not responding, W_Disable, change-PIN dialog, SIM lock
            // type, radio off, searching, no service, no profile, then ready. Example: inserted,
            // responding, W_Disable off, SIM locked with Pin1 gives SimLocked and moves the
            // settings view to the SIM tab.
            if (m_isInitializing || m_initGui)
            {
                ModuleState = ModuleState.Initialization;
                setTrayContextMenuState(); ;
            }
            else if (!m_isWMCoreCommunicating)
            {
                ModuleState = ModuleState.WMCoreNotResponding;
                setTrayContextMenuState();
            }
            else if (!m_isDeviceInserted)
            {
                ModuleState = ModuleState.ModuleNotInserted;
                setTrayContextMenuState();
            }
            else if (!m_isDeviceResponding)
            {
                ModuleState = ModuleState.ModuleNotResponding;
                setTrayContextMenuState();
            }
            else if (m_isWirelessDisableActive)
            {
                ModuleState = ModuleState.W_Disabled;
                setTrayContextMenuState();
            }
            else if (SIM.ShouldViewChangePinDialog)
            {
                // The tray menu is not recomputed on this path; it keeps its previous state.
                ModuleState = ModuleState.SimLocked;
            }
            else
            {
                if (SIM.LockType != LockType.Unlocked)
                {
                    // Any lock type other than Unlocked moves the settings dialog to the SIM tab
                    // so that the user sees the lock prompt.
                    SelectedSettingsTab = (int)SettingTabs.SIM;
                    switch (SIM.LockType)
                    {
                        // Missing, unresponsive, blocked or other SIM failures give SimError; PIN,
                        // PUK and personalization locks give SimLocked. Unlisted lock types fall
                        // to SimError.
                        case LockType.Sim_NotResponding:
                            ModuleState = ModuleState.SimError;
                            setTrayContextMenuState();
                            break;
                        case LockType.SIMNotInserted:
                            ModuleState = ModuleState.SimError;
                            setTrayContextMenuState();
                            break;
                        case LockType.Unlocked:
                            ModuleState = ModuleState.ReadyToCommunicate;
                            setTrayContextMenuState();
                            break;
                        case LockType.Pin1:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.Puk1:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.Sim_Other_Error:
                            ModuleState = ModuleState.SimError;
                            setTrayContextMenuState();
                            break;
                        case LockType.Pin2:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.Puk2:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.PhoneToSim:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.NetworkPersonalization:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.NetworkPersonalizationSubset:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.ServiceProviderPersonalization:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.CorporatePersonalization:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.SimAntitheftLock:
                            ModuleState = ModuleState.SimLocked;
                            setTrayContextMenuState();
                            break;
                        case LockType.Sim_Blocked:
                            ModuleState = ModuleState.SimError;
                            setTrayContextMenuState();
                            break;
                        default:
                            ModuleState = ModuleState.SimError;
                            setTrayContextMenuState();
                            break;
                    }
                }
                else
                {
                    // An unlocked SIM clears any earlier SIM error text; every branch below resets
                    // SimLockStatus to ChangePin.
                    SIM.ErrorText = "";
                    if (!m_isRadioOn)
                    {
                        ModuleState = ModuleState.RadioOff;
                        setTrayContextMenuState();
                        SIM.SimLockStatus = SimLockStatus.ChangePin;
                    }
                    else if (m_isSearching)
                    {
                        ModuleState = ModuleState.Searching;
                        setTrayContextMenuState();
                        SIM.SimLockStatus = SimLockStatus.ChangePin;
                    }
                    else if (!m_hasService)
                    {
                        // With this customization, lost service is shown as Searching instead of
                        // NoService.
                        if (Customization.NeverDisplayNoNetwork)
                        {
                            ModuleState = ModuleState.Searching;
                            setTrayContextMenuState();
                            SIM.SimLockStatus = SimLockStatus.ChangePin;
                        }
                        else
                        {
                            ModuleState = ModuleState.NoService;
                            setTrayContextMenuState();
                            SIM.SimLockStatus = SimLockStatus.ChangePin;
                        }
                    }
                    else if (!m_isProfileSet)
                    {
                        ModuleState = ModuleState.NoProfile;
                        setTrayContextMenuState();
                        SIM.SimLockStatus = SimLockStatus.ChangePin;
                    }
                    else
                    {
                        // m_hasService is always true at this point, because lost service was
                        // handled above, so the state becomes ReadyToCommunicate.
                        if (m_hasService)
                        {
                            ModuleState = ModuleState.ReadyToCommunicate;
                            SIM.SimLockStatus = SimLockStatus.ChangePin;
                            setTrayContextMenuState();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ready states choose a menu from the connection state; anything except Connected or
        /// Disconnected gives the cancel variant. The check after it depends on the declared order
        /// of ModuleState: states at or after NoService offer radio on or off depending on
        /// m_isRadioOn. All earlier states give RadioNotAvailible.
        /// </summary>
        private void setTrayContextMenuState()
        {
            if (ModuleState == ModuleState.ReadyToCommunicate)
            {
                if (Connection.ConnectionState == ConnectionState.Connected)
                {
                    TrayContextMenuState = TrayContextMenuState.RadioOnConnectionOn;
                }
                else if (Connection.ConnectionState == ConnectionState.Disconnected)
                {
                    TrayContextMenuState = TrayContextMenuState.RadioOnConnectionOff;
                }
                else
                {
                    TrayContextMenuState = TrayContextMenuState.RadioOnConnectionCancel;
                }

            }
            else if (ModuleState >= ModuleState.NoService)
            {
                if (m_isRadioOn)
                {
                    TrayContextMenuState = TrayContextMenuState.RadioOn;
                }
                else
                {
                    TrayContextMenuState = TrayContextMenuState.RadioOff;
                }
            }
            else
            {
                TrayContextMenuState = TrayContextMenuState.RadioNotAvailible;
            }
        }

        /// <summary>
        /// Public entry point for a new connection state; it always re-enables the connect button
        /// and recomputes the tray menu. Trace: Disconnected clears hasResetLastSession, a later
        /// Connected resets the session once and sets the flag, and a repeated Connected does not
        /// reset again.
        /// </summary>
        public void setConnectionState(ConnectionState cs)
        {
            Connection.ConnectionState = cs;
            Connection.ButtonEnabled = true;
            if (cs == ConnectionState.Connected)
            {
                if (!hasResetLastSession)
                {
                    // The reset happens only on the first Connected after a non-connected state,
                    // so repeated Connected notifications keep the running session counters.
                    Connection.Statistics.ResetSession();
                }
                hasResetLastSession = true;
                // Data counter events are started as soon as the connection comes up.
                StartPollingDataCounters();
                Connection.StatusImageConnected = true;
            }
            else if (cs == ConnectionState.ConnectAuth)
            {
                Connection.StatusImageConnected = false;
            }
            else if (cs == ConnectionState.DownloadComplete)
            {
                // DownloadComplete resets the session and marks it as done, so the Connected state
                // that follows does not reset it again.
                hasResetLastSession = true;
                Connection.Statistics.ResetSession();
                Connection.StatusImageConnected = false;
            }
            else
            {
                hasResetLastSession = false;
                Connection.StatusImageConnected = false;
            }
            setTrayContextMenuState();
        }

        /// <summary>
        /// Collect all information that only can get fetch when the moduel is reachable
        /// </summary>
        private void updateIsCommunicatingInformation()
        {
            // Every error from these reads is ignored; a failed read leaves whatever value the
            // core returned in the field.
            int error = 0;

            Information.FirmwareVersion = m_wmCore.GetFirmwareVersion(ref error);
            Information.FirmwareBuildDate = m_wmCore.GetFirmwareBuildDate(ref error);
            Information.FirmwareCustomization = m_wmCore.GetFirmwareCustomization(ref error);
            Information.CoreDriverVersion = m_wmCore.GetDriverVersion(ref error);
            Information.WBMModemModel = m_wmCore.GetDeviceType(ref error);
            Information.WBMVersion = m_wmCore.GetHardwareVersion(ref error);
            Information.WBMSerialNumber = m_wmCore.GetIMEI(ref error);
            // Reads the module's connection configuration and refreshes the radio text after the
            // device data.
            Connection.Config.GetConfigurationSettingsFromModule();
            OnPropertyChanged("IsRadioOnString");
        }

        /// <summary>
        /// Collect all information that only can get fetch when PIN is unlocked
        /// </summary>
        private void updatePinUnlockInformation()
        {
            // Reads data available only with an unlocked SIM. It is called from UpdateInformation
            // and from the SIM lock event thread. The profile check triggers a state update before
            // the profile fields are filled.
            var error = 0;

            Information.SubscriberICCID = m_wmCore.GetICCID(ref error);
            Information.SubscriberVoiceNumber = m_wmCore.GetMSISDN(ref error);
            Information.SubscriberSMSServiceCenter = m_wmCore.GetSMSConfig(ref error).serviceCenter;

            var profile = m_wmCore.GetCurrentProfile(ref error);
            // Same rule as in initialize: only the not-defined and download-ongoing codes count as
            // no profile.
            m_isProfileSet = (error != ERROR_CODE_PROFILE_NOT_DEFINED) && (error != ERROR_CODE_PROFILE_DOWNLOAD_ON_GOING);
            setModuleState();

            Connection.Profiles.CurrentProfile.ProfileName = profile.profileName;
            Connection.Profiles.CurrentProfile.APN = profile.apn;
            Connection.Profiles.CurrentProfile.ID = profile.id;
            // A profile id of 0 means no manual choice; any other id marks the profile as chosen
            // manually.
            Connection.Profiles.ChoseProfileManual = (profile.id != NO_PROFILE_CHOSE);
            Connection.Profiles.UpdateProfileList();

            // Queued to the dispatcher; it runs after this method and uses the ICCID read above
            // for its special cases.
            updateImsi();

            // The SIM lock counts as enabled only when the core reports the facility as active.
            SIM.SimLockEnabled = (m_wmCore.GetSIMLock(
                 SimUnlockType.SimLock, ref error) == SimlockFacilityState.FacilityActive);
            NetworkStatus nws = m_wmCore.GetNetworkStatus(ref error);
            Connection.Registration = nws.registration;
            /* Set isRoaming flag */
            Connection.IsRoaming = (nws.registration == RegistrationType.Roaming);

            Information.RadioAttached = nws.service.ToString();
            Information.NetworkStatus = nws.hasService ?
                Message.ConnectionStatusConnected : Message.ConnectionStatusDisconnected;
            Connection.Service = nws.service;
            Connection.NetworkSelection.CurrentPlmnNetworkCode = nws.networkCode;
            Connection.NetworkSelection.CurrentPlmnNetworkName = nws.OperatorName;

            Connection.Config.GetConfigurationSettingsFromModule();
            Connection.NetworkSelection.IsManualPLMNSelectionAllowed =
                m_wmCore.GetIsManualPLMNSelectionModeAllowed(ref error);
            // The band update is run synchronously on the dispatcher, so this method waits for it
            // to finish when called from an event thread.
            if (this.Customization.WMShowFrequencyBandSelection)
            {
                this.m_dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        FrequencyBand.UpdateBands();
                    }));
            }
        }

        private void updateImsi()
        {
            // Posted at Background priority. It reads the IMSI, works out the operator code from
            // its prefix and applies operator customization and profiles only when the operator
            // differs from the stored one. Exceptions are logged with the IMSI.
            m_dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                int error = 0;
                try
                {
                    // The prefix length is 3 plus the reported MNC length, and only 5 or 6 is
                    // accepted. Example: a reported 2 gives 5 and a reported 3 gives 6; an error
                    // or any other value falls back to 5.
                    var mncLength = 3 + m_wmCore.GetMNCLength(ref error);
                    if (error != ERROR_CODE_SUCCESS ||
                        (mncLength != 5 && mncLength != 6))
                    {
                        mncLength = 5;
                    }
                    Information.SubscriberNumber = m_wmCore.GetIMSI(ref error);

                    // An IMSI with this fixed prefix hides the data rate display; the rule is
                    // applied before the operator comparison.
                    if (Information.SubscriberNumber.StartsWith("50501"))
                    {
                        SoldafenDbg.Logg(Severity.Info, Block.BL_WM_MANAGER, "WMManager.OnConnectionStatisticsEvent",
                            "IMSI: {0}. ShowDataRates: Hidden", Information.SubscriberNumber);
                        Connection.Statistics.ShowDataRates = Visibility.Hidden;
                    }

                    if (Information.SubscriberNumber != null &&
                        !Information.SubscriberNumber.Equals(string.Empty)
                        && error == ERROR_CODE_SUCCESS)
                    {
                        // Takes the first 5 or 6 digits of the IMSI. An IMSI shorter than that
                        // makes Substring throw, which the catch below logs.
                        string mccAndMnc = Information.SubscriberNumber.Substring(0, mncLength);

                        // May replace the prefix with a fixed code chosen by ICCID prefix; its
                        // return value is not used here.
                        AutomaticProfileSpecialCase(ref mccAndMnc);

                        string lastKnowMccAndMnc = WMConfigurationXmlDataSource.GetLastMccAndMnc();
                        bool isSameOperator;
                        // An empty stored value always counts as a new operator. Otherwise the
                        // shorter code must be a prefix of the longer one. Example: stored "12345"
                        // and current "123456" match, and so do stored "123456" and current
                        // "12345".
                        if (lastKnowMccAndMnc.Equals(""))
                        {
                            isSameOperator = false;
                        }
                        else if (mccAndMnc.Length >= lastKnowMccAndMnc.Length)
                        {
                            isSameOperator = mccAndMnc.StartsWith(WMConfigurationXmlDataSource.GetLastMccAndMnc());
                        }
                        else
                        {
                            isSameOperator = lastKnowMccAndMnc.StartsWith(mccAndMnc);
                        }

                        if (!isSameOperator)
                        {
                            // A new operator updates the customization, stores the new code and
                            // rebuilds the custom profiles from the connection profiles for that
                            // operator.
                            Customization.UpdateOperatorCustomization(mccAndMnc, Customization);
                            WMConfigurationXmlDataSource.SetLastMccAndMnc(mccAndMnc);
                            Connection.Profiles.UpdateCustomProfilesFromConnectionProfiles(mccAndMnc);
                            // A manually chosen profile may not belong to the new operator, so
                            // selection returns to automatic with id 0.
                            if (Connection.Profiles.CurrentProfile.ID != NO_PROFILE_CHOSE)
                            {
                                Connection.Profiles.ChoseProfileManual = false;
                                Connection.Profiles.SetProfile(new CustomProfile { ID = NO_PROFILE_CHOSE });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SoldafenDbg.LogException(e, Block.BL_WM_MANAGER, "WMManager.updateImsi",
                        "Exception when updating IMSI: {0}", Information.SubscriberNumber);
                }
            }));
        }

        /// <summary>
        /// This function is used to handle certain operators who has split the ICCID/IMSI between two networks
        /// We need the IMSI for some MNOs that we already have a MIM for and these MNOs have a special IMSI setup
        /// This is so that we know what MCC/MNC code to use for fetching the correct image from our server
        /// but we also need the ICCID to figure out which MNO we really are connected to and display the correct
        /// profiles to the user.
        /// At the moment we have used this function to handle two operators:
        ///     - Telecom NZ (ICCID starting with 896405)
        ///     - Telus      (ICCID starting with 89122)
        /// </summary>
        /// <param name="mccAndMnc">The MCC/MNC code from IMSI that we want to handle.</param>
        /// <returns>True if we are handling a special case otherwise false.</returns>
        private bool AutomaticProfileSpecialCase(ref string mccAndMnc)
        {
            // Uses the ICCID that updatePinUnlockInformation read earlier; without one, the code
            // from the IMSI is kept and false is returned.
            var iccid = Information.SubscriberICCID;
            if (iccid == null || iccid.Equals(String.Empty))
            {
                return false;
            }

            // For these two fixed ICCID prefixes, the caller's code is replaced by a fixed
            // operator code and true is returned; other ICCIDs leave it unchanged.
            if (iccid.StartsWith("896405"))
            {
                mccAndMnc = "53005";
                SoldafenDbg.Logg(Severity.Info, Block.BL_WM_INITIALIZATION,
                    "WMManager.AutomaticProfileSpecialCase",
                    "we have a Telecom NZ SIM (ICCID starting with 896405), we should always use the Telecom NZ MCC/MNC 53005");
                return true;
            }

            if (iccid.StartsWith("89122"))
            {
                mccAndMnc = "302220";
                SoldafenDbg.Logg(Severity.Info, Block.BL_WM_INITIALIZATION,
                    "WMManager.AutomaticProfileSpecialCase",
                    "we have a Telus SIM (ICCID starting with 89122), we should always use the Telus MCC/MNC 302220");
                return true;
            }

            return false;
        }

        private void updateConnection()
        {
            // Runs only with an unlocked SIM, from UpdateInformation. Network status and operator
            // name are each tried up to three times. The connection state, IP, DNS, signal bar and
            // selection mode are then refreshed, and data counters are started when connected.
            var error = 0;
            var nws = m_wmCore.GetNetworkStatus(ref error);
            if (error != ERROR_CODE_SUCCESS)
            {
                nws = m_wmCore.GetNetworkStatus(ref error);
            }
            if (error != ERROR_CODE_SUCCESS)
            {
                nws = m_wmCore.GetNetworkStatus(ref error);
            }
            Connection.Service = nws.service;
            Connection.IsRoaming = (nws.registration == RegistrationType.Roaming);
            Connection.Registration = nws.registration;
            Connection.NetworkSelection.CurrentPlmnNetworkCode = nws.networkCode;
            Connection.NetworkSelection.CurrentPlmnNetworkName = nws.OperatorName;
            Connection.Operator = m_wmCore.GetOperatorDisplayString(ref error);
            
            if (error != ERROR_CODE_SUCCESS)
            {
                Connection.Operator = m_wmCore.GetOperatorDisplayString(ref error);
            }
            if (error != ERROR_CODE_SUCCESS)
            {
                Connection.Operator = m_wmCore.GetOperatorDisplayString(ref error);
            }
            // After three failed operator queries the operator is shown as still being searched
            // for.
            if (error != ERROR_CODE_SUCCESS)
            {
                /* No operator was probably found, set the connection text to Searching Operator*/
                Connection.Operator = Message.ConnectionSearchingOperator;
            }

            // setConnectionState also updates the tray menu and starts data counter polling when
            // connected.
            setConnectionState(m_wmCore.GetConnectionState(ref error));
            Information.NetworkIP = m_wmCore.GetIPAddress(ref error);
            string nameServer1 = "";
            string nameServer2 = "";

            // The DNS call's return value replaces the ref error, so the next call starts from
            // that value.
            error = m_wmCore.GetDNSAddress(ref nameServer1, ref nameServer2);
            Information.NetworkDNS1 = nameServer1;
            Information.NetworkDNS2 = nameServer2;
            Connection.RSSIBarIndex = m_wmCore.GetRssiBar(ref error);
            this.StartPollingDataCounters();
            // Selection mode 0 is read as automatic; any other value, including one returned with
            // an error, counts as manual.
            Connection.NetworkSelection.IsAutomaticSelected = (m_wmCore.GetPLMNSelectionMode(ref error) == 0);
        }
        #endregion PrivateActions
    }
}
