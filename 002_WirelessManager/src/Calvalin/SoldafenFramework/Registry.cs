namespace SoldafenFramework
{
    using System.IO;
    using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;

    /// <summary>
    /// What the installation has registered
    /// </summary>
    public static class Registry
    {
        /// <summary>
        /// True when the device core is installed: the core's folder is registered and exists.
        /// </summary>
        public static bool IsSystemOkToStartApplication
        {
            get { return Directory.Exists(RegistryManager.WMCorePath); }
        }
    }
}
