using System;
using System.Linq;
using System.IO.Ports;

namespace Logic.Common
{
    /// <summary>
    /// SerialPort whose open stream is kept from finalization while open and registered again on
    /// dispose.
    /// </summary>
    public class SerialPortEx : SerialPort
    {
        /* override the Open method from base class to GC suppress the baseStream, its only the wrapper that leaks during open */
        new public void Open()
        {
            try
            {
                base.Open();
                // Any exception from base.Open is swallowed, so callers must check IsOpen to know
                // whether the port opened.
                GC.SuppressFinalize(BaseStream);
            }
            catch
            {

            }
        }

        /* override the Dispose method from the base class to GC ReRegister for Finalize, because we suppress it in Open */
        new public void Dispose()
        {
            Dispose(true);
        }
        protected override void Dispose(bool disposing) 
        {
            try
            {
                // BaseStream throws when the port is not open, and that exception is ignored here,
                // so disposing a closed port still reaches base.Dispose.
                GC.ReRegisterForFinalize(BaseStream);
            }
            catch
            {
            }
            
            base.Dispose(disposing);
        }
    }
}
