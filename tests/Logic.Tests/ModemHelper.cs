using System;
using System.IO;
using System.Threading;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// The process's one simulated modem, opened, and a wait for what its events bring.
    /// </summary>
    internal static class ModemHelper
    {
        /// <summary>
        /// The modem takes what its SIM and core kept at its first Open: the tests start it new.
        /// </summary>
        static ModemHelper()
        {
            File.Delete(RegistryManager.WMCorePath + "SimulatedModem.txt");
        }

        public static IDevice OpenDevice()
        {
            IDevice device = Device.GetDeviceInterface();
            Assert.Equal(0, device.Open());
            return device;
        }

        /// <summary>
        /// Waits up to a few seconds for what an event brings.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
