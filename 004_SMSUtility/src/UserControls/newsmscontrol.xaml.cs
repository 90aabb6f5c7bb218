/*
 * Serves as the compose view for a new SMS. Its buttons pass send, save to drafts, clear, close
 * and phone book requests to the shared SMSInterface. It also subscribes to that interface's
 * SmsMessageTextBoxUpdate and SmsNumberUpdate events to rewrite its own text boxes. Those handlers
 * queue the write with the text box's Dispatcher.BeginInvoke, so the text box is changed on its UI
 * thread even when the event is raised from another thread.
 */
using System.Windows.Controls;
using Logic;
using Logic.Controls;
using Logic.Lang;

namespace SMSUtility.UserControls {
  /// <summary>
  /// Interaction logic for NewSMSControl.xaml
  /// </summary>
  public partial class NewSMSControl : UserControl {
    private readonly SMSInterface m_smsManager;
    private readonly SmsMessage Message = SmsMessage.Instance();

    public NewSMSControl(SMSInterface p_smsManager) {
      InitializeComponent();
      m_smsManager = p_smsManager;
      // Only bindings inside theGrid resolve against the manager; elements outside it keep their
      // inherited DataContext.
      theGrid.DataContext = m_smsManager;
      // The phone book picker is built on the same manager instance, so entries chosen there and
      // the ShowAddNbrFromPhoneBook flag refer to the same state this control uses.
      AddNumberFromPhoneBookContent.Content = new AddNumbersFromPhoneBookControl(m_smsManager);

      // These subscriptions are how the manager pushes message text and recipient numbers back
      // into this view.
      m_smsManager.SmsMessageTextBoxUpdate += OnSmsMessageTextBoxUpdate;
      m_smsManager.SmsNumberUpdate += OnSmsNumberUpdate;
    }

    /// <summary>
    /// PhoneBookButton_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PhoneBookButton_Click(object sender, System.Windows.RoutedEventArgs e) {
      // The picker opens only when the phone book has at least one entry; with a length of 0 an
      // information box is shown instead.
      if (m_smsManager.PhoneBook.PhoneBookLength > 0) {
        m_smsManager.ShowAddNbrFromPhoneBook = true;
      } else {
        MessageBox.Show(Message.EmptyContactListMessage,
                        Message.EmptyContactList, MessageBoxButtons.OK,
                        MessageBoxImage.Information, MessageBoxIcon.Information);
      }
    }

    /// <summary>
    /// SendButton_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SendButton_Click(object sender, System.Windows.RoutedEventArgs e) {
      m_smsManager.SendSMS();
    }

    /// <summary>
    /// SaveButton_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e) {
      m_smsManager.SaveSMSToDrafts();
      // Once the draft is saved, the phone book selection is cleared, just as the clear button
      // does.
      m_smsManager.ClearSelectedPhoneBookPosts();
    }

    /// <summary>
    /// CloseButton_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e) {
      m_smsManager.CloseNewSMSDialog();
    }

    public delegate void OnSetFocus();

    /// <summary>
    /// SetFocus, sets the textbox focus
    /// </summary>
    public void SetFocus() {
      phoneNumberTextBox.Focus();
    }

    /// <summary>
    /// Rectangle_IsVisibleChanged
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Rectangle_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
      // The focus call is queued on the dispatcher rather than made inside the visibility-change
      // handler, so it runs after that change has been processed.
      phoneNumberTextBox.Dispatcher.BeginInvoke(new OnSetFocus(SetFocus));
    }
    public delegate void UpdateStringDelegate(string text);

    /// <summary>
    /// Update SmsMessage
    /// </summary>
    public void UpdateSmsMessage(string text) {
      smsMessageTextBox.Text = text;
      // Places the caret after the last character, for example at 5 for "Hello", so typing
      // continues at the end of the pushed text.
      smsMessageTextBox.SelectionStart = smsMessageTextBox.Text.Length;
    }

    /// <summary>
    /// OnSmsMessageTextBoxUpdate
    /// </summary>
    private void OnSmsMessageTextBoxUpdate(string text) {
      // The event may arrive off the UI thread, so the update is posted to the text box's
      // dispatcher and the text is passed as the argument.
      smsMessageTextBox.Dispatcher.BeginInvoke(new UpdateStringDelegate(UpdateSmsMessage), text);
    }

    /// <summary>
    /// Update SmsNumber
    /// </summary>
    public void UpdateSmsNumber(string text) {
      phoneNumberTextBox.Text = text;
      phoneNumberTextBox.SelectionStart = phoneNumberTextBox.Text.Length;
    }

    /// <summary>
    /// OnSmsNumberUpdate
    /// </summary>
    private void OnSmsNumberUpdate(string text) {
      phoneNumberTextBox.Dispatcher.BeginInvoke(new UpdateStringDelegate(UpdateSmsNumber), text);
    }

    /// <summary>
    /// ClearButton_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ClearButton_Click(object sender, System.Windows.RoutedEventArgs e) {
      m_smsManager.ClearSmsText();
      m_smsManager.ClearSelectedPhoneBookPosts();
    }
  }
}
