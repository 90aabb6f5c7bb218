/*
 * Holds the pending, last-applied ("saved") and default values of a GPS configuration window with
 * three tabs: mode, fix interval and start-up. Init wires in the device, GPS manager and SUPL
 * config, asks the device whether auto-sensing is supported, loads the defaults and then reads the
 * configuration file; it must run before any property that reaches the manager or device is used.
 * The bound view edits properties whose setters keep the standalone/SUPL flags, the selected mode
 * and the offered interval list in step, raising change notifications as they go. Execute routes
 * string commands to per-tab apply and set-default steps. Each apply step writes the whole
 * configuration file, taking the other tabs' saved values, pushes settings to the device where
 * supported, and copies the pending values into the saved ones; the reject steps copy saved values
 * back.
 */
using System;
using System.Collections.Generic;
using Calvalin.SOLDAFEN;
using Logic.Controls;
using Logic.DataSource;
using Logic.Common;
using System.Windows.Threading;
using Logic.Enums;
using Calvalin.SOLDAFEN.Debug;
using System.Windows.Input;
using Logic.Lang;


namespace Logic.Objects
{
    /// <summary>
    /// This object is connected to the GpsConfigWindow. This class handel all data that object must access 
    /// to perform its view.
    /// </summary> 
    public class GpsConfigObject : BindableObject, ICommand
    {
        #region Fields
        /// <summary>
        /// Created in the constructor; every apply step writes the complete configuration through
        /// it, not only its own tab.
        /// </summary>
        private GpsConfigurationXmlDataSource m_dataSource = null;
        /// <summary>
        /// Set in Init; receives the auto-sensing and SUPL settings.
        /// </summary>
        private IDevice m_wmCore = null;
        /// <summary>
        /// Set in Init. The mode flag setters and the IsSuplSelected getter dereference it without
        /// a null check, so they need Init to have run first.
        /// </summary>
        private GPSManager m_gpsmanager = null;
        /// <summary>
        /// Auto-sensing settings read from the device in Init. Single fields are changed here and
        /// the whole value is written back with SetGpsAutoSensingConfig; HasStartUpTabChanged also
        /// compares against it.
        /// </summary>
        private GpsAutoSensingConfig m_autoSensingConfig;
        private Dispatcher m_dispatcher = null;
        /// <summary>
        /// Shared SUPL settings: HasChanged feeds HasPopUpChanged, and ApplyModeTabSettings sets
        /// EnableSupl and sends the result to the device.
        /// </summary>
        private SuplConfig m_suplConfig;

        /// <summary>
        /// True only while Init runs.
        /// </summary>
        public bool IsGPSConfigInitializing;
        /// <summary>
        /// Each saved dictionary holds a tab's last applied values, and each default dictionary the
        /// values Set Default restores, keyed by property name ("SelectedGpsMode",
        /// "GpsFixInterval", "StartGpsAtStartup", "IsAutoSensingEnabled"). Values are boxed and
        /// cast back when read, so a read throws if the key is missing or holds another type.
        /// </summary>
        private Dictionary<string, Object> m_modeTabSavedValues;
        private Dictionary<string, Object> m_modeTabDefaultValues;
        private Dictionary<string, Object> m_fixIntervalTabSavedValues;
        private Dictionary<string, Object> m_fixIntervalTabDefaultValues;
        private Dictionary<string, Object> m_startUpTabSavedValues;
        private Dictionary<string, Object> m_startUpTabDefaultValues;
        /// <summary>
        /// Interval picked in the view and not yet applied; GpsFixInterval holds the applied one.
        /// </summary>
        private GpsIntervalState m_GuiFixInterval;
        private int m_gpsFixInterval;
        /// <summary>
        /// The interval last read or applied. Raising the interval to 2 for MSA moves the saved
        /// value and GpsFixInterval ahead of it until the mode is applied or rejected.
        /// </summary>
        private int m_appliedFixInterval;

        /// <summary>
        /// Cache behind Intervals; the mode flag setters set it to null so the next read rebuilds
        /// the list.
        /// </summary>
        public Dictionary<string, GpsIntervalState> cashedIntervals;
        public bool m_isStandaloneSelected;
        /// <summary>
        /// The IsSuplSelected getter ignores this field when LTO is not supported.
        /// </summary>
        public bool m_isSuplSelected;
        /// <summary>
        /// Set from the device reply in Init; every write of auto-sensing settings to the device is
        /// gated on it.
        /// </summary>
        private bool m_isAutoSensingSupported;
        public bool m_IsAutoSensingEnabled;
        /// <summary>
        /// Filled only as a side effect of reading IsAutoSensingEnabledDefault;
        /// SetDefaultStartUpTabSettings reads the field directly.
        /// </summary>
        public bool m_IsAutoSensingEnabledDefault;
        private bool m_startGpsAtStartup;
        private GPSMode m_selectedGpsMode;
        #endregion

        #region properties
        /// <summary>
        /// Shared message instance whose texts serve as the labels in Intervals.
        /// </summary>
        public GpsMessage Message
        {
            get
            {
                return GpsMessage.Instance();
            }
        }

