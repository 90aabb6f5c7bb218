/*
 * Holds application-wide constants and works out the folders the program uses: a per-user data
 * folder under the roaming application data directory, a shared one under the common application
 * data directory, and the start-up folder. The two data-folder properties build their path once,
 * on first read, and create the folder if it is missing. After that they return the cached string.
 * Every returned path ends with a directory separator, so callers can append a file name directly.
 */
using System;
using System.IO;
using System.Windows;


namespace Logic.Common
{
    public static class GlobalProperties
    {
        public const string WMVersion = "R2V02";
        public const string AssemblyVersion = "6.1.21.2";
        public const string AssemblyCompany = "Calvalin AB";
        public const string AssemblyCopyright = "Copyright © Calvalin AB 2009";
        public const string WMAssemblyName = "WirelessManager";
        public const string GPSAssemblyName = "GPSUtility";
        public const string SMSAssemblyName = "SMSUtility";
        public const string DEFAULT_SIM_PIN_CODE = "1234";
        public const double ResumeGuiInitializeTimeLimit = 2.0;

        /// <summary>
        /// Stays null until the first read of UserDataPath; once set it is returned as is, so the
        /// existence check and folder creation run only on that first read.
        /// </summary>
        private static string cachedUserDataPath = null;
        private static string cachedDefaultUserDataPath = null;

        public static string UserDataPath
        {
            get
            {
                if (cachedUserDataPath != null)
                {
                    return cachedUserDataPath;
                }

                cachedUserDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string subDirSeperator = Path.DirectorySeparatorChar.ToString();
                cachedUserDataPath = cachedUserDataPath + subDirSeperator + WMAssemblyName + subDirSeperator;
                if (!Directory.Exists(cachedUserDataPath))
                {
                    Directory.CreateDirectory(cachedUserDataPath);
                }
                return cachedUserDataPath;
            }
        }
        public static string DefaultUserDataPath
        {
            get
            {
                if (cachedDefaultUserDataPath != null)
                {
                    return cachedDefaultUserDataPath;
                }

                // Follows the same pattern as UserDataPath but under the all-users application
                // data folder, so every user of the machine gets the same result.
                cachedDefaultUserDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string subDirSeperator = Path.DirectorySeparatorChar.ToString();
                cachedDefaultUserDataPath = cachedDefaultUserDataPath + subDirSeperator + WMAssemblyName + subDirSeperator;
                if (!Directory.Exists(cachedDefaultUserDataPath))
                {
                    Directory.CreateDirectory(cachedDefaultUserDataPath);
                }
                return cachedDefaultUserDataPath;
            }
        }

        public static string ApplicationPath
        {
            get
            {
                // Not cached: the path is rebuilt from the Windows Forms start-up path on each
                // read, with a trailing separator added.
                return System.Windows.Forms.Application.StartupPath + 
                    Path.DirectorySeparatorChar.ToString();
            }
        }
    }
}
