using System;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Win32;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Logic.Objects;
using Logic.Lang;
using Logic.Events;
using Logic.Customization;
using Logic.Controls;
using Logic.Common;
using Logic.GPS;
using Timer = System.Timers.Timer;
using MessageBox = Logic.Controls.MessageBox;
using MessageBoxResult = Logic.Controls.MessageBoxResult;
using MessageBoxImage = Logic.Controls.MessageBoxImage;

namespace Logic
{
  /// <summary>
  /// The Manager Class
  /// </summary>
  public class GPSManager : INotifyPropertyChanged, IDisposable, GPSInterface
  {
    #region Private members

    private IDevice m_wmCore;
    private NMEAReader m_nmeaReader;
    private GPSMode m_gpsMode;
    private GPSAgpsStatus m_gpsAgpsStatus;
    private GPSStatus m_gpsStatus;
    private GpsTemperatureStatus m_gpsTempStatus;
    private int m_gpsCOMPort;
    private bool m_isListeningToNMEAStream;
    private bool m_isSlpAddressAutoConfig;

    private GpsSupport m_gpsSupport;
    private Timer m_noFixTimer;
    private bool m_isFixTimerStarted;
    private int m_noFixCountDown = 300; //300 sec = 5 min
    private Timer m_pingWMCoreTimer;
    private Dispatcher m_dispatcher;
    private bool m_isWMCoreCommunicating;
    private bool m_isDeviceResponding;
    private bool m_isDeviceInserted;
    private bool m_isEventsRegistred;
    private int m_selectedSettingsTab;
    private int m_selectedGuiTab;
    private bool m_isInitializing;
    private bool m_isOnlySuplAndItIsNotConfiguredWorkAround;

    #endregion

    #region Public Properties

    /// <summary>
    /// Bindable Resource Class used for fetching Language dependend strings
    /// </summary>
    public GpsMessage Message
    {
      get
      {
        return GpsMessage.Instance();
      }
    }

    /// <summary>
    /// The Customization for MGPS
    /// </summary>
    public GPSCustomization Customization
    {
      get
      {
        return GPSCustomization.Instance();
      }
    }

    /// <summary>
    /// Property for Fallback display status (fallback for Current Mode Display)
    /// </summary>
    public string GpsGuiCurrentModeFallbackString
    {
      get
      {
        string gpsModeFallbackString = string.Empty;

        // Fallback text is shown only in standalone mode or under the SUPL-only workaround. Ready,
        // triggered and unlisted statuses give an empty string.
        if (GpsMode == GPSMode.gpsModeStandalone ||
          m_isOnlySuplAndItIsNotConfiguredWorkAround)
        {
          switch (GpsAgpsStatus)
          {
            case GPSAgpsStatus.agpsStatusReady:
            case GPSAgpsStatus.agpsStatusTriggered:
              break;
            case GPSAgpsStatus.agpsSuplInternalFailure:
              gpsModeFallbackString = Message.SuplInternalFailureText;
              break;
            case GPSAgpsStatus.agpsSuplConnectionFailure:
              gpsModeFallbackString = Message.SuplConnectionFailureText;
              break;
            case GPSAgpsStatus.agpsSuplCommunicationFailure:
              gpsModeFallbackString = Message.SuplCommunicationFailureText;
              break;
            case GPSAgpsStatus.agpsSuplTlsFailure:
              gpsModeFallbackString = Message.SuplTlsFailureText;
              break;
            case GPSAgpsStatus.agpsSuplCertFailure:
              gpsModeFallbackString = Message.SuplCertFailureText;
              break;
            case GPSAgpsStatus.agpsSuplProtocolFailure:
              gpsModeFallbackString = Message.SuplProtocolFailureText;
              break;
            case GPSAgpsStatus.agpsSuplPositionFailure:
              gpsModeFallbackString = Message.SuplPositionFailureText;
              break;
            case GPSAgpsStatus.agpsLtoInternalFailure:
              gpsModeFallbackString = Message.LtoInternalFailureText;
              break;
            case GPSAgpsStatus.agpsLtoInternetFailure:
              gpsModeFallbackString = Message.LtoInternetFailureText;
              break;
            case GPSAgpsStatus.agpsLtoModuleFailure:
              gpsModeFallbackString = Message.LtoModuleFailureText;
              break;
          }
        }

        return gpsModeFallbackString;
      }
    }
    /// <summary>
    /// Property to signal if position fixed has been obtained
    /// </summary>
    public bool HasPositionFix
    {
      get
      {
        return GpsStatus == GPSStatus.gpsStatusLocked;
      }
    }

    /// <summary>
    /// Property for signaling when Searching for Position
    /// </summary>
    public bool IsSearching
    {
      get
      {
        return GpsStatus == GPSStatus.gpsStatusIdle ||
          GpsStatus == GPSStatus.gpsStatusTurningOn;
      }
    }

    /// <summary>
    /// Property for signaling when Is Starting Gps
    /// </summary>
    public bool IsStartingGps
    {
      get
      {
        return GpsStatus == GPSStatus.gpsStatusTurningOn;
      }
    }

    /// <summary>
    /// Property for signaling if GPS is Turned Off
    /// </summary>
    public bool IsOff
    {
      get
      {
        return GpsStatus == GPSStatus.gpsStatusOff;
      }
    }

    /// <summary>
    /// Property for GPS GUI Status String
    /// </summary>
    public string GpsGuiStatusString
    {
      get
      {
        string gpsStatusString = string.Empty;
        switch (m_gpsStatus)
        {
          case GPSStatus.gpsStatusTurningOn:
            gpsStatusString = Message.Searching;
            break;
          case GPSStatus.gpsStatusOff:
            if (m_gpsTempStatus == GpsTemperatureStatus.gpsTempOverheated)
            {
              gpsStatusString = Message.OffOverheated;
            }
            else
            {
              gpsStatusString = Message.GpsTurnedOff;
            }
            break;
          case GPSStatus.gpsStatusIdle:
            gpsStatusString = Message.Searching;
            break;
          case GPSStatus.gpsStatusLocked:
            gpsStatusString = Message.LockedAndTracking;
            break;
        }
        return gpsStatusString;
      }
    }

    /// <summary>
    /// Property for GPS GUI Status String
    /// </summary>
    public string GpsGuiCurrentModeString
    {
      get
      {
        string gpsStatusString = string.Empty;
        switch (m_gpsMode)
        {
          case GPSMode.gpsModeOff:
            gpsStatusString = string.Empty;
            break;
          case GPSMode.gpsModeStandalone:
            gpsStatusString = Message.Standalone;
            break;
          case GPSMode.gpsModeAssistedLtoNetwork:
          case GPSMode.gpsModeAssistedSmartAlpha:
            gpsStatusString = Message.Assisted;
            break;
        }
        return gpsStatusString;
      }
    }

    /// <summary>
    /// Property for GPS GUI Status String
    /// </summary>
    public string GpsGuiPositionStatusString
    {
      get
      {
        string gpsPositionStatusString = string.Empty;
        switch (m_gpsStatus)
        {
          case GPSStatus.gpsStatusOff:
            gpsPositionStatusString = Message.GpsTurnedOff;
            break;
          case GPSStatus.gpsStatusIdle:
            gpsPositionStatusString = Message.NoFix;
            break;
        }
        return gpsPositionStatusString;
      }
    }

    /// <summary>
    /// Property for setting and getting the Start/Stop Gps Button Text
    /// </summary>
    public string StartStopGpsButtonText
    {
      get
      {
        if (!IsGpsStarted)
        {
          return Message.BtnStart;
        }
        return Message.BtnStop;
      }
    }

    /// <summary> 
    /// Property for the NMEAReader
    /// </summary>
    public NMEAReader NMEAReader
    {
      get { return m_nmeaReader; }
      set { }
    }

