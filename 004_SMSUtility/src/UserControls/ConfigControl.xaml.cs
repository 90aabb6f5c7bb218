namespace SMSUtility.UserControls
{
	using System;
	using Logic;
	using System.Windows;
	using System.Windows.Controls;
	using Logic.Objects;
	using Microsoft.Win32;
	using Logic.Common;

	/// <summary>
	/// Interaction logic for ConfigControl.xaml
	/// </summary>
	public partial class ConfigControl : UserControl
	{
		SMSInterface m_smsManager = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigControl"/> class.
		/// </summary>
		/// <param name="p_smsManager">The p_sms manager.</param>
		public ConfigControl(SMSInterface p_smsManager)
		{
			InitializeComponent();
			m_smsManager = p_smsManager;
			// Only theGrid gets the manager as DataContext. The control itself inherits the
			// DataContext of its host window.
			theGrid.DataContext = m_smsManager;
		}

		/// <summary>
		/// Handles the Click event of the UpdateSoundPath control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void UpdateSoundPath(object sender, RoutedEventArgs e)
		{
            OpenFileDialog dlg = new OpenFileDialog
            {
                DefaultExt = "wav",
                Filter = "Wave files (*.wav)|*.wav"
            };

            // The dialog result is ignored. On cancel, FileName stays empty, the check below
            // fails, and the sound path is unchanged.
            dlg.ShowDialog();
			if ((dlg.FileName != null) && (false == dlg.FileName.Equals(string.Empty)))
			{
				m_smsManager.Configuration.NewSMSSoundPath = dlg.FileName;
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the SettingsTabControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void SettingsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OnTabItemSelected();
		}

		/// <summary>
		/// Called when [set focus message tab].
		/// </summary>
		public delegate void OnSetFocusMessageTab();

		/// <summary>
		/// Sets the focus message tab.
		/// </summary>
		public void SetFocusMessageTab()
		{
			deliveryReportCheckbox.Focus();
		}

		/// <summary>
		/// Called when [set focus service center tab].
		/// </summary>
		public delegate void OnSetFocusServiceCenterTab();

		/// <summary>
		/// Sets the focus service center tab.
		/// </summary>
		public void SetFocusServiceCenterTab()
		{
			useServiceCenterNumberCheckbox.Focus();
		}

		/// <summary>
		/// Called when [tab item selected].
		/// </summary>
		private void OnTabItemSelected()
		{
			// Focus is moved only while Configuration exists and is in edit mode.
			if ((m_smsManager.Configuration != null) && (m_smsManager.Configuration.IsEditing == true))
			{
				// Index 0 is the Message tab. Any other index is treated as the service center
				// tab.
				if (this.SettingsTabControl.SelectedIndex.Equals(0))
				{
					// BeginInvoke defers the Focus call until the tab switch has been processed
					// and the selected tab's content is in place.
					deliveryReportCheckbox.Dispatcher.BeginInvoke(new OnSetFocusMessageTab(this.SetFocusMessageTab));
				}
				else
				{
					useServiceCenterNumberCheckbox.Dispatcher.BeginInvoke(new OnSetFocusServiceCenterTab(this.SetFocusServiceCenterTab));
				}
			}
		}

		/// <summary>
		/// Handles the TextChanged event of the ServiceNumber control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs"/> instance containing the event data.</param>
		private void ServiceNumber_TextChanged(object sender, TextChangedEventArgs e)
		{

		}
	}
}
