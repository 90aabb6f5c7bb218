/*
 * Keeps the bindable state of one data connection for the UI: connection state, signal bar,
 * operator, service and registration. It also supplies the button and status texts derived from
 * that state in the current language. Setters store the value and raise change notifications for
 * it and for the derived texts or images that depend on it, so views read them again. The
 * constructor takes the message texts and subscribes to their language change. Initialize must
 * then supply the device, which creates NetworkSelection and Config and initializes Profiles.
 * Connect connects or disconnects through that device depending on the current state, and Config's
 * sleep-radio changes are re-raised as this object's own event.
 */
using System;
using System.Linq;
using System.Drawing;

using Calvalin.SOLDAFEN;
using Logic.Customization;
using Logic.Statistics;
using Logic.Lang;
using Logic.Events;
using System.Windows.Threading;

namespace Logic.Objects
{
    /// <summary>
    /// This class holds information abount a connection
    /// </summary>
    public class ConnectionObject : WMObject
    {
        #region private fields

        /// <summary>
        /// Image position for the signal and status picture; updateImageSource recomputes it from
        /// the connection state and RSSIBarIndex whenever either changes.
        /// </summary>
        private int m_imageIndex = 0;

        /// <summary>
        /// Device used by Connect; it is null until Initialize runs, so Connect must not be called
        /// before then.
        /// </summary>
        private IDevice m_wmCore;
        /// <summary>
        /// Source of every localized text this class returns; the constructor subscribes to its
        /// LanguageChanged event.
        /// </summary>
        private WMMessage m_message;
        /// <summary>
        /// Dispatcher of the thread that constructed this object, captured in the constructor.
        /// </summary>
        private Dispatcher m_dispatcher;

        /// <summary>
        /// This event fires making it posible for others to "subscribe" on this
        /// 
        /// Used when connectionstate in SleepRadioState
        /// </summary>
        public event SleepRadioStateChangedEventHandler SleepRadioStateChanged;

        /// <summary>
        /// Starts as DeviceIdle in the constructor; changes made through the ConnectionState setter
        /// raise the notifications.
        /// </summary>
        private ConnectionState m_connectionState;
        /// <summary>
        /// Created on the first read of Statistics and null until then.
        /// </summary>
        private ConnectionStatistics m_cashedStatistics;
        private bool m_buttonEnabled;
        private bool m_statusImageConnected;
        private String m_operator;
        private int m_rssiBarIndex;
        private ServiceType m_service;
        private RegistrationType m_registration;
        private bool m_isRoaming;

        #endregion

        #region private methodes

        /// <summary>
        /// This event fires when the method "OnSleepRadioStateChangedEvent" is activated. 
        /// 
        /// This method is activated from ConnectionConfiguration class (object in this class)
        /// </summary>
        /// <param name="isSleepRadioStateOn">True if Sleep radio state is on</param>
        private void OnSleepRadioStateChangedEvent(bool isSleepRadioStateOn)
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            SleepRadioStateChangedEventHandler sleepRadioStateChanged = SleepRadioStateChanged;
            if (sleepRadioStateChanged != null)
                sleepRadioStateChanged(isSleepRadioStateOn);
        }
        #endregion

        #region public properties

        /// <summary>
        /// Derived only from the connection state; the setter ignores its value, and the
        /// notification for this property comes from the ConnectionState setter.
        /// </summary>
        public bool Connected
        {
            get { return m_connectionState == ConnectionState.DeviceConnected; }
            set { }
        }

        public ConnectionState ConnectionState
        {
            get { return m_connectionState; }
            // There is no equality check, so every assignment, even of the same state, runs
            // updateImageSource and raises all five notifications.
            set
            {
                m_connectionState = value;
                // Entering DeviceConnected resets the history-file flag on the statistics,
                // creating them first if needed.
                if (m_connectionState == ConnectionState.DeviceConnected)
                    Statistics.HistoryFileUpdated = false;

                // Recomputes the image index because Connected may now differ; updateImageSource
                // raises RSSIBarSource and StatusIcon itself.
                updateImageSource();

                OnPropertyChanged("Connected");
                OnPropertyChanged("ButtonText");
                OnPropertyChanged("ButtonTooltipText");
                OnPropertyChanged("StatusText");
                OnPropertyChanged("StatusWindowStatusText");
            }
        }

