namespace SMSUtility
{
	using System;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media.Animation;
	using System.Windows.Shapes;
	using System.Windows.Threading;
	using Logic;
	using Logic.Common;
	using Logic.Enums;
	using Logic.Events;
	using SMSUtility.UserControls;

	/// <summary>
	/// Interaction logic for SmsMainUserControl.xaml
	/// </summary>
	public partial class SmsMainUserControl : UserControl
	{
		public delegate void UpdateMaxConcatDelegate(int index);

		SMSInterface m_smsManager = null;
		bool m_isInitialized = false;
		Storyboard m_initAnimation;
		/// <summary>
		/// Initializes a new instance of the <see cref="SmsMainUserControl"/> class.
		/// </summary>
		public SmsMainUserControl(SMSInterface p_smsManager)
		{
			InitializeComponent();
			m_smsManager = p_smsManager;
			this.DataContext = m_smsManager;
			this.Loaded += new RoutedEventHandler(SmsMainUserControl_Loaded);
			this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, this.OnHelpPressedHandler));
			// The init animation runs from construction until AfterInit stops it.
			m_initAnimation = this.Resources["InitializingAnimation"] as Storyboard;
			m_initAnimation.Begin();
			// This event may be raised off the UI thread; OnSmsMaxConcatUpdate marshals to the
			// combo box's dispatcher.
			m_smsManager.SmsMaxConcatUpdate += new SmsMaxConcatDelegate(OnSmsMaxConcatUpdate);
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
		/// Handles the Loaded event of the Window1 control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void SmsMainUserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// m_isInitialized is set only inside AfterInit on the UI thread. A Loaded event before
			// that point starts another init thread.
			if ((m_isInitialized == false))
			{
				// Initialize runs on a separate foreground thread so the UI keeps rendering the
				// init animation. An exception here is logged and rethrown on that thread, outside
				// the reach of the App's dispatcher handler.
				Thread initThread = new Thread(() =>
				{
					try
					{
						m_smsManager.Initialize();
						this.AfterInit();
					}
					catch (Exception ex)
					{
						Calvalin.SOLDAFEN.Debug.SoldafenDbg.LogException(ex, Calvalin.SOLDAFEN.Debug.Block.SYSTEM, "Window1_Loaded", "Init exception.","");
						throw ex;
					}
				});
				initThread.Start();
			}
		}

		/// <summary>
		/// Afters the init.
		/// </summary>
		private void AfterInit()
		{
			// Child controls must be created on the UI thread. Background priority lets pending
			// input and rendering run first.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
			{
				// WMCoreEvent is subscribed only here, so an "SMSRecived" raised before init
				// completes plays no animation.
				m_smsManager.WMCoreEvent += new WMCoreEventHandler(m_smsManager_WMCoreEvent);
				MessageFolderContent.Content = new MessageListUserControl(m_smsManager);
				PhoneBookControl phonebookContent = new PhoneBookControl(m_smsManager);
				GroupsUserControl groupContent = new GroupsUserControl(m_smsManager);
				ContactsTabContent.Content = phonebookContent;
				GroupsTabContent.Content = groupContent;
				SearchTabContent.Content = new SearchUserControl(m_smsManager, phonebookContent, groupContent);
				singelSMSContent.Content = new ViewMessageControl(m_smsManager);
				newSMSContent.Content = new NewSMSControl(m_smsManager);
				// SelectedTab and ShowSearchBox are set only after every child control exists.
				m_smsManager.SelectedTab = (int)SMSGuiTabs.Messages;
                m_smsManager.ShowSearchBox = true;
				m_isInitialized = true;
				m_initAnimation.Stop();
			}));
		}

		/// <summary>
		/// Handles the WMCoreEvent event of the m_smsManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Logic.Events.WMCoreEventArgs"/> instance containing the event data.</param>
		private void m_smsManager_WMCoreEvent(object sender, Logic.Events.WMCoreEventArgs e)
		{
			// The literal, spelling included, must match the message string the manager raises.
			if (e.Message.Equals("SMSRecived"))
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
				{
					if (m_smsManager.Configuration.ShowAnimationOnNewSMS == true)
					{
						Storyboard sb = this.Resources["NewSmsAnimation"] as Storyboard;
						// Passing this as the containing object lets the storyboard's TargetName
						// values resolve in this control's namescope.
						sb.Begin(this);
					}
				}));
			}
		}

		/// <summary>
		/// Handles the KeyUp event of the TextBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
		private void TextBox_KeyUp(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Handles the SelectionChanged event of the ComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Handles the Click event of the NewMessageBtn control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void NewMessageBtnClick(object sender, RoutedEventArgs e)
		{
			// Recipients and text are reset before the dialog opens. SendToContact is reset only
			// after ShowNewSMSDialog returns.
			m_smsManager.SendToNumbers = "";
			m_smsManager.NewSMS.Text = "";
			m_smsManager.ShowNewSMSDialog();
			m_smsManager.SendToContact = "";
		}

		/// <summary>
		/// Handles the Click event of the helpButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void helpButton_Click(object sender, RoutedEventArgs e)
		{
			// The same help as F1 (OnHelpPressedHandler).
			m_smsManager.HelpCommand.Execute("SMSManager");
		}

		/// <summary>
		/// Handles the Click event of the SMSSettingsBtn control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void SMSSettingsBtn_Click(object sender, RoutedEventArgs e)
		{
			Window smsSettingsDialog = new SMSSettings(new ConfigControl(m_smsManager), m_smsManager);
			smsSettingsDialog.ShowDialog();
		}

		/// <summary>
		/// Handles the Click event of the UpdateDataPath control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void UpdateDataPath(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
			dlg.ShowDialog();
			if (string.IsNullOrEmpty(dlg.SelectedPath) == false)
			{
				// A separator is appended because file names are concatenated directly onto the
				// path, e.g. "C:\Data" becomes "C:\Data\".
				string newDataPath = dlg.SelectedPath + System.IO.Path.DirectorySeparatorChar;
				if (IsPathValid(newDataPath) == true)
				{
					m_smsManager.Configuration.SmsDataPath = newDataPath;
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(null, m_smsManager.Message.ErrorMessageNotValidDirectory, m_smsManager.Message.Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				}
			}
		}

		/// <summary>
		/// Determines whether [is path valid] [the specified path].
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns>
		/// 	<c>true</c> if [is path valid] [the specified path]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsPathValid(string path)
		{
            // The path counts as valid only if a probe file can be created, written, flushed and
            // deleted there. Any exception, such as no access or a missing directory, returns
            // false.
            System.IO.FileStream fs = null;
			try
			{
				// OpenOrCreate also accepts an existing file of that name. Its first byte is
				// overwritten before the file is deleted.
				fs = System.IO.File.Open(path + "dfdfdsf.dfsdf.sdf", System.IO.FileMode.OpenOrCreate);
				fs.WriteByte(12);
				fs.Flush();
				fs.Close();
				fs.Dispose();
				System.IO.File.Delete(path + "dfdfdsf.dfsdf.sdf");
				return true;
			}
			catch (Exception)
			{

			}
			return false;
		}

		/// <summary>
		/// Handles the Click event of the SMSConfigTabApplyBtn control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void SMSConfigTabApplyBtn_Click(object sender, RoutedEventArgs e)
		{
			// The database path is moved only when the configured path has changed. The cast
			// requires the manager to be an SMSManager.
			bool pathHasChanged = m_smsManager.Configuration.HasSmsDataPathChanged;
			if (pathHasChanged == true)
			{
				(m_smsManager as SMSManager).UpdateSmsDataBasePath();
			}
		}

		/// <summary>
		/// Updates the max concat.
		/// </summary>
		/// <param name="index">The index.</param>
		public void UpdateMaxConcat(int index)
		{
			maxConcatComboBox.Text = index.ToString();
		}

		/// <summary>
		/// Called when [SMS max concat update].
		/// </summary>
		/// <param name="index">The index.</param>
		private void OnSmsMaxConcatUpdate(int index)
		{
			// BeginInvoke returns at once without waiting for the UI thread. The index is shown as
			// text, e.g. 3 becomes "3".
			maxConcatComboBox.Dispatcher.BeginInvoke(new UpdateMaxConcatDelegate(UpdateMaxConcat), index);
		}
	}
}
