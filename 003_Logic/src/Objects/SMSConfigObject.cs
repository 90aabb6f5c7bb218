/*
 * Keeps the SMS settings for five groups (config, send, receive, number and memory), binds each
 * setting to a property, and exposes apply and set-default actions through ICommand string
 * parameters. Each setting exists twice: the edit value behind a property, and an entry in
 * m_savedConfigValues holding the last loaded or applied value. A third dictionary holds the
 * defaults, partly read from the device at construction. Loading reads the XML data source and the
 * device; Apply copies edit values into the snapshot, writes the whole snapshot to the data source
 * and sends an SMSConfig to the device; Reject copies the snapshot back. The concatenation limit
 * and the data path fields are static, so all instances and the static members share them.
 */
namespace Logic.Objects
{
    using Calvalin.SOLDAFEN;
    using Calvalin.SOLDAFEN.Debug;
    using Logic.Common;
    using Logic.Controls;
    using Logic.DataSource;
    using Logic.Lang;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Acts as its own command. Execute maps a string parameter to one group's apply or set-default
    /// action, and CanExecute always returns true. Each group has a HasChanged property that
    /// compares the edit values with the snapshot and a SettingsAreDefault property that compares
    /// them with the defaults. Every setter raises change notices for both, so bound controls
    /// re-evaluate them after each edit.
    /// </summary>
    public class SMSConfigObject : BindableObject, ICommand
    {
        /// <summary>
        /// Device handle used to read and write the SMS configuration, read the MSISDN and read the
        /// storage status. Only the parameterised constructor sets it.
        /// </summary>
        private IDevice m_wmCore;
        /// <summary>
        /// The field is static, so every instance shares one limit and the static
        /// NbrOfMessagesAllowed can read it. MaxConcatenated reads and writes this field directly
        /// and has no per-instance copy.
        /// </summary>
        private static int m_maxConcatenated;
        /// <summary>
        /// ReadConfiguration returns a whole SMSConfigObject, and single fields are copied from it.
        /// WriteConfiguration takes the entire snapshot dictionary, so every write persists all
        /// keys, not just the group being applied.
        /// </summary>
        private SmsConfigurationXmlDataSource m_dataSource;
        /// <summary>
        /// Last loaded or applied value per setting, keyed by property name. HasChanged compares
        /// against it, the Reject methods restore from it, and the Apply methods read the other
        /// groups' fields from it when they build an SMSConfig. Every one of those casts needs its
        /// key to be present.
        /// </summary>
        private Dictionary<string, object> m_savedConfigValues;
        /// <summary>
        /// Default per setting, with the same keys as the snapshot. The service center comes from
        /// the device at construction, delivery report and max length come from RegistryHandler,
        /// and the rest are fixed values in the constructor.
        /// </summary>
        private Dictionary<string, object> m_dafaultConfigValues;
        /// <summary>
        /// Raised with the saved limit when the MaxConcatenated setter refuses a lower value. That
        /// refusal only happens while at least one handler is attached.
        /// </summary>
        public event SmsMaxConcatDelegate SmsMaxConcatUpdate;
        private string m_phoneNumber;
        private string m_smsMemoryLeft;
        private string phoneBookMemoryLeft;
        /// <summary>
        /// Cache of localized label to enum value for the combo boxes. It is set back to null on a
        /// language change, so the next read rebuilds it with labels in the new language.
        /// </summary>
        public Dictionary<string, SMSValidityPeriod> m_cashedSMSValidityPeriods;
        public Dictionary<string, SMSConnectionType> m_cashedSMSConnectionTypes;
        private string m_serviceCenter;
        private bool m_useSIMServiceCenterNumber;
        private SMSValidityPeriod m_ValidityPeriod;
        /// <summary>
        /// These two flags enter the snapshot only once Initialize adds their keys. Their
        /// properties raise no change notices.
        /// </summary>
        private bool wm5SmsPhoneBookSync;
        private bool longSmsSupportInitialized;
        private bool m_DeliveryReport;
        private bool m_RequestReply;
        private SMSConnectionType m_ConnectionType;
        private bool m_AutoRetrySending;
        private bool m_ShowClassZeroSMS;
        private bool m_IncludeSMSBodyInReply;
        private bool m_PlaySoundOnNewSMS;
        private bool m_ShowAnimationOnNewSMS;
        /// <summary>
        /// These data-path fields are static so the static CustomSmsXmlFile and
        /// UseDefaultSmsXmlFile can read them. m_SmsDataPath holds the applied path and
        /// m_SmsDataPathGui the path being edited; HasSmsDataPathChanged compares the two.
        /// m_UseCustomDataPath is the box being edited and m_UseCustomDataPathApplied the applied one.
        /// </summary>
        private static bool m_UseCustomDataPath;
        private static bool m_UseCustomDataPathApplied;
        private static string m_SmsDataPath;
        private static string m_SmsDataPathGui;
        private bool m_UseCustomSound;
        private string m_NewSMSSoundPath;

        public SMSConfigObject()
        {
        }

        /// <summary>
        /// The order of steps matters. The group properties are loaded first, and the snapshot is
        /// then built from them, so it starts equal to the loaded values and every HasChanged
        /// starts false. Defaults are built after that, and Initialize runs last because it adds
        /// keys to the existing snapshot.
        /// </summary>
        public SMSConfigObject(IDevice p_wmCore)
        {
            this.m_wmCore = p_wmCore;
            this.m_dataSource = new SmsConfigurationXmlDataSource();
            // The limit choices are filled before loading, so they exist by the time bindings read
            // them.
            this.initDictionaries();
            this.GetAllSavedValues();
            this.m_savedConfigValues = new Dictionary<string, object>();
            this.m_savedConfigValues.Add("ServiceCenter", this.ServiceCenter);
            this.m_savedConfigValues.Add("ValidityPeriod", this.ValidityPeriod);
            this.m_savedConfigValues.Add("DeliveryReport", this.DeliveryReport);
            this.m_savedConfigValues.Add("RequestReply", this.RequestReply);
            this.m_savedConfigValues.Add("ConnectionType", this.ConnectionType);
            this.m_savedConfigValues.Add("MaxConcatenated", this.MaxConcatenated);
            this.m_savedConfigValues.Add("AutoRetrySending", this.AutoRetrySending);
            this.m_savedConfigValues.Add("ShowClassZeroSMS", this.ShowClassZeroSMS);
            this.m_savedConfigValues.Add("IncludeSMSBodyInReply", this.IncludeSMSBodyInReply);
            this.m_savedConfigValues.Add("PlaySoundOnNewSMS", this.PlaySoundOnNewSMS);
            this.m_savedConfigValues.Add("ShowAnimationOnNewSMS", this.ShowAnimationOnNewSMS);
            this.m_savedConfigValues.Add("UseSIMServiceCenterNumber", this.UseSIMServiceCenterNumber);
            this.m_savedConfigValues.Add("UseCustomDataPath", this.UseCustomDataPath);
            // The snapshot and the applied path keep the loaded path; the defaults get an empty one.
            this.m_savedConfigValues.Add("SmsDataPath", m_SmsDataPath);
            this.m_savedConfigValues.Add("UseCustomSound", this.UseCustomSound);
            this.m_savedConfigValues.Add("NewSMSSoundPath", this.NewSMSSoundPath);
            // The status out value is not checked here; only the returned service center feeds the
            // defaults and SIMServiceCenter.
            int status = 0;
            SMSConfig smsconfiguration = this.m_wmCore.SetSMSDefaultConfig(out status);
            this.m_dafaultConfigValues = new Dictionary<string, object>();
            this.m_dafaultConfigValues.Add("ServiceCenter", smsconfiguration.serviceCenter);
            this.m_dafaultConfigValues.Add("ValidityPeriod", SMSValidityPeriod.One_week);
            // Two defaults come from RegistryHandler, so they can differ between installations;
            // the others are constants.
            this.m_dafaultConfigValues.Add("DeliveryReport", RegistryHandler.GetDefaultIsSMSDeliveryReportEnabled());
            this.m_dafaultConfigValues.Add("RequestReply", false);
            this.m_dafaultConfigValues.Add("ConnectionType", SMSConnectionType.CircuitSwitchedAuto);
            this.m_dafaultConfigValues.Add("MaxConcatenated", RegistryHandler.GetDefaultSMSMaxLength());
            this.m_dafaultConfigValues.Add("AutoRetrySending", false);
            this.m_dafaultConfigValues.Add("ShowClassZeroSMS", true);
            this.m_dafaultConfigValues.Add("IncludeSMSBodyInReply", false);
            this.m_dafaultConfigValues.Add("PlaySoundOnNewSMS", false);
            this.m_dafaultConfigValues.Add("ShowAnimationOnNewSMS", false);
            this.m_dafaultConfigValues.Add("UseSIMServiceCenterNumber", true);
            this.m_dafaultConfigValues.Add("UseCustomDataPath", false);
            this.m_dafaultConfigValues.Add("SmsDataPath", string.Empty);
            this.m_dafaultConfigValues.Add("UseCustomSound", false);
            this.m_dafaultConfigValues.Add("NewSMSSoundPath", string.Empty);
            // The handler clears both combo-box caches, so labels follow the current language.
            this.Message.LanguageChanged += new LanguageChangedEventHandler(this.Message_LanguageChanged);
            this.Initialize();
        }

