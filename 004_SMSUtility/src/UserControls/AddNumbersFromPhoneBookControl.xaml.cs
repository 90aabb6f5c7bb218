namespace SMSUtility.UserControls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using Logic;

	/// <summary>
	/// Interaction logic for AddNumbersFromPhoneBookControl.xaml
	/// </summary>
	public partial class AddNumbersFromPhoneBookControl : UserControl
	{
		SMSInterface m_smsManager = null;
		/// <summary>
		/// Initializes a new instance of the <see cref="AddNumbersFromPhoneBookControl"/> class.
		/// </summary>
		/// <param name="p_smsManager">The p_sms manager.</param>
		public AddNumbersFromPhoneBookControl(SMSInterface p_smsManager)
		{
			InitializeComponent();
			m_smsManager = p_smsManager;
			// All three buttons act only through the manager; this control keeps no selection
			// state of its own.
			this.DataContext = m_smsManager;
		}

		/// <summary>
		/// Handles the Click event of the PhoneBookOkButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void PhoneBookOkButton_Click(object sender, RoutedEventArgs e)
		{
			// OK applies the selection and Cancel discards it. Both then hide the picker through
			// ShowAddNbrFromPhoneBook.
			m_smsManager.UseSelectedPhnoeBookPostsInNewSMS();
			m_smsManager.ShowAddNbrFromPhoneBook = false;
		}

		/// <summary>
		/// Handles the Click event of the PhoneBookCancelButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void PhoneBookCancelButton_Click(object sender, RoutedEventArgs e)
		{
			m_smsManager.CancelSelectedPhoneBookPosts();
			m_smsManager.ShowAddNbrFromPhoneBook = false;
		}

		/// <summary>
		/// Handles the Click event of the PhoneBookClearButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void PhoneBookClearButton_Click(object sender, RoutedEventArgs e)
		{
			// Clear only empties the selection and leaves the picker open.
			m_smsManager.ClearSelectedPhoneBookPosts();
		}
	}
}
