namespace Calvalin.Soldafen.SoldafenApplication
{
    using System.Windows;

    /// <summary>
    /// Creates the applications that EntryPoint starts, and shows the error when the system
    /// cannot start them.
    /// </summary>
    public static class ApplicationFactory
    {
        /// <summary>
        /// The Wireless Manager: WMClient.App.Main with the given arguments.
        /// </summary>
        private class ModemApplication : ISoldafenApplication
        {
            private string[] m_args;

            public ModemApplication(string[] p_args)
            {
                m_args = p_args;
            }

            public int Run()
            {
                return WMClient.App.Main(m_args);
            }
        }

        /// <summary>
        /// Creates the modem application for the given command line arguments
        /// </summary>
        public static ISoldafenApplication CreateModemApplication(string[] args)
        {
            return new ModemApplication(args);
        }

        /// <summary>
        /// Tells the user that the installation is not complete
        /// </summary>
        public static void ShowErrorWithSystem()
        {
            MessageBox.Show("The mobile broadband software is not installed correctly. \r\nPlease reinstall the application.",
                "Wireless Manager",
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }
    }
}