        public ConnectionStatistics Statistics
        {
            get
            {
                // Lazy creation means callers never get null from this property.
                if (m_cashedStatistics == null)
                    m_cashedStatistics = new ConnectionStatistics();

                return m_cashedStatistics;
            }
        }

        public String ButtonText
        {
            get
            {
                // The connected state shows the disconnect text, reconnecting and attaching both
                // show Cancel, and every other state, including idle, shows the connect text.
                if (m_connectionState == ConnectionState.DeviceConnected)
                    return m_message.ConnectionButtonTextDisconnect;
                if (m_connectionState == ConnectionState.DeviceReconnecting)
                    return m_message.Cancel;
                if (m_connectionState == ConnectionState.DeviceAttaching)
                    return m_message.Cancel;

                return m_message.ConnectionButtonTextConnect;
            }
        }

        public String ButtonTooltipText
        {
            get
            {
                // Uses the same split of states as ButtonText, returning tooltip texts instead.
                if (m_connectionState == ConnectionState.DeviceConnected)
                    return m_message.ToolTipWMWindowDisconnectButton;
                if (m_connectionState == ConnectionState.DeviceReconnecting)
                    return m_message.ToolTipWMWindowCancelButton;
                if (m_connectionState == ConnectionState.DeviceAttaching)
                    return m_message.ToolTipWMWindowCancelButton;

                return m_message.ToolTipWMWindowConnectButton;
            }
        }

        public bool ButtonEnabled
        {
            get { return m_buttonEnabled; }
            set
            {
                // Raises a notification only on a real change, so Connect's repeated assignments
                // of true add no extra notifications.
                if (value != m_buttonEnabled)
                {
                    m_buttonEnabled = value;
                    OnPropertyChanged("ButtonEnabled");
                }
            }
        }

        public bool StatusImageConnected
        {
            get { return m_statusImageConnected; }
            set
            {
                if (value != m_statusImageConnected)
                {
                    m_statusImageConnected = value;
                    OnPropertyChanged("StatusImageConnected");
                }
            }
        }

        public String StatusText
        {
            get
            {
                // Reconnecting is shown as the acquiring-IP status; any state other than the three
                // named falls through to disconnected.
                if (m_connectionState == ConnectionState.DeviceConnected)
                    return m_message.ConnectionStatusConnected;
                if (m_connectionState == ConnectionState.DeviceReconnecting)
                    return m_message.ConnectionStatusAquiringIP;
                if (m_connectionState == ConnectionState.DeviceAttaching)
                    return m_message.ConnectionStatusConnecting;

                return m_message.ConnectionStatusDisconnected;
            }
        }

        public String StatusWindowStatusText
        {
            get
            {
                // Same mapping as StatusText; the ConnectionState setter and OnLanguageChanged
                // raise both together.
                if (m_connectionState == ConnectionState.DeviceConnected)
                    return m_message.ConnectionStatusConnected;
                if (m_connectionState == ConnectionState.DeviceReconnecting)
                    return m_message.ConnectionStatusAquiringIP;
                if (m_connectionState == ConnectionState.DeviceAttaching)
                    return m_message.ConnectionStatusConnecting;

                return m_message.ConnectionStatusDisconnected;
            }
        }

        public Icon StatusIcon
        {
            get
            {
                // Depends on Connected, so updateImageSource raises StatusIcon whenever the state
                // or the bar changes.
                if (Connected)
                    return WMCustomization.Instance().IconConnected;

                return WMCustomization.Instance().IconDisonnected;
            }
        }