        /// <summary>
        /// Notifies only on a real change, and re-announces the tab's changed and default flags
        /// because both compare this value.
        /// </summary>
        public GpsIntervalState GuiFixInterval
        {
            set
            {
                if (value != m_GuiFixInterval)
                {
                    m_GuiFixInterval = value;
                    SoldafenDbg.Logg(Severity.INFO, Block.GPS,
                                 "GpsConfigObject.GuiFixInterval.Set", "GuiFixInterval: {0}", m_GuiFixInterval);
                    OnPropertyChanged("GuiFixInterval");
                    OnPropertyChanged("HasGuiFixIntervalChanged");
                    OnPropertyChanged("AreFixIntervalTabSettingsDefault");
                }
            }
            get
            {
                return m_GuiFixInterval;
            }
        }

        /// <summary>
        /// Notifies only on a real change; GuiFixInterval is re-announced as well so bound views
        /// re-read both values.
        /// </summary>
        public int GpsFixInterval
        {
            set
            {
                if (value != m_gpsFixInterval)
                {
                    m_gpsFixInterval = value;
                    SoldafenDbg.Logg(Severity.INFO, Block.GPS,
                                 "GpsConfigObject.GpsFixInterval.Set", "GpsFixInterval: {0}", m_gpsFixInterval);
                    OnPropertyChanged("GpsFixInterval");
                    OnPropertyChanged("GuiFixInterval");
                    OnPropertyChanged("HasGuiFixIntervalChanged");
                    OnPropertyChanged("AreFixIntervalTabSettingsDefault");
                }
            }
            get
            {
                return m_gpsFixInterval;
            }
        }

        /// <summary>
        /// Builds the label-to-interval map once and serves it from the cache until a mode flag
        /// setter clears it. Labels must be distinct, since Dictionary.Add throws on a duplicate
        /// key.
        /// </summary>
        public Dictionary<string, GpsIntervalState> Intervals
        {
            get
            {
                if (null == cashedIntervals)
                {
                    cashedIntervals = new Dictionary<string, GpsIntervalState>();

                    // The 1-second entry is left out only when SUPL is selected and standalone is
                    // not, i.e. for MSA-style selections.
                    if (!IsSuplSelected || IsStandaloneSelected)
                    {
                        cashedIntervals.Add(Message.FixInterval1, GpsIntervalState.FixInterval1);
                    }
                    cashedIntervals.Add(Message.FixInterval2, GpsIntervalState.FixInterval2);
                    cashedIntervals.Add(Message.FixInterval10, GpsIntervalState.FixInterval10);
                    cashedIntervals.Add(Message.FixInterval20, GpsIntervalState.FixInterval20);
                    cashedIntervals.Add(Message.FixInterval40, GpsIntervalState.FixInterval40);
                    cashedIntervals.Add(Message.FixInterval60, GpsIntervalState.FixInterval60);

                    // Single shot is offered only when a manager is set and reports support.
                    if (m_gpsmanager != null)
                    {
                        if (m_gpsmanager.IsSingleShotSupported)
                        {
                            cashedIntervals.Add(Message.SingleShot, GpsIntervalState.SingelShot);
                        }
                    }
                }
                return cashedIntervals;
            }
        }

        /// <summary>
        /// Turns the standalone flag into a mode. When the flag is false, the mode comes from the
        /// manager's SUPL/LTO support and the SUPL flag. Notifications are raised even when the
        /// value is unchanged.
        /// </summary>
        public bool IsStandaloneSelected
        {
            set
            {
                m_isStandaloneSelected = value;
                SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.IsStandaloneSelected.Set", "IsStandaloneSelected: {0}", m_isStandaloneSelected);
                if (value)
                {
                    SelectedGpsMode = GPSMode.GPS_MODE_STANDALONE;
                }
                else
                {
                    // With SUPL and LTO both supported, the SUPL flag decides: true gives MSA,
                    // false gives MSB. With SUPL alone the mode is MSA, and with no SUPL support
                    // it is MSB.
                    if (m_gpsmanager.GpsSupport.supl && m_gpsmanager.GpsSupport.lto)
                    {
                        if (IsSuplSelected)
                        {
                            SelectedGpsMode = GPSMode.GPS_MODE_MSA;
                        }
                        else
                        {
                            SelectedGpsMode = GPSMode.GPS_MODE_MSB;
                        }
                    }
                    else
                    {
                        if (m_gpsmanager.GpsSupport.supl)
                        {
                            SelectedGpsMode = GPSMode.GPS_MODE_MSA;
                        }
                        else
                        {
                            SelectedGpsMode = GPSMode.GPS_MODE_MSB;
                        }
                    }
                }
                // MSA mode does not offer the 1-second interval, so a pending interval of 1 is
                // raised to 2. The saved value is raised as well, so the interval tab does not
                // then report an unapplied change that the user never made; rejecting the mode
                // gives back the applied interval.
                if (SelectedGpsMode == GPSMode.GPS_MODE_MSA && GuiFixInterval == GpsIntervalState.FixInterval1)
                {
                    GuiFixInterval = GpsIntervalState.FixInterval2;
                    m_fixIntervalTabSavedValues["GpsFixInterval"] = (int)GpsIntervalState.FixInterval2;
                    GpsFixInterval = (int)GpsIntervalState.FixInterval2;
                }

                OnPropertyChanged("IsStandaloneSelected");
                // Dropping the cache lets Intervals add or remove the 1-second entry to suit the
                // new mode.
                cashedIntervals = null;
                OnPropertyChanged("Intervals");
                OnPropertyChanged("HasGuiFixIntervalChanged");
                OnPropertyChanged("SelectedGpsMode");
                OnPropertyChanged("HasModeTabChanged");
                OnPropertyChanged("AreModeTabSettingsDefault");
            }
            get
            {
                return m_isStandaloneSelected;
            }
        }

