using System;
using System.Linq;
using Microsoft.Win32;
using System.Threading;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Logic.WinAPI;

namespace Logic.Common
{
    /// <summary>
    /// Uses values under HKCU as a signal between processes: one side writes a number, and a
    /// listener thread woken by a registry change notification acts on it. The static getters read
    /// install settings under HKLM.
    /// </summary>
    public class RegistryHandler
    {
        #region registry settings names and keys
        /* the registry values that are read in order to listen for events */
        private const string REG_KEY_WM = @"SOFTWARE\WirelessManagerGUI";
        private const string REG_KEY_SMS = @"SOFTWARE\SmsUtility";
        private const string REG_NAME_SHOW_WM_MAIN = "Showgui";
        private const string REG_NAME_SHOW_SMS = "ShowSms";

        /* the registry settings names used */
        private const string REG_KEY_USER_AUTOSTART = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string REG_KEY_WMCORE_32BIT = @"SOFTWARE\WMCore\";
        private const string REG_KEY_WMCORE_64BIT = @"SOFTWARE\Wow6432Node\WMCore\";
        private const string REG_VALUE_SUPPORT_LINK = "SupportLink";
        private const string REG_VALUE_SUPPORT_PHONE = "SupportPhone";
        private const string REG_VALUE_SUPPORT_UPDATE_LINK = "SupportUpdateLink";
        private const string REG_VALUE_NBR_OF_DIGITS_FOR_CONTACT_MATCH = "NbrOfDigitsForContactMatch";
        private const string REG_VALUE_WMCORE_PATH = "WMCorePath";
        private const string REG_VALUE_INSTALLED_WM_VERSION = "InstalledWMVersion";
        private const string REG_VALUE_SMS_DEFAULT_MAX_LENGTH = "SMSDefaultMaxLength";
        private const string REG_VALUE_DEFAULT_RAT = "RadioAlwaysOn";
        private const string REG_VALUE_SMS_DEFAULT_DELIVERY_REPORT = "SMSStatusReport";
        private const string REG_VALUE_APPLICATION_TITLE = "ApplicationTitle";
        private const string REG_VALUE_HIDE_BAND_SELECTION = "HideBandSelection";
        private const string REG_VALUE_GPS_AUTO_SENSING_ENABLE_DEFAULT = "GPSAutoSensingEnableDefault";
        private const string REG_VALUE_IS_SIM_TOOLKIT_ENABLED = "IsSimToolkitEnabled";
        #endregion
        /* information about the current normal listener */
        private IntPtr m_wmListenerKey;
        private IntPtr m_wmListenerEvent;
        private System.Threading.Thread m_showWmMainListenerThread;
        private bool m_isShowWmMainRunning;

        /* information about the sms listener */
        private IntPtr m_smsListenerKey;
        private IntPtr m_smsListenerEvent;
        private System.Threading.Thread m_showSmsThread;
        private bool m_isSmsRunning;
        
        /* event delegate */
        public delegate void ShowGUIEventHandler();

        /* events */
        public event ShowGUIEventHandler ShowWmMainWindow;

        /* invoke event delegates */
        private void OnShowGui()
        {
            ShowGUIEventHandler showGUIEventHandler = ShowWmMainWindow;
            if (showGUIEventHandler != null)
            {
                showGUIEventHandler();
            }
        }

        /* event delegate */
        public delegate void ShowSmsEventHandler(int id);

        /* events */
        public event ShowSmsEventHandler ShowSms;

        /* invoke event delegates */
        private void OnShowSms(int id) 
        {
            if (ShowSms != null)
                ShowSms(id);
        }
                
        /* ctor */
        public RegistryHandler()
        {
        }