        public String Operator
        {
            get { return m_operator; }
            set
            {
                if (value != m_operator)
                {
                    m_operator = value;
                    OnPropertyChanged("Operator");
                }
            }
        }

        public int RSSIBarIndex
        {
            get { return m_rssiBarIndex; }
            set
            {
                if (value != m_rssiBarIndex)
                {
                    m_rssiBarIndex = value;

                    // A new bar value changes the image index: bar 3 gives index 3 when
                    // disconnected and 9 when connected.
                    updateImageSource();

                    OnPropertyChanged("RSSIBarIndex");
                }
            }
        }

        public ServiceType Service
        {
            get { return m_service; }
            set
            {
                if (value != m_service)
                {
                    m_service = value;
                    // ServiceText is derived from the service, so it is raised as well.
                    OnPropertyChanged("ServiceText");
                    OnPropertyChanged("Service");
                }
            }
        }

        public RegistrationType Registration
        {
            get { return m_registration; }
            set
            {
                if (value != m_registration)
                {
                    m_registration = value;
                    // RegistrationText is derived from the registration, so it is raised as well.
                    OnPropertyChanged("RegistrationText");
                    OnPropertyChanged("Registration");
                }
            }
        }

        public bool IsRoaming
        {
            get { return m_isRoaming; }
            set
            {
                if (value != m_isRoaming)
                {
                    m_isRoaming = value;
                    OnPropertyChanged("IsRoaming");
                    // ShowOperatorLogo depends on IsRoaming, so it is raised with it.
                    OnPropertyChanged("ShowOperatorLogo");
                }
            }
        }

        public bool ShowOperatorLogo
        {
            get
            {
                // The logo is always shown at home; when roaming, the customization setting
                // decides.
                if (IsRoaming == false)
                    return true;
                return WMCustomization.Instance().ShowOperatorLogoInRoaming;
            }
        }

        public String ServiceText
        {
            get
            {
                // Every case below, including default, overwrites this starting value.
                String returnString = m_message.Unknown;
                // With this setting on, each service type gets its own localized name; with it
                // off, the types collapse into generations.
                if (WMCustomization.Instance().WMDisplayHSPAnot3G)
                {
                    switch (m_service)
                    {
                        case ServiceType.DeviceServiceEdge:
                            returnString = m_message.ServiceEdgeText;
                            break;
                        case ServiceType.DeviceServiceGprs:
                            returnString = m_message.ServiceGprsText;
                            break;
                        case ServiceType.DeviceServiceHspa:
                            returnString = m_message.ServiceHspaText;
                            break;
                        case ServiceType.DeviceServiceNone:
                            returnString = m_message.ServiceNoneText;
                            break;
                        case ServiceType.DeviceServiceThreeG:
                            returnString = m_message.ServiceThreeGText;
                            break;
                        case ServiceType.DeviceServiceUmts:
                            // The UMTS text is chosen from two localized variants by a second
                            // customization setting.
                            if (WMCustomization.Instance().WMDisplay3GWithUMTS)
                                returnString = m_message.Service3GUmtsText;
                            else
                                returnString = m_message.ServiceUmtsText;
                            break;
                        case ServiceType.DeviceServiceUnknown:
                            // An unknown or unlisted service shows an empty string rather than a
                            // text.
                            returnString = "";
                            break;
                        default:
                            returnString = "";
                            break;
                    }
                    
                }
                else
                {
                    // EDGE and GPRS show "2G"; HSPA, ThreeG and UMTS show "3G"; none, unknown and
                    // any other value show an empty string.
                    switch (m_service)
                    {
                        case ServiceType.DeviceServiceEdge:
                            returnString = "2G";
                            break;
                        case ServiceType.DeviceServiceGprs:
                            returnString = "2G";
                            break;
                        case ServiceType.DeviceServiceHspa:
                            returnString = "3G";
                            break;
                        case ServiceType.DeviceServiceNone:
                            returnString = "";
                            break;
                        case ServiceType.DeviceServiceThreeG:
                            returnString = "3G";
                            break;
                        case ServiceType.DeviceServiceUmts:
                            returnString = "3G";
                            break;
                        case ServiceType.DeviceServiceUnknown:
                            returnString = "";
                            break;
                        default:
                            returnString = "";
                            break;
                    }
                }
                return returnString;
            }
        }

