/*
 * Serves as the process entry point. It first checks that .NET 3.5 is present, then runs an
 * "unblock" command-line mode if asked. Otherwise it uses a named mutex to allow one running
 * instance and starts the WPF application. Exceptions reaching the dispatcher are logged along
 * with each inner exception.
 */
using System.Windows;
using Logic.Customization;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.Unblock;

namespace WMClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Walks the InnerException chain so each nested cause is logged at critical severity;
        /// e.Handled is left unset, so the dispatcher still treats the exception as unhandled.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
			System.Exception exception = e.Exception;
			while (exception != null)
			{
				SoldafenDbg.Logg( Severity.CRITICAL, Block.BLOCK_FRAMEWORK, "WirelessManager.OnDispatcherUnhandledException", exception.Message + "\r\n" + exception.StackTrace );
				exception = exception.InnerException;
			}
        }

		[System.STAThreadAttribute()] 
		public static int Main( string[] args )
		{
            bool dot35Installed = Logic.Common.RegistryHandler.HasDotNetThreeDotFive();
            
            // Returning 0 here ends the process before any mutex or window is created.
            if (!dot35Installed)
            {
                System.Windows.MessageBox.Show("This application requires .NET Framework 3.5 SP1 or greater. \r\nTo download this required update go to \r\nhttp://www.microsoft.com/downloads",
                    "Update required for .NET Framework",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);
                return 0;
            }
            
			// Exactly three arguments with "unblock" first run the unblocker on the other two, and
			// its result becomes the process exit code; no single-instance check is made in this
			// mode.
			if (args.Length == 3 && args[0] == "unblock")
			{
				SoldafenDbg.Logg( Severity.INFORM, Block.BLOCK_FRAMEWORK, "WirelessManager.Main", "Unblock mode requested" );
				return Unblocker.Unblock(args[1], args[2]);
			}

			bool initiallyOwned = true;
			bool createdNew;
			// createdNew is false when another process already created the named mutex, which
			// marks this process as a second instance.
			System.Threading.Mutex mutex = new System.Threading.Mutex(initiallyOwned, "WirelessManagerMutex", out createdNew);

			// The GCHandle keeps the mutex object reachable for the whole Run call, so it is not
			// collected and its handle closed while the app is still running; it is freed only
			// after Run returns.
			System.Runtime.InteropServices.GCHandle mutexHandle = System.Runtime.InteropServices.GCHandle.Alloc(mutex);

			if(!createdNew || !initiallyOwned)
			{
				SoldafenDbg.Logg( Severity.INFORM, Block.BLOCK_FRAMEWORK, "WirelessManager.Main", "WirelessManager Already Started" );
				// Asks the running instance to show its main window through the registry handler,
				// and this second process then exits with 0.
				try
				{
					Logic.Common.RegistryHandler.TriggerShowWmMainWindow();
				}
				catch
				{
					//The eventhandler may not exist; do nothing
				}
				return 0;
			}


			SoldafenDbg.Logg( Severity.INFORM, Block.BLOCK_FRAMEWORK, "WirelessManager.Main", "WirelessManager Started" );
			App app = new App();

			app.InitializeComponent();
			try
			{
				// Run blocks until the application shuts down; a crash is logged and rethrown, so
				// mutexHandle.Free is not reached in that case.
				app.Run();
			}
			catch(System.Exception e)
			{
				SoldafenDbg.LogException( e, Block.BLOCK_FRAMEWORK, "WirelessManager.Main", "Crash" );
				throw e;
			}

			mutexHandle.Free();
			return 0;
		}
    }
}
