namespace Calvalin.Soldafen.Security
{
    using System.Security.Principal;

    /// <summary>
    /// Tells whether the application runs under the Windows guest account
    /// </summary>
    public static class WindowsGuestAccount
    {
        /// <summary>
        /// True when the user of this process is the built-in Guest account or a member of the
        /// built-in Guests group.
        /// </summary>
        public static bool IsWindowsGuestAccount()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                if (identity.IsGuest)
                {
                    return true;
                }
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Guest);
            }
        }
    }
}
