/*
 * Supplies the WirelessManager's display texts, grouped by screen or feature. They come from the
 * embedded table Logic.Lang.LanguageWM.WMLang, the same table the Message base uses for its shared
 * texts. Callers take the one shared object from Instance(). Each text property hands its key to
 * the private one-argument getMessage, which adds this class's resource manager and passes both to
 * the base lookup in the base's current culture. The class keeps no strings of its own, so every
 * read follows the language last set through SetLanguage.
 */
using System.Reflection;
using System.Resources;

namespace Logic.Lang
{
    /// <summary>
    /// Localized strings of the WirelessManager. Each property maps to the resource key of the
    /// same name, and the key string must match the resource entry exactly. Texts shared by all
    /// utilities (Cancel, the help files) are on Message.
    /// </summary>
    public class WMMessage : Message
    {
        /// <summary>
        /// Uses the same base name as Message's COMMON_RESOURCE_BASE_NAME, so this object holds two
        /// ResourceManager instances over one table. A key such as Cancel resolves through either
        /// manager. The base's HelpFileURL property adds the program path, which a direct lookup
        /// through this manager would lack. Assigned only in the constructor.
        /// </summary>
        private ResourceManager m_appResourceManager;

        /// <summary>
        /// Static per class, so it is separate from GpsMessage's instance, and each object keeps
        /// its own m_language in the base. SetLanguage here therefore leaves an already created
        /// GpsMessage in its old culture. A GpsMessage created afterwards starts in the newly
        /// stored language, provided storing it succeeded.
        /// </summary>
        private static WMMessage m_instance;