        /// <summary>
        /// Reads the store again only to copy the two one-off flags and add them to the snapshot.
        /// The ContainsKey guards stop Add from throwing on a key that is already present.
        /// UpdateWm5SmsPhoneBookSync, SetLongSmsSupport and ResetLongSmsSupport all do nothing
        /// until these keys exist.
        /// </summary>
        private void Initialize()
        {
            SMSConfigObject savedConfig = this.m_dataSource.ReadConfiguration();
            this.Wm5SmsPhoneBookSync = savedConfig.wm5SmsPhoneBookSync;
            if (!this.m_savedConfigValues.ContainsKey("Wm5SmsPhoneBookSync"))
            {
                this.m_savedConfigValues.Add("Wm5SmsPhoneBookSync", this.wm5SmsPhoneBookSync);
            }
            this.LongSmsSupportInitialized = savedConfig.longSmsSupportInitialized;
            if (!this.m_savedConfigValues.ContainsKey("LongSmsSupportInitialized"))
            {
                this.m_savedConfigValues.Add("LongSmsSupportInitialized", this.longSmsSupportInitialized);
            }
        }

        /// <summary>
        /// Dropping the caches and raising notices for both lists makes bound combo boxes read the
        /// getters again. The getters then rebuild the maps with the new labels, while the selected
        /// enum values stay as they were.
        /// </summary>
        private void Message_LanguageChanged()
        {
            this.m_cashedSMSValidityPeriods = null;
            this.m_cashedSMSConnectionTypes = null;
            this.OnPropertyChanged("SMSValidityPeriods");
            this.OnPropertyChanged("SMSConnectionTypes");
        }

        /// <summary>
        /// Maps display string to value for the concatenation limit, 1 to 10. This range matches
        /// the clamp GetSavedConfigTabSettings applies to stored values.
        /// </summary>
        private void initDictionaries()
        {
            this.ConcatenatedRange = new Dictionary<string, int>();
            this.ConcatenatedRange.Add("1", 1);
            this.ConcatenatedRange.Add("2", 2);
            this.ConcatenatedRange.Add("3", 3);
            this.ConcatenatedRange.Add("4", 4);
            this.ConcatenatedRange.Add("5", 5);
            this.ConcatenatedRange.Add("6", 6);
            this.ConcatenatedRange.Add("7", 7);
            this.ConcatenatedRange.Add("8", 8);
            this.ConcatenatedRange.Add("9", 9);
            this.ConcatenatedRange.Add("10", 10);
        }

        /// <summary>
        /// Updates the snapshot and the field together, then persists the whole snapshot directly.
        /// It sends no device config and raises no change notice.
        /// </summary>
        public void UpdateWm5SmsPhoneBookSync(bool hasInit)
        {
            if (this.m_savedConfigValues.ContainsKey("Wm5SmsPhoneBookSync"))
            {
                this.m_savedConfigValues["Wm5SmsPhoneBookSync"] = hasInit;
                this.wm5SmsPhoneBookSync = hasInit;
                this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
            }
        }

        /// <summary>
        /// The snapshot is set before the property on purpose. If the setter refuses a lower value
        /// while a message is being composed, it reverts to the snapshot value, which is already
        /// maxConcatenatedNewDefault. Example: with a limit of 5, text being composed and a handler
        /// attached, passing 3 shows the notice and still ends at 3.
        /// </summary>
        public void SetLongSmsSupport(int maxConcatenatedNewDefault)
        {
            if (this.m_savedConfigValues.ContainsKey("LongSmsSupportInitialized"))
            {
                this.m_savedConfigValues["LongSmsSupportInitialized"] = true;
                this.longSmsSupportInitialized = true;
                this.m_savedConfigValues["MaxConcatenated"] = maxConcatenatedNewDefault;
                this.MaxConcatenated = maxConcatenatedNewDefault;
                this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
                // The setter has already raised the other notices for an accepted value; this one
                // covers the snapshot change.
                this.OnPropertyChanged("ConfigTabHasChanged");
            }
        }

        /// <summary>
        /// Persists only the flag. MaxConcatenated and the other settings keep their current
        /// values.
        /// </summary>
        public void ResetLongSmsSupport()
        {
            if (this.m_savedConfigValues.ContainsKey("LongSmsSupportInitialized"))
            {
                this.m_savedConfigValues["LongSmsSupportInitialized"] = false;
                this.longSmsSupportInitialized = false;
                this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
            }
        }

        /// <summary>
        /// Reloads every group from the store and the device, then applies all of them. That writes
        /// the snapshot back and sends the settings to the device again.
        /// </summary>
        public void SyncNoteBookWithModule()
        {
            this.GetAllSavedValues();
            this.ApplyAllValues();
        }

        /// <summary>
        /// Each Get method calls ReadConfiguration on its own. The memory group is only read, so
        /// ApplyAllValues has no counterpart for it.
        /// </summary>
        public void GetAllSavedValues()
        {
            this.GetSavedConfigTabSettings();
            this.GetSavedSendTabSettings();
            this.GetSavedReceiveTabSettings();
            this.GetSavedNumberTabSettings();
            this.GetSavedMemoryTabSettings();
        }