        /* stops the listeners and removes their registry keys */
        public void Dispose()
        { 
            /* kill the listener for the normal ShowGui Want-to-show-ui event */
            if (m_isShowWmMainRunning)
            {
                m_isShowWmMainRunning = false;

                /* trig the message so the thread waiting on this event can check the state of m_isRunning */
                RegistryKey getKey = Registry.CurrentUser.OpenSubKey(REG_KEY_WM, true);
                // Writing 2 fires the change notification so the waiting thread wakes and sees the
                // cleared flag. 2 is neither the show request (1) nor the idle value (0), so no
                // window is shown.
                getKey.SetValue(REG_NAME_SHOW_WM_MAIN, 2);

                // The thread is also aborted, since it may be blocked in a wait that the write
                // above does not end.
                m_showWmMainListenerThread.Abort();

                // The key is deleted so that later trigger calls find nothing to open and only log
                // a failure.
                Registry.CurrentUser.DeleteSubKeyTree(REG_KEY_WM);
            }

            /* kill the listener for the show SMS command */
            if (m_isSmsRunning)
            {
                m_isSmsRunning = false;

                /* trig the message so the thread waiting on this event can check the state of m_isRunning */
                RegistryKey getKey = Registry.CurrentUser.OpenSubKey(REG_KEY_SMS, true);
                // Int32.MaxValue is the idle value for the SMS signal, so this write wakes the
                // thread without showing a message.
                getKey.SetValue(REG_NAME_SHOW_SMS, Int32.MaxValue);

                m_showSmsThread.Abort();

                Registry.CurrentUser.DeleteSubKeyTree(REG_KEY_SMS);
            }
        }

        /* start listen for show gui */
        public void StartListenForShowGui()
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.CreateSubKey(REG_KEY_WM);
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.RegistryHandler", "Failed to create Registry Key: " + e.Message);
            }

            if (key == null)
                return;

            // 0 marks "no request". The key must exist and hold a DWORD before the listener thread
            // starts, because it reads the value as an int after each wake.
            key.SetValue(REG_NAME_SHOW_WM_MAIN, 0, RegistryValueKind.DWord);

