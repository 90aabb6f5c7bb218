/*
 * Holds the editable connection and radio settings for a settings view, backed by an IDevice that
 * reads and writes them on the module. Each setting is a notifying property. Each group keeps two
 * dictionaries, one of defaults and one of the last accepted values, and the HasRadioChanged,
 * HasConnectionChanged, IsRadioNotDefault and IsConnectionNotDefault properties compare the
 * current values against them. GetConfigurationSettingsFromModule reads the device and accepts
 * what it read. Apply writes to the device and then accepts, Reject restores the accepted values,
 * and SetDefault copies the defaults in and applies them. Radio settings are written on a
 * background thread that Dispose can abort, while connection settings are written synchronously,
 * and Execute routes string commands to these methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Input;
using System.Threading;
using System.Linq;

using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.IPC;

using Logic.Customization;
using Logic.Lang;
using Logic.Common;
using CaslShared;
using Logic.Controls;
using Logic.Events;

namespace Logic.Objects
{
    public class ConnectionConfiguration : WMObject, ICommand
    {
        #region Private variables
        /// <summary>
        /// Device interface used for every module read and write, and for the device-removal
        /// callback registered in the constructor.
        /// </summary>
        private IDevice m_wmCore;
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Default and accepted-value dictionaries, keyed by property name. All four keys of each
        /// radio dictionary and both keys of each connection dictionary are added in the
        /// constructor, so the casts in the comparison properties never hit a missing key. The
        /// default dictionaries are never written after construction, while the original-value
        /// dictionaries are overwritten by the Accept methods.
        /// </summary>
        private Dictionary<string, object> m_connectionDefaultValues;
        private Dictionary<string, object> m_radioDefaultValues;
        private Dictionary<string, object> m_connectionOriginalValues;
        private Dictionary<string, object> m_radioOriginalValues;
        /// <summary>
        /// Background threads started by ApplyRadioConfig, kept so Dispose can abort any that are
        /// still running. The short-lived threads started elsewhere in this class are not added
        /// here.
        /// </summary>
        private List<Thread> m_threads;

        #region Events
        public event SleepRadioStateChangedEventHandler SleepRadioStateChanged;
        /// <summary>
        /// Raised from ApplyRadioConfig after the sleep radio state has been written to the device,
        /// so handlers run on that background thread.
        /// </summary>
        private void OnSleepRadioStateChangedEvent(bool isSleepRadioStateOn)
        {
            if (SleepRadioStateChanged != null)
            {
                SleepRadioStateChanged(isSleepRadioStateOn);
            }
        }
        #endregion

        /// <summary>
        /// Lazily built lookup tables for bound lists. They are set back to null when the language
        /// changes, so the next read rebuilds them with the new localized strings.
        /// </summary>
        private Dictionary<bool, string> m_cashedYesNoList;
        private Dictionary<bool, string> m_cashedEnableDisableList;

        private bool m_isRadioOnAtStartup;
        private bool m_isRadioStateOn;
        private bool m_isSleepRadioStateOn;
        private RadioMode m_rat;
        /// <summary>
        /// Busy flags that are set while ApplyRadioConfig runs. IsRadioModeProcessing is set only
        /// when the RAT differs from the accepted value.
        /// </summary>
        private bool m_isRadioModeProcessing;
        private bool m_isApplyingRadioConfig;

        private bool m_isAutoConnectOn;
        private bool m_isAutoConnectAfterSleepOn;
        private bool m_isAutoStart;

        private bool mIsRatRecentlyChanged;

        #endregion

        #region Public read only properties

        #region Auto connect/start
        public bool IsAutoConnectAllowed
        {
            get
            {
                // When WMManager reports the Windows 7 API, the customization setting decides;
                // otherwise auto connect is always allowed.
                return WMManager.Instance().IsWinSevenApi ?
                    WMCustomization.Instance().WMIsAllowedToAutoConnectOnWin7
                    : true;
            }
        }
        #endregion

        public WMMessage Message { get { return WMMessage.Instance(); } }

        public Dictionary<bool, string> YesNoList
        {
            get
            {
                // The table is built on the first read after construction or after a language
                // change, and the same instance is returned until then.
                if (m_cashedYesNoList == null)
                {
                    m_cashedYesNoList = new Dictionary<bool, string>();
                    m_cashedYesNoList.Add(true, Message.Yes);
                    m_cashedYesNoList.Add(false, Message.No);
                }
                return m_cashedYesNoList;
            }
        }

        public Dictionary<bool, string> EnableDisableList
        {
            get
            {
                if (m_cashedEnableDisableList == null)
                {
                    m_cashedEnableDisableList = new Dictionary<bool, string>();
                    m_cashedEnableDisableList.Add(true, Message.SettingsRadioButtonEnabled);
                    m_cashedEnableDisableList.Add(false, Message.SettingsRadioButtonDisabled);
                }
                return m_cashedEnableDisableList;
            }
        }

        /// <summary>
        /// Maps a localized display label to a RadioMode. Because the keys are translated strings,
        /// Dictionary.Add throws if two labels translate to the same text.
        /// </summary>
        public Dictionary<string, RadioMode> RATList
        {
            get;
            set;
        }

        public bool IsRadioOnAtStartup
        {
            get
            {
                return m_isRadioOnAtStartup;
            }
            // Unlike the other setters, this one does not check for equality, so every assignment
            // raises all three notifications, even when the value is unchanged.
            set
            {
                m_isRadioOnAtStartup = value;

                OnPropertyChanged("IsRadioOnAtStartup");
                OnPropertyChanged("IsRadioNotDefault");
                OnPropertyChanged("HasRadioChanged");

            }
        }

        public bool IsRadioStateOn
        {
            get
            {
                return m_isRadioStateOn;
            }
            set
            {
                if (value != m_isRadioStateOn)
                {
                    m_isRadioStateOn = value;
                    OnPropertyChanged("IsRadioStateOn");
                    OnPropertyChanged("IsRadioNotDefault");
                    OnPropertyChanged("HasRadioChanged");
                }
            }
        }

        public bool IsSleepRadioStateOn
        {
            get
            {
                return m_isSleepRadioStateOn;
            }
            set
            {
                if (value != m_isSleepRadioStateOn)
                {
                    m_isSleepRadioStateOn = value;

                    // Turning this on asks for confirmation. On Cancel, the new value has already
                    // been stored and announced, so a separate thread waits about 100 ms and then
                    // assigns false through this setter. That second assignment raises the
                    // notifications again and moves bound controls back.
                    if (m_isSleepRadioStateOn == true)
                    {
                        MessageBoxResult result = MessageBox.Show(Message.MessageBoxRadioAlwaysOnWarningText, Message.MessageBoxRadioAlwaysOnWarningHeader, MessageBoxButtons.OKCancel, MessageBoxImage.Warning, MessageBoxIcon.WM, 500, 180);

                        if (result == MessageBoxResult.Cancel)
                        {
                            Thread thr = new Thread(() =>
                            {
                                Thread.Sleep(100);
                                IsSleepRadioStateOn = false;
                            });
                            thr.Start();
                        }
                    }

                    OnPropertyChanged("IsSleepRadioStateOn");
                    OnPropertyChanged("IsRadioNotDefault");
                    OnPropertyChanged("HasRadioChanged");
                }
            }
        }

        public RadioMode RAT
        {
            get
            {
                return m_rat;
            }
            set
            {
                if (value != m_rat)
                {
                    m_rat = value;

                    OnPropertyChanged("RAT");
                    OnPropertyChanged("IsRadioNotDefault");
                    OnPropertyChanged("HasRadioChanged");

                }
            }
        }
        
        /// <summary>
        /// True when any of the four radio settings differs from its default. For example, with the
        /// defaults of radio on, on at startup, sleep off and the registry RAT, switching sleep on
        /// makes this true.
        /// </summary>
        public bool IsRadioNotDefault
        {
            get
            {
                return (bool)m_radioDefaultValues["IsRadioOnAtStartup"] != IsRadioOnAtStartup ||
                    (bool)m_radioDefaultValues["IsRadioStateOn"] != IsRadioStateOn ||
                    (bool)m_radioDefaultValues["IsSleepRadioStateOn"] != IsSleepRadioStateOn ||
                    (RadioMode)m_radioDefaultValues["RAT"] != RAT;
            }
        }

        /// <summary>
        /// True when any radio setting differs from the values last stored by AcceptRadioConfig,
        /// which marks unsaved edits.
        /// </summary>
        public bool HasRadioChanged
        {
            get
            {
                return (bool)m_radioOriginalValues["IsRadioOnAtStartup"] != IsRadioOnAtStartup ||
                    (bool)m_radioOriginalValues["IsRadioStateOn"] != IsRadioStateOn ||
                    (bool)m_radioOriginalValues["IsSleepRadioStateOn"] != IsSleepRadioStateOn ||
                    (RadioMode)m_radioOriginalValues["RAT"] != RAT;
            }
        }

        public bool IsRadioModeProcessing
        {
            get
            {
                return m_isRadioModeProcessing;
            }
            set
            {
                if (value != m_isRadioModeProcessing)
                {
                    m_isRadioModeProcessing = value;
                    OnPropertyChanged("IsRadioModeProcessing");
                }
            }
        }

        public bool IsApplyingRadioConfig
        {
            get
            {
                return m_isApplyingRadioConfig;
            }
            set
            {
                if (value != m_isApplyingRadioConfig)
                {
                    m_isApplyingRadioConfig = value;
                    OnPropertyChanged("IsApplyingRadioConfig");
                }
            }
        }

        public bool IsAutoConnectOn
        {
            get
            {
                return m_isAutoConnectOn;
            }
            set
            {
                if (value != m_isAutoConnectOn)
                {
                    m_isAutoConnectOn = value;

                    // The warning is shown only while the Connection settings tab is selected. Sets
                    // that come from module reads or defaults while another tab is shown do not
                    // prompt.
                    if (m_isAutoConnectOn == true && WMManager.Instance().SelectedSettingsTab == (int)Enums.SettingTabs.Connection)
                    {
                        MessageBoxResult result = MessageBox.Show(Message.MessageBoxAutoConnectOnStartupWarningText, Message.MessageBoxAutoConnectOnStartupWarningHeader, MessageBoxButtons.OKCancel, MessageBoxImage.Warning, MessageBoxIcon.WM, 500, 180);

                        if (result == MessageBoxResult.Cancel)
                        {
                            // Same deferred revert as in IsSleepRadioStateOn: the true value stays
                            // in place until the worker thread assigns false about 100 ms later.
                            Thread thr = new Thread(() =>
                            {
                                Thread.Sleep(100);
                                IsAutoConnectOn = false;
                            });
                            thr.Start();
                        }
                    }

                    OnPropertyChanged("IsAutoConnectOn");
                    OnPropertyChanged("HasConnectionChanged");
                    OnPropertyChanged("IsConnectionNotDefault");
                }

            }
        }

        public bool HasConnectionChanged
        {
            get
            {
                // Compares against the values stored by AcceptConnectionConfig. Both connection
                // defaults are false, so IsConnectionNotDefault is true whenever either
                // auto-connect option is on.
                return IsAutoConnectOn != (bool)m_connectionOriginalValues["IsAutoConnectOn"] ||
                    IsAutoConnectAfterSleepOn != (bool)m_connectionOriginalValues["IsAutoConnectAfterSleepOn"];
            }
        }

        public bool IsConnectionNotDefault
        {
            get
            {
                return IsAutoConnectOn != (bool)m_connectionDefaultValues["IsAutoConnectOn"] ||
                    IsAutoConnectAfterSleepOn != (bool)m_connectionDefaultValues["IsAutoConnectAfterSleepOn"];
            }
        }

        public bool IsAutoConnectAfterSleepOn
        {
            get
            {
                return m_isAutoConnectAfterSleepOn;
            }
            set
            {
                if (value != m_isAutoConnectAfterSleepOn)
                {
                    m_isAutoConnectAfterSleepOn = value;

                    // Uses the same Connection-tab rule and deferred Cancel revert as
                    // IsAutoConnectOn.
                    if (m_isAutoConnectAfterSleepOn == true && WMManager.Instance().SelectedSettingsTab == (int)Enums.SettingTabs.Connection)
                    {
                        MessageBoxResult result = MessageBox.Show(Message.MessageBoxAutoConnectAfterSleepOnWarningText, Message.MessageBoxAutoConnectAfterSleepOnWarningHeader, MessageBoxButtons.OKCancel, MessageBoxImage.Warning, MessageBoxIcon.WM, 500, 180);

                        if (result == MessageBoxResult.Cancel)
                        {
                            Thread thr = new Thread(() =>
                            {
                                Thread.Sleep(100);
                                IsAutoConnectAfterSleepOn = false;
                            });
                            thr.Start();
                        }
                    }

                    OnPropertyChanged("IsAutoConnectAfterSleepOn");
                    OnPropertyChanged("HasConnectionChanged");
                    OnPropertyChanged("IsConnectionNotDefault");
                }
            }
        }

        public bool IsAutoStart
        {
            get
            {
                return m_isAutoStart;
            }
            set
            {
                if (value != m_isAutoStart)
                {
                    m_isAutoStart = value;
                    OnPropertyChanged("IsAutoStart");
                }
            }
        }

        /// <summary>
        /// Indicates whether or not RAT (Radio Access Technology) was recently changed.  If so, there is a 5 second window
        /// that the Connect/Disconnect button is disabled to avoid erroneous disconnects.
        /// </summary>
        public bool IsRatRecentlyChanged
        {
            get { return mIsRatRecentlyChanged; }
            // No equality check, so each assignment raises the notification. It is set to true by
            // ApplyRadioConfig and set back to false by a timer thread.
            set
            {
                mIsRatRecentlyChanged = value;
                OnPropertyChanged("IsRatRecentlyChanged");
            }
        }

        #endregion

        #region Constructors/destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p_message"></param>
        public ConnectionConfiguration(WMMessage p_message, IDevice p_wmCore)
        {
            // Captures the dispatcher of the constructing thread. The RAT list is then built with
            // the current language strings.
            m_wmCore = p_wmCore;
            m_dispatcher = Dispatcher.CurrentDispatcher;
            
            RATList = new Dictionary<string, RadioMode>();
            RATList.Add(Message.ConnectionConfigRatThreeGPrefered, RadioMode.RadioAutoPreferred3G);
            RATList.Add(Message.ConnectionConfigRatThreeG, RadioMode.Radio3GOnly);
            RATList.Add(Message.ConnectionConfigRatTwoG, RadioMode.Radio2GOnly);

            // Defaults and accepted values start out identical, so HasRadioChanged and
            // HasConnectionChanged are false until a module read or a user edit. The default RAT
            // is read from the registry.
            m_connectionDefaultValues = new Dictionary<string, object>();
            m_connectionDefaultValues.Add("IsAutoConnectOn", false);
            m_connectionDefaultValues.Add("IsAutoConnectAfterSleepOn", false);

            m_radioDefaultValues = new Dictionary<string, object>();
            m_radioDefaultValues.Add("IsRadioStateOn", true);
            m_radioDefaultValues.Add("IsRadioOnAtStartup", true);
            m_radioDefaultValues.Add("IsSleepRadioStateOn", false);
            m_radioDefaultValues.Add("RAT", RegistryHandler.GetDefaultRadioAccessTecno());

            m_connectionOriginalValues = new Dictionary<string, object>();
            m_connectionOriginalValues.Add("IsAutoConnectOn", false);
            m_connectionOriginalValues.Add("IsAutoConnectAfterSleepOn", false);

            m_radioOriginalValues = new Dictionary<string, object>();
            m_radioOriginalValues.Add("IsRadioStateOn", true);
            m_radioOriginalValues.Add("IsRadioOnAtStartup", true);
            m_radioOriginalValues.Add("IsSleepRadioStateOn", false);
            m_radioOriginalValues.Add("RAT", RegistryHandler.GetDefaultRadioAccessTecno());

            m_threads = new List<Thread>();

            // Loads the autostart flag from the registry through the IsAutoStart setter.
            GetAutoStart();

            Message.LanguageChanged += Message_LanguageChanged;

            // When the device is removed, both busy flags are cleared so they do not stay set if
            // removal happens during an apply.
            m_wmCore.RegisterCallback(EventType.DeviceInsertedEvent,
                delegate(object sender, DeviceInsertedEventArgs e)
                {
                    if (e.IsInserted == false)
                    {
                        IsApplyingRadioConfig = false;
                        IsRadioModeProcessing = false;
                    }
                }
            );
        }

        /// <summary>
        /// Drops both cached tables and builds a new RATList instance instead of changing the
        /// existing one, then raises notifications so bound controls fetch the relabelled lists.
        /// </summary>
        private void Message_LanguageChanged()
        {
            m_cashedYesNoList = null;
            m_cashedEnableDisableList = null;

            OnPropertyChanged("EnableDisableList");
            OnPropertyChanged("YesNoList");

            RATList = new Dictionary<string, RadioMode>();
            RATList.Add(Message.ConnectionConfigRatThreeGPrefered, RadioMode.RadioAutoPreferred3G);
            RATList.Add(Message.ConnectionConfigRatThreeG, RadioMode.Radio3GOnly);
            RATList.Add(Message.ConnectionConfigRatTwoG, RadioMode.Radio2GOnly);
            OnPropertyChanged("RATList");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        public void Dispose()
        {
            // Aborts any apply thread that is still alive. Threads that have already finished are
            // skipped.
            foreach (Thread thr in m_threads)
            {
                if (thr.IsAlive)
                {
                    SoldafenDbg.Logg(Severity.INFO, Block.WMINT_calls, "ConnectionConfiguration.Dispose", "Aborting thread" + thr.ManagedThreadId);
                    thr.Abort();
                }
            }
        }

        #endregion

        #region Public methods

        #region Config normal

        /// <summary>
        /// Reads radio and then connection settings from the module. Each read accepts what it got,
        /// so afterwards the HasRadioChanged and HasConnectionChanged properties report false.
        /// </summary>
        public void GetConfigurationSettingsFromModule()
        {
            GetModuleRadioConfig();
            GetModuleConnectionConfig();
        }

        #region Auto connect/start

        /// <summary>
        /// Sets new autostart setting in registry
        /// </summary>
        public void SetAutoStart()
        {
            // Writes the current in-memory flag; changing IsAutoStart alone does not touch the
            // registry.
            RegistryHandler.SetAutoStartSetting(IsAutoStart);
        }

        /// <summary>
        /// Reads value from registry and saves it in memory
        /// </summary>
        public void GetAutoStart()
        {
            IsAutoStart = RegistryHandler.GetAutoStartSetting();
        }

        #endregion
        #region Radio

        public void SetDefaultRadioConfig()
        {
            // The defaults are assigned through the setters so notifications fire. Assigning false
            // to the sleep state never triggers its confirmation prompt.
            IsRadioOnAtStartup = (bool)m_radioDefaultValues["IsRadioOnAtStartup"];
            IsRadioStateOn = (bool)m_radioDefaultValues["IsRadioStateOn"];
            IsSleepRadioStateOn = (bool)m_radioDefaultValues["IsSleepRadioStateOn"];
            RAT = (RadioMode)m_radioDefaultValues["RAT"];
            
            ApplyRadioConfig();
        }

        public void ApplyRadioConfig()
        {
            // The whole sequence runs on a new thread, so these property setters, and the
            // notifications they raise, run off the UI thread.
            Thread thr = new Thread(new ThreadStart(() =>
            {
                IsApplyingRadioConfig = true;


                // The RAT is compared with the accepted value before AcceptRadioConfig overwrites
                // that value at the end. After acceptance the two would always be equal.
                if (RAT != (RadioMode)m_radioOriginalValues["RAT"])
                {
                    IsRadioModeProcessing = true;
                }
                // Startup state, current radio state and sleep state are written in that order,
                // each taking the values the properties hold at the moment of the call.
                m_wmCore.SetAutoRadioState(IsRadioOnAtStartup, RAT);


                m_wmCore.SetRadioState(IsRadioStateOn, RAT);
                // On a RAT change, IsRatRecentlyChanged stays true for 5 seconds and is then
                // cleared by a separate thread that is not tracked in m_threads.
                if (RAT != (RadioMode)m_radioOriginalValues["RAT"])
                {
                    IsRatRecentlyChanged = true;

                    Thread clearRatChangedThread = new Thread(() =>
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(5));
                        IsRatRecentlyChanged = false;
                    });
                    clearRatChangedThread.Start();
                }
       

                m_wmCore.SetSleepRadioState(IsSleepRadioStateOn);
                OnSleepRadioStateChangedEvent(IsSleepRadioStateOn);

                // Accepting here makes HasRadioChanged false once the device writes have been
                // issued. The busy flags are cleared only after that.
                AcceptRadioConfig();

                IsApplyingRadioConfig = false;
                IsRadioModeProcessing = false;

                SoldafenDbg.Logg(Severity.INFO, Block.WMINT_calls, "ConnectionConfiguration.ApplyRadioConfig", "Thread finished");
            }));
            thr.Start();

            // Adds the new thread and then prunes every thread that has already finished, which
            // keeps the list from growing across repeated applies.
            m_threads.Add(thr);
            m_threads.RemoveAll(new Predicate<Thread>((Thread tr) => { return !tr.IsAlive; }));           
        }

        public void GetModuleRadioConfig()
        {
            // reasonCode is passed by reference through each device call and is never reset, so
            // each check sees whatever value it holds at that point.
            int reasonCode = 0;

            IsRadioStateOn = m_wmCore.GetRadioState(ref reasonCode);
            IsRadioOnAtStartup = m_wmCore.GetAutoRadioState(ref reasonCode);
            // The RAT is taken from the device only when reasonCode is still 0; otherwise the
            // current RAT is kept.
            RadioMode mode = m_wmCore.GetRadioMode(ref reasonCode);
            if (reasonCode == 0)
            {
                RAT = mode;
            }
            // Assigned to the field rather than through the setter, so a device value of true does
            // not raise the confirmation dialog.
            m_isSleepRadioStateOn = m_wmCore.GetSleepRadioState(ref reasonCode);
            OnPropertyChanged("IsSleepRadioStateOn");

            // The IsRadioNotDefault notification here depends on reasonCode, but AcceptRadioConfig
            // below raises it in every case.
            if (reasonCode == 0 || reasonCode == (int)CalvalinErrorCode.ERC_ERROR_API_CALLS_NOT_SUPPORTED)
            {
                OnPropertyChanged("IsRadioNotDefault");
            }

            // The values just read become the accepted baseline.
            AcceptRadioConfig();
        }

        public void AcceptRadioConfig()
        {
            // Snapshots the current radio values as the accepted baseline for HasRadioChanged.
            // This does not write anything to the device.
            m_radioOriginalValues["IsRadioOnAtStartup"] = IsRadioOnAtStartup;
            m_radioOriginalValues["IsRadioStateOn"] = IsRadioStateOn;
            m_radioOriginalValues["IsSleepRadioStateOn"] = IsSleepRadioStateOn;
            m_radioOriginalValues["RAT"] = RAT;

            OnPropertyChanged("HasRadioChanged");
            OnPropertyChanged("IsRadioNotDefault");
        }

        public void RejectRadioConfig()
        {
            // Restores the accepted values through the setters. If the accepted sleep state is
            // true and the current one is false, the setter shows its confirmation dialog again.
            IsRadioOnAtStartup = (bool)m_radioOriginalValues["IsRadioOnAtStartup"];
            IsRadioStateOn = (bool)m_radioOriginalValues["IsRadioStateOn"];
            IsSleepRadioStateOn = (bool)m_radioOriginalValues["IsSleepRadioStateOn"];
            RAT = (RadioMode)m_radioOriginalValues["RAT"];

            OnPropertyChanged("HasRadioChanged");
            OnPropertyChanged("IsRadioNotDefault");
        }
        #endregion

        #region Connection

        public void SetDefaultConnectionConfig()
        {
            // Both defaults are false, so these assignments never prompt.
            IsAutoConnectOn = (bool)m_connectionDefaultValues["IsAutoConnectOn"];
            IsAutoConnectAfterSleepOn = (bool)m_connectionDefaultValues["IsAutoConnectAfterSleepOn"];
            
            ApplyConnectionConfig();
        }

        public void ApplyConnectionConfig()
        {
            // Unlike the radio settings, the connection settings are written synchronously on the
            // caller's thread and then accepted.
            m_wmCore.SetAutoConnect(IsAutoConnectOn);
            m_wmCore.SetAutoconnectAfterSleep(IsAutoConnectAfterSleepOn);

            AcceptConnectionConfig();
        }

        public void AcceptConnectionConfig()
        {
            // Snapshots the current connection flags as the baseline for HasConnectionChanged.
            m_connectionOriginalValues["IsAutoConnectOn"] = IsAutoConnectOn;
            m_connectionOriginalValues["IsAutoConnectAfterSleepOn"] = IsAutoConnectAfterSleepOn;
            OnPropertyChanged("HasConnectionChanged");
            OnPropertyChanged("IsConnectionNotDefault");
        }

        public void RejectConnectionConfig()
        {
            // Restoring a true value while the Connection tab is selected makes the setter show
            // its confirmation dialog.
            IsAutoConnectOn = (bool)m_connectionOriginalValues["IsAutoConnectOn"];
            IsAutoConnectAfterSleepOn = (bool)m_connectionOriginalValues["IsAutoConnectAfterSleepOn"];
            OnPropertyChanged("HasConnectionChanged");
            OnPropertyChanged("IsConnectionNotDefault");
        }

        public void GetModuleConnectionConfig()
        {
            // reasonCode is not checked here, so whatever the device calls return is assigned and
            // then accepted as the baseline.
            int reasonCode = 0;

            IsAutoConnectOn = m_wmCore.GetAutoConnect(ref reasonCode);
            IsAutoConnectAfterSleepOn = m_wmCore.GetAutoconnectAfterSleep(ref reasonCode);

            AcceptConnectionConfig();
        }

        #endregion

        #endregion
        #endregion

        #region ICommand members

        public bool CanExecute(object parameter)
        {
            // Always true, so bound commands stay enabled.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        private void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }

        public void Execute(object parameter)
        {
            // The parameter is cast to string, so a value that is not a string throws
            // InvalidCastException. A null or unknown command falls through to default and does
            // nothing.
            string command = (string)parameter;

            switch (command)
            {
                case "SetRadioDefaultConfig":
                    SetDefaultRadioConfig();
                    break;
                case "ApplyRadioConfig":
                    // Starts the background apply and then immediately clears the network list
                    // held by WMManager, without waiting for the apply to finish.
                    ApplyRadioConfig();

                    if (WMManager.Instance().Connection.NetworkSelection.NetworkList != null)
                    {
                        WMManager.Instance().Connection.NetworkSelection.NetworkList = null;
                    }
                    break;

                case "SetConnectionDefaultConfig":

                    SetDefaultConnectionConfig();
                    break;
                case "ApplyConnectionConfig":
                    ApplyConnectionConfig();
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