        /// <summary>
        /// Three of these send an SMSConfig to the device (config, send and number). The receive
        /// group only updates the snapshot and the store.
        /// </summary>
        public void ApplyAllValues()
        {
            this.ApplyConfigTabSettings();
            this.ApplySendTabSettings();
            this.ApplyReceiveTabSettings();
            this.ApplyNumberTabSettings();
        }

        /// <summary>
        /// Restores the send, receive and number edit values from the snapshot. Nothing is
        /// persisted or sent to the device.
        /// </summary>
        public void RejectPopUpChanges()
        {
            this.RejectSendTabSettings();
            this.RejectReceiveTabSettings();
            this.RejectNumberTabSettings();
        }

        /// <summary>
        /// Covers the config group, so together with RejectPopUpChanges every editable group can be
        /// reverted.
        /// </summary>
        public void RejectTabChanges()
        {
            this.RejectConfigTabSettings();
        }

        public void RejectAllChanges()
        {
            this.RejectPopUpChanges();
            this.RejectTabChanges();
        }

        /// <summary>
        /// Copies the defaults into the edit properties and applies them at once, so a set-default
        /// action is saved and sent without a separate apply. The edit data path is not reset.
        /// Because the default box is false, UseDefaultSmsXmlFile is true after the apply whatever
        /// path is held.
        /// </summary>
        private void SetDefaultConfigTabSettings()
        {
            this.MaxConcatenated = (int) this.m_dafaultConfigValues["MaxConcatenated"];
            this.ValidityPeriod = (SMSValidityPeriod) this.m_dafaultConfigValues["ValidityPeriod"];
            this.ConnectionType = (SMSConnectionType) this.m_dafaultConfigValues["ConnectionType"];
            this.ShowClassZeroSMS = (bool) this.m_dafaultConfigValues["ShowClassZeroSMS"];
            this.UseCustomDataPath = (bool) this.m_dafaultConfigValues["UseCustomDataPath"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.SetDefaultConfigTabSettings", "Using Default settings i ConfigTab");
            this.ApplyConfigTabSettings();
        }

        /// <summary>
        /// Resets the send group's four values and applies them, so the device gets the default
        /// delivery report and request reply straight away.
        /// </summary>
        private void SetDefaultSendTabSettings()
        {
            this.DeliveryReport = (bool) this.m_dafaultConfigValues["DeliveryReport"];
            this.RequestReply = (bool) this.m_dafaultConfigValues["RequestReply"];
            this.AutoRetrySending = (bool) this.m_dafaultConfigValues["AutoRetrySending"];
            this.IncludeSMSBodyInReply = (bool) this.m_dafaultConfigValues["IncludeSMSBodyInReply"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.SetDefaultSendTabSettings", "Using Default settings i Send Tab");
            this.ApplySendTabSettings();
        }

        /// <summary>
        /// The receive defaults are only saved, because ApplyReceiveTabSettings sends nothing to
        /// the device.
        /// </summary>
        private void SetDefaultReceiveTabSettings()
        {
            this.ShowAnimationOnNewSMS = (bool) this.m_dafaultConfigValues["ShowAnimationOnNewSMS"];
            this.PlaySoundOnNewSMS = (bool) this.m_dafaultConfigValues["PlaySoundOnNewSMS"];
            this.UseCustomSound = (bool) this.m_dafaultConfigValues["UseCustomSound"];
            this.NewSMSSoundPath = (string) this.m_dafaultConfigValues["NewSMSSoundPath"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.SetDefaultReceiveTabSettings", "Using Default settings i Receive Tab");
            this.ApplyReceiveTabSettings();
        }

        /// <summary>
        /// The default SIM flag is true, so ApplyNumberTabSettings then replaces the default
        /// service center with the one the device reports at that moment.
        /// </summary>
        private void SetDefaultNumberTabSettings()
        {
            this.ServiceCenter = (string) this.m_dafaultConfigValues["ServiceCenter"];
            this.UseSIMServiceCenterNumber = (bool) this.m_dafaultConfigValues["UseSIMServiceCenterNumber"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.SetDefaultNumberTabSettings", "Using Default settings i Number Tab");
            this.ApplyNumberTabSettings();
        }

        /// <summary>
        /// Sends this group's own validity period and connection type from the edit properties.
        /// Service center, delivery report and request reply come from the snapshot, so unapplied
        /// edits in other groups are not pushed. Accept then persists the group.
        /// </summary>
        private void ApplyConfigTabSettings()
        {
            // The edit path and box are compared with the applied ones before they become the
            // applied ones, so a changed folder or box reloads the message list from the new file.
            bool pathHasChanged = this.HasSmsDataPathChanged || this.UseCustomDataPath != m_UseCustomDataPathApplied;
            // Example: applied box true with path A, edit box false. pathHasChanged is true and
            // the message store is told to update its path. With both the box and the path
            // unchanged, no update call is made.
            m_SmsDataPath = this.SmsDataPath;
            m_UseCustomDataPathApplied = this.UseCustomDataPath;
            if (pathHasChanged)
            {
                // The static applied fields were updated just above, so UseDefaultSmsXmlFile and
                // CustomSmsXmlFile already return the new values when this is called.
                SMSManager.Instance().UpdateSmsDataBasePath();
            }
            SMSConfig config = new SMSConfig {
                serviceCenter = (string) this.m_savedConfigValues["ServiceCenter"],
                validityPeriod = this.ValidityPeriod,
                deliveryReport = (bool) this.m_savedConfigValues["DeliveryReport"],
                requestReply = (bool) this.m_savedConfigValues["RequestReply"],
                connectionType = this.ConnectionType
            };
            this.m_wmCore.SetSMSConfig(config);
            this.AcceptConfigTabSettings();
            this.OnPropertyChanged("ConfigTabHasChanged");
        }

        /// <summary>
        /// Mirrors the config apply. Delivery report and request reply come from the edit
        /// properties; service center, validity period and connection type come from the snapshot.
        /// </summary>
        private void ApplySendTabSettings()
        {
            SMSConfig config = new SMSConfig {
                serviceCenter = (string) this.m_savedConfigValues["ServiceCenter"],
                validityPeriod = (SMSValidityPeriod) this.m_savedConfigValues["ValidityPeriod"],
                deliveryReport = this.DeliveryReport,
                requestReply = this.RequestReply,
                connectionType = (SMSConnectionType) this.m_savedConfigValues["ConnectionType"]
            };
            this.m_wmCore.SetSMSConfig(config);
            this.AcceptSendTabSettings();
            this.OnPropertyChanged("SendTabHasChanged");
            this.OnPropertyChanged("SendTabSettingsAreDefault");
        }

        /// <summary>
        /// No device call: the receive settings exist only in the snapshot and the store.
        /// </summary>
        private void ApplyReceiveTabSettings()
        {
            this.AcceptReceiveTabSettings();
            this.OnPropertyChanged("ReceiveTabHasChanged");
            this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
        }

        /// <summary>
        /// With UseSIMServiceCenterNumber on, the edit service center is overwritten by the
        /// device's default before sending, so a typed number is replaced. With it off, the typed
        /// number is sent. The other four fields come from the snapshot.
        /// </summary>
        private void ApplyNumberTabSettings()
        {
            if (this.UseSIMServiceCenterNumber)
            {
                // The status value is not checked; the returned service center is used as it
                // comes.
                int status = 0;
                SMSConfig config = this.m_wmCore.SetSMSDefaultConfig(out status);
                this.ServiceCenter = config.serviceCenter;
                this.OnPropertyChanged("ServiceCenter");
            }
            SMSConfig config2 = new SMSConfig {
                serviceCenter = this.ServiceCenter,
                validityPeriod = (SMSValidityPeriod) this.m_savedConfigValues["ValidityPeriod"],
                deliveryReport = (bool) this.m_savedConfigValues["DeliveryReport"],
                requestReply = (bool) this.m_savedConfigValues["RequestReply"],
                connectionType = (SMSConnectionType) this.m_savedConfigValues["ConnectionType"]
            };
            this.m_wmCore.SetSMSConfig(config2);
            this.AcceptNumberTabSettings();
            this.OnPropertyChanged("NumberTabHasChanged");
            this.OnPropertyChanged("NumberTabSettingsAreDefault");
        }

        /// <summary>
        /// Copies the six config values into the snapshot and writes the whole snapshot. The
        /// applied static path and box were already set in ApplyConfigTabSettings before this runs.
        /// </summary>
        private void AcceptConfigTabSettings()
        {
            this.m_savedConfigValues["MaxConcatenated"] = this.MaxConcatenated;
            this.m_savedConfigValues["ValidityPeriod"] = this.ValidityPeriod;
            this.m_savedConfigValues["ConnectionType"] = this.ConnectionType;
            this.m_savedConfigValues["ShowClassZeroSMS"] = this.ShowClassZeroSMS;
            this.m_savedConfigValues["UseCustomDataPath"] = this.UseCustomDataPath;
            this.m_savedConfigValues["SmsDataPath"] = this.SmsDataPath;
            this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.AcceptConfigTabSettings", string.Concat(new object[] { "Saved: MaxConcatenated= ", MaxConcatenated, ", ValidityPeriod= ", ValidityPeriod, ", ConnectionType= ", ConnectionType, ", ShowClassZeroSMS= ", ShowClassZeroSMS, ", UseCustomDataPath= ", UseCustomDataPath, ", SmsDataPath= ", SmsDataPath }));
            this.OnPropertyChanged("ConfigTabHasChanged");
            this.OnPropertyChanged("ConfigTabSettingsAreDefault");
        }

        /// <summary>
        /// After this, SendTabHasChanged reads false until the next edit, since the snapshot equals
        /// the edit values.
        /// </summary>
        private void AcceptSendTabSettings()
        {
            this.m_savedConfigValues["DeliveryReport"] = this.DeliveryReport;
            this.m_savedConfigValues["RequestReply"] = this.RequestReply;
            this.m_savedConfigValues["AutoRetrySending"] = this.AutoRetrySending;
            this.m_savedConfigValues["IncludeSMSBodyInReply"] = this.IncludeSMSBodyInReply;
            this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.AcceptSendTabSettings", string.Concat(new object[] { "Saved: DeliveryReport= ", DeliveryReport, ", RequestReply= ", RequestReply, ", AutoRetrySending= ", AutoRetrySending, ", IncludeSMSBodyInReply= ", IncludeSMSBodyInReply }));
            this.OnPropertyChanged("SendTabHasChanged");
            this.OnPropertyChanged("SendTabSettingsAreDefault");
        }

        /// <summary>
        /// Stores the sound path as is, so a later string comparison against it is exact.
        /// </summary>
        private void AcceptReceiveTabSettings()
        {
            this.m_savedConfigValues["ShowAnimationOnNewSMS"] = this.ShowAnimationOnNewSMS;
            this.m_savedConfigValues["PlaySoundOnNewSMS"] = this.PlaySoundOnNewSMS;
            this.m_savedConfigValues["UseCustomSound"] = this.UseCustomSound;
            this.m_savedConfigValues["NewSMSSoundPath"] = this.NewSMSSoundPath;
            this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.AcceptReceiveTabSettings", string.Concat(new object[] { "Saved: ShowAnimationOnNewSMS= ", ShowAnimationOnNewSMS, ", PlaySoundOnNewSMS= ", PlaySoundOnNewSMS, ", UseCustomSound= ", UseCustomSound, ", NewSMSSoundPath= ", NewSMSSoundPath }));
            this.OnPropertyChanged("ReceiveTabHasChanged");
            this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
        }

        /// <summary>
        /// The service center saved here may be the device value that ApplyNumberTabSettings just
        /// wrote, not the typed one.
        /// </summary>
        private void AcceptNumberTabSettings()
        {
            this.m_savedConfigValues["ServiceCenter"] = this.ServiceCenter;
            this.m_savedConfigValues["UseSIMServiceCenterNumber"] = this.UseSIMServiceCenterNumber;
            this.m_dataSource.WriteConfiguration(this.m_savedConfigValues);
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.AcceptNumberTabSettings", string.Concat(new object[] { "Saved: ServiceCenter= ", ServiceCenter, ", UseSIMServiceCenterNumber= ", UseSIMServiceCenterNumber }));
            this.OnPropertyChanged("NumberTabHasChanged");
            this.OnPropertyChanged("NumberTabSettingsAreDefault");
        }

        /// <summary>
        /// Undoes unapplied config edits by passing the snapshot values back through the setters,
        /// which raise their own notices. Restoring MaxConcatenated goes through its setter, so a
        /// smaller saved value can be refused while a message is being composed. Setting
        /// SmsDataPath restores only the edit path.
        /// </summary>
        private void RejectConfigTabSettings()
        {
            this.MaxConcatenated = (int) this.m_savedConfigValues["MaxConcatenated"];
            this.ValidityPeriod = (SMSValidityPeriod) this.m_savedConfigValues["ValidityPeriod"];
            this.ConnectionType = (SMSConnectionType) this.m_savedConfigValues["ConnectionType"];
            this.ShowClassZeroSMS = (bool) this.m_savedConfigValues["ShowClassZeroSMS"];
            this.UseCustomDataPath = (bool) this.m_savedConfigValues["UseCustomDataPath"];
            this.SmsDataPath = (string) this.m_savedConfigValues["SmsDataPath"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.RejectConfigTabSettings", string.Concat(new object[] { "Reject unsaved. Current: MaxConcatenated= ", MaxConcatenated, ", ValidityPeriod= ", ValidityPeriod, ", ConnectionType= ", ConnectionType, ", ShowClassZeroSMS= ", ShowClassZeroSMS, ", UseCustomDataPath= ", UseCustomDataPath, ", SmsDataPath= ", SmsDataPath }));
            this.OnPropertyChanged("ConfigTabHasChanged");
            this.OnPropertyChanged("ConfigTabSettingsAreDefault");
        }

        /// <summary>
        /// Reverts only the edit values; the device keeps whatever the last apply sent.
        /// </summary>
        private void RejectSendTabSettings()
        {
            this.DeliveryReport = (bool) this.m_savedConfigValues["DeliveryReport"];
            this.RequestReply = (bool) this.m_savedConfigValues["RequestReply"];
            this.AutoRetrySending = (bool) this.m_savedConfigValues["AutoRetrySending"];
            this.IncludeSMSBodyInReply = (bool) this.m_savedConfigValues["IncludeSMSBodyInReply"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.RejectSendTabSettings", string.Concat(new object[] { "Reject unsaved. Current: DeliveryReport= ", DeliveryReport, ", RequestReply= ", RequestReply, ", AutoRetrySending= ", AutoRetrySending, ", IncludeSMSBodyInReply= ", IncludeSMSBodyInReply }));
            this.OnPropertyChanged("SendTabHasChanged");
            this.OnPropertyChanged("SendTabSettingsAreDefault");
        }

        /// <summary>
        /// The receive values come back exactly as the last accept stored them, so
        /// ReceiveTabHasChanged turns false.
        /// </summary>
        private void RejectReceiveTabSettings()
        {
            this.ShowAnimationOnNewSMS = (bool) this.m_savedConfigValues["ShowAnimationOnNewSMS"];
            this.PlaySoundOnNewSMS = (bool) this.m_savedConfigValues["PlaySoundOnNewSMS"];
            this.UseCustomSound = (bool) this.m_savedConfigValues["UseCustomSound"];
            this.NewSMSSoundPath = (string) this.m_savedConfigValues["NewSMSSoundPath"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.RejectReceiveTabSettings", string.Concat(new object[] { "Reject unsaved. Current: ShowAnimationOnNewSMS= ", ShowAnimationOnNewSMS, ", PlaySoundOnNewSMS= ", PlaySoundOnNewSMS, ", UseCustomSound= ", UseCustomSound, ", NewSMSSoundPath= ", NewSMSSoundPath }));
            this.OnPropertyChanged("ReceiveTabHasChanged");
            this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
        }

        /// <summary>
        /// Does not ask the device again, even when the restored SIM flag is on.
        /// </summary>
        private void RejectNumberTabSettings()
        {
            this.ServiceCenter = (string) this.m_savedConfigValues["ServiceCenter"];
            this.UseSIMServiceCenterNumber = (bool) this.m_savedConfigValues["UseSIMServiceCenterNumber"];
            SoldafenDbg.Logg(Severity.DEBUG, Block.BLOCK_LOGIC, "Configuration.RejectNumberTabSettings", string.Concat(new object[] { "Reject unsaved. Current: ServiceCenter= ", ServiceCenter, ", UseSIMServiceCenterNumber= ", UseSIMServiceCenterNumber }));
            this.OnPropertyChanged("NumberTabHasChanged");
            this.OnPropertyChanged("NumberTabSettingsAreDefault");
        }

        /// <summary>
        /// Copies the config group from the store and clamps the limit into 1..10. A stored 12
        /// becomes 10, 0 becomes 1, and 4 stays 4.
        /// </summary>
        private void GetSavedConfigTabSettings()
        {
            SMSConfigObject savedConfig = this.m_dataSource.ReadConfiguration();
            this.ValidityPeriod = savedConfig.ValidityPeriod;
            this.ConnectionType = savedConfig.ConnectionType;
            this.ShowClassZeroSMS = savedConfig.ShowClassZeroSMS;
            if (savedConfig.MaxConcatenated > 10)
            {
                this.MaxConcatenated = 10;
            }
            else if (savedConfig.MaxConcatenated < 1)
            {
                this.MaxConcatenated = 1;
            }
            else
            {
                this.MaxConcatenated = savedConfig.MaxConcatenated;
            }
            this.UseCustomDataPath = savedConfig.UseCustomDataPath;
            // The loaded path and box become both the applied and the edit ones, so no path change
            // is reported right after loading.
            m_SmsDataPath = savedConfig.SmsDataPath;
            m_UseCustomDataPathApplied = savedConfig.UseCustomDataPath;
            this.SmsDataPath = m_SmsDataPath;
            int status = 0;
            SMSConfig config = this.m_wmCore.GetSMSConfig(out status);
            // When the device call reports a nonzero status and the stored validity period equals
            // 0, the validity period and connection type are taken from the device config instead.
            if (status != 0)
            {
                if ((savedConfig.ValidityPeriod == 0) || savedConfig.ValidityPeriod.Equals("new") || savedConfig.ValidityPeriod.Equals(string.Empty))
                {
                    this.ValidityPeriod = config.validityPeriod;
                    this.ConnectionType = config.connectionType;
                }
            }
        }

        /// <summary>
        /// Copies the four send values from the store and reads the device config for the check
        /// that follows.
        /// </summary>
        private void GetSavedSendTabSettings()
        {
            SMSConfigObject savedConfig = this.m_dataSource.ReadConfiguration();
            this.DeliveryReport = savedConfig.DeliveryReport;
            this.RequestReply = savedConfig.RequestReply;
            this.AutoRetrySending = savedConfig.AutoRetrySending;
            this.IncludeSMSBodyInReply = savedConfig.IncludeSMSBodyInReply;
            int status = 0;
            SMSConfig config = this.m_wmCore.GetSMSConfig(out status);
            if (status != 0)
            {
                bool deliveryReport = savedConfig.DeliveryReport;
                if (deliveryReport.Equals("new") || savedConfig.DeliveryReport.Equals(string.Empty))
                {
                    this.DeliveryReport = config.deliveryReport;
                    this.RequestReply = config.requestReply;
                }
            }
        }

        /// <summary>
        /// Receive settings come from the store alone; the device is not asked.
        /// </summary>
        private void GetSavedReceiveTabSettings()
        {
            SMSConfigObject savedConfig = this.m_dataSource.ReadConfiguration();
            this.PlaySoundOnNewSMS = savedConfig.PlaySoundOnNewSMS;
            this.ShowAnimationOnNewSMS = savedConfig.ShowAnimationOnNewSMS;
            this.UseCustomSound = savedConfig.UseCustomSound;
            this.NewSMSSoundPath = savedConfig.NewSMSSoundPath;
        }

        /// <summary>
        /// Reads the service center and the SIM flag from the store and the phone number from the
        /// device, then may replace the service center as described below.
        /// </summary>
        private void GetSavedNumberTabSettings()
        {
            SMSConfigObject savedConfig = this.m_dataSource.ReadConfiguration();
            this.ServiceCenter = savedConfig.ServiceCenter;
            this.UseSIMServiceCenterNumber = savedConfig.UseSIMServiceCenterNumber;
            int status = 0;
            SMSConfig config = this.m_wmCore.GetSMSConfig(out status);
            // The same status variable receives GetMSISDN's result, so the check below tests the
            // MSISDN call's status, not GetSMSConfig's.
            this.PhoneNumber = this.m_wmCore.GetMSISDN(out status);
            if (status != 0)
            {
                // An absent, empty or "new" stored service center is replaced by the one in the
                // device config.
                if (((savedConfig.ServiceCenter == null) || savedConfig.ServiceCenter.Equals("new")) || savedConfig.ServiceCenter.Equals(string.Empty))
                {
                    this.ServiceCenter = config.serviceCenter;
                }
                // With the SIM flag on, the device default captured at construction wins. During
                // the constructor's first load that dictionary is not built yet, and the catch
                // swallows the resulting exception, which leaves the value set by the preceding
                // lines.
                if (this.UseSIMServiceCenterNumber)
                {
                    try
                    {
                        this.ServiceCenter = (string) this.m_dafaultConfigValues["ServiceCenter"];
                    }
                    catch
                    {
                    }
                }
            }
            this.OnPropertyChanged("PhoneNumber");
        }

        /// <summary>
        /// Formats SIM usage as count slash capacity: 3 stored messages and space for 20 give
        /// "3/20". The phone book figure is set empty and stays empty. Both notices are raised once
        /// more at the end.
        /// </summary>
        private void GetSavedMemoryTabSettings()
        {
            int status = 0;
            this.m_wmCore.GetSMSConfig(out status);
            this.SMSMemoryLeft = "";
            this.PhoneBookMemoryLeft = "";
            SMSStorageStatus storageStatus = this.m_wmCore.GetSMSStorageStatus(out status);
            this.SMSMemoryLeft = storageStatus.nbrOfSMSOnSIM + "/" + storageStatus.spaceOnSIM;
            this.OnPropertyChanged("SMSMemoryLeft");
            this.OnPropertyChanged("PhoneBookMemoryLeft");
        }

        /// <summary>
        /// Every action is reported as available at all times, so bound buttons stay enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        private void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The parameter is cast to string, so a non-string parameter throws InvalidCastException,
        /// while a null or unknown string matches no case and does nothing. Apply cases commit one
        /// group. SetDefault cases load the defaults and then apply them through the same Apply
        /// method.
        /// </summary>
        public void Execute(object parameter)
        {
            switch (((string) parameter))
            {
                case "ApplyConfig":
                    this.ApplyConfigTabSettings();
                    break;

                case "ApplySend":
                    this.ApplySendTabSettings();
                    break;

                case "ApplyReceive":
                    this.ApplyReceiveTabSettings();
                    break;

                case "ApplyNumber":
                    this.ApplyNumberTabSettings();
                    break;

                case "SetDefaultConfig":
                    this.SetDefaultConfigTabSettings();
                    break;

                case "SetDefaultSend":
                    this.SetDefaultSendTabSettings();
                    break;

                case "SetDefaultReceive":
                    this.SetDefaultReceiveTabSettings();
                    break;

                case "SetDefaultNumber":
                    this.SetDefaultNumberTabSettings();
                    break;
            }
        }

        /// <summary>
        /// Returns the shared localized text instance, which is also the source of the
        /// LanguageChanged event subscribed in the constructor.
        /// </summary>
        public Logic.Lang.SmsMessage Message
        {
            get
            {
                return SmsMessage.Instance();
            }
        }

        /// <summary>
        /// Static read of the shared limit. Values below 1 are raised to 1 and stored, so a field
        /// of 0 is read as 1 and the field becomes 1.
        /// </summary>
        public static int NbrOfMessagesAllowed
        {
            get
            {
                if (m_maxConcatenated < 1)
                {
                    m_maxConcatenated = 1;
                }
                return m_maxConcatenated;
            }
        }

        /// <summary>
        /// Also raises IsPhoneNumberAviable, since that value is derived from this one.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return this.m_phoneNumber;
            }
            set
            {
                this.m_phoneNumber = value;
                this.OnPropertyChanged("PhoneNumber");
                this.OnPropertyChanged("IsPhoneNumberAviable");
            }
        }

        /// <summary>
        /// False for null, for an empty string and for the literal "N/A"; any other string counts
        /// as available.
        /// </summary>
        public bool IsPhoneNumberAviable
        {
            get
            {
                if (this.m_phoneNumber == null)
                {
                    return false;
                }
                if (this.m_phoneNumber.Equals(string.Empty) || this.m_phoneNumber.Equals("N/A"))
                {
                    return false;
                }
                return true;
            }
        }

        public string SMSMemoryLeft
        {
            get
            {
                return this.m_smsMemoryLeft;
            }
            set
            {
                this.m_smsMemoryLeft = value;
                this.OnPropertyChanged("SMSMemoryLeft");
            }
        }

        public string PhoneBookMemoryLeft
        {
            get
            {
                return this.phoneBookMemoryLeft;
            }
            set
            {
                this.phoneBookMemoryLeft = value;
                this.OnPropertyChanged("PhoneBookMemoryLeft");
            }
        }

        /// <summary>
        /// Keys are the labels in the current language and values are the enum members.
        /// Dictionary.Add throws ArgumentException if two labels are identical.
        /// </summary>
        public Dictionary<string, SMSValidityPeriod> SMSValidityPeriods
        {
            get
            {
                if (this.m_cashedSMSValidityPeriods == null)
                {
                    this.m_cashedSMSValidityPeriods = new Dictionary<string, SMSValidityPeriod>();
                    this.m_cashedSMSValidityPeriods.Add(this.Message.ComboBoxValPerOneHour, SMSValidityPeriod.One_hour);
                    this.m_cashedSMSValidityPeriods.Add(this.Message.ComboBoxValPerTwelveHours, SMSValidityPeriod.Twelve_hours);
                    this.m_cashedSMSValidityPeriods.Add(this.Message.ComboBoxValPerOneDay, SMSValidityPeriod.One_day);
                    this.m_cashedSMSValidityPeriods.Add(this.Message.ComboBoxValPerOneWeek, SMSValidityPeriod.One_week);
                    this.m_cashedSMSValidityPeriods.Add(this.Message.ComboBoxValPerNetworkMax, SMSValidityPeriod.PerNetworkMaximumTime);
                }
                return this.m_cashedSMSValidityPeriods;
            }
        }

        /// <summary>
        /// Built the same way as SMSValidityPeriods and rebuilt after a language change, since
        /// LanguageChanged clears the cache.
        /// </summary>
        public Dictionary<string, SMSConnectionType> SMSConnectionTypes
        {
            get
            {
                if (this.m_cashedSMSConnectionTypes == null)
                {
                    this.m_cashedSMSConnectionTypes = new Dictionary<string, SMSConnectionType>();
                    this.m_cashedSMSConnectionTypes.Add(this.Message.ComboBoxConnectionTypePSAuto, SMSConnectionType.PacketSwitchedAuto);
                    this.m_cashedSMSConnectionTypes.Add(this.Message.ComboBoxConnectionTypeCSAuto, SMSConnectionType.CircuitSwitchedAuto);
                    this.m_cashedSMSConnectionTypes.Add(this.Message.ComboBoxConnectionTypePS, SMSConnectionType.PacketSwitched);
                    this.m_cashedSMSConnectionTypes.Add(this.Message.ComboBoxConnectionTypeCS, SMSConnectionType.CircuitSwitched);
                }
                return this.m_cashedSMSConnectionTypes;
            }
        }

        /// <summary>
        /// Filled by initDictionaries in the parameterised constructor, and left null by the
        /// parameterless one.
        /// </summary>
        public Dictionary<string, int> ConcatenatedRange { get; set; }

        public string ServiceCenter
        {
            get
            {
                return this.m_serviceCenter;
            }
            // Raises notices for both number-group summaries, so apply and default controls
            // refresh after each edit.
            set
            {
                this.m_serviceCenter = value;
                this.OnPropertyChanged("ServiceCenter");
                this.OnPropertyChanged("NumberTabHasChanged");
                this.OnPropertyChanged("NumberTabSettingsAreDefault");
            }
        }

        public bool UseSIMServiceCenterNumber
        {
            get
            {
                return this.m_useSIMServiceCenterNumber;
            }
            set
            {
                this.m_useSIMServiceCenterNumber = value;
                this.OnPropertyChanged("UseSIMServiceCenterNumber");
                this.OnPropertyChanged("NumberTabHasChanged");
                this.OnPropertyChanged("NumberTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// The service center the device reported at construction, read from the defaults and not
        /// refreshed later.
        /// </summary>
        public string SIMServiceCenter
        {
            get
            {
                return (string) this.m_dafaultConfigValues["ServiceCenter"];
            }
        }

        public SMSValidityPeriod ValidityPeriod
        {
            get
            {
                return this.m_ValidityPeriod;
            }
            set
            {
                this.m_ValidityPeriod = value;
                this.OnPropertyChanged("ValidityPeriod");
                this.OnPropertyChanged("ConfigTabHasChanged");
                this.OnPropertyChanged("ConfigTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// No change notices: Initialize sets this through the property, and the Update method
        /// writes the field and the store directly.
        /// </summary>
        public bool Wm5SmsPhoneBookSync
        {
            get
            {
                return this.wm5SmsPhoneBookSync;
            }
            set
            {
                this.wm5SmsPhoneBookSync = value;
            }
        }

        public bool LongSmsSupportInitialized
        {
            get
            {
                return this.longSmsSupportInitialized;
            }
            set
            {
                this.longSmsSupportInitialized = value;
            }
        }

        public bool DeliveryReport
        {
            get
            {
                return this.m_DeliveryReport;
            }
            set
            {
                this.m_DeliveryReport = value;
                this.OnPropertyChanged("DeliveryReport");
                this.OnPropertyChanged("SendTabHasChanged");
                this.OnPropertyChanged("SendTabSettingsAreDefault");
            }
        }

        public bool RequestReply
        {
            get
            {
                return this.m_RequestReply;
            }
            set
            {
                this.m_RequestReply = value;
                this.OnPropertyChanged("RequestReply");
                this.OnPropertyChanged("SendTabHasChanged");
                this.OnPropertyChanged("SendTabSettingsAreDefault");
            }
        }

        public SMSConnectionType ConnectionType
        {
            get
            {
                return this.m_ConnectionType;
            }
            set
            {
                this.m_ConnectionType = value;
                this.OnPropertyChanged("ConnectionType");
                this.OnPropertyChanged("ConfigTabHasChanged");
                this.OnPropertyChanged("ConfigTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// A lower limit is refused while a new message with text exists and a SmsMaxConcatUpdate
        /// handler is attached. A notice is shown, the field returns to the snapshot value and
        /// handlers receive that value. With no handler attached, the lower value is ignored
        /// without notice. Raising the limit, or any change while no text is being composed, is
        /// accepted.
        /// </summary>
        public int MaxConcatenated
        {
            get
            {
                return m_maxConcatenated;
            }
            set
            {
                // Example: limit 5 and new-message text "Hi". A value of 2 goes into the refusal
                // path, while 7 is accepted because it is not lower.
                if (((SMSManager.Instance().NewSMS != null) && (SMSManager.Instance().NewSMS.Text != null)) && ((SMSManager.Instance().NewSMS.Text.Length > 0) && (value < m_maxConcatenated)))
                {
                    if (this.SmsMaxConcatUpdate != null)
                    {
                        Logic.Controls.MessageBox.Show(WMMessage.Instance().NotPossibleToChangeMaxSmsLength, this.Message.Information, Logic.Controls.MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Information, Logic.Controls.MessageBoxIcon.SMS);
                        // The field is written directly, so no property notices are raised for the
                        // reverted value.
                        m_maxConcatenated = (int) this.m_savedConfigValues["MaxConcatenated"];
                        if (this.SmsMaxConcatUpdate != null)
                        {
                            this.SmsMaxConcatUpdate((int) this.m_savedConfigValues["MaxConcatenated"]);
                        }
                    }
                }
                else
                {
                    m_maxConcatenated = value;
                    this.OnPropertyChanged("MaxConcatenated");
                    this.OnPropertyChanged("NbrOfMessagesAllowed");
                    this.OnPropertyChanged("ConfigTabHasChanged");
                    this.OnPropertyChanged("ConfigTabSettingsAreDefault");
                }
            }
        }

        public bool AutoRetrySending
        {
            get
            {
                return this.m_AutoRetrySending;
            }
            set
            {
                this.m_AutoRetrySending = value;
                this.OnPropertyChanged("AutoRetrySending");
                this.OnPropertyChanged("SendTabHasChanged");
                this.OnPropertyChanged("SendTabSettingsAreDefault");
            }
        }

        public bool ShowClassZeroSMS
        {
            get
            {
                return this.m_ShowClassZeroSMS;
            }
            set
            {
                this.m_ShowClassZeroSMS = value;
                this.OnPropertyChanged("ShowClassZeroSMS");
                this.OnPropertyChanged("ConfigTabHasChanged");
                this.OnPropertyChanged("ConfigTabSettingsAreDefault");
            }
        }

        public bool IncludeSMSBodyInReply
        {
            get
            {
                return this.m_IncludeSMSBodyInReply;
            }
            set
            {
                this.m_IncludeSMSBodyInReply = value;
                this.OnPropertyChanged("IncludeSMSBodyInReply");
                this.OnPropertyChanged("SendTabHasChanged");
                this.OnPropertyChanged("SendTabSettingsAreDefault");
            }
        }

        public bool PlaySoundOnNewSMS
        {
            get
            {
                return this.m_PlaySoundOnNewSMS;
            }
            set
            {
                this.m_PlaySoundOnNewSMS = value;
                this.OnPropertyChanged("PlaySoundOnNewSMS");
                this.OnPropertyChanged("ReceiveTabHasChanged");
                this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
            }
        }

        public bool ShowAnimationOnNewSMS
        {
            get
            {
                return this.m_ShowAnimationOnNewSMS;
            }
            set
            {
                this.m_ShowAnimationOnNewSMS = value;
                this.OnPropertyChanged("ShowAnimationOnNewSMS");
                this.OnPropertyChanged("ReceiveTabHasChanged");
                this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// Writes the static edit box, which all instances share. The applied copy changes only in
        /// ApplyConfigTabSettings and GetSavedConfigTabSettings.
        /// </summary>
        public bool UseCustomDataPath
        {
            get
            {
                return m_UseCustomDataPath;
            }
            set
            {
                m_UseCustomDataPath = value;
                this.OnPropertyChanged("UseCustomDataPath");
                this.OnPropertyChanged("ConfigTabHasChanged");
                this.OnPropertyChanged("ConfigTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// True unless a custom data path with a folder has been applied or loaded. Being static,
        /// it reflects the last value applied through any instance.
        /// </summary>
        public static bool UseDefaultSmsXmlFile
        {
            get
            {
                return !m_UseCustomDataPathApplied || string.IsNullOrEmpty(m_SmsDataPath);
            }
        }

        /// <summary>
        /// This is the edit copy. The applied copy changes only in ApplyConfigTabSettings and
        /// GetSavedConfigTabSettings.
        /// </summary>
        public string SmsDataPath
        {
            get
            {
                return m_SmsDataPathGui;
            }
            set
            {
                m_SmsDataPathGui = value;
                this.OnPropertyChanged("SmsDataPath");
                this.OnPropertyChanged("ConfigTabHasChanged");
                this.OnPropertyChanged("ConfigTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// The applied path. It can differ from the edit path in SmsDataPath until
        /// ApplyConfigTabSettings runs.
        /// </summary>
        public static string CustomSmsXmlFile
        {
            get
            {
                return m_SmsDataPath;
            }
        }

        /// <summary>
        /// Uses string.Equals, which compares ordinally, so two paths that differ only in letter
        /// case count as changed.
        /// </summary>
        public bool HasSmsDataPathChanged
        {
            get
            {
                return !m_SmsDataPath.Equals(m_SmsDataPathGui);
            }
        }

        public bool UseCustomSound
        {
            get
            {
                return this.m_UseCustomSound;
            }
            set
            {
                this.m_UseCustomSound = value;
                this.OnPropertyChanged("UseCustomSound");
                this.OnPropertyChanged("ReceiveTabHasChanged");
                this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
            }
        }

        public string NewSMSSoundPath
        {
            get
            {
                return this.m_NewSMSSoundPath;
            }
            set
            {
                this.m_NewSMSSoundPath = value;
                this.OnPropertyChanged("NewSMSSoundPath");
                this.OnPropertyChanged("ReceiveTabHasChanged");
                this.OnPropertyChanged("ReceiveTabSettingsAreDefault");
            }
        }

        /// <summary>
        /// True when any of the six config values differs from the snapshot. The path part compares
        /// the edit path with the applied static path rather than with the snapshot entry.
        /// </summary>
        public bool ConfigTabHasChanged
        {
            get
            {
                return ((((((int) this.m_savedConfigValues["MaxConcatenated"]) != this.MaxConcatenated) || (((SMSValidityPeriod) this.m_savedConfigValues["ValidityPeriod"]) != this.ValidityPeriod)) || ((((SMSConnectionType) this.m_savedConfigValues["ConnectionType"]) != this.ConnectionType) || (((bool) this.m_savedConfigValues["ShowClassZeroSMS"]) != this.ShowClassZeroSMS))) || ((((bool) this.m_savedConfigValues["UseCustomDataPath"]) != this.UseCustomDataPath) || this.HasSmsDataPathChanged));
            }
        }

        /// <summary>
        /// True when any of the four send flags differs from its snapshot entry.
        /// </summary>
        public bool SendTabHasChanged
        {
            get
            {
                return ((((((bool) this.m_savedConfigValues["DeliveryReport"]) != this.DeliveryReport) || (((bool) this.m_savedConfigValues["RequestReply"]) != this.RequestReply)) || (((bool) this.m_savedConfigValues["AutoRetrySending"]) != this.AutoRetrySending)) || (((bool) this.m_savedConfigValues["IncludeSMSBodyInReply"]) != this.IncludeSMSBodyInReply));
            }
        }

        /// <summary>
        /// The sound path uses string.Equals, so a difference only in letter case still counts as a
        /// change.
        /// </summary>
        public bool ReceiveTabHasChanged
        {
            get
            {
                return ((((((bool) this.m_savedConfigValues["ShowAnimationOnNewSMS"]) != this.ShowAnimationOnNewSMS) || (((bool) this.m_savedConfigValues["PlaySoundOnNewSMS"]) != this.PlaySoundOnNewSMS)) || (((bool) this.m_savedConfigValues["UseCustomSound"]) != this.UseCustomSound)) || !((string) this.m_savedConfigValues["NewSMSSoundPath"]).Equals(this.NewSMSSoundPath));
            }
        }

        /// <summary>
        /// The service center is compared first, as strings; when it matches, the SIM flag alone
        /// decides.
        /// </summary>
        public bool NumberTabHasChanged
        {
            get
            {
                if (!((string) this.m_savedConfigValues["ServiceCenter"]).Equals(this.ServiceCenter))
                {
                    return true;
                }
                if ((bool) this.m_savedConfigValues["UseSIMServiceCenterNumber"] == this.UseSIMServiceCenterNumber)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The path part checks only that the edit path equals the applied one, not that it is
        /// empty. With the box off, an applied and unedited folder path still reads as default.
        /// </summary>
        public bool ConfigTabSettingsAreDefault
        {
            get
            {
                return ((((((int) this.m_dafaultConfigValues["MaxConcatenated"]) == this.MaxConcatenated) && (((SMSValidityPeriod) this.m_dafaultConfigValues["ValidityPeriod"]) == this.ValidityPeriod)) && ((((SMSConnectionType) this.m_dafaultConfigValues["ConnectionType"]) == this.ConnectionType) && (((bool) this.m_dafaultConfigValues["ShowClassZeroSMS"]) == this.ShowClassZeroSMS))) && ((((bool) this.m_dafaultConfigValues["UseCustomDataPath"]) == this.UseCustomDataPath) && !this.HasSmsDataPathChanged));
            }
        }

        /// <summary>
        /// True only when all four send flags equal their fixed or registry defaults.
        /// </summary>
        public bool SendTabSettingsAreDefault
        {
            get
            {
                return ((((this.DeliveryReport == ((bool) this.m_dafaultConfigValues["DeliveryReport"])) && (this.RequestReply == ((bool) this.m_dafaultConfigValues["RequestReply"]))) && (this.AutoRetrySending == ((bool) this.m_dafaultConfigValues["AutoRetrySending"]))) && (this.IncludeSMSBodyInReply == ((bool) this.m_dafaultConfigValues["IncludeSMSBodyInReply"])));
            }
        }

        /// <summary>
        /// An empty sound path matches the default, so any chosen file makes this false.
        /// </summary>
        public bool ReceiveTabSettingsAreDefault
        {
            get
            {
                return ((this.ShowAnimationOnNewSMS == ((bool) this.m_dafaultConfigValues["ShowAnimationOnNewSMS"])) && (this.PlaySoundOnNewSMS == ((bool) this.m_dafaultConfigValues["PlaySoundOnNewSMS"])) && (this.UseCustomSound == ((bool) this.m_dafaultConfigValues["UseCustomSound"])) && ((string)this.m_dafaultConfigValues["NewSMSSoundPath"]).Equals(this.NewSMSSoundPath));
            }
        }

        /// <summary>
        /// True when the service center equals the device value captured at construction and the
        /// SIM flag equals its default of true.
        /// </summary>
        public bool NumberTabSettingsAreDefault
        {
            get
            {
                return (((string)this.m_dafaultConfigValues["ServiceCenter"]).Equals(this.ServiceCenter) && (this.UseSIMServiceCenterNumber == ((bool) this.m_dafaultConfigValues["UseSIMServiceCenterNumber"])));
            }
        }
    }
}