    /// <summary>
    /// Property for the GPS COM Port
    /// </summary>
    public string GPSCOMPort
    {
      get
      {
        // 0 means no port is known and gives an empty string.
        return m_gpsCOMPort == 0 ? "" : Message.Com + m_gpsCOMPort;
      }
    }
    /// <summary>
    /// Property for GpsSupport
    /// </summary>
    public GpsSupport GpsSupport
    {
      get
      {
        return m_gpsSupport;
      }
      set
      {
        m_gpsSupport = value;
        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.GpsSupport.Set",
          "GpsSupport: Standalone = {0}, LTO = {1}, SUPL = {2}",
            m_gpsSupport.standAlone,
            m_gpsSupport.lto,
            m_gpsSupport.supl);
        // Every property derived from the support flags is notified, so all of them re-read the
        // new value.
        OnPropertyChanged("IsSupportingAssistedGps");
        OnPropertyChanged("GpsSupport");
        OnPropertyChanged("IsGpsSupported");
        OnPropertyChanged("IsSuplSupported");
        OnPropertyChanged("IsGpsFoundButUnsupported");
        OnPropertyChanged("IsLtoSupported");
        OnPropertyChanged("ChoseStandaloneOrAssisted");
        OnPropertyChanged("IsSingleShotSupported");
      }
    }
    /// <summary>
    /// Property for indicate if device supports any assisted GPS mode
    /// </summary>
    public bool IsSupportingAssistedGps
    {
      get
      {
        bool supportingAssistedGps =
          m_gpsSupport.lto ||
          m_gpsSupport.supl;

        // Reading this has a side effect. It selects settings tab 1 when no assisted mode is
        // supported, else tab 0, each time a binding reads it.
        if (!supportingAssistedGps)
        {
          SelectedSettingsTab = 1;
        }
        else
        {
          SelectedSettingsTab = 0;
        }

        return supportingAssistedGps;
      }
    }
    /// <summary>
    /// Property for indicate if device supports SUPL
    /// </summary>
    public bool IsSuplSupported
    {
      get
      {
        return m_gpsSupport.supl;
      }
    }

    /// <summary>
    /// Property for indicate if device supports LTO
    /// </summary>
    public bool IsLtoSupported
    {
      get
      {
        return m_gpsSupport.lto;
      }
    }

    /// <summary>
    /// Property for indicating that device supports Single Shot
    /// </summary>
    public bool IsSingleShotSupported
    {
      get
      {
        return m_gpsSupport.singleShot;
      }
    }
    /// <summary>
    /// Property for indicate if device supports Standalone GPS
    /// </summary>
    public bool IsGpsSupported
    {
      get
      {
        // Standalone support counts only while the device is found.
        return GPSFound && GpsSupport.standAlone;
      }
    }

    /// <summary>
    /// The Current Selected Tab
    /// </summary>
    public int SelectedSettingsTab
    {
      get { return m_selectedSettingsTab; }
      set
      {
        m_selectedSettingsTab = value;
        OnPropertyChanged("SelectedSettingsTab");
      }
    }

    /// <summary>
    /// The Current Selected Positions Tab
    /// </summary>
    public int SelectedPositionsTab
    {
      get;
      set;
    }

    /// <summary>
    /// Is Gps Started
    /// </summary>
    public bool IsGpsStarted
    {
      get
      {
        return GpsStatus != GPSStatus.gpsStatusOff;
      }
    }

    /// <summary>
    /// ChoseStandaloneOrAssistedGps
    /// </summary>
    public
     Dictionary<bool,
      RadioButtonsListHelper> ChoseStandaloneOrAssisted
    {
      get
      {
        // The true key is standalone and the false key is assisted. The assisted entry exists only
        // with LTO or SUPL, and its heading names whichever is supported. The dictionary is
        // rebuilt on every read, so it always uses the current language.
        Dictionary<bool, RadioButtonsListHelper> standaloneOrAssisted =
          new Dictionary<bool, RadioButtonsListHelper>();

        standaloneOrAssisted.Add(true,
          new RadioButtonsListHelper()
          {
            Heading = Message.StandaloneHeader,
            Text = Message.MaunaKeaStandaloneText
          });

        if (GpsSupport.lto && GpsSupport.supl)
        {
          standaloneOrAssisted.Add(false,
            new RadioButtonsListHelper()
            {
              Heading = Message.AssistedHeader,
              Text = Message.AssistedText
            });
        }
        else if (GpsSupport.lto)
        {
          standaloneOrAssisted.Add(false,
            new RadioButtonsListHelper()
            {
              Heading = Message.LTO
            });
        }
        else if (GpsSupport.supl)
        {
          standaloneOrAssisted.Add(false,
            new RadioButtonsListHelper()
            {
              Heading = Message.SUPL
            });
        }

        return standaloneOrAssisted;
      }
    }

    /// <summary>
    /// ChoseStandaloneOrAssistedGps
    /// </summary>
    public
     Dictionary<bool,
      string> ChoseLtoOrSupl
    {
      get
      {
        // The false key is LTO and the true key is SUPL.
        return new Dictionary<bool, string>()
        {
          {false, Message.LTO},
          {true, Message.SUPL}
        };
      }
    }

    /// <summary>
    /// The Current Selected Tab
    /// </summary>
    public int SelectedGuiTab
    {
      get { return m_selectedGuiTab; }
      set
      {
        // Leaving the settings tab discards pending configuration edits.
        if (m_selectedGuiTab == (int)Logic.Enums.GPSGuiTabs.Settings && value != (int)Logic.Enums.GPSGuiTabs.Settings)
        {
          //Reject all changes, so the UI doesnt data bind the wrong way by resetting its tabs state.
          Configuration.RejectAllChanges();
        }
        m_selectedGuiTab = value;
        OnPropertyChanged("SelectedGuiTab");
      }
    }

    /// <summary>
    /// The GPS Config Object
    /// </summary>
    public GpsConfigObject Configuration
    {
      get;
      set;
    }

    /// <summary>
    /// The Help Command
    /// </summary>
    public HelpCommand HelpCommand
    {
      get;
      set;
    }

    /// <summary>
    /// Certificat Event Handler
    /// </summary>
    public SuplEventHandler CertificatEventHandler
    {
      get;
      set;
    }

    /// <summary>
    /// Notification Event Handler
    /// </summary>
    public SuplEventHandler NotificationEventHandler
    {
      get;
      set;
    }

    /// <summary>
    /// Show the Notify Panel
    /// </summary>
    public bool ShowNotify
    {
      get;
      set;
    }

    /// <summary>
    /// property for checking that the device supports GPS
    /// and that it is available for comunication
    /// </summary>
    public bool GPSFound
    {
      get
      {
        // All three flags must be true. The heartbeat, the device events and initState each set
        // one of them.
        return m_isWMCoreCommunicating &&
          m_isDeviceResponding &&
          m_isDeviceInserted;
      }
    }

    /// <summary>
    /// SUPL Configuration
    /// </summary>
    public SuplConfig SuplConfig
    {
      get;
      set;
    }

