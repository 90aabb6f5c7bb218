using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Logic.Common;
using Logic.DataSource;
using Logic.Enums;

namespace Logic.Lang
{
    /// <summary>
    /// Base of the localized string classes (WMMessage, SmsMessage, GpsMessage). It holds the
    /// current language and culture that the subclasses pass to their ResourceManager, and the
    /// few texts shared by all three utilities. Changing the language raises PropertyChanged for
    /// all properties and then LanguageChanged.
    /// </summary>
    public class Message : INotifyPropertyChanged
    {
        /// <summary>
        /// The shared texts live with the WirelessManager texts, the suite's main program.
        /// </summary>
        private const string COMMON_RESOURCE_BASE_NAME = "Logic.Lang.LanguageWM.WMLang";

        /// <summary>
        /// English is the language of the neutral resources, so it is always available. The other
        /// languages are offered only where a satellite resource set exists for them.
        /// </summary>
        private const SupportedLanguages DEFAULT_LANGUAGE = SupportedLanguages.English;

        /// <summary>
        /// Culture name and display name of each language. The display name is written in the
        /// language itself, so a user can find his language whatever language is shown.
        /// </summary>
        private static readonly Dictionary<SupportedLanguages, string> m_cultureNames = new Dictionary<SupportedLanguages, string>()
        {
            { SupportedLanguages.English, "en" },
            { SupportedLanguages.German, "de" },
            { SupportedLanguages.French, "fr" },
            { SupportedLanguages.Spanish, "es" },
            { SupportedLanguages.Swedish, "sv" }
        };
        private static readonly Dictionary<SupportedLanguages, string> m_displayNames = new Dictionary<SupportedLanguages, string>()
        {
            { SupportedLanguages.English, "English" },
            { SupportedLanguages.German, "Deutsch" },
            { SupportedLanguages.French, "Français" },
            { SupportedLanguages.Spanish, "Español" },
            { SupportedLanguages.Swedish, "Svenska" }
        };

        private ResourceManager m_commonResourceManager;
        private SupportedLanguages m_language;

        /// <summary>
        /// Culture the subclasses read their texts in.
        /// </summary>
        protected CultureInfo m_cultureInfo;

        /// <summary>
        /// Customer variant the subclasses switch on.
        /// </summary>
        protected Customizations m_customisation;

        public event PropertyChangedEventHandler PropertyChanged;
        public event LanguageChangedEventHandler LanguageChanged;

        /// <summary>
        /// Starts in the language stored in WMConfiguration.xml. Without a stored language, or
        /// when the file cannot be read, the system language is used if it is supported and
        /// English otherwise.
        /// </summary>
        protected Message(Customizations customization)
        {
            m_customisation = customization;
            m_commonResourceManager = new ResourceManager(COMMON_RESOURCE_BASE_NAME, Assembly.GetExecutingAssembly());

            SupportedLanguages language = SupportedLanguages.LangNone;
            try
            {
                language = WMConfigurationXmlDataSource.GetLanguage();
            }
            catch { }

            if (language == SupportedLanguages.LangNone || !m_cultureNames.ContainsKey(language))
            {
                language = getSystemLanguage();
            }
            m_language = language;
            m_cultureInfo = new CultureInfo(m_cultureNames[language]);
        }

        #region Language

        public SupportedLanguages GetCurrentLanguage()
        {
            return m_language;
        }

        /// <summary>
        /// Switches to the given language and stores it, so the next start uses it too. LangNone
        /// and the current language are ignored.
        /// </summary>
        public void SetLanguage(SupportedLanguages language)
        {
            if (language == m_language || !m_cultureNames.ContainsKey(language))
            {
                return;
            }

            m_language = language;
            m_cultureInfo = new CultureInfo(m_cultureNames[language]);

            // The choice is kept even if it cannot be stored; it then lasts until the program
            // ends.
            try
            {
                WMConfigurationXmlDataSource.SetLanguage(language);
            }
            catch { }

            // An empty name tells every binding that all text properties have changed.
            OnPropertyChanged(string.Empty);
            OnLanguageChanged();
        }

        /// <summary>
        /// Display name to language, for the language selection. English is always listed; other
        /// languages only when their translated resources are installed.
        /// </summary>
        public Dictionary<string, SupportedLanguages> GetSupportedLanguages()
        {
            Dictionary<string, SupportedLanguages> languages = new Dictionary<string, SupportedLanguages>();
            foreach (KeyValuePair<SupportedLanguages, string> culture in m_cultureNames)
            {
                if (culture.Key == DEFAULT_LANGUAGE || isLanguageInstalled(culture.Value))
                {
                    languages.Add(m_displayNames[culture.Key], culture.Key);
                }
            }
            return languages;
        }

        private SupportedLanguages getSystemLanguage()
        {
            string systemCulture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            foreach (KeyValuePair<SupportedLanguages, string> culture in m_cultureNames)
            {
                if (culture.Value.Equals(systemCulture) &&
                    (culture.Key == DEFAULT_LANGUAGE || isLanguageInstalled(culture.Value)))
                {
                    return culture.Key;
                }
            }
            return DEFAULT_LANGUAGE;
        }

        /// <summary>
        /// True when a resource set of exactly this culture exists, without falling back to the
        /// neutral resources.
        /// </summary>
        private bool isLanguageInstalled(string cultureName)
        {
            try
            {
                return m_commonResourceManager.GetResourceSet(new CultureInfo(cultureName), true, false) != null;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Common texts

        /// <summary>
        /// Reads a shared text in the current language; "No Message" when no resources can be
        /// read at all, as in the subclasses.
        /// </summary>
        private string getCommonMessage(string messageName)
        {
            try
            {
                return m_commonResourceManager.GetString(messageName, m_cultureInfo);
            }
            catch { }
            try
            {
                return m_commonResourceManager.GetString(messageName, new CultureInfo("en"));
            }
            catch { }
            return "No Message";
        }

        public string Cancel
        {
            get { return getCommonMessage("Cancel"); }
        }

        /// <summary>
        /// Help file of the WirelessManager and the SMS utility. The resource holds the file name
        /// relative to the program folder, so each language can have its own help file.
        /// </summary>
        public string HelpFileURL
        {
            get { return GlobalProperties.ApplicationPath + getCommonMessage("HelpFileURL"); }
        }

        /// <summary>
        /// Help file of the GPS utility, relative to the program folder like HelpFileURL.
        /// </summary>
        public string GpsHelpFileURL
        {
            get { return GlobalProperties.ApplicationPath + getCommonMessage("GpsHelpFileURL"); }
        }

        #endregion

        #region Events

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnLanguageChanged()
        {
            LanguageChangedEventHandler handler = LanguageChanged;
            if (handler != null)
            {
                handler();
            }
        }

        #endregion
    }
}