            m_showWmMainListenerThread = new System.Threading.Thread(ShowWmMainListener);
            m_showWmMainListenerThread.Start();
        }

        /* start listen for show sms */
        public void StartListenForShowSms()
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.CreateSubKey(REG_KEY_SMS);
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.RegistryHandler", "Failed to create Registry Key: " + e.Message);
            }

            if (key == null)
                return;

            // Int32.MaxValue is the idle value here, since any other number is taken as a message
            // id, 0 included.
            key.SetValue(REG_NAME_SHOW_SMS, Int32.MaxValue, RegistryValueKind.DWord);
            
            m_showSmsThread = new System.Threading.Thread(ShowSMSListener);
            m_showSmsThread.Start();
        }

        /* this method is responsible for sending a trig-event to a remote process */
        public static void TriggerShowWmMainWindow()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_KEY_WM, true);

                // A 1 in the shared value asks the listening process to show its main window. If
                // no listener has created the key, OpenSubKey returns null and the failure is only
                // logged.
                key.SetValue(REG_NAME_SHOW_WM_MAIN, 1);
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.TriggerEvent", "Failed to write to Registry: " + e.Message);
            }
        }

        /* this method is responsible for sending a trig-event to a remote process */
        public static void TriggerShowSms(int id)
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_KEY_SMS, true);

                // The id is sent as the value itself, so it must not be Int32.MaxValue, which the
                // listener treats as "no request".
                key.SetValue(REG_NAME_SHOW_SMS, id);
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.TriggerEvent", "Failed to write to Registry: " + e.Message);
            }
        }

        /* retrieves the HideBandSelection value from the registry */
        public static Boolean GetHideBandSelection()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                // The plain path is read first and the Wow6432Node path second. A missing key or
                // value, or a value that is not a DWORD, throws and moves on to the next attempt.
                Object someObj = Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_HIDE_BAND_SELECTION);
                return (int)someObj != 0;

            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                Object someObj = Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_HIDE_BAND_SELECTION);
                return (int)someObj != 0;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "SoldafenDbg.GetHideBandSelection", "Failed to read Hide Band Selection Registry key: ");
            }
            return false;
        }

        /* retrieves the Sim Toolkit value from the registry */
        public static Boolean GetIsSimToolkitEnabled()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                Object someObj = Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_IS_SIM_TOOLKIT_ENABLED);
                return (int)someObj != 0;

            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                Object someObj = Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_IS_SIM_TOOLKIT_ENABLED);
                return (int)someObj != 0;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "SoldafenDbg.GetIsSimToolkitEnabled", "Failed to read Hide Band Selection Registry key: ");
            }
            return false;
        }

        /* retrieves the WMCore path value from the registry */
        public static string GetWMCorePath()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_WMCORE_PATH);
                return (s == null) ? String.Empty : s;

            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_WMCORE_PATH);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "SoldafenDbg.SoldafenDbgDllPath", "Failed to read WMCore Registry key: ");
            }
            return String.Empty;
        }

        /* retrieves the default SMS length from the registry */
        public static int GetDefaultSMSMaxLength()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                return (int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_SMS_DEFAULT_MAX_LENGTH);
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                return (int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_SMS_DEFAULT_MAX_LENGTH);
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetDefaultSMSMaxLength", "Failed to read WMCore Registry key: ");
            }

            // Fallback when neither registry view holds a readable value.
            return 1; 
        }

        /* retrieves the default SMS delivery report from the registry */
        public static Boolean GetDefaultIsSMSDeliveryReportEnabled()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                // Only exactly 1 counts as enabled, and any other number gives false.
                return ((int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_SMS_DEFAULT_DELIVERY_REPORT) == 1);
            }
            catch
            {
                //bad luck, try 64 bit..
            }

            try
            {
                return ((int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_SMS_DEFAULT_DELIVERY_REPORT) == 1);
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetDefaultIsSMSDeliveryReportEnabled", "Failed to read WMCore Registry key: ");
            }
            return false;
        }

        /* retrieves the default radio access technology from the registry */
        public static RadioMode GetDefaultRadioAccessTecno()
        {
            //first try to read the cmcore registry, asume someones using it
            int iRetVal = 1;
            
            try
            {
                // The 64-bit read below runs even after this one succeeds. When it succeeds, its
                // value overrides this one.
                iRetVal = (int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_DEFAULT_RAT);
            }
            catch
            {
                //bad luck, try 64 bit..
            }

            try
            {
                iRetVal = (int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_DEFAULT_RAT);
            }
            catch
            {
            }

            // This is logged on every call, whether or not either read worked.
            SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetDefaultRadioAccessTecno", "Failed to read WMCore Registry key: ");

            RadioMode radioMode = RadioMode.AUTOMATIC;
            // 6 and 5 are mapped to single modes. Every other value, including the default of 1
            // when both reads fail, gives AUTOMATIC.
            if (iRetVal == 6)
                radioMode = RadioMode.WCDMA_ONLY;
            else if (iRetVal == 5)
                radioMode = RadioMode.GSM_ONLY;

            return radioMode;
        }

        /* retrieves the number of digits for contact matching from the registry */
        public static int GetNbrOfDigitsForContactMatch()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                return (int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_NBR_OF_DIGITS_FOR_CONTACT_MATCH);
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                return (int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_NBR_OF_DIGITS_FOR_CONTACT_MATCH);
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetNbrOfDigitsForContactMatch", "Failed to read WMCore Registry key: ");
            }
            // Fallback when neither registry view holds a readable value.
            return 7;   //default on partial match is 7
        }

        /* retrieves the application title from the registry */
        public static string GetApplicationTitle()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_APPLICATION_TITLE);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_APPLICATION_TITLE);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetApplicationTitle", "Failed to read WMCore Registry key: ");
            }
            return String.Empty;
        }

        /* retrieves the update link from the registry */
        public static string GetSupportUpdateLink()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_SUPPORT_UPDATE_LINK);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_SUPPORT_UPDATE_LINK);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetSupportUpdateLink", "Failed to read WMCore Registry key: ");
            }
            return String.Empty;
        }

        /* retrieves the update version from the registry */
        public static string GetInstalledWMVersion()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_INSTALLED_WM_VERSION);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_INSTALLED_WM_VERSION);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetInstalledWMVersion", "Failed to read WMCore Registry key: ");
            }
            return String.Empty;
        }

        /* retrieves the support link from the registry */
        public static string GetSupportLink()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_SUPPORT_LINK);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_SUPPORT_LINK);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.GetSupportLink", "Failed to read WMCore Registry key: ");
            }
            return String.Empty;
        }

        /* retrieves the support number from the registry */
        public static string GetSupportPhone()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_SUPPORT_PHONE);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                //bad luck, try 64 bit..
            }
            try
            {
                string s = (string)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_SUPPORT_PHONE);
                return (s == null) ? String.Empty : s;
            }
            catch
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.GetSupportPhone", "Failed to read WMCore Registry key: ");
            }
            return String.Empty;
        }
                
        /* gets the autostart value from the registry */
        public static Boolean GetAutoStartSetting()
        {
            try
            {
                //Open the subkey for current user will all autostarting programs
                string[] s = Registry.CurrentUser.OpenSubKey(REG_KEY_USER_AUTOSTART).GetValueNames();
                Boolean found = false;
                foreach (string temp in s)
                {
                    // Only the presence of a value named WirelessManager is checked. Its path is
                    // not compared with the current install.
                    if (temp.Equals("WirelessManager"))
                    {
                        found = true;
                        break;
                    }
                }

                return found;
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.GetAutoStartSetting", "Failed to read CurrentUser Autostart Registry key: " + e.Message);
            }
            return false;
        }

        /* sets the autostart value in the registry */
        public static void SetAutoStartSetting(Boolean shouldAutostart)
        {
            try
            {
                if (shouldAutostart)
                {
                    // Writes only when the value is missing, so an existing entry pointing at
                    // another path is left as it is.
                    if (!GetAutoStartSetting())
                    {
                        // ApplicationPath is concatenated directly, so it must end with a
                        // separator.
                        string value = GlobalProperties.ApplicationPath + @"WirelessManager.exe";
                        //Open the subkey for current user will all autostarting programs
                        Registry.CurrentUser.OpenSubKey(REG_KEY_USER_AUTOSTART, true).SetValue("WirelessManager",value);
                    }
                }
                else
                {
                    if (GetAutoStartSetting())
                    {
                        Registry.CurrentUser.OpenSubKey(REG_KEY_USER_AUTOSTART, true).DeleteValue("WirelessManager");
                    }
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.NORMAL, Block.LOGIC, "RegistryHandler.SetAutoStartSetting", "Failed to write to CurrentUser Autostart Registry key: " + e.Message);
            }
        }

        /* retrieves the GPS AUTO SENSING ENABLE DEFAULT value from the registry */
        public static Boolean GetGPSAutoSensingEnableDefault()
        {
            //first try to read the cmcore registry, asume someones using it
            try
            {
                return ((int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_32BIT).GetValue(REG_VALUE_GPS_AUTO_SENSING_ENABLE_DEFAULT) == 1);
            }
            catch
            {
                //bad luck, try 64 bit..
            }

            try
            {
                return ((int)Registry.LocalMachine.OpenSubKey(REG_KEY_WMCORE_64BIT).GetValue(REG_VALUE_GPS_AUTO_SENSING_ENABLE_DEFAULT) == 1);
            }
            catch
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.LOGIC, "RegistryHandler.GetGPSAutoSensingEnableDefault", "Failed to read WMCore Registry key: ");
            }
            return false;
        }

        /* Verify .NET version number */
        public static Boolean HasDotNetThreeDotFive()
        {
            Boolean found = false;
            try
            {
                /* Open .NET root key */
                RegistryKey dotNetSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
                if (dotNetSetup != null)
                {
                    /* .NET Framework 4 (net48, which these programs are built for) holds what 3.5 SP1 gives */
                    found = dotNetSetup.OpenSubKey("v4") != null;

                    /* Get all installed .NET versions */
                    string[] versions = dotNetSetup.GetSubKeyNames();

                    /* Locate desired version */
                    foreach (string version in versions)
                    {
                        if (version.Equals("v3.5"))
                        {
                            RegistryKey dotNetVersionKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v3.5");
                            if (dotNetVersionKey == null)
                            {
                                break;
                            }

                            // A missing SP value gives a null here, and the cast throws. The catch
                            // then returns whatever was found so far.
                            int sp = (int)dotNetVersionKey.GetValue("SP");
                            if (sp < 1)
                            {
                                break;
                            }

                            found = true;
                            break;
                        }
                    }
                }

                {
                    // Runs even when the NDP check failed, so a DotNetClient v3.5 subkey alone is
                    // enough for true.
                    RegistryKey dotNetVersionKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\DotNetClient");
                    if (dotNetVersionKey != null)
                    {
                        string[] versions = dotNetVersionKey.GetSubKeyNames();
                        foreach (string version in versions)
                        {
                            if (version.Equals("v3.5"))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Severity.MEDIUM, Block.GUI, "RegistryHandler.HasDotNetThreeDotFive", "Failed to lookup .net version " + e.Message);
            }

            return found;
        }

        /* reads the Want-to-show-GUI message from the registry */
        private int getWmShowMainValue()
        {
            RegistryKey getKey = Registry.CurrentUser.OpenSubKey(REG_KEY_WM);
            return (int)getKey.GetValue(REG_NAME_SHOW_WM_MAIN);
        }

        /* resets the Want-to-show-GUI message in the registry */
        private void resetShowWmMainValue()
        {
            RegistryKey setKey = Registry.CurrentUser.OpenSubKey(REG_KEY_WM, true);
            setKey.SetValue(REG_NAME_SHOW_WM_MAIN, 0);
        }

        /* reads the Show-SMS-GUI message from the registry */
        private int getShowSmsValue()
        {
            RegistryKey getKey = Registry.CurrentUser.OpenSubKey(REG_KEY_SMS);
            return (int)getKey.GetValue(REG_NAME_SHOW_SMS);
        }

        /* resets the Show-SMS-GUI message in the registry */
        private void resetShowSmsValue()
        {
            RegistryKey setKey = Registry.CurrentUser.OpenSubKey(REG_KEY_SMS, true);
            setKey.SetValue(REG_NAME_SHOW_SMS, Int32.MaxValue);
        }

        /* this thread listens for want to show normal gui */
        private void ShowWmMainListener()
        {
            try
            {
                m_isShowWmMainRunning = true;

                while (m_isShowWmMainRunning)
                {
                    // A fresh event and a fresh notification are set up each pass, because
                    // RegNotifyChangeKeyValue signals only once per registration.
                    m_wmListenerEvent = Calls.CreateEvent(IntPtr.Zero, false, false, null);

                    Calls.RegOpenKey(new IntPtr((int)REGHandles.HKEY_CURRENT_USER), REG_KEY_WM, out m_wmListenerKey);
                    Calls.RegNotifyChangeKeyValue(m_wmListenerKey, true, (int)RegNotify.Change_Last_Set, m_wmListenerEvent, true);

                    // Waits without a timeout, so only a registry write under the key or
                    // Thread.Abort ends the wait.
                    Calls.WaitForSingleObject(m_wmListenerEvent, Define.INFINITE);

                    int val = getWmShowMainValue();
                    // Only 1 is a request. Resetting to 0 is itself a change, and it wakes the
                    // next pass, which then finds 0 and does nothing.
                    if (val == 1)
                    {
                        OnShowGui();
                        // The handler runs on this listener thread, not the UI thread.
                        resetShowWmMainValue();
                    }

                    Calls.CloseHandle(m_wmListenerEvent);
                }
            }
            catch (ThreadAbortException)
            {
                //we'll end up here when the application goes down.
                //nothing to do, just close the thread.
            }
            catch (Exception e)
            {
                SoldafenDbg.LogException(e, Block.LOGIC, "RegistryHandler.RegistryHandler", "Crash");
                // Rethrowing on a worker thread ends the process, since no caller is there to
                // catch it.
                throw e;
            }
        }

        /* this thread listens for want to show SMS gui */
        private void ShowSMSListener()
        {
            try
            {
                m_isSmsRunning = true;

                while (m_isSmsRunning)
                {
                    m_smsListenerEvent = Calls.CreateEvent(IntPtr.Zero, false, false, null);
                    Calls.RegOpenKey(new IntPtr((int)REGHandles.HKEY_CURRENT_USER), REG_KEY_SMS, out m_smsListenerKey);
                    Calls.RegNotifyChangeKeyValue(m_smsListenerKey, true, (int)RegNotify.Change_Last_Set, m_smsListenerEvent, true);

                    Calls.WaitForSingleObject(m_smsListenerEvent, Define.INFINITE);

                    int val = getShowSmsValue();
                    // Any value other than the idle value is passed on as a message id, and the
                    // value is then reset to idle.
                    if (val != Int32.MaxValue)
                    {
                        OnShowSms(val);
                        resetShowSmsValue();
                    }

                    Calls.CloseHandle(m_smsListenerEvent);
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.LogException(e, Block.LOGIC, "RegistryHandler.RegistryHandler", "Crash");
                throw e;
            }
        }
    }
}
