/*
 * Win32 constants for the declarations in Calls: an app-bar message code, a show-window command,
 * the infinite wait value, the predefined registry root keys and a registry notify filter.
 */
namespace Logic.WinAPI
{
    public class Define
    {
        public const int ABM_GETTASKBARPOS = 0x00000005;
        public const int SW_SHOWNORMAL = 1;

        #region GetTaskBarLocation
        public const int INFINITE = -1;

        public const long HKEY_CLASSES_ROOT = unchecked((long)0x80000000);
        public const long HKEY_CURRENT_USER = unchecked((long)0x80000001);
        public const long HKEY_LOCAL_MACHINE = unchecked((long)0x80000002);

        public const long REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        #endregion GetTaskBarLocation
    }
}
