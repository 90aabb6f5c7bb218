using System;
using System.Threading;
using Calvalin.SOLDAFEN;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// The process's one simulated modem, opened, and a wait for what its events bring.
    /// </summary>
    internal static class ModemHelper
    {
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
