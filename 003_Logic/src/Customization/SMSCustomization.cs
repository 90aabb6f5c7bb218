/*
 * Holds the appearance settings and option flags used by the SMS screens: image sources, brushes,
 * font sizes and weights, WPF styles and a control template, plus a few booleans and long-message
 * values. Every member is a plain auto-property with no logic of its own, so each value is
 * whatever was last assigned, and null, 0 or false before that. One shared object comes from
 * Instance(), which builds it on first use. Before returning it, Instance() passes it with an
 * empty string to the UpdateCustomization method inherited from Customization.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using CaslCommon = CaslShared.Presentation.Common;

namespace Logic.Customization
{
    /// <summary>
    /// Extends Customization; UpdateCustomization is the only inherited member called here.
    /// </summary>
    public class SMSCustomization : Customization
    {
        /// <summary>
        /// The shared instance. It is null until the first Instance() call and is never replaced
        /// after that.
        /// </summary>
        static SMSCustomization m_instance = null;
        /// <summary>
        /// Depends on m_instance already being set, because it calls UpdateCustomization through
        /// that field; calling it before Instance() assigns the field would throw
        /// NullReferenceException.
        /// </summary>
        static void initialize()
        {
            m_instance.UpdateCustomization("", m_instance);
        }

        /// <summary>
        /// Protected rather than private, so derived types can construct it, while other code goes
        /// through Instance().
        /// </summary>
        protected SMSCustomization() { }

        /// <summary>
        /// The field is assigned before initialize runs, so any call back into Instance() during
        /// UpdateCustomization returns the same object instead of creating a second one. Later
        /// calls skip initialize entirely.
        /// </summary>
        public static SMSCustomization Instance()
        {
            if (m_instance == null)
            {
                m_instance = new SMSCustomization();
                initialize();
            }

            return m_instance;
        }

        #region Images

        /// <summary>
        /// Pictures for the SMS window, message folders, contact types, toolbar actions and SIM or
        /// radio states; all are null until assigned.
        /// </summary>
        public ImageSource SMSApplicationIcon { get; set; }
        public ImageSource SMSMainIcon { get; set; }
        public ImageSource SMSInboxIcon { get; set; }
        public ImageSource SMSDraftIcon { get; set; }
        public ImageSource SMSOutboxIcon { get; set; }
        public ImageSource SMSSentIcon { get; set; }
        public ImageSource SMSNewSms { get; set; }
        public ImageSource SMSNewSmsAnimation { get; set; }
        public ImageSource SMSMobileIcon { get; set; }
        public ImageSource SMSOfficeIcon { get; set; }
        public ImageSource SMSHomeIcon { get; set; }
        public ImageSource SMSOtherIcon { get; set; }
        public ImageSource SMSEmailIcon { get; set; }
        public ImageSource SMSSavedOnSimIcon { get; set; }
        public ImageSource SMSNotSavedOnSimIcon { get; set; }
        public ImageSource SMSDeleteIcon { get; set; }
        public ImageSource SMSSaveIcon { get; set; }
        public ImageSource SMSSendIcon { get; set; }
        public ImageSource SMSForwardIcon { get; set; }
        public ImageSource SMSResendIcon { get; set; }
        public ImageSource SMSRestoreIcon { get; set; }
        public ImageSource SMSReplyIcon { get; set; }
        public ImageSource SMSSearchIcon { get; set; }
        public ImageSource SMSClearIcon { get; set; }
        public ImageSource SMSCloseIcon { get; set; }        
        public ImageSource SMSEditIcon { get; set; }
        public ImageSource SMSContactsIcon { get; set; }
        public ImageSource SMSContactsAddIcon { get; set; }
        public ImageSource SMSGroupsIcon { get; set; }
        public ImageSource SMSGroupsAddIcon { get; set; }
        public ImageSource SMSRadioOffIcon { get; set; }       
        public ImageSource SMSRadioOnIcon { get; set; }
        public ImageSource SMSNoSIMAvailable { get; set; }
        public ImageSource SMSLockedSIM { get; set; }
        public ImageSource SMSUpdating { get; set; }

        #endregion

        #region Colors

        /// <summary>
        /// Brushes for backgrounds, borders, tabs and buttons. The button group also holds its font
        /// size and weight, which are not brushes.
        /// </summary>
        public Brush SMSApplicationBackground { get; set; }
        public Brush SMSOtherWindowsBG { get; set; }
        public Brush SMSInactiveMainTabBG { get; set; }
        public Brush SMSActiveMainTabBG { get; set; }
        public Brush SMSMouseOverMainTabBG { get; set; }
        public Brush SMSMainTabBorder { get; set; }
        public Brush SMSInactiveInnerTabBG { get; set; }
        public Brush SMSActiveInnerTabBG { get; set; }
        public Brush SMSMouseOverInnerTabBG { get; set; }
        public Brush SMSExpanderStroke { get; set; }
        public Brush SMSExpanderMouseOverStroke { get; set; }
        public Brush SMSMessageHeaderBG { get; set; }
        public Brush SMSMessageContentBG { get; set; }
        public Brush SMSVCCExpanderHeaderBG { get; set; }
        public Brush SMSVCCExpanderContentBG { get; set; }
        public Brush SMSInfoMessageBG { get; set; }
        public Brush SMSCompressedPhonebookBG { get; set; }
        public Brush SMSContactHeaderBG { get; set; }
        public Brush SMSGroupHeaderBG { get; set; }
        public Brush SMSContactContentBG { get; set; }
        public Brush SMSGroupContentBG { get; set; }
        public Brush SMSSelectionBorder { get; set; }
        public Brush SMSGroupBoxBorderBrush { get; set; }
        public Brush SMSButtonTextColor { get; set; }
        /// <summary>
        /// Stored as an int, so a fractional size cannot be held; it is 0 until assigned.
        /// </summary>
        public int SMSButtonTextFontSize { get; set; }
        /// <summary>
        /// FontWeight is a struct, so an unassigned weight holds the type's default value rather
        /// than null.
        /// </summary>
        public FontWeight SMSButtonTextFontWeight { get; set; }
        public Brush SMSButtonColor { get; set; }
        public Brush SMSButtonPressedColor { get; set; }
        public Brush SMSButtonMouseOverColor { get; set; }
        public Brush SMSButtonDisabledColor { get; set; }
        public Brush SMSButtonStrokeColor { get; set; }
        public Brush SMSButtonDisabledStrokeColor { get; set; }
        public Brush SMSToolButtonStrokeColor { get; set; }
        public Brush SMSToolButtonMouseOverColor { get; set; }
        public Brush SMSToolButtonPressedColor { get; set; }
        
        #endregion

        #region Texts

        /// <summary>
        /// Each text area gets a color brush, a font size and a font weight; SMSDisabledTextColor
        /// stands alone without a size or weight.
        /// </summary>
        public Brush SMSDisabledTextColor { get; set; }
        public Brush SMSApplicationTitleColor { get; set; }
        public int SMSApplicationTitleFontSize { get; set; }
        public FontWeight SMSApplicationTitleFontWeight { get; set; }
        public Brush SMSMainMenuColor { get; set; }
        public int SMSMainMenuFontSize { get; set; }
        public FontWeight SMSMainMenuFontWeight { get; set; }
        public Brush SMSInnerTabsMenuColor { get; set; }
        public int SMSInnerTabsMenuFontSize { get; set; }
        public FontWeight SMSInnerTabsMenuFontWeight { get; set; }
        public Brush SMSInitializingColor { get; set; }
        public int SMSInitializingFontSize { get; set; }
        public FontWeight SMSInitializingFontWeight { get; set; }
        public Brush SMSTextboxFieldColor { get; set; }
        public int SMSTextboxFieldFontSize { get; set; }
        public FontWeight SMSTextboxFieldFontWeight { get; set; }
        public Brush SMSLengthColor { get; set; }
        public int SMSLengthFontSize { get; set; }
        public FontWeight SMSLengthFontWeight { get; set; }
        public Brush SMSHeaderColor { get; set; }
        public int SMSHeaderFontSize { get; set; }
        public FontWeight SMSHeaderFontWeight { get; set; }
        public Brush SMSContentColor { get; set; }
        public int SMSContentFontSize { get; set; }
        public FontWeight SMSContentFontWeight { get; set; }
        public Brush SMSMessageHeaderColor { get; set; }
        public int SMSMessageHeaderFontSize { get; set; }
        public FontWeight SMSMessageHeaderFontWeight { get; set; }
        public Brush SMSMessageContentColor { get; set; }
        public int SMSMessageContentFontSize { get; set; }
        public FontWeight SMSMessageContentFontWeight { get; set; }
        public Brush SMSGroupHeaderColor { get; set; }
        public int SMSGroupHeaderFontSize { get; set; }
        public FontWeight SMSGroupHeaderFontWeight { get; set; }
        public Brush SMSGroupContentColor { get; set; }
        public int SMSGroupContentFontSize { get; set; }
        public FontWeight SMSGroupContentFontWeight { get; set; }
        public Brush SMSSmallPhonebookHeaderColor { get; set; }
        public int SMSSmallPhonebookHeaderFontSize { get; set; }
        public FontWeight SMSSmallPhonebookHeaderFontWeight { get; set; }
        public Brush SMSSmallPhonebookContentColor { get; set; }
        public int SMSSmallPhonebookContentFontSize { get; set; }
        public FontWeight SMSSmallPhonebookContentFontWeight { get; set; }
        public Brush SMSContactHeaderColor { get; set; }
        public int SMSContactHeaderFontSize { get; set; }
        public FontWeight SMSContactHeaderFontWeight { get; set; }
        public Brush SMSContactContentColor { get; set; }
        public int SMSContactContentFontSize { get; set; }
        public FontWeight SMSContactContentFontWeight { get; set; }
        
        #endregion

        #region Styles

        /// <summary>
        /// These are WPF Style objects, except the toggle button entry, which is a ControlTemplate
        /// and so applies through a control's Template property rather than its Style.
        /// </summary>
        public Style SMSMainTabItemStyle { get; set; }
        public Style SMSMainTabControlStyle { get; set; }
        public Style SMSInnerTabItemStyle { get; set; }
        public Style SMSInnerTabControlStyle { get; set; }
        public Style SMSExpanderStyle { get; set; }
        public ControlTemplate SMSToggleButtonTemplate { get; set; }
        public Style SMSButtonStyle { get; set; }
        public Style SMSToolButtonStyle { get; set; }
        public Style SMSContactButconStyle { get; set; }
        public Style SMSGroupButconStyle { get; set; }
        public Style SMSMessageSaveContactButconStyle { get; set; }
        public Style SMSVCardSaveContactButconStyle { get; set; }
        public Style SMSNewMessageButconStyle { get; set; }
        public Style SMSComboBoxStyle { get; set; }
        public Style SMSComboBoxSelectedItemStyle { get; set; }
        
        #endregion
        
        #region Others

        /// <summary>
        /// Display switches for the SMS settings and phonebook; as bools they are all false until
        /// assigned.
        /// </summary>
        public bool SMSShowSmsDataPath { get; set; }
        public bool SMSShowNewSmsSoundPath { get; set; }
        public bool SMSShowEmailLinkInPhoneBook { get; set; }
        public bool ShowGroupsInContact { get; set; }
        public bool SMSHideSaveToSim { get; set; }
        /// <summary>
        /// The operator value is a string that stays null until assigned; the concatenation limit
        /// is an int that stays 0 until assigned.
        /// </summary>
        public string SmsLongSmsSupportOperator { get; set; }
        public int SmsLongSmsSupportMaxConcatenated { get; set; }

        #endregion
    }
}
