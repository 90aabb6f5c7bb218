using System.Linq;
using System.Windows.Input;
using Logic;
using Logic.Objects;
using System.Windows.Controls;
using Expander = System.Windows.Controls.Expander;

namespace SMSUtility.UserControls {
  /// <summary>
  /// Interaction logic for MessageListUserControl.xaml
  /// </summary>
  public partial class MessageListUserControl : UserControl {
    private readonly SMSInterface m_smsManager;

    public MessageListUserControl(SMSInterface p_smsManager) {
      InitializeComponent();
      m_smsManager = p_smsManager;
      DataContext = m_smsManager;
    }

    /// <summary>
    /// Events for when sms is dublieClicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void smsListViewDublieClick(object sender, MouseButtonEventArgs e) {
      // Double-clicking empty space leaves SelectedItem null, and then nothing is shown.
      var selectedSms = smsList.SelectedItem as SMSObject;
      if (selectedSms != null)
        m_smsManager.ShowSMS(selectedSms);
    }

    /// <summary>
    /// Event for save vcrad
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SaveVCardClick(object sender, System.Windows.RoutedEventArgs e) {
      var saveContactButton = (Button)sender;

      var smsObject = saveContactButton.CommandParameter as SMSObject;

      m_smsManager.SaveVCard(smsObject);
    }

    /// <summary>
    /// OnDeleteFromDbClick
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DeleteFromList(object sender, System.Windows.RoutedEventArgs e) {
      // The flags after the list pick the wording: all selected, several selected, or one
      // selected.
      if (smsList.SelectedItems.Count == smsList.Items.Count) {
        m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, true, false);
        return;
      }

      if (smsList.SelectedItems.Count > 1) {
        m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, false, true);
        return;
      }

      m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, false, false);
    }

    /// <summary>
    /// Delete all from list
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DeleteAllFromList(object sender, System.Windows.RoutedEventArgs e) {
      // Everything is selected so the manager gets the full list, then the selection is cleared so
      // no items stay selected afterwards.
      smsList.SelectAll();
      m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, true, false);
      smsList.UnselectAll();
    }

    /// <summary>
    /// OnRecoverFromDbClick
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RecoverFromList(object sender, System.Windows.RoutedEventArgs e) {
      (m_smsManager as SMSManager).RecoverFromTrash(smsList.SelectedItems);
    }

    /// <summary>
    /// CommandBinding_CanExecute, deleting sms from list CanExecute
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      // Deleting is blocked while the outbox is being resent, so items being sent cannot be
      // removed.
      if (SMSManager.IsResendingOutbox) {
        e.CanExecute = false;
      }
      if (SMSManager.IsResendingOutbox == false) {
        e.CanExecute = true;
      }
    }

    /// <summary>
    /// CommandBinding_Executed, deleting sms
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      var param = e.Parameter as string;
      if (param != null) {
        // ShiftDelete passes false as the first flag, unlike the plain delete paths, which all
        // pass true.
        if (param.Equals("ShiftDelete")) {
          if (smsList.SelectedItems.Count > 1) {
            m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, false, false, true);
            return;
          }
          m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, false, false, false);
        }
      } else {
        // Without a parameter this follows the same three cases as DeleteFromList.
        if (smsList.SelectedItems.Count == smsList.Items.Count) {
          m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, true, false);
          return;
        }

        if (smsList.SelectedItems.Count > 1) {
          m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, false, true);
          return;
        }

        m_smsManager.DeleteMultipleSMS(smsList.SelectedItems, true, false, false);
      }
    }

    /// <summary>
    /// Expander Expanded, For Inbox,Outbox,Sent,Drafts,Trash Lists
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e) {
      var expander = sender as Expander;
      expander.BringIntoView();
    }
  }
}
