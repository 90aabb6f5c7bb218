namespace SoldafenFramework
{
    using System;
    using System.IO;
    using Calvalin.SOLDAFEN.Debug;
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
            get
            {
                try
                {
                    string path = RegistryManager.WMCorePath;
                    return !String.IsNullOrEmpty(path) && Directory.Exists(path);
                }
                catch (Exception ex)
                {
                    SoldafenDbg.LogException(ex, Block.BLOCK_FRAMEWORK, "Registry.IsSystemOkToStartApplication", "Failed to read the core path: ");
                    return false;
                }
            }
        }
    }
}
