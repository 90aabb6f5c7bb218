namespace Calvalin.Soldafen.UserInterface.WirelessManager
{
    using System;
    using Calvalin.Soldafen.SoldafenApplication;
    using Calvalin.Soldafen.Security;
    using SoldafenFramework;

    /// <summary>
    /// Entry point for the Mobile Broadband Manager
    /// </summary>
    public class EntryPoint
    {
        /// <summary>
        /// Entry point when application is started
        /// </summary>
        /// <param name="args">Arguments given</param>
        /// <returns>0 if everything went OK, else minus any other value.</returns>
        [STAThread]
        public static int Main(string[] args)
        {
            // if system is running under guest account then don't allow any application to open.
            if (WindowsGuestAccount.IsWindowsGuestAccount() == true)
            {
                return -1;
            }

            // The guest check runs first, so a guest session exits with -1 without consulting the
            // registry or showing any error.
            if (Registry.IsSystemOkToStartApplication == true)
            {
                return StartApplication(args);
            }
            else
            {
                // This branch returns -1 only after the error is shown; the exit code alone does
                // not distinguish it from the guest refusal.
                ApplicationFactory.ShowErrorWithSystem();
                return -1;
            }
        }

        /// <summary>
        /// Starts the application
        /// </summary>
        /// <param name="args">Arguments given</param>
        /// <returns>0 if everything went OK, else minus any other value.</returns>
        public static int StartApplication(string[] args)
        {
            // The exit code is whatever Run returns, passed through unchanged.
            ISoldafenApplication app = ApplicationFactory.CreateModemApplication(args);
            return app.Run();
        }
    }
}
