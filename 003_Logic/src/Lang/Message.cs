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
        /// Culture name and display name of each language that has texts. English, the language
        /// of the neutral resources, is the one language so far.
        /// </summary>
        private static readonly Dictionary<SupportedLanguages, string> m_cultureNames = new Dictionary<SupportedLanguages, string>()
        {
            { SupportedLanguages.English, "en" }
        };
        private static readonly Dictionary<SupportedLanguages, string> m_displayNames = new Dictionary<SupportedLanguages, string>()
        {
            { SupportedLanguages.English, "English" }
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
        /// when the file cannot be read, English is used.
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
                language = SupportedLanguages.English;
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
        /// Display name to language, for the language selection.
        /// </summary>
        public Dictionary<string, SupportedLanguages> GetSupportedLanguages()
        {
            Dictionary<string, SupportedLanguages> languages = new Dictionary<string, SupportedLanguages>();
            foreach (KeyValuePair<SupportedLanguages, string> culture in m_cultureNames)
            {
                languages.Add(m_displayNames[culture.Key], culture.Key);
            }
            return languages;
        }

        #endregion

        #region Common texts

        /// <summary>
        /// Resolves one resource key to display text in the current culture, which falls back
        /// to the neutral resources by itself. The English lookup runs only when the first one
        /// throws, and the placeholder only when both throw. Used by the subclasses with their
        /// own resources.
        /// </summary>
        protected string getMessage(ResourceManager resourceManager, string messageName)
        {
            try
            {
                return resourceManager.GetString(messageName, m_cultureInfo);
            }
            catch { }
            try
            {
                return resourceManager.GetString(messageName, new CultureInfo("en"));
            }
            catch { }
            return "No Message";
        }

        /// <summary>
        /// Reads a shared text in the current language.
        /// </summary>
        private string getCommonMessage(string messageName)
        {
            return getMessage(m_commonResourceManager, messageName);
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