    /// <summary>
    /// IsSlpAddressAutoConfig
    /// </summary>
    public bool IsSlpAddressAutoConfig
    {
      get { return m_isSlpAddressAutoConfig; }
      set
      {
        // Acts only on a real change. The value is mirrored into SuplConfig once that exists.
        if (value != m_isSlpAddressAutoConfig)
        {
          m_isSlpAddressAutoConfig = value;
          SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.IsSlpAddressAutoConfig.Set",
        "IsSlpAddressAutoConfig: {0}", m_isSlpAddressAutoConfig);

          if (SuplConfig != null)
          {
            SuplConfig.IsSlpAddressAutoConfig = value;
          }

          OnPropertyChanged("IsSlpAddressAutoConfig");
        }
      }
    }

    /// <summary>
    /// IsInitializing
    /// </summary>
    public bool IsInitializing
    {
      get { return m_isInitializing; }
      set
      {
        m_isInitializing = value;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.IsInitializing.Set",
        "IsInitializing: {0}", m_isInitializing);

        // Clearing the flag logs Configuration values, so Configuration must already be set.
        if (!m_isInitializing)
        {
          SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.IsInitializing.Set",
          "Current settings: " +
          "SelectedGpsMode= " + Configuration.SelectedGpsMode +
          ", GuiFixInterval= " + Configuration.GuiFixInterval +
          ", IsAutoSensingEnabled= " + Configuration.IsAutoSensingEnabled +
          ", StartGpsAtStartup= " + Configuration.StartGpsAtStartup);
        }

        OnPropertyChanged("IsInitializing");
      }
    }
    /// <summary>
    /// property for the Gps Mode
    /// </summary>
    public GPSMode GpsMode
    {
      get
      {
        return m_gpsMode;
      }
      set
      {
        bool isModeEntered = value != m_gpsMode;
        m_gpsMode = value;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.GpsMode.Set",
          "GpsMode: {0}", m_gpsMode);

        // Entering SUPL mode discards any unsaved SUPL edits.
        if (isModeEntered && m_gpsMode == GPSMode.gpsModeAssistedSmartAlpha)
        {
          CancelSuplEdit();
        }

        OnPropertyChanged("StartStopGpsButtonText");
        OnPropertyChanged("GpsGuiCurrentModeString");
        OnPropertyChanged("GpsGuiCurrentModeFallbackString");
        OnPropertyChanged("IsGpsStarted");
        OnPropertyChanged("ChoseStandaloneOrAssisted");
        // The standalone flag lives on Configuration, so it is notified there.
        Configuration.FirePropertyChanged("IsStandaloneSelected");
      }
    }

    /// <summary>
    /// property for the Gps Status
    /// </summary>
    public GPSStatus GpsStatus
    {
      get
      {
        return m_gpsStatus;
      }
      set
      {
        m_gpsStatus = value;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.GpsStatus.Set",
          "GpsStatus: {0}", m_gpsStatus);

        OnPropertyChanged("IsStartingGps");
        OnPropertyChanged("GpsGuiStatusString");
        OnPropertyChanged("HasPositionFix");
        OnPropertyChanged("IsSearching");
        OnPropertyChanged("IsOff");
        OnPropertyChanged("GpsGuiPositionStatusString");
      }
    }

    /// <summary>
    /// property for the Gps Temp Status
    /// </summary>
    public GpsTemperatureStatus GpsTempStatus
    {
      get
      {
        return m_gpsTempStatus;
      }
      set
      {
        m_gpsTempStatus = value;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.GpsTempStatus.Set",
          "GpsTempStatus: {0}", m_gpsTempStatus);

        OnPropertyChanged("GpsGuiStatusString");
      }
    }

    /// <summary>
    /// property for the Gps Agps Status
    /// </summary>
    public GPSAgpsStatus GpsAgpsStatus
    {
      get
      {
        return m_gpsAgpsStatus;
      }
      set
      {
        m_gpsAgpsStatus = value;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.GpsAgpsStatus.Set",
          "GpsAgpsStatus: {0}", m_gpsAgpsStatus);

        OnPropertyChanged("GpsGuiCurrentModeFallbackString");
      }
    }

    /// <summary>
    /// Property for the flag, IsListeningToNMEAStream
    /// </summary>
    public bool IsListeningToNMEAStream
    {
      get
      {
        return m_isListeningToNMEAStream;
      }
      set
      {
        m_isListeningToNMEAStream = value;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.IsListeningToNMEAStream.Set",
          "IsListeningToNMEAStream: {0}", m_isListeningToNMEAStream);

        OnPropertyChanged("IsListeningToNMEAStream");
      }
    }
    #endregion
    #region Events
    /// <summary>
    /// The PropertyChanged Event
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// OnPropertyChanged
    /// </summary>
    /// <param name="propertyName"></param>
    protected void OnPropertyChanged(string propertyName)
    {
      OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// OnPropertyChanged
    /// </summary>
    /// <param name="e"></param>
    protected void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      // Copying the delegate first avoids a race with a handler being removed between the null
      // check and the call.
      PropertyChangedEventHandler propertyChanged = PropertyChanged;
      if (propertyChanged != null)
      {
        propertyChanged(
          this,
          e);
      }
    }

    /// <summary>
    /// Event for sending messages to the GPSDialog
    /// </summary>
    public event WMCoreEventHandler WMCoreEvent;
    /// <summary>
    /// driver for the Event
    /// </summary>
    /// <param name="message"></param>
    protected void OnWMCoreEvent(string message)
    {
      WMCoreEventHandler temp = WMCoreEvent;
      if (temp != null)
      {
        temp(
          this,
          new WMCoreEventArgs(message));
      }
    }
    #endregion Events

    #region constructor

    /// <summary>
    /// The constructor
    /// </summary>
    public GPSManager()
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.GPSManager",
        "Creating GPSManager...");

      // Keep a reference to the dispatcher
      m_dispatcher = Dispatcher.CurrentDispatcher;

      // Initialize the customization properties to load the right layout
      GPSCustomization dummy = GPSCustomization.Instance();

      //Initialize the SuplEventHandlers, must be initialized to avoid null reference exceptions.
      CertificatEventHandler = new SuplEventHandler()
      {
        WindowTitle = Message.SuplServerNotCertifiedTitle,
      };

      NotificationEventHandler = new SuplEventHandler()
      {
        WindowTitle = Message.SuplEvent,
      };

      // Returns before initialization has finished; see initialize.
      initialize();
    }
    #endregion constructor

    #region public methods

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
      // Pending configuration edits are discarded only if the configuration was ever loaded.
      if (Configuration.HasInitializedValues)
      {
        Configuration.RejectAllChanges();
      }

      if (m_wmCore != null)
      {
        m_wmCore.Dispose();
      }

      if (m_nmeaReader != null)
      {
        m_nmeaReader.Dispose();
      }

      if (m_pingWMCoreTimer != null)
      {
        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.Dispose",
          "Dispose the GPSManager");

        m_pingWMCoreTimer.Stop();
        m_pingWMCoreTimer.Dispose();
        m_pingWMCoreTimer = null;
      }

      // SystemEvents is static, so the handler must be removed or the static event keeps this
      // manager reachable.
      SystemEvents.PowerModeChanged -= OnPowerModeChanged;
    }
    #endregion public methods

    #region private methods


    #region initialization methods

    /// <summary>
    /// Do all initialization on a background thread
    /// </summary>
    private void initialize()
    {
      // All setup runs on a separate thread, and the constructor returns at once. Until
      // initProperties runs, Configuration, SuplConfig, the NMEA reader and the heartbeat timer
      // are null.
      var initThread = new Thread(() =>
        {
          try
          {
            SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
              "GpsManager.initialize",
              "Initializing GPSManager...");

            // This is set before initProperties. Clearing it logs Configuration values, so it must
            // only become false after Configuration exists.
            IsInitializing = true;

            initWMCore();
            initProperties();
            initEvents();

            //Notify all properties to the data bind
            var properties = TypeDescriptor.GetProperties(this)
              .Cast<PropertyDescriptor>()
              .Select(property => property.DisplayName);

            foreach (var property in properties)
            {
              OnPropertyChanged(property);
            }

            IsInitializing = false;

            // Give the WPF elements a couple milliseconds to initialize
            Thread.Sleep(200);
          }
          catch (Exception ex)
          {
            SoldafenDbg.LogException(ex, Block.GPSManager, "GpsManager.Initialize", "Crash");
            // The exception is logged here because nothing above this thread catches it once it is
            // rethrown.
            throw ex;
          }
        });
      initThread.Start();
    }

    /// <summary>
    /// Initialize WMCore Object
    /// </summary>
    private void initWMCore()
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.initWMCore",
        "Initializing WMCore...");

      m_wmCore = Device.GetDeviceInterface();
      // We need to open the session to get any communication with WMCore
      int status = m_wmCore.Open();
    }

    /// <summary>
    /// Initialize the properties
    /// </summary>
    private void initProperties()
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
         "GpsManager.initProperties",
         "Initializing Properties...");

      Configuration = new GpsConfigObject();
      SuplConfig = new SuplConfig(Configuration);

      // Heartbeat every 15000 ms, which is 15 s. The interval is changed to 2 s while the core is
      // unreachable.
      m_pingWMCoreTimer = new Timer(15000);
      m_pingWMCoreTimer.Elapsed += new ElapsedEventHandler(OnPingWMCoreTimerElapsed);
      m_pingWMCoreTimer.Start();

      // Initialize the NMEA Object
      m_nmeaReader = new NMEAReader();

      // Initialize some member variables
      m_isEventsRegistred = false;
      IsListeningToNMEAStream = false;
      m_gpsSupport = new GpsSupport();

      // Instantiate help
      HelpCommand = new HelpCommand(Message.HelpFileURL,
        Message.GpsHelpFileURL,
        this);

      // The radio button texts and cached intervals hold language strings, so they are rebuilt
      // when the language changes.
      GpsMessage.Instance().LanguageChanged += GPSManager_LanguageChanged;

      SystemEvents.PowerModeChanged += OnPowerModeChanged;

      initState();
    }

    /// <summary>
    /// Update strings when language is changed
    /// </summary>
    private void GPSManager_LanguageChanged()
    {
      OnPropertyChanged("ChoseStandaloneOrAssisted");

      // Cleared so the interval list is rebuilt with strings in the new language.
      Configuration.cashedIntervals = null;
      OnPropertyChanged("GpsGuiCurrentModeString");
    }

    /// <summary>
    /// Initialize the inner state of the manager
    /// </summary>
    private void initState()
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.initState",
        "Initializing State...");

      int status1 = 0;

      Diagnosis diagnosis = m_wmCore.GetDiagnosis(ref status1);
      // There are three outcomes. If the core is unreachable, only the communicating flag is
      // cleared. If the device state is unknown, the device counts as absent. Otherwise everything
      // is loaded from the core.
      if (status1 == 1003) // No connection
      {
        m_isWMCoreCommunicating = false;
        OnPropertyChanged("GPSFound");
      }
      else
      {
        if (diagnosis.deviceState == DeviceState.Unknown)
        {
          m_isDeviceInserted = false;
          m_isDeviceResponding = false;
          OnPropertyChanged("GPSFound");
        }
        else
        {
          m_isDeviceInserted = true;
          m_isDeviceResponding = true;
          m_isWMCoreCommunicating = true;
          OnPropertyChanged("GPSFound");

          // Get the capabilites of the Gps
          GpsSupport = m_wmCore.GetGpsSupport(ref status1);

          // Get and initialize the configuration
          // First see if we are supporting the mode we previously choose
          // Else choose a new mode if existing modes
          switch (Configuration.SelectedGpsMode)
          {
            case GPSMode.gpsModeOff:
              break;
            case GPSMode.gpsModeStandalone:
              break;
            case GPSMode.gpsModeAssistedLtoNetwork:

              if (!GpsSupport.lto)
              {
                Configuration.SelectedGpsMode = GPSMode.gpsModeStandalone;
              }

              break;
            case GPSMode.gpsModeAssistedSmartAlpha:

              if (!GpsSupport.supl)
              {
                Configuration.SelectedGpsMode = GPSMode.gpsModeStandalone;
              }

              break;
            default:
              Configuration.SelectedGpsMode = GPSMode.gpsModeStandalone;
              break;
          }

          // Initialize the configuration
          Configuration.Init(m_wmCore, m_dispatcher, this, SuplConfig);

          // Set the selected gps mode
          Configuration.IsSuplSelected = Configuration.SelectedGpsMode ==
            GPSMode.gpsModeAssistedSmartAlpha;

          Configuration.IsStandaloneSelected = Configuration.SelectedGpsMode ==
            GPSMode.gpsModeStandalone;

          // Get the State of the Gps
          GpsState gpsState = m_wmCore.GetGpsState(ref status1);

          // Is the Gps on or off?
          GpsStatus = gpsState.gpsStatus;

          // Set the gps mode
          GpsMode = gpsState.gpsMode;

          // Get the Com Port
          m_gpsCOMPort = m_wmCore.GetGPSPort(ref status1);
          // The field is written directly, so the derived port string has to be notified by hand.
          OnPropertyChanged("GPSCOMPort");

          // Set the AGPSStatus
          GpsAgpsStatus = gpsState.gpsAgpsStatus;

          // Set the GpsTempStatus
          GpsTempStatus = gpsState.gpsTemperature;

          // Set the Supl Config to GPU
          GpsSuplConfig gpsSuplConfig = m_wmCore.GetGpsSuplConfig(ref status1);
          SuplConfig.SetGpsSuplConfigStruct(gpsSuplConfig);

          // Set the selected gps mode,
          // the previously selected did not have the right SUPL config setting
          // as the SUPL config was disabled we want to use standalone mode
          if (!gpsSuplConfig.enableSupl &&
            Configuration.SelectedGpsMode == GPSMode.gpsModeAssistedSmartAlpha)
          {
            Configuration.SelectedGpsMode = GPSMode.gpsModeStandalone;
            Configuration.IsSuplSelected = false;
            Configuration.IsStandaloneSelected = true;

            Configuration.Execute("ApplyMode"); //Apply it to the core.
          }

          // The mode is still there after a reboot in WMCore
          // so we need to read it from
          IsSlpAddressAutoConfig = SuplConfig.IsSlpAddressAutoConfig;

          // The core keeps the GPS running across restarts of this manager. If it is idle or
          // locked, the NMEA stream is reopened to keep tracking.
          if (GpsStatus == GPSStatus.gpsStatusIdle ||
              GpsStatus == GPSStatus.gpsStatusLocked)
          {
            // The gps was previously turned on, we want to track it again
            StartListenToNMEAStream();
          }

          // The Gps should be on, set it
          if (Configuration.StartGpsAtStartup && !IsGpsStarted)
          {
            this.EnableDisableGPS();
          }
        }
      }
    }

    /// <summary>
    /// Event that indicates that computer has turned on again, after hibernation
    /// </summary>
    private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
       "GpsManager.OnPowerModeChanged",
       "OnPowerModeChanged Recived, Mode = {0}", e.Mode);

      // Only marks re-initialization. The flag is cleared at the end of
      // OnDeviceCommunicatingEvent.
      if (e.Mode == PowerModes.Resume)
      {
        IsInitializing = true;
      }
    }

    /// <summary>
    /// Initialize the Event functions needed by
    /// listening to them WMCore
    /// They are only initialized if we could communicate with the device
    /// </summary>
    private void initEvents()
    {
      // Nothing is registered while the core is unreachable. The heartbeat calls this again once
      // the core answers. The flag is set only after every callback is registered.
      if (m_isWMCoreCommunicating)
      {
        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
         "GpsManager.initEvents",
         "Initializing Events...");

        //Subscribe to the Device Inserted Event and call
        //the associated Method when fired
        m_wmCore.RegisterCallback(EventType.DeviceInserted,
          OnDeviceInsertedEvent);
        // Start the Event
        m_wmCore.StartNotify(EventType.DeviceInserted);

        //Subscribe to the Device Communicating Event and call
        //the associated Method when fired
        m_wmCore.RegisterCallback(EventType.DeviceCommunicating,
          OnDeviceCommunicatingEvent);
        // Start the Event
        m_wmCore.StartNotify(EventType.DeviceCommunicating);

        //Subscribe to the GPS Mode Changed Event and call
        //the associated Method when fired
        m_wmCore.RegisterCallback(EventType.GPSModeChanged,
          OnGPSModeChangedEvent);
        // Start the Event
        m_wmCore.StartNotify(EventType.GPSModeChanged);

        //Subscribe to the GPS Status Event and call
        //the associated Method when fired
        m_wmCore.RegisterCallback(EventType.GPSStatus,
          OnGPSStatusEvent);
        // Start the Event
        m_wmCore.StartNotify(EventType.GPSStatus);

        //Subscribe to the GPS Supl Notify and call
        //the associated Method when fired
        m_wmCore.RegisterCallback(EventType.GPSSuplNotify,
          OnGpsSuplNotify);
        // Start the Event
        m_wmCore.StartNotify(EventType.GPSSuplNotify);

        //Subscribe to the Gps State Changed Event and
        //call the associated Method when fired
        m_wmCore.RegisterCallback(EventType.GPSStateChanged,
          OnGpsStateChangedEvent);
        // Start the Event
        m_wmCore.StartNotify(EventType.GPSStateChanged);

        m_wmCore.RegisterCallback(EventType.CertificateUnknown,
          OnCertificateUnknown);
        // Start the Event
        m_wmCore.StartNotify(EventType.CertificateUnknown);

        m_wmCore.RegisterCallback(EventType.GpsSuplConfigUpdated,
          OnGpsSuplConfigUpdatedEvent);
        m_wmCore.StartNotify(EventType.GpsSuplConfigUpdated);

        m_wmCore.RegisterCallback(EventType.ProvisioningDocumentReceived,
          OnProvisioningDocumentRecivedEvent);
        m_wmCore.StartNotify(EventType.ProvisioningDocumentReceived);

        m_isEventsRegistred = true;
      }
    }
    #endregion initialization methods

    #region event methods

    /// <summary>
    /// Fired when the device is inserted
    /// Set the GPS ON and start to read data
    /// </summary>
    /// <param name="sender">Object who fired the event</param>
    /// <param name="e">Contains IsInserted</param>
    private void OnDeviceInsertedEvent(object sender,
      DeviceInsertedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnDeviceInsertedEvent",
        "OnDeviceInsertedEvent recived, IsInserted = {0}", e.IsInserted);

      if (!e.IsInserted)
      {
        // On removal, the stream is stopped and errors are ignored, because the port may already
        // be closed. The flag is forced false either way.
        if (IsListeningToNMEAStream)
        {
          try
          {
            // If the port was closed cause of a crash we willl end up here
            StopListenToNMEAStream();
          }
          catch { }
          IsListeningToNMEAStream = false;
        }

        m_isDeviceInserted = false;
      }
      else
      {
        m_isDeviceInserted = true;
        // Insertion starts a re-initialization. OnDeviceCommunicatingEvent clears the flag again.
        IsInitializing = true;
      }

      OnPropertyChanged("GPSFound");
    }

    /// <summary>
    /// Fired when the device is going to be or rebooted and again communicatable.
    /// First or MBB connectivity goes down (Power X put in MBB etc)
    /// MBBCore will send DeviceCommunicating with param:false. (We want to be able to see the GPU menu then)
    /// Secound when the connectivity was achived again MBBCore is sending
    /// DeviceCommunicating with param:true (We family checking if device is accepted by MBB Core)
    /// This come after dev insert, except when you go from MBB to GPU or opposit
    /// Then we dont come in OnDeviceInsertedEvent, We just end up here. (Communicating on)
    /// And cause we are opening and closing MBB Com, we will send connectivity flaps form Core
    /// Set the GPS ON and start to read data
    /// </summary>
    /// <param name="sender">Object who fired the event</param>
    /// <param name="e">Contains IsCommunicating</param>
    private void OnDeviceCommunicatingEvent(object sender,
      DeviceCommunicatingEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnDeviceCommunicatingEvent",
        "OnDeviceCommunicatingEvent recived, IsCommunicating = {0}",
        e.IsCommunicating);

      // The state is re-read whether IsCommunicating is true or false.
      initState();
      // initState may already have opened the stream. Closing it makes StartListenToNMEAStream
      // below open the port again instead of skipping as already listening.
      StopListenToNMEAStream();

      if (GpsStatus == GPSStatus.gpsStatusIdle ||
                GpsStatus == GPSStatus.gpsStatusLocked)
      {
        // The gps was previously turned on, we want to track it again
        StartListenToNMEAStream();
      }

      IsInitializing = false;
    }

    /// <summary>
    /// Fired when the Gps Mode has changed
    /// And set the new mode
    /// </summary>
    /// <param name="sender">Object who fired the event</param>
    /// <param name="e">Contains Mode</param>
    private void OnGPSModeChangedEvent(object sender,
      GPSModeChangedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnGPSModeChangedEvent",
        "OnGPSModeChangedEvent recived, Mode = {0}, FixInterval = {1}",
        e.Mode, e.FixInterval);

      GpsMode = e.Mode;
    }

    /// <summary>
    /// Fired when the GPS status has been changed
    /// set the new status
    /// Reset and/or start the locate time
    /// </summary>
    /// <param name="sender">Object who fired the event</param>
    /// <param name="e">Contains Status</param>
    private void OnGPSStatusEvent(object sender,
      GPSStatusEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnGPSStatusEvent",
        "OnGPSStatusEvent recived, Status = {0}", e.Status);

      GpsStatus = e.Status;

      // A fix or switching off cancels the no-fix countdown. Idle starts it. Turning on changes
      // neither.
      if (GpsStatus == GPSStatus.gpsStatusLocked ||
        GpsStatus == GPSStatus.gpsStatusOff)
      {
        StopPositionFixTimer();
      }

      if (GpsStatus == GPSStatus.gpsStatusIdle)
      {
        StartPositionFixTimer();
      }
    }

    /// <summary>
    /// Fired when a SUPL event occure
    /// Needs to bee handled by handler function
    /// </summary>
    /// <param name="sender">Object who fired the event</param>
    /// <param name="e">Contains NIMessage</param>
    private void OnGpsSuplNotify(object sender, GPSSuplNotifyEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnGpsSuplNotify",
        "OnGpsSuplNotify recived");

      string message = string.Empty;
      MessageBoxButton messageBoxButton = MessageBoxButton.OK;

      switch (e.MessageType)
      {
        case GPSSuplNIMessageType.eGpsSuplNIMessage_VerificationRequired:
        case GPSSuplNIMessageType.eGpsSuplNIMessage_VerificationRequiredPrivacyOverride:
          message = Message.AllowServiceToUseCurrentPosition;
          messageBoxButton = MessageBoxButton.YesNo;
          break;

        case GPSSuplNIMessageType.eGpsSuplNIMessage_NotifyOnly:
          message = Message.ServiceUsingCurrentPosition;
          messageBoxButton = MessageBoxButton.OK;
          break;
        case GPSSuplNIMessageType.eGpsSuplNIMessage_Reserved:
        default:
          break;
      }

      // Requester and client lines are appended only when the core supplied text for them.
      if (e.RequestorIdText.Length > 0)
      {
        message = message + "\n" + Message.Requester + e.RequestorIdText;
      }

      if (e.ClientNameText.Length > 0)
      {
        message = message + "\n" + Message.ClientName + e.ClientNameText;
      }

      // The footer tells the user what the core does with no answer: allow for plain verification,
      // deny for the privacy-override variant.
      switch (e.MessageType)
      {
        case GPSSuplNIMessageType.eGpsSuplNIMessage_VerificationRequired:
          message = message + "\n\n" + Message.VerificationAllowedOnNoAnswer;
          break;
        case GPSSuplNIMessageType.eGpsSuplNIMessage_VerificationRequiredPrivacyOverride:
          message = message + "\n\n" + Message.VerificationDeniedOnNoAnswer;
          break;
        case GPSSuplNIMessageType.eGpsSuplNIMessage_NotifyOnly:
        default:
          break;
      }

      // Reserved messages are not queued, but the GPS panel is still opened below.
      if (e.MessageType != GPSSuplNIMessageType.eGpsSuplNIMessage_Reserved)
      {
        NotificationEventHandler.AddNewEvent(new
          SuplEventObject()
        {
          Text = message,
          IsNotification = true,
          Reference = e.MessageID,
          IsYesNoMode = messageBoxButton == MessageBoxButton.YesNo,
          MessageType = e.MessageType,
        });

        // ShowNotify is an auto-property, so the change has to be raised by hand.
        ShowNotify = true;
        OnPropertyChanged("ShowNotify");
      }

      // Open the GPS Panel
      OnWMCoreEvent("OpenGUI");
    }

    /// <summary>
    /// Fired when the Gps State Changes
    /// This enkapsulates the GPS Status change event and GPS Mode change event
    /// We will only get this if it is supported in the set Mode
    /// Or any new state changes
    /// Or when in periodic mode and the module is turning off or on
    /// </summary>
    /// <param name="sender">Object who fired the event</param>
    /// <param name="e">Contains the GpsState</param>
    private void OnGpsStateChangedEvent(object sender,
      GPSStateChangedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnGpsStateChangedEvent",
        "OnGpsStateChangedEvent recived, Status = {0}, Mode = {1}, " +
        "FixInterval = {2}, AgpsStatus = {3}, GpsTemperatur = {4}",
        e.State.gpsStatus, e.State.gpsMode, e.State.fixInterval,
        e.State.gpsAgpsStatus, e.State.gpsTemperature);

      GpsStatus = e.State.gpsStatus;
      GpsMode = e.State.gpsMode;
      // While the SUPL-only workaround is active, the core's AGPS status is ignored. This keeps
      // the communication-failure text set in EnableDisableGPS showing.
      if (!m_isOnlySuplAndItIsNotConfiguredWorkAround)
      {
        GpsAgpsStatus = e.State.gpsAgpsStatus;
      }
      GpsTempStatus = e.State.gpsTemperature;

      // The stream follows the state: it is open while idle or locked, and closed in any other
      // status.
      if (GpsStatus == GPSStatus.gpsStatusIdle ||
          GpsStatus == GPSStatus.gpsStatusLocked)
      {
        StartListenToNMEAStream();
      }
      else
      {
        StopListenToNMEAStream();
      }

      // A state event that arrives before any insertion event triggers a full initialization here.
      if (!m_isDeviceInserted)
      {
        // It fired before Device inserted, do in init state
        initState();
      }
    }

    /// <summary>
    /// Fired when no fix has been obtained for 
    /// a specific amount of time or a message 
    /// has been sent by the core
    /// </summary>
    /// <param name="sender">The object who called the event</param>
    /// <param name="e">The event parameters</param>
    private void OnNoFixTimerElapsed(object sender, ElapsedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnNoFixTimerElapsed",
        "OnNoFixTimerElapsed recived, IsFixTimerRunning = {0}, GpsStatus = {1}",
        m_isFixTimerStarted, GpsStatus);

      // The flag filters out an elapse that arrives after the timer was stopped. Stopping before
      // the modal dialog means only one no-fix dialog is open at a time.
      if (m_isFixTimerStarted)
      {
        // To avoid race condition
        StopPositionFixTimer();

        // Still no fix
        // Let the user decide what to do
        if (GpsStatus == GPSStatus.gpsStatusIdle)
        {
          MessageBoxResult messageBoxResult = MessageBox.Show(
            Message.NoFixMessage,
            Message.NoFixMessageTitle,
            MessageBoxButtons.YesNo,
            MessageBoxImage.Question,
            MessageBoxIcon.GPS,
            400,
            180);
          // Yes starts a fresh 5-minute countdown. No toggles the GPS, so only if it is still on
          // it is switched off.
          if (messageBoxResult == MessageBoxResult.Yes)
          {
            StartPositionFixTimer();
          }
          else if (IsGpsStarted)
          {
            // Turn off the GPS
            EnableDisableGPS();
          }
        }
      }
    }

    /// <summary>
    /// Timer function that ping the WMCore
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">Timer Arguments</param>
    private void OnPingWMCoreTimerElapsed(object sender, ElapsedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.OnPingWMCoreTimerElapsed",
          "Heartbeat to Core");

      // System.Timers.Timer raises Elapsed on a pool thread, so the whole heartbeat is posted to
      // the dispatcher of the thread that built the manager. State flags and PropertyChanged are
      // then only touched there, at Background priority.
      m_dispatcher.BeginInvoke(
          DispatcherPriority.Background,
          new ThreadStart(() =>
          {
            int status = 0;
            m_wmCore.GetDiagnosis(ref status);
            // Status 1101 counts as a reachable core, the same as 0. Only 0 leads on to re-reading
            // the GPS support below.
            if (status == 0 || // No Error
              status == 1101) //Module is removed.
            {
              // This is the first good reply after a lost connection. Callbacks are registered
              // only if initEvents never succeeded, since the flag is never cleared once set.
              // initState then re-reads device, mode, status, port and SUPL config.
              if (!m_isWMCoreCommunicating) // We got connection again..
              {
                m_isWMCoreCommunicating = true;
                OnPropertyChanged("GPSFound");

                // We need to re-register the events.
                if (!m_isEventsRegistred)
                {
                  initEvents();
                }
                // Init the connection
                initState();
              }
              else if(!m_isDeviceResponding)
              {
                //Ok we got contact again, notify GPSFound and we should be fine.
                m_isDeviceResponding = true;
                OnPropertyChanged("GPSFound");
              }
              else
              {
                // We might have detected a new feature. So we won't reinit all our stuff.
                if (status == 0 &&
                  !m_gpsSupport.standAlone) //Only check for support feature if we havent discovered Standalone before.
                {
                  GpsSupport supp = m_wmCore.GetGpsSupport(ref status);
                  if (supp.standAlone ||
                    supp.lto ||
                    supp.supl)
                  {   
                    int status2 = 0;
                    GpsState gpsState = m_wmCore.GetGpsState(ref status2);

                    // Status and mode are assigned before GpsSupport, so the UI has the current
                    // state when the support notifications trigger a re-read of the dependent
                    // properties.
                    GpsStatus = gpsState.gpsStatus;                 
                    GpsMode = gpsState.gpsMode;
                    GpsSupport = supp;
                  }
                }

                // We got contact again, tell the UI
                OnPropertyChanged("GPSFound");
                // This returns polling to the normal 15 s after the 2 s rate used while the core
                // was unreachable.
                m_pingWMCoreTimer.Interval = 15000; //15 sec
                return;
              }
            }
            else if (status == 1003 || //No connection
              status == 1005) // Crash on DBUS.
            {
              // On the first failed heartbeat, the NMEA port is closed, GPSFound is dropped and
              // the session is closed. Polling then switches to every 2 s so that reconnection is
              // noticed quickly.
              if (m_isWMCoreCommunicating)
              {
                // The port may already be gone, so errors from closing it are ignored and the flag
                // is forced false anyway.
                if (IsListeningToNMEAStream)
                {
                  try
                  {
                    // If the port was closed cause of a crash we will end up here
                    StopListenToNMEAStream();
                  }
                  catch { }
                  IsListeningToNMEAStream = false;
                }

                m_isWMCoreCommunicating = false;
                OnPropertyChanged("GPSFound");
                // Close the dBus connection
                m_wmCore.Close();

                m_pingWMCoreTimer.Interval = 2000; //2 sec
                return;
              }
              else
              {
                // Lost connection again, Close the session and open it again
                // Do not DeInit as we dont what to reset the GPS
                // All settings is only set in WinMoCore and survives
                m_wmCore.Close();
                m_wmCore.Open();
              }
            }
            else if (status == 1006) // Device not responding
            {
              // This only clears the responding flag. The next heartbeat with status 0 restores it
              // through the branch above.
              m_isDeviceResponding = false;
              OnPropertyChanged("GPSFound");
              m_pingWMCoreTimer.Interval = 15000;
            }
          }));
    }

    private void OnCertificateUnknown(object sender, CertificateUnknownEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnCertificateUnknown",
        "OnCertificateUnknown recived");

      // Only SUPL certificate requests are queued for an answer. The panel events below are raised
      // for every app id.
      if (e.AppId == CertificateUnknownAppIdType.AppId_SUPL)
      {
        string message = Message.SuplServerNotCertified;

        MessageBoxButton messageBoxButton = MessageBoxButton.YesNo;

        CertificatEventHandler.AddNewEvent(new
          SuplEventObject()
        {
          Text = message,
          IsNotification = false,
          Reference = e.MessageID,
          IsYesNoMode = messageBoxButton == MessageBoxButton.YesNo
        });

        ShowNotify = true;
        OnPropertyChanged("ShowNotify");
      }

      // Close the GPS Panel
      OnWMCoreEvent("OnCertificateUnknown");

      // Open the GPS Panel
      OnWMCoreEvent("OpenGUI");
    }

    /// <summary>
    /// Fired when Gps Supl Config has been updated.
    /// </summary>
    /// <param name="sender">The object who called the event</param>
    /// <param name="e">The event parameters</param>
    private void OnGpsSuplConfigUpdatedEvent(object sender, GpsSuplConfigUpdatedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnGpsSuplConfigUpdatedEvent",
        "OnGpsSuplConfigUpdatedEvent recived, ProfileStatus = {0}",
        e.ProfileStatus);

      SuplConfig.SetGpsSuplConfigStruct(e.SuplConfig);

      // The open edit session is ended and reopened around the values just received from the core.
      if (SuplConfig.IsEditing)
      {
        SuplConfig.EndEdit();
        SuplConfig.BeginEdit();
      }
    }

    private void OnProvisioningDocumentRecivedEvent(object sender,
      ProvisioningDocumentRecivedEventArgs e)
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.OnProvisioningDocumentRecivedEvent",
        "OnProvisioningDocumentRecivedEvent recived");

      string pinNumber = string.Empty;
      bool accept = false;
      if (e.IsPinRequested)
      {
        // Ask user for PIN
        pinNumber = MessageBox.ShowPinRequest(
          Message.ProvisioningMessage,
          Message.ProvisioningMessageTitle);

        // An empty PIN, for example from cancelling the prompt, counts as rejecting the document.
        accept = pinNumber != string.Empty;
      }
      else
      {
        MessageBoxResult messageBoxResult = MessageBox.Show(
                        Message.ProvisioningMessage,
                        Message.ProvisioningMessageTitle,
                        MessageBoxButtons.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxIcon.GPS);
        accept = messageBoxResult == MessageBoxResult.Yes;
      }

      m_wmCore.VerifyProvisioningDocument(e.MessageID, accept, pinNumber);
    }
    #endregion event methods

    #region GPS functions
    /// <summary>
    /// Turn on or off the Gps Module in WMCore
    /// </summary>
    public void EnableDisableGPS()
    {
      int status;
      // Every status other than off counts as started. A call while the GPS is still turning on
      // therefore switches it off.
      if (!IsGpsStarted)
      {
        // Without LTO, with SUPL selected but SUPL disabled, the workaround flag is set. The
        // fallback text then shows a SUPL communication failure, and later AGPS status updates are
        // ignored.
        if (!IsLtoSupported &&
          Configuration.SelectedGpsMode == GPSMode.gpsModeAssistedSmartAlpha &&
          !SuplConfig.EnableSupl)
        {
          Configuration.IsStandaloneSelected = true;
          m_isOnlySuplAndItIsNotConfiguredWorkAround = true;
          GpsAgpsStatus = GPSAgpsStatus.agpsSuplCommunicationFailure;
        }
        else
        {
          m_isOnlySuplAndItIsNotConfiguredWorkAround = false;
        }

        // Turn the GPS on
        status = m_wmCore.EnableGPS(
                      Configuration.SelectedGpsMode,
                      Configuration.GpsFixInterval);

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.EnableDisableGPS",
          "GPS Started, Mode = {0}, FixInterval = {1}, Error = {2}",
          Configuration.SelectedGpsMode, Configuration.GpsFixInterval,
          (Errors)status);
      }
      else
      {
        //Turn the GPS off
        status = m_wmCore.DisableGPS();
        // Switching off discards any pending configuration edits.
        Configuration.RejectAllChanges();
        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.EnableDisableGPS",
          "GPS Stoped, Error = {0}",
          (Errors)status);
      }
    }

    /// <summary>
    /// Enters the suplconfig edit-mode.
    /// </summary>
    public void EditSuplConfig()
    {
      SuplConfig.BeginEdit();
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.EditSuplConfig",
        "Start edit supl config");
    }

    /// <summary>
    /// Cancels the supl config edit and rollbacks any changes.
    /// </summary>
    public void CancelSuplEdit()
    {
      SuplConfig.CancelEdit();
      // After a rollback, auto SLP configuration is assumed exactly when the restored SLP address
      // is empty.
      IsSlpAddressAutoConfig = SuplConfig.SLPAddress == string.Empty;

      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
        "GpsManager.CancelSuplEdit",
        "Cancel and Rollback, edit supl config");
    }

    /// <summary>
    /// Save the Supl Config
    /// </summary>
    /// <returns>True if ok otherwise false</returns>
    public bool SaveSuplConfig()
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.SaveSuplConfig",
          "Save Supl Config");

      // The manager flag is copied from SuplConfig first. Its setter pushes back to SuplConfig
      // only when the value changes.
      IsSlpAddressAutoConfig = SuplConfig.IsSlpAddressAutoConfig;
      if (SuplConfig.EnableSupl)
      {
        // Fields are checked only for enabled SUPL without auto-config. An auto SLP address is
        // stored as empty. A manual address and an APN are both required.
        if (!SuplConfig.IsAutoConfig)
        {
          if (IsSlpAddressAutoConfig)
          {
            SuplConfig.SLPAddress = string.Empty;
          }
          if (SuplConfig.SLPAddress == string.Empty &&
              !IsSlpAddressAutoConfig)
          {
            MessageBox.Show(
              GpsMessage.Instance().MandatoryAttributeMissing + " " +
              GpsMessage.Instance().SLPAddress,
              GpsMessage.Instance().Error,
              MessageBoxButtons.OK,
              MessageBoxImage.Error,
              MessageBoxIcon.GPS);

            // Returning false skips EndEdit, so the edit session stays open for correction.
            return false;
          }
          if (SuplConfig.APN == string.Empty)
          {
            MessageBox.Show(
              GpsMessage.Instance().MandatoryAttributeMissing + " " +
              GpsMessage.Instance().AccessPointName,
              GpsMessage.Instance().Error,
              MessageBoxButtons.OK,
              MessageBoxImage.Error,
              MessageBoxIcon.GPS);

            return false;
          }
        }

        int status = m_wmCore.SetGpsSuplConfig(SuplConfig.GetGpsSuplConfigStruct());
        if (status != 0)
        {
          MessageBox.Show(
            Message.ErrorSavingGpsSuplConfig + " " + ((Errors)status).ToString(),
            Message.Error,
            MessageBoxButtons.OK,
            MessageBoxImage.Error,
            MessageBoxIcon.GPS);

          return false;
        }
      }
      else
      {
        // A disabled configuration is still sent to the core, without field checks.
        int status = m_wmCore.SetGpsSuplConfig(SuplConfig.GetGpsSuplConfigStruct());
        if (status != 0)
        {
          MessageBox.Show(
            Message.ErrorSavingGpsSuplConfig + " " + ((Errors)status).ToString(),
            Message.Error,
            MessageBoxButtons.OK,
            MessageBoxImage.Error,
            MessageBoxIcon.GPS);

          return false;
        }
      }

      // The edit is committed only after the core accepted the configuration.
      SuplConfig.EndEdit();

      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
       "GpsManager.SaveSuplConfig",
         "Current SUPL settings: " +
          "AllowNetworkInitiatedSupl= " + SuplConfig.AllowNetworkInitiatedSupl +
          ", IsSlpAddressAutoConfig= " + SuplConfig.IsAutoConfig +
          ", IsSlpAddressAutoConfig= " + SuplConfig.IsSlpAddressAutoConfig +
          ", SLPAddress= " + SuplConfig.SLPAddress +
          ", APN= " + SuplConfig.APN +
          ", AuthNone= " + SuplConfig.AuthNone +
          ", AuthPAP= " + SuplConfig.AuthPAP +
          ", AuthCHAP= " + SuplConfig.AuthCHAP +
          ", AuthMsCHAP= " + SuplConfig.AuthMsCHAP +
          ", AuthMsCHAPv2= " + SuplConfig.AuthMsCHAPv2);

      return true;
    }

    public void HandleSuplEventResponse(
      MessageBoxResult messageBoxResult,
      SuplEventObject suplEventObject)
    {
      if (suplEventObject.IsNotification)
      {
        NotificationEventHandler.FinishCurrentEvent(messageBoxResult.ToString());
      }
      else
      {
        CertificatEventHandler.FinishCurrentEvent(messageBoxResult.ToString());
      }

      // The panel stays visible while either queue still has an event showing.
      ShowNotify = NotificationEventHandler.IsVisible ||
        CertificatEventHandler.IsVisible;

      OnPropertyChanged("ShowNotify");

      // Notify-only messages need no answer to the core. Certificate requests are always answered.
      if (suplEventObject.IsNotification)
      {
        if (suplEventObject.MessageType ==
          GPSSuplNIMessageType.eGpsSuplNIMessage_VerificationRequired ||
          suplEventObject.MessageType ==
          GPSSuplNIMessageType.eGpsSuplNIMessage_VerificationRequiredPrivacyOverride)
        {
          // Any result other than Yes is sent as a refusal.
          bool accepted = messageBoxResult == MessageBoxResult.Yes;
          m_wmCore.VerifySuplNotification(suplEventObject.Reference, accepted);
        }
      }
      else
      {
        bool accepted = messageBoxResult == MessageBoxResult.Yes;
        m_wmCore.VerifyUnknownCertificate(suplEventObject.Reference, accepted);
      }
    }
    /// <summary>
    /// Clears the NMEALogg
    /// </summary>
    public void ClearNMEALogg()
    {
      // Both the shown text and the full log are cleared. Only the full log is written by
      // SaveNMEALogg.
      NMEAReader.ViewNMEALogg = string.Empty;
      NMEAReader.CompleateNMEALogg = string.Empty;

      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
      "GpsManager.CancelSuplEdit",
      "Cancel and Rollback, edit supl config");
    }

    /// <summary>
    /// Save NMEALog to File
    /// </summary>
    public void SaveNMEALogg()
    {
      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
      "GpsManager.CancelSuplEdit",
      "Cancel and Rollback, edit supl config");

      System.Windows.Forms.SaveFileDialog saveDialog =
        new System.Windows.Forms.SaveFileDialog();

      saveDialog.Filter = Message.SaveNMEALogFilter;

      if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        try
        {
          // An empty file name writes nothing.
          if (saveDialog.FileName != "")
          {
            System.IO.FileStream fs = new System.IO.FileStream(saveDialog.FileName,
              System.IO.FileMode.Create, System.IO.FileAccess.Write);
            System.IO.StreamWriter writer = new System.IO.StreamWriter(fs);

            writer.Write(NMEAReader.CompleateNMEALogg);

            // The writer is disposed before its stream, which flushes the text. Any write error is
            // dropped without a message.
            writer.Dispose();
            fs.Dispose();
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// This method will help MBB Core to determ if there is an
    /// updated position in WMCore.
    /// </summary>
    private void StartPositionFixTimer()
    {
      // Serializes starts coming from status events and from StartListenToNMEAStream, so only one
      // countdown is created.
      lock (this)
      {
        // A countdown starts only when the customization enables the popup, none is already
        // running, and the GPS is idle.
        if (Customization.GPSShowNoFixTimerPopUp &&
          !m_isFixTimerStarted &&
          GpsStatus == GPSStatus.gpsStatusIdle)
        {
          m_isFixTimerStarted = true;

          if (m_noFixTimer != null)
          {
            m_noFixTimer.Dispose();
          }

          // 300 s × 1000 = 300000 ms, which is 5 minutes. AutoReset is false, so the timer fires
          // once.
          m_noFixTimer = new Timer(m_noFixCountDown * 1000);
          m_noFixTimer.AutoReset = false;
          m_noFixTimer.Elapsed += OnNoFixTimerElapsed;
          m_noFixTimer.Start();

          SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
            "GpsManager.StartPositionFixTimer",
            "Start PositionFixTimer");
        }
      }
    }

    /// <summary>
    /// This method will stop the up counter started with StartPositionFixTimer
    /// </summary>
    private void StopPositionFixTimer()
    {
      if (m_isFixTimerStarted)
      {
        m_noFixTimer.Close();
        m_noFixTimer.Stop();
        m_noFixTimer.Dispose();
        // The flag is cleared and the field set to null, so the next start creates a new timer.
        m_isFixTimerStarted = false;
        m_noFixTimer = null;

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.StopPositionFixTimer",
          "Stop PositionFixTimer");
      }
    }

    /// <summary>
    /// Starts listening to the NMEA stream, so that we are
    /// able to read Navigation Data
    /// </summary>
    /// <returns>True if the NMEA stream is being listened to,
    /// otherwise false</returns>
    private bool StartListenToNMEAStream()
    {
      // Only start if we are not already listening to the stream
      if (!IsListeningToNMEAStream)
      {
        // Set the port to be used
        m_nmeaReader.Port = GPSCOMPort;
        // The flag takes Open's result, so a failed open leaves it false and the next call tries
        // again.
        IsListeningToNMEAStream = m_nmeaReader.Open();

        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.StartListenToNMEAStream",
          "Start listen to NMEA stream, IsListening = {0}",
          IsListeningToNMEAStream);
      }
      else
      {
        SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.StartListenToNMEAStream",
          "Is Already listening to the NMEA Stream");
      }

      // The countdown is requested even when the stream was already open. StartPositionFixTimer
      // ignores the call if one is running.
      if (GpsStatus == GPSStatus.gpsStatusIdle)
      {
        StartPositionFixTimer();
      }

      return IsListeningToNMEAStream;
    }

    /// <summary>
    ///  Stops listening to the NMEA stream
    /// </summary>
    /// <returns>True if the NMEA Stream was close, otherwise false</returns>
    private bool StopListenToNMEAStream()
    {
      // Stop listening to the stream
      IsListeningToNMEAStream = !m_nmeaReader.Close();

      SoldafenDbg.Logg(Severity.Debug, Block.GPSManager,
          "GpsManager.StopListenToNMEAStream",
          "Stop listen to NMEA stream, IsListening = {0}",
          IsListeningToNMEAStream);

      return !IsListeningToNMEAStream;
    }
    #endregion GPS functions

    #endregion private methods
  }
}