        /// <summary>
        /// Changes the mode only when standalone is not selected. Clearing the flag still keeps MSA
        /// when LTO is unsupported, so MSB is reached only with LTO support.
        /// </summary>
        public bool IsSuplSelected
        {
            set
            {
                m_isSuplSelected = value;
                SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.IsSuplSelected.Set", "IsSuplSelected: {0}", m_isSuplSelected);
                if (SelectedGpsMode != GPSMode.GPS_MODE_STANDALONE)
                {
                    if (value)
                    {
                        SelectedGpsMode = GPSMode.GPS_MODE_MSA;
                    }
                    else
                    {
                        if(!m_gpsmanager.IsLtoSupported)
                        {
                            SelectedGpsMode = GPSMode.GPS_MODE_MSA;
                        }
                        else
                        {
                            SelectedGpsMode = GPSMode.GPS_MODE_MSB;
                        }
                    }
                }
                // Same raise of a pending 1-second interval to FixInterval2 for MSA as in
                // IsStandaloneSelected, with the saved value moved too.
                if (SelectedGpsMode == GPSMode.GPS_MODE_MSA && GuiFixInterval == GpsIntervalState.FixInterval1)
                {
                    GuiFixInterval = GpsIntervalState.FixInterval2;
                    m_fixIntervalTabSavedValues["GpsFixInterval"] = (int)GpsIntervalState.FixInterval2;
                    GpsFixInterval = (int)GpsIntervalState.FixInterval2;
                }
                OnPropertyChanged("IsSuplSelected");
                cashedIntervals = null;
                OnPropertyChanged("Intervals");
                OnPropertyChanged("HasGuiFixIntervalChanged");
                OnPropertyChanged("HasPopUpChanged");
                OnPropertyChanged("HasModeTabChanged");
                OnPropertyChanged("AreModeTabSettingsDefault");
            }
            get
            {
                // Without LTO support this reports true whatever was stored, so the standalone
                // setter and Intervals treat SUPL as selected.
                if (!m_gpsmanager.IsLtoSupported)
                {
                    return true;
                }
                return m_isSuplSelected;
            }
        }

        public bool IsAutoSensingSupported
        {
            set
            {
                m_isAutoSensingSupported = value;
                SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.IsAutoSensingSupported.Set", "IsAutoSensingSupported: {0}", m_isAutoSensingSupported);
                OnPropertyChanged("IsAutoSensingSupported");
            }
            get
            {
                return m_isAutoSensingSupported;
            }
        }

        public bool IsAutoSensingEnabled
        {
            set
            {
                // Notifies on every set, changed or not.
                m_IsAutoSensingEnabled = value;
                SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.IsAutoSensingEnabled.Set", "IsAutoSensingEnabled: {0}", m_IsAutoSensingEnabled);
                OnPropertyChanged("IsAutoSensingEnabled");
                OnPropertyChanged("HasStartUpTabChanged");
                OnPropertyChanged("AreStartUpTabSettingsDefault");
            }
            get
            {
                return m_IsAutoSensingEnabled;
            }
        }

        /// <summary>
        /// Reads the registry on every get and stores the result in m_IsAutoSensingEnabledDefault.
        /// </summary>
        public bool IsAutoSensingEnabledDefault
        {
            get
            {
                m_IsAutoSensingEnabledDefault = RegistryHandler.GetGPSAutoSensingEnableDefault();
                return m_IsAutoSensingEnabledDefault;
            }
        }

        public bool StartGpsAtStartup
        {
            set
            {
                m_startGpsAtStartup = value;
                SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.StartGpsAtStartup.Set", "StartGpsAtStartup: {0}", m_startGpsAtStartup);
                OnPropertyChanged("StartGpsAtStartup");
                OnPropertyChanged("HasStartUpTabChanged");
                OnPropertyChanged("AreStartUpTabSettingsDefault");
            }
            get
            {
                return m_startGpsAtStartup;
            }
        }

        /// <summary>
        /// Does not touch the standalone or SUPL flags; callers set those to keep them consistent
        /// with the mode.
        /// </summary>
        public GPSMode SelectedGpsMode
        {
            set
            {
                SoldafenDbg.Logg(Severity.INFO, Block.GPS,
                             "GpsConfigObject.SelectedGpsMode.Set",
                             "Try to set: {0} as Selected Gps Mode",
                             value);
                // The device is told of the mode only when the mode really changes and
                // auto-sensing is supported.
                if (value != m_selectedGpsMode)
                {
                    m_selectedGpsMode = value;
                    SoldafenDbg.Logg(Severity.INFO, Block.GPS,
                                 "GpsConfigObject.SelectedGpsMode.Set",
                                 "SelectedGpsMode: {0}",
                                 m_selectedGpsMode);
                    
                    if (m_isAutoSensingSupported)
                    {
                        m_autoSensingConfig.gpsMode = m_selectedGpsMode;
                        m_wmCore.SetGpsAutoSensingConfig(m_autoSensingConfig);
                    }
                }
                // The default interval follows the mode on every call, even a repeated one: 2 for
                // MSA, 1 otherwise. AreFixIntervalTabSettingsDefault therefore tracks the current
                // mode.
                if (SelectedGpsMode != GPSMode.GPS_MODE_MSA)
                {
                    m_fixIntervalTabDefaultValues["GpsFixInterval"] = 1;
                }
                else
                {
                    m_fixIntervalTabDefaultValues["GpsFixInterval"] = 2;
                }
                OnPropertyChanged("SelectedGpsMode");
                OnPropertyChanged("AreFixIntervalTabSettingsDefault");
                OnPropertyChanged("IsStandaloneSelected");
                OnPropertyChanged("IsSuplSelected");
                OnPropertyChanged("AreModeTabSettingsDefault");
                OnPropertyChanged("HasModeTabChanged");
                OnPropertyChanged("HasPopUpChanged");
            }
            get
            {
                return m_selectedGpsMode;
            }
        }

