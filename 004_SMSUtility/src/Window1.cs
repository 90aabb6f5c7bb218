namespace SMSUtility
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Forms;
	using System.Windows.Input;
	using System.Windows.Media;
	using Logic;
	using System.Threading;
	using System.Windows.Threading;
	using Logic.Events;
	using Logic.Objects;
	using Logic.Commands;
	using SMSUtility.UserControls;
	using Logic.Controls;
	using SMSUtility.Properties;
	using Logic.Common;

	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>
	public partial class Window1 : Window
	{
		SMSInterface m_smsManager = null;
		/// <summary>
		/// Initializes a new instance of the <see cref="Window1"/> class.
		/// </summary>
		public Window1()
		{
			// The shared MessageBox dispatcher is set before InitializeComponent and before any
			// child control is created.
			Logic.Controls.MessageBox.MainDispatcher = this.Dispatcher;
			InitializeComponent();
			// This constructor uses the SMSManager singleton and subscribes to WMCoreEvent. The
			// overload taking an SMSInterface does not subscribe.
			m_smsManager = SMSManager.Instance();
			this.DataContext = m_smsManager;
			this.Closed += new EventHandler(Window1_Closed);
			this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
			this.content.Content = new SmsMainUserControl(m_smsManager);
			SMSUtilityStateImage.Content = new SMSUtilityStateControl(m_smsManager);
			m_smsManager.WMCoreEvent += new WMCoreEventHandler(m_smsManager_WMCoreEvent);
		}

		/// <summary>
		/// Handles the WMCoreEvent event of the m_smsManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Logic.Events.WMCoreEventArgs"/> instance containing the event data.</param>
		private void m_smsManager_WMCoreEvent(object sender, Logic.Events.WMCoreEventArgs e)
		{
			if (e.Message.Equals("ShowMainWindow") == true)
			{
				// Invoke is synchronous, so the thread raising the event waits until the window is
				// restored and activated.
				this.Dispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(() =>
				{
					this.WindowState = WindowState.Normal;
					this.Activate();
				}));
			}
			else if (e.Message.Equals("ShowClassZeroSms") == true)
			{
				// The pending class-zero SMS is taken and cleared before marshalling. A later
				// event then does not pick up the same message.
				SMSObject sms = m_smsManager.ClassZeroSMSToShow;
				m_smsManager.ClassZeroSMSToShow = null;
				this.Dispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(() =>
				{
					// Borderless, transparent, topmost window sized to the control. It is not
					// owned by the main window, is kept out of the taskbar, and closes through the
					// control's ClosePressed event.
					Window classZeroSMSWindow = new Window();
					classZeroSMSWindow.WindowStyle = WindowStyle.None;
					classZeroSMSWindow.AllowsTransparency = true;
					classZeroSMSWindow.Background = Brushes.Transparent;
					classZeroSMSWindow.Topmost = true;
					SMSUtility.UserControls.ViewClassZeroSMSControl classZeroSmsControl = new SMSUtility.UserControls.ViewClassZeroSMSControl(sms);
					classZeroSmsControl.ClosePressed += new EventHandler((object o, EventArgs ea) =>
					{
						classZeroSMSWindow.Close();
					});
					classZeroSMSWindow.Height = classZeroSmsControl.Height;
					classZeroSMSWindow.Width = classZeroSmsControl.Width;
					classZeroSMSWindow.Content = classZeroSmsControl;
					classZeroSMSWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					classZeroSMSWindow.ShowInTaskbar = false;
					classZeroSMSWindow.Show();
				}));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Window1"/> class.
		/// </summary>
		/// <param name="p_smsManager">The p_sms manager.</param>
		public Window1(SMSInterface p_smsManager)
		{
			Logic.Controls.MessageBox.MainDispatcher = this.Dispatcher;
			InitializeComponent();
			m_smsManager = p_smsManager;
			this.DataContext = m_smsManager;
			this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
			this.Closed += new EventHandler(Window1_Closed);
			this.content.Content = new SmsMainUserControl(m_smsManager);
			SMSUtilityStateImage.Content = new SMSUtilityStateControl(m_smsManager);
		}

		/// <summary>
		/// Called when [help pressed handler].
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
		{
			m_smsManager.HelpCommand.Execute("SMSManager");
		}

		/// <summary>
		/// Handles the Closed event of the Window1 control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Window1_Closed(object sender, EventArgs e)
		{
			// Closing the main window disposes the manager that every child control here was
			// given.
			m_smsManager.Dispose();
		}
	}
}
