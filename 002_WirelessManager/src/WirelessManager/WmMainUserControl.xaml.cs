/*
 * Main wireless manager view: it picks which child control fills its content area from the
 * manager's module state, and it sets the SIM status image and icon to match. The constructor
 * creates the connect, SIM login and info controls once and then swaps them in and out. It
 * subscribes to the manager's PropertyChanged and also calls setModuleState directly, so the first
 * view is right before any change arrives. ModuleState changes are sent to the dispatcher captured
 * at construction. Button handlers open utilities, reset statistics, show modal about or usage
 * windows, open the support link and dispose the manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Logic;
using Logic.Common;
using Logic.Customization;
using Logic.Enums;

using WMClient;
using WMClient.UserControls;

using WirelessManager.UserControls;

using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;

using System.Diagnostics;


namespace WirelessManager
{
    /// <summary>
    /// Interaction logic for WmMainUserControl.xaml
    /// </summary>
    public partial class WmMainUserControl : UserControl
    {
        /// <summary>
        /// Parameterless delegate type, used only to pass setModuleState to Dispatcher.Invoke.
        /// </summary>
        private delegate void myDelegate();

        private WMInterface m_wmManager;
        /// <summary>
        /// The three content views are created once in the constructor and reused, so each keeps
        /// its own state across module state changes.
        /// </summary>
        private UserControl m_connectUserControl;
        private UserControl m_simLoginUserControl;
        private UserControl m_infoControl;

        private myDelegate showDelegate;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; module state refreshes are marshalled
        /// onto it because they touch controls owned by that thread.
        /// </summary>
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Guards aboutButton_Click so a second About window is not opened while one is showing.
        /// </summary>
        private bool mIsShowingAboutWindow;

        public WmMainUserControl(WMInterface p_wmManager)
        {
            this.InitializeComponent();

            m_wmManager = p_wmManager;
            DataContext = m_wmManager;

            m_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            m_connectUserControl = new ConnectUserControl(m_wmManager);
            m_simLoginUserControl = new SimLoginControl(m_wmManager);
            m_infoControl = new InfoControl(m_wmManager);
            // The settings tab is filled once here and is not switched by setModuleState.
            SettingsTabContent.Content = new BasicSettingsControlControl(m_wmManager);

            showDelegate = new myDelegate(setModuleState);
            // Subscribing before the direct call below means that a state change between the two
            // still triggers a refresh.
            m_wmManager.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(p_wmManager_PropertyChanged);
            setModuleState();
            // The view starts on the connection tab.
            m_wmManager.SelectedGUITab = (int)WMGuiTabs.Connection;

            CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
        }

        private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_wmManager.HelpCommand.Execute("WirelessManager");
        }

        private void p_wmManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only ModuleState changes refresh the view; notifications for all other
                // properties are ignored here.
                if (e.PropertyName.Equals("ModuleState"))
                {
                    // Invoke waits until setModuleState has run on the captured dispatcher at
                    // Background priority, so the content and SIM visuals are changed on the
                    // owning thread.
                    m_dispatcher.Invoke(DispatcherPriority.Background, showDelegate);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the refresh is logged with the property name instead of being
                // passed back to the code that raised PropertyChanged.
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_GUI, "WmMainUserControl.p_wmManager_PropertyChanged", "PropertyChanged exception. Property Name: {0}. ", e.PropertyName);
            }
        }

        /// <summary>
        /// Maps the module state to a content view and to SIM status visuals. Every handled state
        /// except WM_OK and SIM_LOCK_LOGIN shows the info control.
        /// </summary>
        private void setModuleState()
        {
            // Clearing first means that a state with no matching case leaves the area empty
            // instead of keeping the previous view.
            theContent.Content = null;
            switch (m_wmManager.ModuleState)
            {
                case ModuleState.INIT:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageInit;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconInit;
                    break;

                case ModuleState.MODULE_NOT_FOUND:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageModuleNotFound;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconModuleNotFound;
                    break;

                case ModuleState.MODULE_NOT_STARTED:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageModuleNotResponding;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconModuleNotResponding;
                    break;

                case ModuleState.WM_WARNINGS:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageWarning;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconWarning;
                    break;

                case ModuleState.WM_DISABLED:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageWDisabled;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconWDisabled;
                    break;

                case ModuleState.RADIO_SWITCH_OFF:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageNoRadio;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconNoRadio;
                    break;

                case ModuleState.NO_NETWORK:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageNoService;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconNoService;
                    break;

                case ModuleState.NO_PROFILE:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageNoProfile;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconNoProfile;
                    break;

                // On WM_ERROR the SIM lock type chooses the visuals. For example,
                // LOCK_SIM_PERMANENTLY_BLOCKED gives the SIM icon with the blocked image, and an
                // unlisted lock type falls to default, which looks the same as a missing SIM.
                case ModuleState.WM_ERROR:
                    theContent.Content = m_infoControl;
                    LockType lockType = m_wmManager.SIM.LockType;
                    switch (lockType)
                    {
                        case LockType.LOCK_SIM_FAIL:
                            m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconSim;
                            m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageSimError;
                            break;

                        case LockType.LOCK_SIM_NOT_INSERTED:
                            m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconSim;
                            m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageNoSim;
                            break;

                        case LockType.LOCK_SIM_PRESENT_ERR_DEVICE_TROUBLE:
                            m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconSim;
                            m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageNoSim;
                            break;

                        case LockType.LOCK_SIM_PERMANENTLY_BLOCKED:
                            m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconSim;
                            m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageSimBlocked;
                            break;

                        // An initialized SIM uses the init icon together with the OK image.
                        case LockType.LOCK_SIM_INITIALIZED:
                            m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconInit;
                            m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageSimOk;
                            break;

                        default:
                            m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconSim;
                            m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageNoSim;
                            break;
                    }
                    break;

                // Only this state shows the SIM login control.
                case ModuleState.SIM_LOCK_LOGIN:
                    theContent.Content = m_simLoginUserControl;
                    m_wmManager.SIM.StatusIcon = WMCustomization.Instance().IconSimLock;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().ImageSimLock;
                    break;

                // Only the image changes here; the status icon keeps whatever the previous state
                // set.
                case ModuleState.WM_SEARCHING_NETWORK:
                    theContent.Content = m_infoControl;
                    m_wmManager.SIM.StatusImage = WMCustomization.Instance().WMSearchingService;
                    break;

                // WM_OK shows the connect control and leaves the SIM image and icon as they were.
                case ModuleState.WM_OK:
                    theContent.Content = m_connectUserControl;
                    break;
            }
        }


        private void smsButton_Click(object sender, RoutedEventArgs e)
        {
            m_wmManager.OpenNewInstanceOfSMSUtility();
        }

        private void gpsButton_Click(object sender, RoutedEventArgs e)
        {
            m_wmManager.OpenNewInstanceOfGPSUtility();
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the WMManager singleton rather than the injected m_wmManager.
            WMManager.Instance().ResetAccumulateStatistics();
        }

        private void moreHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            // Usage statistics are shown in an AboutWindow that hosts a UsageControl, with a fixed
            // height of 255, as a modal dialog.
            AboutWindow aboutWindow = new AboutWindow(new UsageControl(m_wmManager), m_wmManager);

            aboutWindow.Height = 255;
            aboutWindow.Title = Logic.Lang.WMMessage.Instance().WindowTitleUsageStatistics;
            aboutWindow.ShowDialog();
        }

        private void SupportLinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The customization's support text is the link target after ToUrl adds a scheme;
                // if starting the process fails, the error is only logged.
                Process.Start(ToUrl(m_wmManager.Customization.AboutSupportText));
            }
            catch (Exception ex)
            {
                SoldafenDbg.Logg(Severity.LOG_ERR, Block.BLOCK_WM_GUI, "AboutWindow.SupportLinkClick", "Failed to open the support link: " + ex.Message);
            }
        }

        /// <summary> Create valid full URL if needed</summary>
        string ToUrl(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                return url;
            // At least the 'www.' need 'http://' start
            url = "http://" + url;
            return url;
        }
        
        private void aboutButton_Click(object sender, RoutedEventArgs e)
        {
            if (mIsShowingAboutWindow == false)
            {
                // The flag is set before the modal dialog opens and cleared after ShowDialog
                // returns, so clicks while the dialog is open do nothing.
                mIsShowingAboutWindow = true;

                AboutWindow aboutWindow = new AboutWindow(new AboutControl(m_wmManager), m_wmManager);

                // Manager information is refreshed before the about control is shown, so it shows
                // current values.
                Logic.WMManager.Instance().UpdateInformation();

                aboutWindow.Height = 400;
                aboutWindow.Title = Logic.Lang.WMMessage.Instance().SettingsHeaderVersion;

                // ShowDialog blocks this handler until the window closes.
                aboutWindow.ShowDialog();

                mIsShowingAboutWindow = false;
            }
        }


        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            // Exit disposes the shared manager that this control, its child controls and the
            // hosting window are all bound to.
            m_wmManager.Dispose();
        }
    }
}