        /// <summary>
        /// Shows the license dialog modally and blocks until it closes. On agreement it records the
        /// acceptance and writes it to the file at once, using the saved mode and saved tab values;
        /// the caller's next write stores the selected mode.
        /// </summary>
        private void LtoChoosen(GPSMode value)
        {

            LicenseWindow licenseWindow = new LicenseWindow(m_gpsmanager);
            licenseWindow.ShowDialog();

            if (licenseWindow.HasAgreed)
            {
                HasAcceptedLicense = true;
                SelectedGpsMode = value;
                m_dataSource.WriteConfiguration((GPSMode)m_modeTabSavedValues["SelectedGpsMode"], (int)m_fixIntervalTabSavedValues["GpsFixInterval"], (bool)m_startUpTabSavedValues["StartGpsAtStartup"], this.HasAcceptedLicense);
            }
            else
            {
                // On refusal the selection is moved off MSB. From ApplyModeTabSettings the mode is
                // MSB here, so the saved mode decides: MSA brings back the SUPL selection
                // (IsSuplSelected true while not standalone sets MSA), and anything else falls
                // back to standalone.
                if (this.SelectedGpsMode == GPSMode.GPS_MODE_STANDALONE)
                {
                    IsStandaloneSelected = true;
                }
                else if ((GPSMode)m_modeTabSavedValues["SelectedGpsMode"] == GPSMode.GPS_MODE_MSA)
                {
                    IsSuplSelected = true;
                }
                else
                {
                    this.IsStandaloneSelected = true;
                }
            }
        }

        /// <summary>
        /// Loaded by ReadConfiguration and passed along with every configuration write.
        /// </summary>
        public bool HasAcceptedLicense
        {
            get;
            set;
        }

        /// <summary>
        /// True when the pending mode differs from the saved one; throws KeyNotFoundException until
        /// Init has seeded the saved values.
        /// </summary>
        public bool HasModeTabChanged
        {
            get
            {
                return !(SelectedGpsMode == (GPSMode)m_modeTabSavedValues["SelectedGpsMode"]);
            }
        }

        /// <summary>
        /// Pending interval against saved interval. Because the MSA raise moves both values to
        /// FixInterval2, this stays false after a raise.
        /// </summary>
        public bool HasGuiFixIntervalChanged
        {
            get
            {
                return !(GuiFixInterval == (GpsIntervalState)m_fixIntervalTabSavedValues["GpsFixInterval"]);
            }

        }

