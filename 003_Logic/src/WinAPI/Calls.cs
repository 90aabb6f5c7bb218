/*
 * Static P/Invoke declarations for user32, shell32, kernel32 and advapi32, plus two wrappers that
 * catch and log exceptions from native calls instead of letting them escape.
 */
using System;
using System.Runtime.InteropServices;

using Calvalin.SOLDAFEN.Debug;


namespace Logic.WinAPI
{
    public class Calls
    {
        [DllImport("User32")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCMDShow);
    
        #region Cursor
        [DllImport("User32.dll")]
        private static extern bool GetCursorPos(ref Point pt);

        /// <summary>
        /// Returns false both when GetCursorPos reports failure and when the call throws, for
        /// example if the DLL cannot be loaded.
        /// </summary>
        public static bool GetCursorPosFx(ref Point pt)
        {
            bool result = false;

            try
            {    
                result = GetCursorPos(ref pt);            
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, SoldafenDbg.block, "WinAPI.Calls.GetTaskBarPosition", "Exception Getting taskbar position: ");
            }
            return result;

        }
        #endregion

        #region Task Bar Location
        [DllImport("shell32.dll")]
        private static extern int SHAppBarMessage(int message, ref AppBarData appBarData);

        /// <summary>
        /// Sends ABM_GETTASKBARPOS and returns rc as the call filled it, without examining the
        /// return code. After an exception, it returns the rc of the freshly constructed struct.
        /// </summary>
        public static Rect GetTaskBarPosition()
        {
            AppBarData abdABData = new AppBarData();

            try
            {
                int nAnswer = SHAppBarMessage(Define.ABM_GETTASKBARPOS, ref abdABData);
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, SoldafenDbg.block, "WinAPI.Calls.GetTaskBarPosition", "Exception Getting taskbar position: ");

            }

            return abdABData.rc;
        }
        #endregion Task Bar Location

        #region GetTaskbarLoacation

        #region Event Object Manipulation

        [DllImport("kernel32.dll")]
        public static extern IntPtr CreateEvent(
            IntPtr eventAttributes,
            bool manualReset,
            bool initialState,
            string name);
        #endregion Event Object Manipulation
        #region Registry Functions

        [DllImport("advapi32.dll")]
        public static extern IntPtr RegOpenKey(IntPtr key, string subKey, out IntPtr
            resultSubKey);

        /// <summary>
        /// With async set to true, the call returns at once and signals regEvent when the key
        /// changes; notifyFilter takes values such as REG_NOTIFY_CHANGE_LAST_SET.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern long RegNotifyChangeKeyValue(IntPtr key,
            bool watchSubTree, int notifyFilter, IntPtr regEvent, bool async);
        #endregion Registry Functions
        #region Waiting Functions

        /// <summary>
        /// timeOut is in milliseconds, and Define.INFINITE waits without a limit.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern long WaitForSingleObject(IntPtr handle, int timeOut);
        #endregion Waiting Functions
        #region Handle Functions

        [DllImport("kernel32.dll")]
        public static extern IntPtr CloseHandle(IntPtr handle);
        #endregion Handle Functions
        #endregion GetTaskbarLoacation
    }
}