        public String RegistrationText
        {
            get
            {
                string ret = String.Empty;
                // A value not listed here leaves the empty string.
                switch (m_registration)
                {
                    case RegistrationType.DeviceRegisterNone:
                        ret = m_message.RegistrationTypeNone;
                        break;
                    case RegistrationType.DeviceRegisterHome:
                        ret = m_message.RegistrationTypeHome;
                        break;
                    case RegistrationType.DeviceRegisterSearching:
                        ret = m_message.RegistrationTypeSearching;
                        break;
                    case RegistrationType.DeviceRegisterDenied:
                        ret = m_message.RegistrationTypeDenied;
                        break;
                    case RegistrationType.DeviceRegisterUnknown:
                        ret = m_message.RegistrationTypeUnknown;
                        break;
                    case RegistrationType.DeviceRegisterRoaming:
                        ret = m_message.RegistrationTypeRoaming;
                        break;
                }
                return ret;
            }
        }

        /// <summary>
        /// Created from the device in Initialize; null before then.
        /// </summary>
        public NetworkSelection NetworkSelection { get; set; }

        public ProfilesObject Profiles { get; set; }

        /// <summary>
        /// Created in Initialize; its sleep-radio event is forwarded through this object's
        /// SleepRadioStateChanged.
        /// </summary>
        public ConnectionConfiguration Config { get; set; }

        #endregion

        #region constructor