        /// <summary>
        /// True when the start flag differs from its saved value. When auto-sensing is supported,
        /// it is also true when the pending auto-sensing flag differs from the value last read from
        /// or sent to the device, not the saved dictionary.
        /// </summary>
        public bool HasStartUpTabChanged
        {
            get
            {
                if ((bool)m_startUpTabSavedValues["StartGpsAtStartup"] != StartGpsAtStartup)
                {
                    return true;
                }
                if (m_isAutoSensingSupported)
                {
                    if (IsAutoSensingEnabled != m_autoSensingConfig.isAutoSensingEnabled)
                    {
                        return true;
                    }
                    else if (StartGpsAtStartup != (bool)m_startUpTabSavedValues["StartGpsAtStartup"])
                    {

                        return true;
                    }
                }
                else
                {
                    if (StartGpsAtStartup != (bool)m_startUpTabSavedValues["StartGpsAtStartup"])
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only a non-standalone selection counts: true when the SUPL settings report a change or
        /// the mode differs from the saved one.
        /// </summary>
        public bool HasPopUpChanged
        {
            get
            {
                if (!IsStandaloneSelected)
                {
                    if (m_suplConfig.HasChanged || HasModeTabChanged)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True once all three saved dictionaries hold at least one entry, which the first Init
        /// guarantees.
        /// </summary>
        public bool HasInitializedValues
        {

            get
            {
                if ((m_modeTabSavedValues.Count > 0) && (m_fixIntervalTabSavedValues.Count > 0) && (m_startUpTabSavedValues.Count > 0))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true when the pending mode differs from the default (standalone), and false when
        /// it equals it.
        /// </summary>
        public bool AreModeTabSettingsDefault
        {
            get
            {
                return !(SelectedGpsMode == (GPSMode)m_modeTabDefaultValues["SelectedGpsMode"]);
            }
        }

        /// <summary>
        /// Returns true when the pending interval differs from the mode's default. Example: MSA
        /// with FixInterval2 compares against 2 and gives false.
        /// </summary>
        public bool AreFixIntervalTabSettingsDefault
        {
            get
            {
                return !(GuiFixInterval == (GpsIntervalState)m_fixIntervalTabDefaultValues["GpsFixInterval"]);
            }
        }

        /// <summary>
        /// Auto-sensing is compared with a fresh registry read only when it is supported; the start
        /// flag is compared with its default of false.
        /// </summary>
        public bool AreStartUpTabSettingsDefault
        {
            get
            {
                if (m_isAutoSensingSupported)
                {
                    if (IsAutoSensingEnabled != IsAutoSensingEnabledDefault)
                    {
                        return true;
                    }
                }
                return !(StartGpsAtStartup == (bool)m_startUpTabDefaultValues["StartGpsAtStartup"]);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor of GpsConfigObject.
        /// </summary> 
        public GpsConfigObject()
        {
            m_dataSource = new GpsConfigurationXmlDataSource();
            m_modeTabSavedValues = new Dictionary<string, object>();
            m_fixIntervalTabSavedValues = new Dictionary<string, object>();
            m_startUpTabSavedValues = new Dictionary<string, object>();
            m_modeTabDefaultValues = new Dictionary<string, object>();
            m_fixIntervalTabDefaultValues = new Dictionary<string, object>();
            m_startUpTabDefaultValues = new Dictionary<string, object>();
        }
        #endregion


        #region Function members
       /// <summary>
       /// Initiate this object.
       /// </summary> 
        /// <param name="wmCore">A pointer to the modem interface.</param> 
        /// <param name="dispatcher">A pointer to the PageLogicPairs dispatcher.</param> 
        /// <param name="gpsManager">A pointer to the GpsManager.</param> 
        public void Init(IDevice wmCore, Dispatcher dispatcher, GPSManager gpsManager, SuplConfig suplConfig)
        {
            IsGPSConfigInitializing = true;
            m_wmCore = wmCore;
            m_dispatcher = dispatcher;
            m_gpsmanager = gpsManager;
            m_suplConfig = suplConfig;

            int errorCode = 0;
            // Only NOT_SUPPORTED marks auto-sensing as unsupported; any other code, including
            // other failures, counts as supported.
            m_autoSensingConfig = m_wmCore.GetGpsAutoSensingConfig(out errorCode);
            if (errorCode == CommonValues.NOT_SUPPORTED)
            {
                IsAutoSensingSupported = false;
            }
            else
            {
                IsAutoSensingSupported = true;
            }

            IsAutoSensingEnabled = m_autoSensingConfig.isAutoSensingEnabled;

            // Defaults must exist before ReadConfiguration, which falls back on the default
            // dictionaries when the file yields no data.
            DefaultValues();
            ReadConfiguration();
            // Saved values are seeded only while empty, so the values just read become the
            // baseline on the first Init, and a later Init keeps the earlier saved values and
            // m_appliedFixInterval.
            if (m_modeTabSavedValues.Count == 0)
            {
                m_modeTabSavedValues.Add("SelectedGpsMode", SelectedGpsMode);
                m_fixIntervalTabSavedValues.Add("GpsFixInterval", GpsFixInterval);
                m_startUpTabSavedValues.Add("IsAutoSensingEnabled", IsAutoSensingEnabled);
                m_startUpTabSavedValues.Add("StartGpsAtStartup", StartGpsAtStartup);
                m_appliedFixInterval = GpsFixInterval;
            }

            // The pending interval starts equal to the saved one, so no interval change is
            // reported after loading.
            GuiFixInterval = (GpsIntervalState)m_fixIntervalTabSavedValues["GpsFixInterval"];

            // Re-running both flag setters makes the derived mode, the MSA interval raise and the
            // interval list agree with the loaded mode.
            IsStandaloneSelected = (SelectedGpsMode == GPSMode.GPS_MODE_STANDALONE);
            IsSuplSelected = (SelectedGpsMode == GPSMode.GPS_MODE_MSA);

            IsGPSConfigInitializing = false;
            OnPropertyChanged("HasModeTabChanged");
            OnPropertyChanged("AreModeTabSettingsDefault");
            OnPropertyChanged("Intervals");

            // A stored interval of 0 without single-shot support is replaced by the mode's default
            // (2 for MSA, 1 otherwise) and applied at once, which writes it to the file and the
            // device.
            if (GpsFixInterval == 0 && !m_gpsmanager.IsSingleShotSupported)
            {
                if(SelectedGpsMode == GPSMode.GPS_MODE_MSA)
                {
                    GuiFixInterval = GpsIntervalState.FixInterval2;
                }
                else
                {
                    GuiFixInterval = GpsIntervalState.FixInterval1;
                }
                ApplyFixIntervalTabSettings();
            }
        }
        #endregion

        #region -> Common
        /// <summary>
        /// Call-back from the form to apply settings in Mode Tab, Fix Interval Tab and Start Up Tab of the GpsConfigWindow.
        /// </summary> 
        public void ApplyAllValues()
        {
            ApplyFixIntervalTabSettings();
            ApplyModeTabSettings();
            ApplyStartUpTabSettings();
        }

       /// <summary>
       /// Call-back from the form to cancel unsaved settings in all tabs of the GpsConfigWindow.
       /// </summary>
        public void RejectAllChanges()
        {
            RejectModeTabSettings();
            RejectFixIntervalTabSettings();
            RejectStartUpTabSettings();
            RejectPopUpSettings();
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.RejectAllChanges", "Reject unsaved settings. Current settings: SelectedGpsMode= " + SelectedGpsMode + ", GuiFixInterval= " + GuiFixInterval + ", IsAutoSensingEnabled= " + IsAutoSensingEnabled + ", StartGpsAtStartup= " + StartGpsAtStartup);
        }

        /// <summary>
        /// Read Mode Tab, Fix Interval Tab and Start Up Tab settings from the GpsConfigFile.
        /// </summary>
        public void ReadConfiguration()
        {
            GpsConfigData configData = m_dataSource.ReadConfiguration();
            if (configData != null)
            {
                HasAcceptedLicense = configData.HasAcceptedLicense;
                SelectedGpsMode = configData.SelectedGpsMode;
                StartGpsAtStartup = configData.StartGpsAtStartup;
            }
            else
            {
                HasAcceptedLicense = false;
                SelectedGpsMode = (GPSMode)m_modeTabDefaultValues["SelectedGpsMode"];
                StartGpsAtStartup = (bool)m_startUpTabDefaultValues["StartGpsAtStartup"];
            }

            // The SUPL flag is set before the standalone flag because the standalone setter picks
            // MSA or MSB from it. Example: file mode MSB with SUPL and LTO supported sets both
            // flags false, and the standalone setter then picks MSB.
            IsSuplSelected = (SelectedGpsMode == GPSMode.GPS_MODE_MSA);
            IsStandaloneSelected = (SelectedGpsMode == GPSMode.GPS_MODE_STANDALONE);
            // An interval of -1 counts as none stored, and the mode's default is used instead.
            if (configData != null && configData.GpsFixInterval != -1)
            {
                GpsFixInterval = configData.GpsFixInterval;
            }
            else
            {
                if (SelectedGpsMode != GPSMode.GPS_MODE_MSA)
                {
                    GpsFixInterval = (int)m_fixIntervalTabDefaultValues["GpsFixInterval"];
                }
                else
                {
                    // For MSA the default interval is 2.
                    m_fixIntervalTabDefaultValues["GpsFixInterval"] = 2;
                    GpsFixInterval = (int)m_fixIntervalTabDefaultValues["GpsFixInterval"];
                }
            }

            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.ReadConfiguration", "GPS Settings read from XML");
        }
        #endregion

        #region -> Default
        /// <summary>
        /// Load default values for all tabs for the GpsConfigWindow.
        /// </summary>
        private void DefaultValues()
        {
            if (m_modeTabDefaultValues.Count != 0)
            {
                m_modeTabDefaultValues.Clear();
            }
            if (m_fixIntervalTabDefaultValues.Count != 0)
            {
                m_fixIntervalTabDefaultValues.Clear();
            }
            if (m_startUpTabDefaultValues.Count != 0)
            {
                m_startUpTabDefaultValues.Clear();
            }

            m_modeTabDefaultValues.Add("SelectedGpsMode", GPSMode.GPS_MODE_STANDALONE);
            m_fixIntervalTabDefaultValues.Add("GpsFixInterval", 1);
            // The auto-sensing default comes from the registry; reading it also fills
            // m_IsAutoSensingEnabledDefault.
            m_startUpTabDefaultValues.Add("IsAutoSensingEnabled", IsAutoSensingEnabledDefault);
            m_startUpTabDefaultValues.Add("StartGpsAtStartup", false);
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.ReadConfiguration", "Default settings loaded");
        }

        /// <summary>
        /// Call-back from the form to set default value and apply changes in Mode Tab of the GpsConfigWindow.
        /// </summary>
        private void SetDefaultModeTabSettings()
        {
            SelectedGpsMode = (GPSMode)m_modeTabDefaultValues["SelectedGpsMode"];
            // Re-running the standalone setter keeps the flags, mode and interval list consistent
            // with the default mode.
            IsStandaloneSelected = (SelectedGpsMode == GPSMode.GPS_MODE_STANDALONE);
            OnPropertyChanged("IsStandaloneSelected");
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.SetDefaultModeTabSettings", "Set Default: SelectedGpsMode= " + SelectedGpsMode);
            ApplyModeTabSettings();
        }

       /// <summary>
       /// Call-back from the form to set default value and apply changes in Fix Interval Tab of the GpsConfigWindow.
       /// </summary>
        private void SetDefaultFixIntervalTabSettings()
        {
            GuiFixInterval = (GpsIntervalState)m_fixIntervalTabDefaultValues["GpsFixInterval"];
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.SetDefaultFixIntervalTabSettings", "Set Default: GuiFixInterval= " + GuiFixInterval);
            ApplyFixIntervalTabSettings();
        }

      /// <summary>
      /// Call-back from the form to set default value and apply changes in Start Up Tab of the GpsConfigWindow.
      /// </summary>
       private void SetDefaultStartUpTabSettings()
       {
           if (m_isAutoSensingSupported)
           {
               m_autoSensingConfig.isAutoSensingEnabled = m_IsAutoSensingEnabledDefault;
               m_wmCore.SetGpsAutoSensingConfig(m_autoSensingConfig);
               IsAutoSensingEnabled = (bool)m_startUpTabDefaultValues["IsAutoSensingEnabled"];
           }
           StartGpsAtStartup = (bool)m_startUpTabDefaultValues["StartGpsAtStartup"];
           SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.SetDefaultStartUpTabSettings", "Set Default: StartGpsAtStartup= " + StartGpsAtStartup + ", IsAutoSensingEnabled= " + IsAutoSensingEnabled);
           ApplyStartUpTabSettings();
       }
       #endregion

        #region -> Apply
        /// <summary>
        /// Call-back from the form to apply changes in Mode Tab of the GpsConfigWindow.
        /// </summary>
        private void ApplyModeTabSettings()
        {
            //When GPS mode is MSB and license has not been accepted, license window pops up.
            if (SelectedGpsMode == GPSMode.GPS_MODE_MSB && this.HasAcceptedLicense == false)
            {
                LtoChoosen(SelectedGpsMode);
            }
            this.m_dataSource.WriteConfiguration(this.SelectedGpsMode, (int)m_fixIntervalTabSavedValues["GpsFixInterval"], (bool)m_startUpTabSavedValues["StartGpsAtStartup"], this.HasAcceptedLicense);
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.ApplyModeTabSettings", "Apply: SelectedGpsMode= " + SelectedGpsMode);
            OnPropertyChanged("IsStandaloneSelected");
            // The SUPL enable flag is sent only when LTO is unsupported or MSA is chosen. Example:
            // with LTO supported, switching to MSB or standalone leaves the device's SUPL setting
            // unchanged; without LTO, choosing standalone sends EnableSupl false.
            if (!m_gpsmanager.IsLtoSupported || this.SelectedGpsMode == GPSMode.GPS_MODE_MSA)
            {
                if (m_suplConfig != null)
                {
                    m_suplConfig.EnableSupl = (this.SelectedGpsMode == GPSMode.GPS_MODE_MSA);
                    m_wmCore.SetGpsSuplConfig(m_suplConfig.GetGpsSuplConfigStruct());
                    SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsManager.SelectedGpsMode.Set", "Update the EnableSupl flag in the registry");
                }
            }
            AcceptModeTabSettings();
            // Example: standalone with 1 applied, then SUPL picked, raises the saved interval to 2
            // without applying it. Re-applying here sends 2 to the device's auto-sensing config
            // and moves m_appliedFixInterval to 2, so a later reject has nothing to undo.
            if ((int)m_fixIntervalTabSavedValues["GpsFixInterval"] == 2 && SelectedGpsMode == GPSMode.GPS_MODE_MSA)
            {
                ApplyFixIntervalTabSettings();
            }
            OnPropertyChanged("SelectedGpsMode");
            OnPropertyChanged("HasModeTabChanged");
            OnPropertyChanged("HasPopUpChanged");
            OnPropertyChanged("AreModeTabSettingsDefault");
        }

        /// <summary>
        /// Call-back from the form to apply changes in Fix Interval Tab of the GpsConfigWindow.
        /// </summary>
        private void ApplyFixIntervalTabSettings()
        {
            GpsFixInterval = (int)GuiFixInterval;
            this.m_dataSource.WriteConfiguration((GPSMode)m_modeTabSavedValues["SelectedGpsMode"], GpsFixInterval, (bool)m_startUpTabSavedValues["StartGpsAtStartup"], this.HasAcceptedLicense);
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.ApplyFixIntervalTabSettings", "Apply: GpsFixInterval= " + (GpsIntervalState)GpsFixInterval);
            if (m_isAutoSensingSupported)
            {
                m_autoSensingConfig.fixInterrval = GpsFixInterval;
                m_wmCore.SetGpsAutoSensingConfig(m_autoSensingConfig);
            }
            AcceptFixIntervalTabSettings();
            OnPropertyChanged("HasGuiFixIntervalChanged");
            OnPropertyChanged("AreFixIntervalTabSettingsDefault");
        }

        /// <summary>
        /// Call-back from the form to apply changes in Start Up Tab of the GpsConfigWindow.
        /// </summary>
        private void ApplyStartUpTabSettings()
        {
            this.m_dataSource.WriteConfiguration((GPSMode)m_modeTabSavedValues["SelectedGpsMode"], (int)m_fixIntervalTabSavedValues["GpsFixInterval"], StartGpsAtStartup, this.HasAcceptedLicense);
            if (IsAutoSensingSupported == true)
            {
                m_autoSensingConfig.isAutoSensingEnabled = IsAutoSensingEnabled;
                m_wmCore.SetGpsAutoSensingConfig(m_autoSensingConfig);
            }
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.ApplyStartUpTabSettings", "Apply: StartGpsAtStartup= " + StartGpsAtStartup + ", IsAutoSensingEnabled= " + IsAutoSensingEnabled);
            AcceptStartUpTabSettings();
            OnPropertyChanged("HasStartUpTabChanged");
            OnPropertyChanged("AreStartUpTabSettingsDefault");
        }


        /// <summary>
        /// When changes in Mode Tab of the GpsConfigWindow are applied, saved values are refreshed and properties relevant for the Mode Tab form are reevaluated.
        /// </summary>
        private void AcceptModeTabSettings()
        {
            m_modeTabSavedValues["SelectedGpsMode"] = SelectedGpsMode;
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.AcceptModeTabSettings", "Saved value: SelectedGpsMode= " + SelectedGpsMode);
            OnPropertyChanged("HasModeTabChanged");
            OnPropertyChanged("AreModeTabSettingsDefault");
        }

        /// <summary>
        /// When changes in Fix Interval Tab of the GpsConfigWindow are applied, saved values are refreshed and properties relevant for the Mode Tab form are reevaluated.
        /// </summary>
        private void AcceptFixIntervalTabSettings()
        {
            m_fixIntervalTabSavedValues["GpsFixInterval"] = GpsFixInterval;
            m_appliedFixInterval = GpsFixInterval;
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.AcceptFixIntervalTabSettings", "Saved value: GpsFixInterval" + (GpsIntervalState)GpsFixInterval);
            OnPropertyChanged("HasGuiFixIntervalChanged");
            OnPropertyChanged("AreFixIntervalTabSettingsDefault");
        }

        /// <summary>
        /// When changes in Start Up Tab of the GpsConfigWindow are applied, saved values are refreshed and properties relevant for the Mode Tab form are reevaluated.
        /// </summary>
        private void AcceptStartUpTabSettings()
        {
            m_startUpTabSavedValues["StartGpsAtStartup"] = StartGpsAtStartup;
            m_startUpTabSavedValues["IsAutoSensingEnabled"] = IsAutoSensingEnabled;
            SoldafenDbg.Logg(Severity.INFO, Block.GPS, "GpsConfigObject.AcceptStartUpTabSettings", "Saved value: StartGpsAtStartup=" + StartGpsAtStartup + " IsAutoSensingEnabled=" + IsAutoSensingEnabled);
            OnPropertyChanged("HasStartUpTabChanged");
            OnPropertyChanged("AreStartUpTabSettingsDefault");
        }
        #endregion

        #region -> Reject
        /// <summary>
        /// Cancel unsaved settings in the Mode Tab of the GpsConfigWindow.
        /// </summary>
        private void RejectModeTabSettings()
        {
            RejectRaisedFixInterval();
            SelectedGpsMode = (GPSMode)m_modeTabSavedValues["SelectedGpsMode"];
            IsSuplSelected = (SelectedGpsMode == GPSMode.GPS_MODE_MSA);
            IsStandaloneSelected = (SelectedGpsMode == GPSMode.GPS_MODE_STANDALONE);
            OnPropertyChanged("HasModeTabChanged");
            OnPropertyChanged("AreModeTabSettingsDefault");
            OnPropertyChanged("HasPopUpChanged");
        }

        /// <summary>
        /// Cancel unsaved settings in the Fix Interval Tab of the GpsConfigWindow.
        /// </summary>
        private void RejectFixIntervalTabSettings()
        {
            GuiFixInterval = (GpsIntervalState)m_fixIntervalTabSavedValues["GpsFixInterval"];
            OnPropertyChanged("HasGuiFixIntervalChanged");
            OnPropertyChanged("AreFixIntervalTabSettingsDefault");
        }

        /// <summary>
        /// An interval raised to 2 for MSA was never applied, so it goes back with the mode.
        /// </summary>
        private void RejectRaisedFixInterval()
        {
            if ((int)m_fixIntervalTabSavedValues["GpsFixInterval"] != m_appliedFixInterval)
            {
                GuiFixInterval = (GpsIntervalState)m_appliedFixInterval;
                m_fixIntervalTabSavedValues["GpsFixInterval"] = m_appliedFixInterval;
                GpsFixInterval = m_appliedFixInterval;
            }
        }

        /// <summary>
        /// Cancel unsaved settings in the Start Up Tab of the GpsConfigWindow.
        /// </summary>
        private void RejectStartUpTabSettings()
        {
            IsAutoSensingEnabled = (bool)m_startUpTabSavedValues["IsAutoSensingEnabled"];
            StartGpsAtStartup = (bool)m_startUpTabSavedValues["StartGpsAtStartup"];
            OnPropertyChanged("HasStartUpTabChanged");
            OnPropertyChanged("AreStartUpTabSettingsDefault");
        }

        /// <summary>
        /// Same restore as the mode tab reject, plus a SelectedGpsMode notice; m_suplConfig is not
        /// touched.
        /// </summary>
        public void RejectPopUpSettings()
        {
            RejectRaisedFixInterval();
            SelectedGpsMode = (GPSMode)m_modeTabSavedValues["SelectedGpsMode"];
            IsSuplSelected = (SelectedGpsMode == GPSMode.GPS_MODE_MSA);
            IsStandaloneSelected = (SelectedGpsMode == GPSMode.GPS_MODE_STANDALONE);
            OnPropertyChanged("SelectedGpsMode");
            OnPropertyChanged("HasModeTabChanged");
            OnPropertyChanged("AreModeTabSettingsDefault");
            OnPropertyChanged("HasPopUpChanged");
        }
        #endregion

        #region -> ICommand Members

        /// <summary>
        /// Every command is always reported as executable.
        /// </summary>
        public bool CanExecute(object parameter)
        {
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

        /// <summary>
        /// The parameter is cast to string, so a non-string parameter throws InvalidCastException,
        /// while null or an unknown name does nothing. Each SetDefault command also applies its tab
        /// at once.
        /// </summary>
        public void Execute(object parameter)
        {
            string command = (string)parameter;

            switch (command)
            {
                case "ApplyMode":
                    ApplyModeTabSettings();
                    break;
                case "SetDefaultMode":
                    SetDefaultModeTabSettings();
                    break;
                case "ApplyFixInterval":
                    ApplyFixIntervalTabSettings();
                    break;
                case "SetDefaultFixInterval":
                    SetDefaultFixIntervalTabSettings();
                    break;
                case "ApplyStartUp":
                    ApplyStartUpTabSettings();
                    break;
                case "SetDefaultStartUp":
                    SetDefaultStartUpTabSettings();
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Lets other types in the assembly raise change notifications for this object's
        /// properties.
        /// </summary>
        internal void FirePropertyChanged(string name)
        {
            this.OnPropertyChanged(name);
        }
    }
}
