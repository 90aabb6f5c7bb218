/*
 * Main checks for the required framework through RegistryHandler and exits with a message box when
 * it is missing. It then uses a named system mutex so only one instance runs; a second launch
 * brings the running instance's main window forward and exits. Otherwise it builds and runs the
 * WPF App, logging and rethrowing any exception that escapes Run.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;

namespace GPSUtility
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>

    public partial class App : Application
    {
        [STAThread]
        [DebuggerNonUserCode]
        public static void Main()
        {
            // Is .net 3.5 SP1 installed?
            bool dotnet35sp1installed = RegistryHandler.HasDotNetThreeDotFive();

            // Returning here leaves Main before the mutex is created, so nothing else starts.
            if (!dotnet35sp1installed)
            {
                MessageBox.Show("This application requires .NET Framework 3.5 SP1 or greater. " +
                                "\r\nTo download this required update go to " +
                                "\r\nhttp://www.microsoft.com/downloads",
                                 "Update required for .NET Framework",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);

                return;
            }

            const bool trueValue = true;
            bool gotMutex;

            // gotMutex is true only when this call created the named mutex; while another instance
            // holds it, a later launch gets false.
            Mutex appMutex = new Mutex(trueValue, "GPSUtilityMutex", out gotMutex);
            // The GCHandle keeps the Mutex object reachable until it is freed after Run returns,
            // so the garbage collector cannot finalize it and release the name while the app is
            // running.
            GCHandle gch = GCHandle.Alloc(appMutex);

            // trueValue is a constant true, so only gotMutex decides this branch.
            if (!gotMutex || !trueValue) 
            {
                // Allready Started
                SoldafenDbg.Logg(Severity.DEBUG, Block.GPSM, "GPSUtility.Main", "GPSUtility Already Started");
                // Any failure while finding or showing the other window is swallowed, and the
                // second instance exits either way.
                try
                {
                    Process[] localByName = Process.GetProcessesByName("GPSUtility");
                    if (localByName.Length > 0)
                    {
                        // The current process is skipped by Id; if no other match exists, Find
                        // returns null and the resulting exception lands in the empty catch.
                        IntPtr MainWindowHandle = Array.Find(localByName, p => p.Id != Process.GetCurrentProcess().Id).MainWindowHandle;
                        Logic.WinAPI.Calls.ShowWindow(MainWindowHandle, Logic.WinAPI.Define.SW_SHOWNORMAL);
                        Logic.WinAPI.Calls.SetForegroundWindow(MainWindowHandle);
                    }
                }
                catch{}


                return;
            }

            SoldafenDbg.Logg(Severity.DEBUG, Block.GPSM, "GPSUtility.Main", "GPSUtility Started");

            App app = new App();
            app.InitializeComponent();
            try
            {
                app.Run();
            }
            catch(Exception e)
            {
                // The crash is logged, then rethrown so the process still ends with the error.
                SoldafenDbg.LogException(e, Block.GPSM, "GpsUtility.Main", "Crash");
                throw e;
            }
            
            gch.Free();
        }
    }
}