        public ConnectionObject(WMMessage p_message)
            : base()
        {
            m_message = p_message;
            // Text properties are raised again on every language change, so bound views pick up
            // the new wording.
            m_message.LanguageChanged += new LanguageChangedEventHandler(OnLanguageChanged);
            m_connectionState = ConnectionState.DeviceIdle;
            // Goes through the setter, so a notification is raised as the field changes from false
            // to true.
            ButtonEnabled = true;

            // Created here, before Initialize, because Initialize calls Profiles.Initialize on
            // this instance.
            Profiles = new ProfilesObject();
            m_dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region public methodes

        /// <summary>
        /// Must run before Connect or Dispose, which use the device and the Config set here.
        /// </summary>
        public void Initialize(IDevice p_wmCore)
        {
            m_wmCore = p_wmCore;

            NetworkSelection = new NetworkSelection(p_wmCore);
            // These properties are replaced rather than changed, so a notification is raised for
            // each new instance.
            OnPropertyChanged("NetworkSelection");


            Profiles.Initialize(m_wmCore);

            Config = new ConnectionConfiguration(m_message, p_wmCore);
            OnPropertyChanged("Config");

            // Subscribes only after Config is assigned; the handler forwards to
            // OnSleepRadioStateChangedEvent.
            Config.SleepRadioStateChanged += new SleepRadioStateChangedEventHandler(Config_SleepRadioStateChanged);
        }

        
        /// <summary>
        /// Clean up this object, mostly usead for clean exit of application
        /// </summary>
        public void Dispose()
        {
            // Config is set only by Initialize, so Dispose expects Initialize to have run.
            Config.Dispose();
        }

        /// <summary>
        /// Raises each property whose text comes from m_message; Operator and the images are not
        /// language texts, so they are not raised.
        /// </summary>
        private void OnLanguageChanged()
        {
            OnPropertyChanged("ButtonText");
            OnPropertyChanged("ButtonTooltipText");
            OnPropertyChanged("StatusText");
            OnPropertyChanged("StatusWindowStatusText");
            
            OnPropertyChanged("RegistrationText");
            OnPropertyChanged("ServiceText");
        }

        public void Connect()
        {
            // The button stays disabled for the whole call, so it cannot be pressed again while
            // the device call or a dialog is running.
            ButtonEnabled = false;

            int returnValue;
            // Idle starts a connection; every other state, including connected, reconnecting and
            // attaching, is handled by disconnecting.
            switch (ConnectionState)
            {
                case ConnectionState.DeviceIdle:
                    bool roamingAgreed = false;
                    // The roaming prompt is shown only while roaming; declining it skips the
                    // connect attempt and falls through to the final re-enable.
                    if (IsRoaming)
                        roamingAgreed = RoamingAgreed();

                    if (!IsRoaming || roamingAgreed)
                    {
                        returnValue = m_wmCore.Connect(Calvalin.SOLDAFEN.ConnectionType.DeviceConnectionNormal);
                        switch (returnValue)
                        {
                            // The device results 0 and 1502 are treated as success; any other
                            // result re-enables the button and shows the connect error.
                            case 0:
                            case 1502:
                                break;
                            default:
                                ButtonEnabled = true;
                                Controls.MessageBox.Show(m_message.ConnectionConnectWMCoreError, m_message.Error, Controls.MessageBoxButtons.OK, Controls.MessageBoxImage.Error, Controls.MessageBoxIcon.WM);
                                break;
                        }
                    }
                    break;
                default:
                    returnValue = m_wmCore.Disconnect();
                    switch (returnValue)
                    {
                        // On 0 or 1808 the method returns with ButtonEnabled still false; any
                        // other result re-enables the button and shows the disconnect error.
                        case 0:
                        case 1808:
                            return;
                        default:
                            ButtonEnabled = true;
                            Controls.MessageBox.Show(m_message.ConnectionDisconnectWMCoreError, m_message.Error, Controls.MessageBoxButtons.OK, Controls.MessageBoxImage.Error, Controls.MessageBoxIcon.WM);
                            return;
                    }
            }

            // Reached after every idle-state path, whether it succeeded, failed or was declined,
            // so the button is enabled again.
            ButtonEnabled = true;
        }

        public bool RoamingAgreed()
        {
            // When customization turns the roaming prompt off, roaming counts as agreed and no
            // dialog is shown.
            if (WMCustomization.Instance().WMShowRoamingAgreed == false)
                return true;

            var result_roaming = Logic.Controls.MessageBox.Show(m_message.WMRoamingMessage,
                                                        m_message.WMRoamingMessageTitle,
                                                        Controls.MessageBoxButtons.YesNo,
                                                        Controls.MessageBoxImage.Question,
                                                        Controls.MessageBoxIcon.WM,
                                                        400,200,true,Logic.Controls.MessageBoxName.ConnectWhileRoaming);

            // Only an explicit Yes counts as agreement; any other result refuses.
            return result_roaming == Controls.MessageBoxResult.Yes ? true : false;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Sends the OnPropertyChange event for a specific property
        /// </summary>
        /// <param name="name">The name of the property</param>
        public void RaisePropertyChanged(String name)
        {
            // Lets code outside the class raise a change for a property it names.
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Makes the Status and RSSI images correct based on connectionstate and RSSI value. 
        /// </summary>
        private void updateImageSource()
        {
            // Connected images come after the disconnected ones: bar 2 gives index 2 when
            // disconnected and 8 when connected.
            if (Connected == true)
            {
                m_imageIndex = 6 + m_rssiBarIndex;
            }
            else
            {
                m_imageIndex = m_rssiBarIndex;
            }

            OnPropertyChanged("RSSIBarSource");
            OnPropertyChanged("StatusIcon");
        }

        #endregion

        /// <summary>
        /// Forwards Config's sleep-radio changes to this object's own subscribers.
        /// </summary>
        private void Config_SleepRadioStateChanged(bool isSleepRadioStateOn)
        {
            OnSleepRadioStateChangedEvent(isSleepRadioStateOn);
        }
    }
}
