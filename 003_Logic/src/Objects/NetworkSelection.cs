/*
 * Keeps the state for choosing how the device picks its mobile network: automatically, or manually
 * from a scanned list. IsAutomaticSelected holds the mode the device reported or was last set to.
 * IsAutomaticSelectedGui and SelectedNetwork hold the user's unsaved choice, and HasChanged
 * compares the two. UpdateNetworkList asks m_wmCore for a scan whose results arrive in
 * OnPLMNsIdentifiedEvent. SaveSelection applies the choice on a worker thread that reports back
 * through the dispatcher of the calling thread. IsUpdatingNetworkList marks a request in flight
 * until a result, an error or device removal clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.Lang;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using System.Windows;
using System.Windows.Threading;
using System.Threading;


namespace Logic.Objects
{
    public class NetworkSelection : BindableObject
    {
        /// <summary>
        /// Device that scans and mode changes go to. The constructor accepts null and then
        /// registers no callback, but UpdateNetworkList and the save path call it unconditionally,
        /// so they need it set.
        /// </summary>
        IDevice m_wmCore;
        /// <summary>
        /// The network taken as the current manual one. HasChanged compares it to SelectedNetwork
        /// by reference, so it must be the same instance held in NetworkList. It is null in
        /// automatic mode or when the current code is not found exactly once in the list.
        /// </summary>
        NetworkDataObject m_originalNetwork = null;

        List<NetworkDataObject> m_networkList;
        bool m_isAutomaticSelected;
        string m_currentPlmnNetworkCode;
        string m_currentPlmnNetworkName;
        string m_errorMessage;
        /// <summary>
        /// The mode the user has picked but not yet saved; true means automatic.
        /// </summary>
        bool m_isAutomaticSelectedGui;
        /// <summary>
        /// Built lazily by ManuelOrAutomaticSelectionList and reset to null on a language change so
        /// the labels are rebuilt.
        /// </summary>
        Dictionary<bool, string> cashedList = null;
        NetworkDataObject m_selectedNetwork = null;
        private bool m_manualPLMNSelectionAllowed;
        /// <summary>
        /// True while a scan or a mode change is pending.
        /// </summary>
        private bool m_isUpdatingPLMN = false;

        public WMMessage Message
        {
            get
            {
                return WMMessage.Instance();
            }
        }

        public List<NetworkDataObject> NetworkList
        {
            get
            {
                return m_networkList;
            }
            set
            {
                if (value != m_networkList)
                {
                    m_networkList = value;
                    OnPropertyChanged("NetworkList");
                }
            }
        }
        public bool IsAutomaticSelected
        {
            get
            {
                return m_isAutomaticSelected;
            }
            set
            {
                m_isAutomaticSelected = value;
                OnPropertyChanged("IsAutomaticSelected");
                OnPropertyChanged("HasChanged");
                // Copying into the user's mode discards any unsaved mode choice. That setter also
                // empties ErrorMessage, so callers that set an error must do it after assigning
                // this property.
                IsAutomaticSelectedGui = value;
            }
        }
        public string CurrentPlmnNetworkCode
        {
            get
            {
                return m_currentPlmnNetworkCode;
            }
            set
            {
                if (value != m_currentPlmnNetworkCode)
                {
                    m_currentPlmnNetworkCode = value;
                    OnPropertyChanged("CurrentPlmnNetworkCode");
                }
            }
        }
        public string CurrentPlmnNetworkName
        {
            get
            {
                return m_currentPlmnNetworkName;
            }
            set
            {
                if (value != m_currentPlmnNetworkName)
                {
                    m_currentPlmnNetworkName = value;
                    OnPropertyChanged("CurrentPlmnNetworkName");
                }
            }
        }
        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
            set
            {
                m_errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
        public bool IsAutomaticSelectedGui
        {
            get { return m_isAutomaticSelectedGui; }
            set
            {
                m_isAutomaticSelectedGui = value;
                // Every mode change, from the user or from IsAutomaticSelected, wipes any earlier
                // error text.
                ErrorMessage = String.Empty;
                OnPropertyChanged("IsAutomaticSelectedGui");
                OnPropertyChanged("HasChanged");
            }
        }

        /// <summary>
        /// Keyed by the same bool as IsAutomaticSelectedGui: true gives the automatic label, false
        /// the manual one.
        /// </summary>
        public Dictionary<bool, string> ManuelOrAutomaticSelectionList
        {
            get
            {
                if (cashedList == null)
                {
                    cashedList = new Dictionary<bool, string>();
                    cashedList.Add(true, Message.ProfilesRadioButtonAutoSelectText);
                    cashedList.Add(false, Message.ProfilesRadioButtonUseText);
                }
                return cashedList;
            }
        }

        public NetworkDataObject SelectedNetwork
        {
            get
            {
                return m_selectedNetwork;
            }
            set
            {
                m_selectedNetwork = value;
                OnPropertyChanged("SelectedNetwork");
                OnPropertyChanged("HasChanged");
            }
        }

        public bool IsManualPLMNSelectionAllowed
        {
            get
            {
                return m_manualPLMNSelectionAllowed;
            }
            set
            {
                m_manualPLMNSelectionAllowed = value;
                OnPropertyChanged("IsManualPLMNSelectionAllowed");
            }
        }

        public bool IsUpdatingNetworkList
        {
            get { return m_isUpdatingPLMN; }
            set
            {
                if (value != m_isUpdatingPLMN)
                {
                    m_isUpdatingPLMN = value;
                    OnPropertyChanged("IsUpdatingNetworkList");
                }
            }
        }

        /// <summary>
        /// Example: the device is manual on A (original is A) and the user stays manual and picks
        /// B, so the modes match, B differs from A and the result is true; picking A again gives
        /// false. Automatic in both is always false, and manual with nothing selected is false.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (IsAutomaticSelectedGui && IsAutomaticSelected)
                {
                    return false;
                }

                if (!IsAutomaticSelectedGui && SelectedNetwork == null)
                {
                    return false;
                }

                if (IsAutomaticSelected != IsAutomaticSelectedGui)
                {
                    return true;
                }

                // Casting to object forces a reference comparison. A rescan creates new objects,
                // which is why OnPLMNsIdentifiedEvent resets m_originalNetwork from the new list.
                if ((object)m_originalNetwork == (object)SelectedNetwork)
                {
                    return false;
                }

                return true;
            }
        }

        public NetworkSelection(IDevice p_wmCore)
        {
            m_wmCore = p_wmCore;
            // Starts as automatic, which also sets the user's mode, until the device reports its
            // real mode.
            IsAutomaticSelected = true;

            this.Message.LanguageChanged += new Lang.LanguageChangedEventHandler(Message_LanguageChanged);

            if (m_wmCore != null)
            {
                // When the device is removed, the busy flag is cleared so a request pending at
                // removal does not leave the list marked as updating.
                m_wmCore.RegisterCallback(EventType.DeviceInserted, new DeviceInsertedEventhandler((sender, e) =>
                {
                    if (!e.IsInserted)
                    {
                        IsUpdatingNetworkList = false;
                    }
                }));
            }
        }

        void Message_LanguageChanged()
        {
            // Dropping the cache makes the next read rebuild both labels in the new language.
            cashedList = null;
            OnPropertyChanged("ManuelOrAutomaticSelectionList");
        }

        public void OnPLMNSelectionModeEvent(PLMNSelectionModeEventArgs e)
        {
            if (e.ErrorCode == 0)
            {
                // Mode 0 is automatic, the value SetAutomaticPlmnSelection sends; manual sends 1.
                // Fields are written directly, so unlike the setters this neither empties
                // ErrorMessage nor raises HasChanged.
                this.m_isAutomaticSelected = (e.SelectionMode == 0);
                OnPropertyChanged("IsAutomaticSelected");

                this.m_isAutomaticSelectedGui = this.m_isAutomaticSelected;
                OnPropertyChanged("IsAutomaticSelectedGui");
            }

            // Runs even when the event reports an error, using whatever mode is currently held.
            if (this.IsAutomaticSelected)
            {
                m_originalNetwork = null;
            }
        }

        public void OnPLMNsIdentifiedEvent(PLMNsIdentifiedEventArgs e)
        {
            if (e.ErrorCode == 0)
            {
                // Builds a new object for each reported network, turning its availability into
                // localized text; values outside the four known ones show as Unknown.
                List<NetworkDataObject> tmpList = new List<NetworkDataObject>();
                foreach (NetworkData network in e.Networks)
                {
                    NetworkDataObject N = new NetworkDataObject();
                    switch (network.availability)
                    {
                        case Calvalin.SOLDAFEN.Availability.Unknown:
                            {
                                N.Availability = Message.Unknown;
                                break;
                            }
                        case Calvalin.SOLDAFEN.Availability.Available:
                            {
                                N.Availability = Message.PLMNAvabilityAvailable;
                                break;
                            }
                        case Calvalin.SOLDAFEN.Availability.Home:
                            {
                                N.Availability = Message.PLMNAvabilityHome;
                                break;
                            }
                        case Calvalin.SOLDAFEN.Availability.Forbidden:
                            {
                                N.Availability = Message.PLMNAvabilityForbidden;
                                break;
                            }
                        default:
                            {
                                N.Availability = Message.Unknown;
                                break;
                            }
                    }

                    N.Name = network.name;
                    N.NetworkCode = network.networkCode;
                    N.RAT = network.rat;

                    tmpList.Add(N);
                }

                NetworkList = tmpList;
                // A network is preselected only when exactly one entry has the current code. If
                // the same code is listed twice, for example on two RATs, cnt is 2 and nothing is
                // selected.
                int cnt = NetworkList.Count(p => p.NetworkCode.Equals(CurrentPlmnNetworkCode));
                if (cnt == 1)
                {
                    SelectedNetwork = NetworkList.Find(p => p.NetworkCode.Equals(CurrentPlmnNetworkCode));
                    m_originalNetwork = SelectedNetwork;
                }
                else
                {
                    SelectedNetwork = null;
                    m_originalNetwork = null;
                }
            }
            // Cleared whether the scan succeeded or not; on an error the previous list is kept.
            IsUpdatingNetworkList = false;
        }

        public void OnManuellPLMNSelectionAllowedChanged(ManuelPLMNSelectionAllowedChangedEventArgs e)
        {
            this.IsManualPLMNSelectionAllowed = e.IsAllowed;
        }

        public void UpdateNetworkList()
        {
            ErrorMessage = String.Empty;
            // The flag is set before the request; on success it stays set until
            // OnPLMNsIdentifiedEvent arrives.
            IsUpdatingNetworkList = true;
            int err = m_wmCore.GetPLMNSelection();
            // A non-zero return means the request was not made, so no results event will clear the
            // flag and it is cleared here.
            if (err != 0)
            {
                ErrorMessage = Message.PlmnUpdateListWMCoreError + " " + m_wmCore.GetErrorMessage(err, ref err);
                IsUpdatingNetworkList = false;
            }

        }
        public void SaveSelection()
        {
            ErrorMessage = String.Empty;

            // Manual with no network chosen only shows a prompt and sends nothing.
            if (!IsAutomaticSelectedGui)
            {
                if (SelectedNetwork == null)
                {
                    ErrorMessage = WMMessage.Instance().MessageBoxChooseNetworkText;
                    return;
                }
                else
                {
                    // Taken as current before the request completes, so HasChanged drops to false
                    // at once when the mode was already manual. After a switch from automatic it
                    // stays true until OnPLMNSelectionModeEvent reports manual, because nothing
                    // else in this class sets IsAutomaticSelected to false.
                    m_originalNetwork = SelectedNetwork;
                    SetManualPlmnSelection(SelectedNetwork.NetworkCode, SelectedNetwork.RAT);
                }
                OnPropertyChanged("HasChanged");
            }
            else
            {
                SetAutomaticPlmnSelection();
            }
        }

        public void RejectSelection()
        {
            // Restores the user's mode from the device's mode and drops the list so it must be
            // scanned again; SelectedNetwork keeps its value.
            IsAutomaticSelectedGui = IsAutomaticSelected;
            NetworkList = null;
            m_originalNetwork = null;
        }

        private void SetManualPlmnSelection(string p_networkCode, int p_rat)
        {
            // Captured on the calling thread before the worker starts, so the completions queued
            // below run on that thread.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            Thread newThread = new Thread(() =>
            {
                try
                {
                    IsUpdatingNetworkList = true;
                    int err = m_wmCore.SetPLMNSelectionMode(1, new PLMNData() { networkCode = p_networkCode, rat = p_rat });

                    // Two completion paths. Without IsWinSevenApi, the result goes to
                    // SetManualPlmnSelectionAsyncDone, which falls back to automatic on an error.
                    // With it, the worker handles an error itself and clears the busy flag and
                    // error text only after sleeping 70000 ms.
                    if (!WMManager.Instance().IsWinSevenApi)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            SetManualPlmnSelectionAsyncDone(err);

                        }));
                    }
                    else
                    {
                        if (err != 0)
                        {
                            SoldafenDbg.Logg(Severity.Error, Block.BLOCK_NETWORK, "NetworkSelection.SetManualPlmnSelection", "isAuto: " + IsAutomaticSelected + ", isAutoGui: " + IsAutomaticSelectedGui);
                            IsAutomaticSelected = true;
                            // Must follow the previous line, because setting IsAutomaticSelected
                            // empties ErrorMessage through the user's mode.
                            ErrorMessage = Message.PlmnSetManualWMCoreError;
                            Thread.Sleep(70000);
                        }

                        dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            IsUpdatingNetworkList = false;
                            ErrorMessage = String.Empty;
                        }));
                    }
                }
                catch (Exception e)
                {
                    SoldafenDbg.LogException(e, Block.BLOCK_PROFILES, "NetworkSelection.SetManualPlmnSelection", "Crash");
                    // After logging, the busy state is cleared on the dispatcher thread.
                    dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        IsUpdatingNetworkList = false;
                    }));
                }

            });

            newThread.Start();
        }

        private void SetManualPlmnSelectionAsyncDone(int err)
        {
            if (err != 0)
            {
                // The error text is set first, but the automatic selection started below replaces
                // it with its own outcome once its call and wait finish.
                ErrorMessage = Message.PlmnSetManualWMCoreError;
                IsUpdatingNetworkList = false;
                SetAutomaticPlmnSelection();
            }
            else
            {
                IsUpdatingNetworkList = false;
                ErrorMessage = String.Empty;
            }
        }

        private void SetAutomaticPlmnSelection()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            Thread newThread = new Thread(() =>
            {
                try
                {
                    IsUpdatingNetworkList = true;
                    // Mode 0 with an empty network means automatic. The 30000 ms sleep runs
                    // whatever the result, so the busy flag stays set at least that long.
                    int err = m_wmCore.SetPLMNSelectionMode(0, new PLMNData());
                    Thread.Sleep(30000);
                    dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        SetAutomaticPlmnSelectionAsyncDone(err);
                    }));
                }
                catch (Exception e)
                {
                    SoldafenDbg.LogException(e, Block.BLOCK_PROFILES, "NetworkSelection.SetAutomaticPlmnSelection", "Crash");
                    dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        IsUpdatingNetworkList = false;
                    }));
                }

            });
            newThread.Start();
        }

        private void SetAutomaticPlmnSelectionAsyncDone(int err)
        {
            IsUpdatingNetworkList = false;
            // Marked automatic even when the call failed. This also resets the user's mode and
            // empties ErrorMessage, so the error text must be set afterwards, as below.
            IsAutomaticSelected = true;
            if (err != 0)
            {
                ErrorMessage = Message.PlmnSetAutomaticWMCoreError + " " + m_wmCore.GetErrorMessage(err, ref err);
            }
            else
            {
                ErrorMessage = String.Empty;
            }
        }
    }
}
