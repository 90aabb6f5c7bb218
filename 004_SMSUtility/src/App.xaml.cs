/*
 * Starts the app only when RegistryHandler reports .NET Framework 3.5 and no other SMSUtility
 * process is running; if the check fails it shows a notice and returns. When another instance
 * exists, it warns unless WMI shows an instance owned by the current Windows user. It then
 * restores and foregrounds that instance's main window and exits without running WPF. Unhandled
 * dispatcher exceptions are logged along their whole inner-exception chain.
 */
namespace SMSUtility
{
	using Calvalin.SOLDAFEN.Debug;
	using Logic;
	using Logic.Lang;
	using Logic.WinAPI;
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Management;
	using System.Windows;
	using System.Windows.Media.Effects;
    using SMSUtility.Properties;
    using Logic.Common;

	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region Private Methods

		/// <summary>
		/// Handles the DispatcherUnhandledException event of the App control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Threading.DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
		private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// Walks from the outer exception through each InnerException, logging one stack trace
			// per level; e.Handled is never set here.
			for (Exception exception = e.Exception; exception != null; exception = exception.InnerException)
			{
				SoldafenDbg.Logg(Severity.FORCED, Block.SYSTEM, "SMSUtility.OnDispatcherUnhandledException", exception.StackTrace);
			}
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// The entry point of the application.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			if (RegistryHandler.HasDotNetThreeDotFive() == false)
			{
				MessageBox.Show("This application requires .NET Framework 3.5 SP1 or greater. \r\nTo download this required update go to \r\nhttp://www.microsoft.com/downloads", "Update required for .NET Framework", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			SoldafenDbg.Logg(Severity.INFO, Block.SYSTEM, "SMSUtility.Main", "Starting process: " + Process.GetCurrentProcess().ProcessName);
			Process[] runningProcesses = Process.GetProcessesByName("SMSUtility");
			// The list includes this process too, so more than one entry means another instance is
			// already running.
			if (runningProcesses.Length > 1)
			{
				SoldafenDbg.Logg(Severity.INFO, Block.SYSTEM, "SMSUtility.Main", "SMSUtility already Started");
				// This only shows a warning; the hand-over to the other window below runs whoever
				// owns it.
				IsProcessOwnerProcessUser();
				IntPtr mainWindowHandle = Array.Find(runningProcesses, r => r.Id != Process.GetCurrentProcess().Id).MainWindowHandle;
				Calls.ShowWindow(mainWindowHandle, Define.SW_SHOWNORMAL);
				Calls.SetForegroundWindow(mainWindowHandle);
			}
			else
			{
				SoldafenDbg.Logg(Severity.INFO, Block.SYSTEM, "SMSUtility.Main", "SMSUtility Started");

				App app = new App();
				app.InitializeComponent();

				try
				{
					// Run blocks until the application shuts down; a crash is logged and then
					// rethrown.
					app.Run();
				}
				catch (Exception ex)
				{
					SoldafenDbg.LogException(ex, Block.SYSTEM, "SMSUtility.Main", "Crash");
					throw ex;
				}
			}
		}

		/// <summary>
		/// Determines whether [is process owner process user].
		/// </summary>
		public static void IsProcessOwnerProcessUser()
		{
			string name = string.Empty;
			string domain = string.Empty;
			string ownerName = string.Empty;
			string user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            SmsMessage smsMessage = SmsMessage.Instance();
			bool userOwnProcess = false;
			try
			{
				// Find the other running instances of this utility
                ObjectQuery objQuery = new ObjectQuery("Select * from Win32_Process Where Name = 'SMSUtility.exe' and ProcessId !='" + Process.GetCurrentProcess().Id + "'");
                // The query excludes this process by its id, so every result is another instance.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(objQuery);
				// With no other instance there is nothing to check, so it returns without any
				// warning.
				if (searcher.Get().Count == 0)
				{
					return;
				}

				foreach (ManagementObject queryObj in searcher.Get())
				{
					// *** Invoke the method and pass the argument ***
					String[] argList = new String[2];
                    // GetOwner writes the owner's user name into slot 0 and the domain into slot
                    // 1; a slot left null becomes an empty string below.
                    queryObj.InvokeMethod("GetOwner", (object[])argList);

					name = argList[0];
					if (name == null)
					{
						name = string.Empty;
					}

					domain = argList[1];
					if (domain == null)
					{
						domain = string.Empty;
					}

					ownerName = domain + "\\" + name;

					SoldafenDbg.Logg(Severity.INFO, Block.SYSTEM, "SMSUtility.IsProcessOwnerProcessUser", "User: " + user + ", Owner: " + ownerName);
					// Ordinal, case-sensitive comparison; the first match ends the loop.
					if (ownerName.Equals(user) == true)
					{
						userOwnProcess = true;
						break;
					}
				}
			}
			catch
			{
				// Any WMI failure leaves userOwnProcess false, so the already-in-use warning below
				// is shown.
				SoldafenDbg.Logg(Severity.FAULT, Block.SYSTEM, "SMSUtility.IsProcessOwnerProcessUser", "Failed to get process owner info");
			}

			if (userOwnProcess == false)
			{
				MessageBox.Show(smsMessage.MessageBoxUtilityAlreadyInUseText, smsMessage.MessageBoxUtilityAlreadyInUseHeading, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}
		#endregion Public Methods
	}
}
