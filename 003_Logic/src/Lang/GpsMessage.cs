/*
 * Serves the GPS utility's display texts from its own embedded table,
 * Logic.Lang.LanguageGPS.GPSLang, in the language held by the Message base. Callers obtain one
 * shared object through Instance(). Every text property passes its key to the private one-argument
 * getMessage, which adds this class's resource manager and hands both to the base lookup. Each
 * getter resolves its key when it is read. So after SetLanguage on this object the same properties
 * return the new language, and the base's PropertyChanged with an empty name prompts bindings to
 * read them again.
 */
using System.Reflection;
using System.Resources;

namespace Logic.Lang
{
    /// <summary>
    /// Localized strings of the GPS utility. Each property maps to the resource key of the same
    /// name, and the key string must match the resource entry exactly. Texts shared by all
    /// utilities (Cancel, the help files) are on Message.
    /// </summary>
    public class GpsMessage : Message
    {
        /// <summary>
        /// Holds only the GPS table. Cancel and the help file paths come from the base's manager
        /// for the WirelessManager table, so those few texts are translated there even when the GPS
        /// views show them. Assigned only in the constructor.
        /// </summary>
        private ResourceManager m_appResourceManager;

        /// <summary>
        /// Backing field for Instance(). It is null until the first call and is never reset, so all
        /// views reading GPS texts share one object, one language and one set of PropertyChanged
        /// subscribers.
        /// </summary>
        private static GpsMessage m_instance;

