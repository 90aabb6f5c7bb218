/*
 * Serves as the view model and command target for a main window that hosts a connection screen, an
 * SMS screen, a GPS screen and settings. The constructor fetches the WM and SMS manager instances
 * and copies any title and update link from the registry into the customization objects. It then
 * subscribes to changes on the WM manager, its Connection and the SMS manager, and turns them into
 * signal bars, a carrier name and a new-message flag for the view to bind to. Execute maps string
 * command parameters onto the shown screen, window state, help, external links and shutdown.
 * Layout sizes are computed on each read from the window state and either a fixed normal width or
 * the maximized width given to SetMaxHeightAndWidth.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows;
using Calvalin.SOLDAFEN.Debug;
using logic = Logic;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.Win32;
using Logic.Common;
using Logic.Events;
using Logic.Enums;

namespace Logic
{
    public class SingleAppManager : SingleAppInterface, ICommand, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Base width for every normal-state size below; with 750, TopLeftCornerLogoWidth is 165
        /// and WormLogoWidth is 600.
        /// </summary>
        private double m_normalWidth = 750;
        /// <summary>
        /// Set only by SetMaxHeightAndWidth and read only for maximized-state sizes; it stays 0
        /// until that call.
        /// </summary>
        private double m_maxWidth;
        private double m_maxHeight;
        private int m_selectedWindow;
        private bool m_showWindow;
        private int m_selectedSettingsTab;
        private WindowState m_windowState;
        private string m_carrierName;
        private bool m_showHelp;

        public WMInterface WMManager { get; private set; }
        public SMSInterface SMSManager { get; private set; }

        #region Windows
        /// <summary>
        /// These values match the raw integers Execute assigns to SelectedWindow. 0 is the
        /// connection screen, 1 the SMS screen, 2 the GPS screen and 3 settings.
        /// </summary>
        public enum SelectedWindows { WirelessManager, SMSUtility, Settings = 3 }
        #endregion

        #region Properties

        public int SelectedWindow
        {
            get { return m_selectedWindow; }
            set
            {
                m_selectedWindow = value;
                OnPropertyChanged("SelectedWindow");
            }
        }

        public bool ShowWindow
        {
            get { return m_showWindow; }
            set
            {
                m_showWindow = value;
                OnPropertyChanged("ShowWindow");
            }
        }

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
        /// Depends only on the fixed normal width, so it returns 750 * 0.08 = 60 in every window
        /// state, even though the WindowState setter re-notifies it.
        /// </summary>
        public double TopLeftCornerLogoUtilityOpenWidth
        {
            get { return (m_normalWidth) * (0.08); }
        }

        public double BottomRightLogoUtilityOpenWidth
        {
            get { return (m_normalWidth) * (0.11); }
        }

        /// <summary>
        /// Maximized uses a smaller fraction of the maximized width: 1920 * 0.11 = 211.2. The
        /// normal state gives 750 * 0.22 = 165.
        /// </summary>
        public double TopLeftCornerLogoWidth
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return (m_maxWidth) * (0.11);
                }
                return (m_normalWidth) * 0.22;
            }

        }

        public double MiddleRightTriangleWidth
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return (m_maxWidth) * (0.16);
                }
                return (m_normalWidth) * 0.33;
            }
        }

        public double BottomTriangleWidth
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return (m_maxWidth) * (0.12);
                }
                return (m_normalWidth) * 0.24;

            }
        }

        public double BottomTriangleUtilityOpenWidth
        {
            get
            {
                return (m_normalWidth) * 0.17;
            }
        }

        /// <summary>
        /// Maximized subtracts a fixed 30 after scaling, so 1920 gives 211.2 - 30 = 181.2, and the
        /// result is -30 if SetMaxHeightAndWidth was never called. The normal state gives 750 *
        /// 0.16 = 120.
        /// </summary>
        public double TopLeftCornerBGSize
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return ((m_maxWidth) * 0.11) - 30;

                }
                return ((m_normalWidth * 0.16));

            }
        }

        /// <summary>
        /// Maximized at 1920 gives 1920 * 0.12 - 10 = 220.4; the normal state gives 750 * 0.2 =
        /// 150.
        /// </summary>
        public double BottomRightCornerBGSize
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return ((m_maxWidth) * (0.12)) - 10;

                }
                return (m_normalWidth * 0.2);

            }
        }

        public double WormLogoWidth
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return (m_maxWidth) * (0.4);
                }
                return m_normalWidth * 0.8;
            }
        }

        public double WCDMALogoWidth
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return (m_maxWidth) * (0.2);
                }
                return m_normalWidth * 0.4;
            }
        }

        /// <summary>
        /// Maximized halves the side margins from 30 to 15; the top and bottom stay 40 in both
        /// states.
        /// </summary>
        public Thickness MainBGMargins
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    return new Thickness(15, 40, 15, 40);
                }
                return new Thickness(30, 40, 30, 40);

            }
        }

        /// <summary>
        /// The int cast truncates the right margin to a whole number: 1366 * 0.35 = 478.1 becomes
        /// 478, and the normal state gives 750 * 0.5 = 375.
        /// </summary>
        public Thickness WCDMALogoPlacementMargin
        {
            get
            {
                if (m_windowState == WindowState.Maximized)
                {
                    int margin = (int)((m_maxWidth) * (0.35));
                    return new Thickness(0, -45, margin, 0);
                }
                else
                {
                    int margin = (int)(m_normalWidth * 0.5);
                    return new Thickness(0, -45, margin, 0);
                }
            }
        }

        /// <summary>
        /// None of the derived size properties store a value, so this setter must raise a change
        /// for each of them by name. A size property added later must also be named here, or
        /// bindings keep its old value.
        /// </summary>
        public WindowState WindowState
        {
            get { return m_windowState; }
            set
            {
                m_windowState = value;
                OnPropertyChanged("WindowState");
                OnPropertyChanged("IsMaximized");
                OnPropertyChanged("TopLeftCornerLogoWidth");
                OnPropertyChanged("MiddleRightTriangleWidth");
                OnPropertyChanged("BottomTriangleWidth");
                OnPropertyChanged("TopLeftCornerBGSize");
                OnPropertyChanged("BottomRightCornerBGSize");
                OnPropertyChanged("MainBGMargins");
                OnPropertyChanged("WormLogoWidth");
                OnPropertyChanged("WCDMALogoWidth");
                OnPropertyChanged("WCDMALogoPlacementMargin");
                OnPropertyChanged("TopLeftCornerLogoUtilityOpenWidth");
                OnPropertyChanged("BottomRightLogoUtilityOpenWidth");
                OnPropertyChanged("BottomTriangleUtilityOpenWidth");
            }
        }

        public string CarrierName
        {
            get
            { return m_carrierName; }

            set
            {
                m_carrierName = value;
                OnPropertyChanged("CarrierName");
            }
        }

        public bool ShowHelp
        {
            get { return m_showHelp; }
            set
            {
                m_showHelp = value;
                OnPropertyChanged("ShowHelp");
            }
        }

        /// <summary>
        /// Calls SACustomization.Instance() on every read instead of keeping the result.
        /// </summary>
        public logic.Customization.SACustomization Customization { get { return logic.Customization.SACustomization.Instance(); } }

        public string SupportWebLink { get { return "www.carrier-support.example"; } }

        public string ThreeGPortalWebLink { get { return "http://www.carrier-portal.example"; } }

        /// <summary>
        /// Goes through RegistryHandler on every read; nothing is cached.
        /// </summary>
        public string SupportPhoneNumber { get { return RegistryHandler.GetSupportPhone(); } }

        public string ServiceHotlineNumber { get { return "55501"; } }

        public string TopUpHotlineNumber { get { return "55502"; } }


        /// <summary>
        /// These auto-properties raise no notification themselves, so every assignment to NewSMS or
        /// SignalStrength in this class is followed by an explicit OnPropertyChanged call.
        /// </summary>
        public bool NewSMS { get; set; }
        public bool[] SignalStrength { get; set; }

        /// <summary>
        /// Lets SMSManager_PropertyChanged attach its SMSList handler only once, at the first
        /// SMSList change; later SMSList notifications are ignored.
        /// </summary>
        private bool hasInitSMSListPropertyChanged = false;

        public Dictionary<string, SupportedLanguages> Languages { get; set; }

        /// <summary>
        /// The getter reads the language from the WM manager only, while the setter pushes a
        /// changed value to both managers. Assigning the current language does nothing and raises
        /// no notification.
        /// </summary>
        public SupportedLanguages Language
        {
            get { return WMManager.Message.GetCurrentLanguage(); }
            set
            {
                if (value != this.Language)
                {
                    WMManager.Message.SetLanguage(value);
                    SMSManager.Message.SetLanguage(value);
                    OnPropertyChanged("Language");
                }
            }
        }
        #endregion

        #region Events

        public event WMCoreEventHandler WMCoreEvent;
        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot lead to a null invocation.
        /// </summary>
        protected void OnWMCoreEvent(string message)
        {
            WMCoreEventHandler handler = WMCoreEvent;
            if (handler != null)
            {
                handler(this, new WMCoreEventArgs(message));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The managers must be fetched first, because Languages and the registry values below all
        /// go through WMManager.Message and WMManager.Customization.
        /// </summary>
        public SingleAppManager()
        {
            WMManager = logic.WMManager.Instance();
            SMSManager = logic.SMSManager.Instance();
            Languages = WMManager.Message.GetSupportedLanguages();
            string updateLink = RegistryHandler.GetSupportUpdateLink();

            // An empty registry value leaves the existing customization text untouched. The title
            // below follows the same rule and is written to both the application and the WM
            // customization.
            if (!updateLink.Equals(string.Empty))
            {
                WMManager.Customization.AboutSupportText = updateLink;
                WMManager.Customization.RaisePropertyChanged("AboutSupportText");
            }

            string title = RegistryHandler.GetApplicationTitle();

            if (!title.Equals(string.Empty))
            {
                Customization.SAApplicationTitle = title;
                Customization.RaisePropertyChanged("SAApplicationTitle");
                WMManager.Customization.WMApplicationTitle = title;
                WMManager.Customization.RaisePropertyChanged("WMApplicationTitle");
            }

            // Builds the six signal bars: bar i is lit when i is at most RSSIBarIndex. An index of
            // 2 lights bars 0 to 2, a negative index lights none, and 5 or more lights all. The
            // same loop is repeated in the change handlers below.
            bool[] s = new bool[6];
            for (int i = 0; i < 6; i++)
            {
                s[i] = (i <= WMManager.Connection.RSSIBarIndex);
            }
            SignalStrength = s;
            OnPropertyChanged("SignalStrength");
            // From here on, bar and carrier updates arrive only through the three handlers below.
            WMManager.Connection.PropertyChanged += Connection_PropertyChanged;
            SMSManager.PropertyChanged += new PropertyChangedEventHandler(SMSManager_PropertyChanged);
            WMManager.PropertyChanged += new PropertyChangedEventHandler(WMManager_PropertyChanged);
        }

        /// <summary>
        /// Reacts only to ModuleState; every other WM manager property name is ignored.
        /// </summary>
        private void WMManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ModuleState"))
            {
                // Relies on the enum's numeric order: any state below Activating counts as
                // inactive, so the service is reset to NoService, every bar is cleared and the
                // carrier name is emptied. Activating and later states rebuild the bars from
                // RSSIBarIndex and show the current operator.
                if (WMManager.ModuleState < WMEnums.MMGRMessageContext.Activating)
                {
                    WMManager.Connection.Service = Calvalin.SOLDAFEN.ServiceType.NoService;
                    bool[] s = new bool[6];
                    for (int i = 0; i < 6; i++)
                    {
                        s[i] = false;
                    }
                    // A new array is assigned rather than the old one edited in place, so the
                    // notification carries a fresh reference.
                    SignalStrength = s;
                    OnPropertyChanged("SignalStrength");
                    CarrierName = string.Empty;
                }
                else
                {
                    bool[] s = new bool[6];
                    for (int i = 0; i < 6; i++)
                    {
                        s[i] = (i <= WMManager.Connection.RSSIBarIndex);
                    }
                    SignalStrength = s;
                    OnPropertyChanged("SignalStrength");
                    CarrierName = WMManager.Connection.Operator;
                }
            }
        }

        /// <summary>
        /// At the first SMSList change, seeds NewSMS from the current count. From then on it
        /// follows the list's own NbrOfNewSMS changes through SMSList_PropertyChanged.
        /// </summary>
        private void SMSManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SMSList") && !hasInitSMSListPropertyChanged)
            {
                NewSMS = (SMSManager.SMSList.NbrOfNewSMS > 0);
                OnPropertyChanged("NewSMS");
                SMSManager.SMSList.PropertyChanged += new PropertyChangedEventHandler(SMSList_PropertyChanged);
                this.hasInitSMSListPropertyChanged = true;
            }
        }

        /// <summary>
        /// NewSMS is true whenever at least one new message is counted: a count of 3 gives true and
        /// 0 gives false.
        /// </summary>
        private void SMSList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NbrOfNewSMS"))
            {
                NewSMS = (SMSManager.SMSList.NbrOfNewSMS > 0);
                OnPropertyChanged("NewSMS");
            }
        }

        /// <summary>
        /// Checks two independent names: RSSIBarIndex rebuilds the bars and Operator refreshes the
        /// carrier name. Both checks run on every event.
        /// </summary>
        void Connection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("RSSIBarIndex"))
            {
                bool[] s = new bool[6];
                for (int i = 0; i < 6; i++)
                {
                    s[i] = (i <= WMManager.Connection.RSSIBarIndex);
                }
                SignalStrength = s;
                OnPropertyChanged("SignalStrength");
            }
            if (e.PropertyName.Equals("Operator"))
            {
                CarrierName = WMManager.Connection.Operator;
            }
        }

        #endregion

        /// <summary>
        /// Raises no change notification, so sizes computed from the new width reach bindings only
        /// on the next WindowState change; call it before maximizing.
        /// </summary>
        public void SetMaxHeightAndWidth(double height, double width)
        {
            m_maxHeight = height;
            m_maxWidth = width;
        }

        #region ICommand Interface
        /// <summary>
        /// Every command is always enabled, and no shown code raises CanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        private void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        #region Execute

        /// <summary>
        /// parameter must not be null, because ToString is called on it. A string that matches no
        /// case does nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            string argument = parameter.ToString();
            switch (argument)
            {
                case "ShowWM":
                    ShowWindow = true;
                    SelectedWindow = (int)SelectedWindows.WirelessManager;
                    break;
                // The tab is set before SelectedWindow, so the SMS screen is already on the
                // messages tab when it is selected.
                case "ShowSMS":
                    ShowWindow = true;
                    // The message view and the phone book are both tabs of the SMS screen.
                    SMSManager.SelectedTab = (int)SMSGuiTabs.Messages;
                    SelectedWindow = (int)SelectedWindows.SMSUtility;
                    break;
                case "ShowGPS":
                    ShowWindow = true;
                    // The GPS screen is selected by the raw value 2, which has no member in
                    // SelectedWindows.
                    SelectedWindow = 2;
                    break;
                case "ShowPhoneBook":
                    ShowWindow = true;
                    SMSManager.SelectedTab = (int)SMSGuiTabs.PhoneBook;
                    SelectedWindow = (int)SelectedWindows.SMSUtility;
                    break;
                case "ShowSettings":
                    ShowWindow = true;
                    SelectedWindow = (int)SelectedWindows.Settings;
                    break;
                case "Help":
                    ShowHelp = true;
                    break;
                case "SoftwareUpdate":
                    // Any exception from starting the URL is logged and swallowed, so this command
                    // never throws to its caller; the two link cases below do the same.
                    try
                    {
                        Process.Start(ToUrl(WMManager.Customization.AboutSupportText));
                    }
                    catch (Exception ex)
                    {
                        Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.Error, Block.Logic_Threads,
                                "SingleAppManager.Execute.SoftwareUpdate", "Exception: " + ex.Message);
                    }
                    break;
                case "3GPortal":
                    try
                    {
                        Process.Start(ToUrl(ThreeGPortalWebLink));
                    }
                    catch (Exception ex)
                    {
                            Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.Error, Block.Logic_Threads,
                                "SingleAppManager.Execute.3GPortal", "Exception: " + ex.Message);
                    }
                    break;
                case "HelpTopic":
                    // Passes an empty string as the parameter to the WM manager's help command.
                    WMManager.HelpCommand.Execute("");
                    break;
                case "Exit":
                    // Only disposes the WM and SMS managers; this case neither closes the window
                    // nor raises WMCoreEvent.
                    Dispose();
                    break;
                case "GoBack":
                    // Hides the hosted screen but keeps SelectedWindow, and every Show command
                    // sets the screen again anyway.
                    ShowWindow = false;
                    break;
                case "MaxWindow":
                    // Any state other than Maximized, including Minimized, switches to Maximized.
                    if (WindowState == WindowState.Maximized)
                        WindowState = WindowState.Normal;
                    else
                        WindowState = WindowState.Maximized;
                    break;
                case "MinWindow":
                    // Leaves WindowState unchanged and only raises WMCoreEvent with
                    // "CloseMainWindow" for listeners to act on.
                    OnWMCoreEvent("CloseMainWindow");
                    break;
                case "SupportLinkClick":
                    try
                    {
                        Process.Start(ToUrl(SupportWebLink));
                    }
                    catch (Exception ex)
                    {
                        Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.Error, Block.Logic_Threads,
                                "SingleAppManager.Execute.SupportLinkClick", "Exception: " + ex.Message);
                    }
                    break;

            }
        }

        private string ToUrl(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                return url;
            }
            url = "http://" + url;
            return url;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Uses the same local-copy pattern as OnWMCoreEvent; every notifying setter and handler in
        /// this class routes through it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDisposable Interface
        /// <summary>
        /// Disposes the two managers fetched in the constructor; it is reached through the Exit
        /// command as well as through direct IDisposable callers.
        /// </summary>
        public void Dispose()
        {
            WMManager.Dispose();
            SMSManager.Dispose();
        }
        #endregion
    }
}
