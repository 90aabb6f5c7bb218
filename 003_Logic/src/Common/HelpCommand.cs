/*
 * Opens the compiled help file at the page that matches the window and tab the user is looking at.
 * An instance is built with two help file paths and one manager object. Execute receives a module
 * name string and picks either the general or the GPS help file. It then maps the module, plus the
 * manager's currently selected tab, to a topic page. When no topic applies the table of contents
 * is shown instead, and when the chosen help file does not exist nothing happens. The static
 * HelpPressed routed command ties the F1 key to this behaviour.
 */
using System;
using System.IO;
using Logic.Enums;
using System.Windows.Input;
using System.Windows;
using System.Windows.Forms;
using DbgBlock = Calvalin.SOLDAFEN.Debug.Block;

namespace Logic.Common
{
    public class HelpCommand : System.Windows.Input.ICommand
    {
        private string m_gpsHelpFileUrl;
        private string m_helpFileUrl;
        /// <summary>
        /// At most one of the three manager fields is non-null: the one whose type matches the
        /// object given to the constructor. Execute dereferences the field that belongs to the
        /// module name it receives, so the module name and the manager passed in must agree.
        /// </summary>
        private WMManager m_wmManager;
        private SMSManager m_smsManager;
        private GPSManager m_gpsManager;