        /// <summary>
        /// The base constructor runs before this body and has already set m_cultureInfo from the
        /// stored language. This body only adds the table that the properties read.
        /// </summary>
        protected WMMessage(Logic.Enums.Customizations customization)
            : base(customization)
        {
            // The base name has to match the embedded resource's full name: default namespace,
            // folder and file name without the culture suffix.
            m_appResourceManager = new ResourceManager("Logic.Lang.LanguageWM.WMLang", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Lazily creates the single shared instance, always with the Generic customization.
        /// There is no locking, so two threads hitting the first call at once could each build
        /// an instance; only one of them is kept.
        /// </summary>
        public static WMMessage Instance()
        {
            if (m_instance == null)
            {
                m_instance = new WMMessage(Logic.Enums.Customizations.Generic);
            }
            return m_instance;
        }

        /// <summary>
        /// Lets the properties below pass just a key instead of m_appResourceManager each time. The
        /// compiler picks the two-argument base method whenever a ResourceManager is passed. Every
        /// call goes to the table again; any loaded resource sets are kept by the ResourceManager,
        /// not by this class.
        /// </summary>
        private string getMessage(string messageName)
        {
            return getMessage(m_appResourceManager, messageName);
        }

        #region Common Words
        /// <summary>
        /// Yes, No and Error are keys of the WirelessManager table. GpsMessage.Error is a different
        /// property that reads the GPS table, so the two Error texts are translated separately.
        /// </summary>
        public string AdvancedSettings
        {
            get { return getMessage("AdvancedSettings"); }
        }
        public string ChooseProfile
        {
            get { return getMessage("ChooseProfile"); }
        }
        public string Copyright
        {
            get { return getMessage("Copyright"); }
        }
        public string Error
        {
            get { return getMessage("Error"); }
        }
        public string IconMissing
        {
            get { return getMessage("IconMissing"); }
        }
        public string No
        {
            get { return getMessage("No"); }
        }
        public string Unknown
        {
            get { return getMessage("Unknown"); }
        }
        public string WindowTitleUsageStatistics
        {
            get { return getMessage("WindowTitleUsageStatistics"); }
        }
        public string WMMenuAbout
        {
            get { return getMessage("WMMenuAbout"); }
        }
        public string Yes
        {
            get { return getMessage("Yes"); }
        }
        #endregion

        #region Module Information
        /// <summary>
        /// No code here ties these keys to ModuleState, so the caller chooses which text fits a
        /// state. A new state needs its own key in the resource table and a property here before
        /// any text can show for it.
        /// </summary>
        public string ModuleInfoDeviceNotFound
        {
            get { return getMessage("ModuleInfoDeviceNotFound"); }
        }
        public string ModuleInfoDeviceNotResponding
        {
            get { return getMessage("ModuleInfoDeviceNotResponding"); }
        }
        public string ModuleInfoInitialization
        {
            get { return getMessage("ModuleInfoInitialization"); }
        }
        public string ModuleInfoWDisabled
        {
            get { return getMessage("ModuleInfoWDisabled"); }
        }
        public string ModuleInfoWMCoreNotResponding
        {
            get { return getMessage("ModuleInfoWMCoreNotResponding"); }
        }
        #endregion

        #region Status Window
        /// <summary>
        /// The status window texts are read on every access. A view that copies one into a field,
        /// instead of binding to the property, keeps the earlier language after SetLanguage,
        /// because only PropertyChanged announces the switch.
        /// </summary>
        public string StatusWindowInfoTextInitializing
        {
            get { return getMessage("StatusWindowInfoTextInitializing"); }
        }
        public string StatusWindowInfoTextNoProfile
        {
            get { return getMessage("StatusWindowInfoTextNoProfile"); }
        }
        public string StatusWindowInfoTextNoService
        {
            get { return getMessage("StatusWindowInfoTextNoService"); }
        }
        public string StatusWindowInfoTextNoSim
        {
            get { return getMessage("StatusWindowInfoTextNoSim"); }
        }
        public string StatusWindowInfoTextNotFound
        {
            get { return getMessage("StatusWindowInfoTextNotFound"); }
        }
        public string StatusWindowInfoTextNotResponding
        {
            get { return getMessage("StatusWindowInfoTextNotResponding"); }
        }
        public string StatusWindowInfoTextRadioOff
        {
            get { return getMessage("StatusWindowInfoTextRadioOff"); }
        }
        public string StatusWindowInfoTextSearchingForNetwork
        {
            get { return getMessage("StatusWindowInfoTextSearchingForNetwork"); }
        }
        public string StatusWindowInfoTextSimBlocked
        {
            get { return getMessage("StatusWindowInfoTextSimBlocked"); }
        }
        public string StatusWindowInfoTextSimError
        {
            get { return getMessage("StatusWindowInfoTextSimError"); }
        }
        public string StatusWindowInfoTextSimLocked
        {
            get { return getMessage("StatusWindowInfoTextSimLocked"); }
        }
        public string StatusWindowInfoTextSimNotResponding
        {
            get { return getMessage("StatusWindowInfoTextSimNotResponding"); }
        }
        public string StatusWindowInfoTextSuccess
        {
            get { return getMessage("StatusWindowInfoTextSuccess"); }
        }
        #endregion

        #region Context Menu
        /// <summary>
        /// Each menu text is a separate key. The wording for opening, exiting and switching the
        /// radio changes only through the resource table, never through TrayContextMenuState, which
        /// this class does not use.
        /// </summary>
        public string ContextMenuExitWM
        {
            get { return getMessage("ContextMenuExitWM"); }
        }
        public string ContextMenuOpenWM
        {
            get { return getMessage("ContextMenuOpenWM"); }
        }
        public string ContextMenuTurnOffRadio
        {
            get { return getMessage("ContextMenuTurnOffRadio"); }
        }
        public string ContextMenuTurnOnRadio
        {
            get { return getMessage("ContextMenuTurnOnRadio"); }
        }
        #endregion

        #region Connection Statistics
        /// <summary>
        /// Only the unit labels are kept here; this class returns the label alone and never scales
        /// or chooses a unit for an amount. The Zero variants are separate keys, so the zero case
        /// can be worded on its own in each language.
        /// </summary>
        public string ConnectionStatisticsBitsPerSecond
        {
            get { return getMessage("ConnectionStatisticsBitsPerSecond"); }
        }
        public string ConnectionStatisticsBytes
        {
            get { return getMessage("ConnectionStatisticsBytes"); }
        }
        public string ConnectionStatisticsGigaBytes
        {
            get { return getMessage("ConnectionStatisticsGigaBytes"); }
        }
        public string ConnectionStatisticsKiloBitsPerSecond
        {
            get { return getMessage("ConnectionStatisticsKiloBitsPerSecond"); }
        }
        public string ConnectionStatisticsKiloBytes
        {
            get { return getMessage("ConnectionStatisticsKiloBytes"); }
        }
        public string ConnectionStatisticsMegaBitsPerSecond
        {
            get { return getMessage("ConnectionStatisticsMegaBitsPerSecond"); }
        }
        public string ConnectionStatisticsMegaBytes
        {
            get { return getMessage("ConnectionStatisticsMegaBytes"); }
        }
        public string ConnectionStatisticsZeroBitsPerSecond
        {
            get { return getMessage("ConnectionStatisticsZeroBitsPerSecond"); }
        }
        public string ConnectionStatisticsZeroBytes
        {
            get { return getMessage("ConnectionStatisticsZeroBytes"); }
        }
        #endregion

        #region Connection
        public string ConnectionButtonTextConnect
        {
            get { return getMessage("ConnectionButtonTextConnect"); }
        }
        public string ConnectionButtonTextDisconnect
        {
            get { return getMessage("ConnectionButtonTextDisconnect"); }
        }
        public string ConnectionConfigRatThreeG
        {
            get { return getMessage("ConnectionConfigRatThreeG"); }
        }
        /// <summary>
        /// Each property name and its key share one spelling, here and in
        /// ConnectionStatusAquiringIP below. Renaming a property without renaming its resource
        /// entry, or the reverse, leaves that getter returning null.
        /// </summary>
        public string ConnectionConfigRatThreeGPrefered
        {
            get { return getMessage("ConnectionConfigRatThreeGPrefered"); }
        }
        public string ConnectionConfigRatTwoG
        {
            get { return getMessage("ConnectionConfigRatTwoG"); }
        }
        public string ConnectionConnectWMCoreError
        {
            get { return getMessage("ConnectionConnectWMCoreError"); }
        }
        public string ConnectionDisconnectWMCoreError
        {
            get { return getMessage("ConnectionDisconnectWMCoreError"); }
        }
        public string ConnectionNoProfile
        {
            get { return getMessage("ConnectionNoProfile"); }
        }
        public string ConnectionNoService
        {
            get { return getMessage("ConnectionNoService"); }
        }
        public string ConnectionRadioOff
        {
            get { return getMessage("ConnectionRadioOff"); }
        }
        public string ConnectionSearching
        {
            get { return getMessage("ConnectionSearching"); }
        }
        public string ConnectionSearchingOperator
        {
            get { return getMessage("ConnectionSearchingOperator"); }
        }
        public string ConnectionStatusAquiringIP
        {
            get { return getMessage("ConnectionStatusAquiringIP"); }
        }
        public string ConnectionStatusConnected
        {
            get { return getMessage("ConnectionStatusConnected"); }
        }
        public string ConnectionStatusConnecting
        {
            get { return getMessage("ConnectionStatusConnecting"); }
        }
        public string ConnectionStatusDisconnected
        {
            get { return getMessage("ConnectionStatusDisconnected"); }
        }
        public string ToolTipWMWindowCancelButton
        {
            get { return getMessage("ToolTipWMWindowCancelButton"); }
        }
        public string ToolTipWMWindowConnectButton
        {
            get { return getMessage("ToolTipWMWindowConnectButton"); }
        }
        public string ToolTipWMWindowDisconnectButton
        {
            get { return getMessage("ToolTipWMWindowDisconnectButton"); }
        }
        public string WMRoamingMessage
        {
            get { return getMessage("WMRoamingMessage"); }
        }
        public string WMRoamingMessageTitle
        {
            get { return getMessage("WMRoamingMessageTitle"); }
        }
        #endregion

        #region Service and Registration
        public string RegistrationTypeDenied
        {
            get { return getMessage("RegistrationTypeDenied"); }
        }
        public string RegistrationTypeHome
        {
            get { return getMessage("RegistrationTypeHome"); }
        }
        public string RegistrationTypeNone
        {
            get { return getMessage("RegistrationTypeNone"); }
        }
        public string RegistrationTypeRoaming
        {
            get { return getMessage("RegistrationTypeRoaming"); }
        }
        public string RegistrationTypeSearching
        {
            get { return getMessage("RegistrationTypeSearching"); }
        }
        public string RegistrationTypeUnknown
        {
            get { return getMessage("RegistrationTypeUnknown"); }
        }
        /// <summary>
        /// Service3GUmtsText, ServiceThreeGText and ServiceUmtsText are three distinct keys. Which
        /// one appears for a network type is decided outside this class.
        /// </summary>
        public string Service3GUmtsText
        {
            get { return getMessage("Service3GUmtsText"); }
        }
        public string ServiceEdgeText
        {
            get { return getMessage("ServiceEdgeText"); }
        }
        public string ServiceGprsText
        {
            get { return getMessage("ServiceGprsText"); }
        }
        public string ServiceHspaText
        {
            get { return getMessage("ServiceHspaText"); }
        }
        public string ServiceNoneText
        {
            get { return getMessage("ServiceNoneText"); }
        }
        public string ServiceThreeGText
        {
            get { return getMessage("ServiceThreeGText"); }
        }
        public string ServiceUmtsText
        {
            get { return getMessage("ServiceUmtsText"); }
        }
        #endregion

        #region Networks
        public string MessageBoxChooseNetworkText
        {
            get { return getMessage("MessageBoxChooseNetworkText"); }
        }
        /// <summary>
        /// PLMNAvability is spelled the same in the properties and the keys, so both must change
        /// together if either is renamed.
        /// </summary>
        public string PLMNAvabilityAvailable
        {
            get { return getMessage("PLMNAvabilityAvailable"); }
        }
        public string PLMNAvabilityForbidden
        {
            get { return getMessage("PLMNAvabilityForbidden"); }
        }
        public string PLMNAvabilityHome
        {
            get { return getMessage("PLMNAvabilityHome"); }
        }
        public string PlmnSetAutomaticWMCoreError
        {
            get { return getMessage("PlmnSetAutomaticWMCoreError"); }
        }
        public string PlmnSetManualWMCoreError
        {
            get { return getMessage("PlmnSetManualWMCoreError"); }
        }
        public string PlmnUpdateListWMCoreError
        {
            get { return getMessage("PlmnUpdateListWMCoreError"); }
        }
        #endregion

        #region Profiles
        public string MessageBoxMissingInformationHeader
        {
            get { return getMessage("MessageBoxMissingInformationHeader"); }
        }
        public string MessageBoxProfileNameExistsText
        {
            get { return getMessage("MessageBoxProfileNameExistsText"); }
        }
        public string MessageBoxProfileNameMissingText
        {
            get { return getMessage("MessageBoxProfileNameMissingText"); }
        }
        public string ProfileAuthProtCHAP
        {
            get { return getMessage("ProfileAuthProtCHAP"); }
        }
        public string ProfileAuthProtMsCHAP
        {
            get { return getMessage("ProfileAuthProtMsCHAP"); }
        }
        public string ProfileAuthProtMsCHAPv2
        {
            get { return getMessage("ProfileAuthProtMsCHAPv2"); }
        }
        public string ProfileAuthProtNone
        {
            get { return getMessage("ProfileAuthProtNone"); }
        }
        public string ProfileAuthProtPAP
        {
            get { return getMessage("ProfileAuthProtPAP"); }
        }
        public string ProfileDeleteWMCoreError
        {
            get { return getMessage("ProfileDeleteWMCoreError"); }
        }
        public string ProfileErrorIdNotFound
        {
            get { return getMessage("ProfileErrorIdNotFound"); }
        }
        public string ProfileErrorNoProfileSelected
        {
            get { return getMessage("ProfileErrorNoProfileSelected"); }
        }
        public string ProfileErrorWmCoreError
        {
            get { return getMessage("ProfileErrorWmCoreError"); }
        }
        /// <summary>
        /// Read in the language current at the time of the call. A name built from it keeps that
        /// wording, since a returned string does not follow a later SetLanguage.
        /// </summary>
        public string ProfileNewProfileDefaultName
        {
            get { return getMessage("ProfileNewProfileDefaultName"); }
        }
        public string ProfileSaveWMCoreError
        {
            get { return getMessage("ProfileSaveWMCoreError"); }
        }
        public string ProfilesMessageCantDeleteSelected
        {
            get { return getMessage("ProfilesMessageCantDeleteSelected"); }
        }
        public string ProfilesRadioButtonAutoSelectText
        {
            get { return getMessage("ProfilesRadioButtonAutoSelectText"); }
        }
        public string ProfilesRadioButtonUseText
        {
            get { return getMessage("ProfilesRadioButtonUseText"); }
        }
        /// <summary>
        /// GpsMessage has properties with these same two key names, but each class reads its own
        /// table. The WirelessManager and GPS provisioning texts are therefore translated
        /// independently.
        /// </summary>
        public string ProvisioningMessage
        {
            get { return getMessage("ProvisioningMessage"); }
        }
        public string ProvisioningMessageTitle
        {
            get { return getMessage("ProvisioningMessageTitle"); }
        }
        public string SettingsHeaderProfiles
        {
            get { return getMessage("SettingsHeaderProfiles"); }
        }
        #endregion

        #region SIM
        /// <summary>
        /// The SimInfoText and SimLockedInfoText groups repeat the same suffixes (Corporate,
        /// Extended, Network and so on) as separate keys. Editing one group's wording leaves the
        /// matching entry in the other group unchanged.
        /// </summary>
        public string InformationNoSim
        {
            get { return getMessage("InformationNoSim"); }
        }
        public string InformationOther
        {
            get { return getMessage("InformationOther"); }
        }
        public string InformationPin
        {
            get { return getMessage("InformationPin"); }
        }
        public string InformationPuk
        {
            get { return getMessage("InformationPuk"); }
        }
        public string InformationReady
        {
            get { return getMessage("InformationReady"); }
        }
        public string SimErrorInfoText
        {
            get { return getMessage("SimErrorInfoText"); }
        }
        public string SimInfoTextBlocked
        {
            get { return getMessage("SimInfoTextBlocked"); }
        }
        public string SimInfoTextCorporate
        {
            get { return getMessage("SimInfoTextCorporate"); }
        }
        public string SimInfoTextExtended
        {
            get { return getMessage("SimInfoTextExtended"); }
        }
        public string SimInfoTextNetwork
        {
            get { return getMessage("SimInfoTextNetwork"); }
        }
        public string SimInfoTextNetworkSubset
        {
            get { return getMessage("SimInfoTextNetworkSubset"); }
        }
        public string SimInfoTextNoSim
        {
            get { return getMessage("SimInfoTextNoSim"); }
        }
        public string SimInfoTextOther
        {
            get { return getMessage("SimInfoTextOther"); }
        }
        public string SimInfoTextPhone
        {
            get { return getMessage("SimInfoTextPhone"); }
        }
        public string SimInfoTextPinTwo
        {
            get { return getMessage("SimInfoTextPinTwo"); }
        }
        public string SimInfoTextPukTwo
        {
            get { return getMessage("SimInfoTextPukTwo"); }
        }
        public string SimInfoTextServiceProvider
        {
            get { return getMessage("SimInfoTextServiceProvider"); }
        }
        public string SimLockedInfoTextCorporate
        {
            get { return getMessage("SimLockedInfoTextCorporate"); }
        }
        public string SimLockedInfoTextExtended
        {
            get { return getMessage("SimLockedInfoTextExtended"); }
        }
        public string SimLockedInfoTextNetwork
        {
            get { return getMessage("SimLockedInfoTextNetwork"); }
        }
        public string SimLockedInfoTextNetworkSubset
        {
            get { return getMessage("SimLockedInfoTextNetworkSubset"); }
        }
        public string SimLockedInfoTextPhone
        {
            get { return getMessage("SimLockedInfoTextPhone"); }
        }
        public string SimLockedInfoTextPinTwo
        {
            get { return getMessage("SimLockedInfoTextPinTwo"); }
        }
        public string SimLockedInfoTextPukTwo
        {
            get { return getMessage("SimLockedInfoTextPukTwo"); }
        }
        public string SimLockedInfoTextServiceProvider
        {
            get { return getMessage("SimLockedInfoTextServiceProvider"); }
        }
        public string SimNotRespondingInfoText
        {
            get { return getMessage("SimNotRespondingInfoText"); }
        }
        public string SimPinCodeChanged
        {
            get { return getMessage("SimPinCodeChanged"); }
        }
        public string SimPinCodesDontMatchInfoText
        {
            get { return getMessage("SimPinCodesDontMatchInfoText"); }
        }
        public string SimPinLoginInfoText
        {
            get { return getMessage("SimPinLoginInfoText"); }
        }
        public string SimPinLoginText
        {
            get { return getMessage("SimPinLoginText"); }
        }
        public string SimPukAdminDenied
        {
            get { return getMessage("SimPukAdminDenied"); }
        }
        public string SimPukAdminRequired
        {
            get { return getMessage("SimPukAdminRequired"); }
        }
        public string SimPukLoginInfoText
        {
            get { return getMessage("SimPukLoginInfoText"); }
        }
        public string SimPukLoginText
        {
            get { return getMessage("SimPukLoginText"); }
        }
        public string SimSuccessText
        {
            get { return getMessage("SimSuccessText"); }
        }
        /// <summary>
        /// Returned as stored, like every text here. No string.Format runs in this class, so any
        /// number shown with this text is added by the caller.
        /// </summary>
        public string SimVerifyAttemptsLeft
        {
            get { return getMessage("SimVerifyAttemptsLeft"); }
        }
        public string SimWrongPinCode
        {
            get { return getMessage("SimWrongPinCode"); }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Each warning comes as a pair of keys, Header and Text, fetched independently. If a
        /// language has only one of them translated, ResourceManager falls back to the neutral
        /// resources for the missing one alone.
        /// </summary>
        public string MessageBoxAutoConnectAfterSleepOnWarningHeader
        {
            get { return getMessage("MessageBoxAutoConnectAfterSleepOnWarningHeader"); }
        }
        public string MessageBoxAutoConnectAfterSleepOnWarningText
        {
            get { return getMessage("MessageBoxAutoConnectAfterSleepOnWarningText"); }
        }
        public string MessageBoxAutoConnectOnStartupWarningHeader
        {
            get { return getMessage("MessageBoxAutoConnectOnStartupWarningHeader"); }
        }
        public string MessageBoxAutoConnectOnStartupWarningText
        {
            get { return getMessage("MessageBoxAutoConnectOnStartupWarningText"); }
        }
        public string MessageBoxRadioAlwaysOnWarningHeader
        {
            get { return getMessage("MessageBoxRadioAlwaysOnWarningHeader"); }
        }
        public string MessageBoxRadioAlwaysOnWarningText
        {
            get { return getMessage("MessageBoxRadioAlwaysOnWarningText"); }
        }
        public string SettingsFrequencyBandErrorText
        {
            get { return getMessage("SettingsFrequencyBandErrorText"); }
        }
        public string SettingsHeaderVersion
        {
            get { return getMessage("SettingsHeaderVersion"); }
        }
        public string SettingsRadioButtonDisabled
        {
            get { return getMessage("SettingsRadioButtonDisabled"); }
        }
        public string SettingsRadioButtonEnabled
        {
            get { return getMessage("SettingsRadioButtonEnabled"); }
        }
        #endregion

        #region SMS
        /// <summary>
        /// These SMS notification texts are in the WirelessManager table read by this class, so
        /// their translations belong there. NewSmsRecieved keeps its spelling in both the property
        /// and the key.
        /// </summary>
        public string NewSmsRecieved
        {
            get { return getMessage("NewSmsRecieved"); }
        }
        public string NewSmsSender
        {
            get { return getMessage("NewSmsSender"); }
        }
        public string NotPossibleToChangeMaxSmsLength
        {
            // The order of the properties affects no lookup, so a new key can be added in any
            // region as long as its property name and string literal match the resource entry.
            get { return getMessage("NotPossibleToChangeMaxSmsLength"); }
        }
        #endregion
    }
}