        /// <summary>
        /// Protected, so Instance() is the way in from outside. The base constructor has already
        /// run by the time this body executes, and it has chosen m_cultureInfo from the stored
        /// language.
        /// </summary>
        protected GpsMessage(Logic.Enums.Customizations customization)
            : base(customization)
        {
            // The base name has to match the embedded resource's full name: default namespace,
            // folder and file name without the culture suffix.
            m_appResourceManager = new ResourceManager("Logic.Lang.LanguageGPS.GPSLang", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Lazily creates the single shared instance, always with the Generic customization.
        /// There is no locking, so two threads hitting the first call at once could each build
        /// an instance; only one of them is kept.
        /// </summary>
        public static GpsMessage Instance()
        {
            if (m_instance == null)
            {
                m_instance = new GpsMessage(Logic.Enums.Customizations.Generic);
            }
            return m_instance;
        }

        /// <summary>
        /// Forwards the key with this class's resource manager to the protected base overload. That
        /// overload tries the current culture, then "en", then returns "No Message". The second and
        /// third steps run only when a lookup throws, for example when no resources for the table
        /// can be found. An unknown key in an existing table gives null instead, because GetString
        /// returns null in that case.
        /// </summary>
        private string getMessage(string messageName)
        {
            return getMessage(m_appResourceManager, messageName);
        }

        #region Common Words
        /// <summary>
        /// Keys are plain string literals. ResourceManager compares them case-sensitively unless
        /// IgnoreCase is set, and this class never sets it. So a key that differs only in case
        /// finds nothing, for example Lto or Supl against LTO or SUPL.
        /// </summary>
        public string BtnStart
        {
            get { return getMessage("BtnStart"); }
        }
        public string BtnStop
        {
            get { return getMessage("BtnStop"); }
        }
        /// <summary>
        /// Also the prefix of the GPS serial port name (GPSManager.GPSCOMPort), so its text is
        /// "COM" in every language.
        /// </summary>
        public string Com
        {
            get { return getMessage("Com"); }
        }
        public string Error
        {
            get { return getMessage("Error"); }
        }
        public string SaveNMEALogFilter
        {
            get { return getMessage("SaveNMEALogFilter"); }
        }
        #endregion

        #region Status
        /// <summary>
        /// GpsTurnedOff, NoFix and the other status texts are looked up when read, not when the
        /// object is built. A later SetLanguage on this object therefore changes what they return
        /// without recreating anything.
        /// </summary>
        public string GpsTurnedOff
        {
            get { return getMessage("GpsTurnedOff"); }
        }
        public string LockedAndTracking
        {
            get { return getMessage("LockedAndTracking"); }
        }
        public string NoFix
        {
            get { return getMessage("NoFix"); }
        }
        public string NoFixMessage
        {
            get { return getMessage("NoFixMessage"); }
        }
        public string NoFixMessageTitle
        {
            get { return getMessage("NoFixMessageTitle"); }
        }
        public string OffOverheated
        {
            get { return getMessage("OffOverheated"); }
        }
        public string Searching
        {
            get { return getMessage("Searching"); }
        }
        #endregion

        #region Modes
        public string Assisted
        {
            get { return getMessage("Assisted"); }
        }
        public string AssistedHeader
        {
            get { return getMessage("AssistedHeader"); }
        }
        public string AssistedText
        {
            get { return getMessage("AssistedText"); }
        }
        public string LTO
        {
            get { return getMessage("LTO"); }
        }
        public string MaunaKeaStandaloneText
        {
            get { return getMessage("MaunaKeaStandaloneText"); }
        }
        public string Standalone
        {
            get { return getMessage("Standalone"); }
        }
        public string StandaloneHeader
        {
            get { return getMessage("StandaloneHeader"); }
        }
        public string SUPL
        {
            get { return getMessage("SUPL"); }
        }
        #endregion

        #region Fix Intervals
        /// <summary>
        /// The keys pair with GpsIntervalState by number: FixInterval1, 2, 10, 20, 40 and 60 match
        /// the values with the same seconds, and SingleShot matches 0. The enum member for 0 is
        /// spelled SingelShot, so deriving a key from the enum name would miss that one text.
        /// </summary>
        public string FixInterval1
        {
            get { return getMessage("FixInterval1"); }
        }
        public string FixInterval10
        {
            get { return getMessage("FixInterval10"); }
        }
        public string FixInterval2
        {
            get { return getMessage("FixInterval2"); }
        }
        public string FixInterval20
        {
            get { return getMessage("FixInterval20"); }
        }
        public string FixInterval40
        {
            get { return getMessage("FixInterval40"); }
        }
        public string FixInterval60
        {
            get { return getMessage("FixInterval60"); }
        }
        public string SingleShot
        {
            get { return getMessage("SingleShot"); }
        }
        #endregion

        #region SUPL Configuration
        public string AccessPointName
        {
            get { return getMessage("AccessPointName"); }
        }
        public string ErrorSavingGpsSuplConfig
        {
            get { return getMessage("ErrorSavingGpsSuplConfig"); }
        }
        public string MandatoryAttributeMissing
        {
            get { return getMessage("MandatoryAttributeMissing"); }
        }
        /// <summary>
        /// These two keys resolve in the GPS table only. WMMessage's texts with the same names are
        /// never consulted, even when the GPS table lacks an entry.
        /// </summary>
        public string ProvisioningMessage
        {
            get { return getMessage("ProvisioningMessage"); }
        }
        public string ProvisioningMessageTitle
        {
            get { return getMessage("ProvisioningMessageTitle"); }
        }
        public string SLPAddress
        {
            get { return getMessage("SLPAddress"); }
        }
        #endregion

        #region SUPL Events
        public string AllowServiceToUseCurrentPosition
        {
            get { return getMessage("AllowServiceToUseCurrentPosition"); }
        }
        public string ClientName
        {
            get { return getMessage("ClientName"); }
        }
        public string Requester
        {
            get { return getMessage("Requester"); }
        }
        public string ServiceUsingCurrentPosition
        {
            get { return getMessage("ServiceUsingCurrentPosition"); }
        }
        public string SuplCertFailureText
        {
            get { return getMessage("SuplCertFailureText"); }
        }
        public string SuplCommunicationFailureText
        {
            get { return getMessage("SuplCommunicationFailureText"); }
        }
        public string SuplConnectionFailureText
        {
            get { return getMessage("SuplConnectionFailureText"); }
        }
        public string SuplEvent
        {
            get { return getMessage("SuplEvent"); }
        }
        public string SuplInternalFailureText
        {
            get { return getMessage("SuplInternalFailureText"); }
        }
        public string SuplPositionFailureText
        {
            get { return getMessage("SuplPositionFailureText"); }
        }
        public string SuplProtocolFailureText
        {
            get { return getMessage("SuplProtocolFailureText"); }
        }
        public string SuplServerNotCertified
        {
            get { return getMessage("SuplServerNotCertified"); }
        }
        public string SuplServerNotCertifiedTitle
        {
            get { return getMessage("SuplServerNotCertifiedTitle"); }
        }
        public string SuplTlsFailureText
        {
            get { return getMessage("SuplTlsFailureText"); }
        }
        public string VerificationAllowedOnNoAnswer
        {
            get { return getMessage("VerificationAllowedOnNoAnswer"); }
        }
        public string VerificationDeniedOnNoAnswer
        {
            get { return getMessage("VerificationDeniedOnNoAnswer"); }
        }
        #endregion

        #region LTO
        /// <summary>
        /// Resolved like every other key here, so the LTO texts follow this object's language. That
        /// language can differ from WMMessage's if SetLanguage was called only on that object.
        /// </summary>
        public string LtoInternalFailureText
        {
            get { return getMessage("LtoInternalFailureText"); }
        }
        public string LtoInternetFailureText
        {
            get { return getMessage("LtoInternetFailureText"); }
        }
        public string LtoModuleFailureText
        {
            get { return getMessage("LtoModuleFailureText"); }
        }
        #endregion
    }
}