        #region public methods
        /// <summary>
        /// Always true, so the help command is never disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        private void OnCanExecuteChanged()
        {
            EventHandler handler = this.CanExecuteChanged;
            if (handler != null)
                handler(this, new EventArgs());

        }
        #endregion
        /// <summary>
        /// Is called when the help file is to be opened
        /// </summary>
        /// <param name="parameter">The id of the manager calling the help</param>
        public void Execute(object parameter)
        {
            // A non-string parameter is treated like a missing one and leads to the table of
            // contents of the general help file.
            string moduleType = parameter as string;
            // if no parameter is given use an empty string as module type
            if (moduleType == null)
            {
                moduleType = "";
            }
            // Only the GPSManager and GPSLtoLicense module names switch to the GPS help file;
            // every other name, including unknown ones, keeps the general file.
            string fileName = m_helpFileUrl;
            // if calling management is gps manager, use gps help file
            if (moduleType.Equals("GPSManager"))
            {
                fileName = m_gpsHelpFileUrl;
            }
            if (moduleType.Equals("GPSLtoLicense"))
            {
                fileName = m_gpsHelpFileUrl;
            }
            // check if there exists a help file
            if (!File.Exists(fileName))
            {
                // A missing file ends the call silently, before any manager is read or any window
                // is created.
                return;
            }
            string htmlFile = string.Empty;
            switch (moduleType)
            {
                case "":
                    htmlFile = string.Empty;
                    break;
                case "WirelessManager":
                    // This inner switch has no default, so a tab value not listed here leaves
                    // htmlFile empty and the table of contents is shown.
                    switch ((WMGuiTabs)m_wmManager.SelectedGUITab)
                    {
                        case WMGuiTabs.Connection:
                            {
                                // The Connection page is used only once the module is ready to
                                // communicate; in any other state the page describing module
                                // states is shown.
                                if (m_wmManager.ModuleState == ModuleState.ReadyToCommunicate)
                                {
                                    htmlFile = "03.1_Connection.html";
                                }
                                else
                                {
                                    htmlFile = "05.1_Wireless_Manager_States.html";
                                }
                                break;
                            }
                        case WMGuiTabs.Usage:
                            {
                                htmlFile = "03.2_Usage.html";
                                break;
                            }
                        case WMGuiTabs.Settings:
                            {
                                htmlFile = "03.3.0_Settings.html";
                                break;
                            }
                        case WMGuiTabs.About:
                            {
                                htmlFile = "03.4_About.html";
                                break;
                            }
                    }
                    break;
                case "WMSettings":
                    switch ((SettingTabs)m_wmManager.SelectedSettingsTab)
                    {
                        case SettingTabs.SIM:
                            {
                                htmlFile = "03.3.1_SIM.html";
                                break;
                            }
                        case SettingTabs.Radio:
                            {
                                htmlFile = "03.3.2_Radio.html";
                                break;
                            }
                        case SettingTabs.Profiles:
                            {
                                htmlFile = "03.3.4_Profiles.html";
                                break;
                            }
                        case SettingTabs.Network:
                            {
                                htmlFile = "03.3.3_Networks.html";
                                break;
                            }
                        case SettingTabs.Connection:
                            {
                                htmlFile = "03.3.5_Connection.html";
                                break;
                            }
                        // Reached for any settings tab value not named above.
                        default:
                            // no html file exists for the General tab so the overview page is shown
                            htmlFile = "03.0_Wireless_Manager_Window.html";
                            break;
                    }
                    break;
                // Goes straight to the profiles page without reading any manager, so it works
                // whichever manager the command was built with.
                case "WMMultipleProfiles":
                    htmlFile = "03.3.4_Profiles.html";
                    break;
                case "SMSManager":
                    switch ((SMSGuiTabs)m_smsManager.SelectedTab)
                    {
                        case SMSGuiTabs.Messages:
                            {
                                htmlFile = "04.2_Messages.html";
                                break;
                            }
                        case SMSGuiTabs.NewMessage:
                            {
                                htmlFile = "04.3_New_message.html";
                                break;
                            }
                        case SMSGuiTabs.PhoneBook:
                            {
                                htmlFile = "04.4_Phonebook.html";
                                break;
                            }
                        case SMSGuiTabs.Configuration:
                            {
                                htmlFile = "04.5_Settings.html";
                                break;
                            }
                        case SMSGuiTabs.Search:
                            {
                                htmlFile = "04.6_Search.html";
                                break;
                            }
                        default:
                            // no html file exists for the General tab so the overview page is shown
                            htmlFile = "04.0_SMS_Utility.html";
                            break;
                    }
                    break;
                case "GPSManager":
                    switch ((GPSGuiTabs)m_gpsManager.SelectedGuiTab)
                    {
                        case GPSGuiTabs.Status:
                            {
                                htmlFile = "01.2.0_Status.html";
                                break;
                            }
                        case GPSGuiTabs.Position:
                            {
                                htmlFile = "01.3.0_Position.html";
                                break;
                            }
                        case GPSGuiTabs.Settings:
                            {
                                htmlFile = "01.4.0_Settings.html";
                                break;
                            }
                        default:
                            // no html file exists for the General tab so the overview page is shown
                            htmlFile = "01.0_GPS_Utility.html";
                            break;
                    }
                    break;
                // This page is read from the GPS help file, which was chosen above for this module
                // name.
                case "GPSLtoLicense":
                    htmlFile = "End_User_License_agreement.html";
                    break;
                // Any unknown module name also falls back to the table of contents of the file
                // chosen above.
                default:
                    // no help could be given so toc is shown
                    htmlFile = string.Empty;
                    break;
            }

            // Help.ShowHelp needs a Windows Forms control as its parent, so a form that is never
            // shown is used; CreateControl makes its handle exist.
            Form mockForm = new Form();
            mockForm.CreateControl();

            // An empty topic opens the table of contents; otherwise the page name is passed as the
            // topic inside the help file.
            if (htmlFile.Equals(string.Empty))
                System.Windows.Forms.Help.ShowHelp(mockForm, fileName, HelpNavigator.TableOfContents);
            else
                System.Windows.Forms.Help.ShowHelp(mockForm, fileName, HelpNavigator.Topic, htmlFile);
        }
        #endregion
        /// <summary>
        /// Routed command raised by F1 with no modifier keys; its gesture display text is Help.
        /// </summary>
        public static RoutedUICommand HelpPressed = new RoutedUICommand("HelpPressed", "HelpPressed",
            typeof(HelpCommand), new InputGestureCollection { new KeyGesture(Key.F1, ModifierKeys.None, "Help") });

        //Constructors
        public HelpCommand(string helpFileUrl, string gpsHelpfile, object manager)
        {
            // The as casts leave a field null when the manager is of another type, and a null
            // manager leaves all three fields null.
            m_helpFileUrl = helpFileUrl;
            m_gpsHelpFileUrl = gpsHelpfile;
            m_gpsManager = manager as GPSManager;
            m_smsManager = manager as SMSManager;
            m_wmManager = manager as WMManager;
        }
    }
}
