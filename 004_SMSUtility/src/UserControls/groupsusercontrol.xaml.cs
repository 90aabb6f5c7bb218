using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Logic;
using Logic.Controls;
using Logic.Lang;
using Logic.Objects;
using Expander = System.Windows.Controls.Expander;

namespace SMSUtility.UserControls {
  /// <summary>
  /// Interaction logic for GroupsUserControl.xaml
  /// </summary>
  public partial class GroupsUserControl : UserControl {
    private readonly SMSInterface m_smsManager;
    private readonly SmsMessage smsMessage = SmsMessage.Instance();

    /// <summary>
    /// Constructor for groups user control
    /// </summary>
    /// <param name="p_smsInterface"></param>
    public GroupsUserControl(SMSInterface p_smsInterface) {
      InitializeComponent();
      m_smsManager = p_smsInterface;

      DataContext = m_smsManager;
    }

    /// <summary>
    /// Method for editing button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EditButtonClick(object sender, System.Windows.RoutedEventArgs e) {
      var contactgroup = (sender as System.Windows.Controls.Button).CommandParameter as ContactGroupObject;

      contactgroup.StartEdit();
    }

    /// <summary>
    /// Method for send sms to group button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SendSMSButtonClick(object sender, System.Windows.RoutedEventArgs e) {
      var contactgroup = (sender as System.Windows.Controls.Button).CommandParameter as ContactGroupObject;

      (m_smsManager as SMSManager).SendSMSToGroup(contactgroup);
    }

    /// <summary>
    /// Method for canceling button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CancelEditPostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
      var group = (sender as System.Windows.Controls.Button).CommandParameter as ContactGroupObject;
      // Cancelling gives the group back its name from before the edit; a group that had none is the
      // newly added one, so it is removed, from the file too.
      group.CancelEdit();
      if (group.Name != null) {
        return;
      }

      (m_smsManager as SMSManager).Groups.RemoveGroup(group);
    }

    /// <summary>
    /// Method for save button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SavePostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
      var group = (sender as System.Windows.Controls.Button).CommandParameter as ContactGroupObject;

      group.SaveEdit();
    }

    /// <summary>
    /// Method for deleting group from list
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RemoveButtonClick(object sender, System.Windows.RoutedEventArgs e) {
      // The question icon and the information icon are both passed to this message box overload;
      // only the Yes result deletes.
      const MessageBoxButtons buttons = MessageBoxButtons.YesNo;
      const MessageBoxImage image = MessageBoxImage.Question;
      const MessageBoxIcon icon = MessageBoxIcon.Information;
      string questionAsk = smsMessage.DeleteGroupQuestion;
      MessageBoxResult result = MessageBox.Show(questionAsk, smsMessage.DeleteGroup, buttons, image, icon);
      if (result == MessageBoxResult.Yes) {
        var contactgroup = (sender as System.Windows.Controls.Button).CommandParameter as ContactGroupObject;

        (m_smsManager as SMSManager).Groups.RemoveGroup(contactgroup);
      }
    }

    /// <summary>
    /// Method for adding group
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AddGroupButtonClick(object sender, System.Windows.RoutedEventArgs e) {
      // The new group opens in edit mode and is scrolled into view so its empty fields can be
      // filled in at once.
      var group = (m_smsManager as SMSManager).Groups.AddGroup();
      group.StartEdit();
      groupsList.ScrollIntoView(group);
    }

    /// <summary>
    /// OnDeleteGroup
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDeleteGroup(object sender, System.Windows.RoutedEventArgs e) {
      DeleteGroupFromList();
    }

    /// <summary>
    /// CommandBinding_CanExecute, deleting sms from list CanExecute
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = true;
    }

    /// <summary>
    /// CommandBinding_Executed, deleting sms
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      DeleteGroupFromList();
    }

    /// <summary>
    /// OnDeleteAllGroups
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDeleteAllGroups(object sender, System.Windows.RoutedEventArgs e) {
      groupsList.SelectAll();
      DeleteGroupFromList();
    }

    /// <summary>
    /// DeleteGroupFromList
    /// </summary>
    private void DeleteGroupFromList() {
      // SelectedItems is checked for null but an empty selection still reaches the question and
      // deletes nothing on Yes.
      if (groupsList.SelectedItems == null) {
        return;
      }
      // When every item is selected the "delete all" question is used, even when the list holds
      // only one group.
      bool selectedAll = (groupsList.SelectedItems.Count == groupsList.Items.Count);
      bool selectedMultiple = groupsList.SelectedItems.Count > 1;

      string questionAsk;
      if (selectedAll) {
        questionAsk =
          smsMessage.DeleteAllGroupsQuestion;
      } else if (selectedMultiple) {
        questionAsk =
          smsMessage.DeleteSeveralGroupsQuestion;
      } else {
        questionAsk =
          smsMessage.DeleteGroupQuestion;
      }

      const MessageBoxButtons buttons = MessageBoxButtons.YesNo;
      const MessageBoxImage image = MessageBoxImage.Question;
      const MessageBoxIcon icon = MessageBoxIcon.Information;
      MessageBoxResult result = MessageBox.Show(questionAsk, smsMessage.DeleteGroup, buttons, image, icon);
      if (result == MessageBoxResult.Yes) {
        var smsManager = m_smsManager as SMSManager;
        if (smsManager == null) {
          return;
        }

        // GroupsList, this need to be copy of the list, since it stop foreach when removing items.
        var groupIds = new List<int>();

        // Ids are gathered first because removing groups changes SelectedItems and would break a
        // foreach over it.
        foreach (ContactGroupObject group in groupsList.SelectedItems) {
          groupIds.Add(group.GroupID);
        }

        foreach (var id in groupIds) {
          // First throws when no group has the id, so the null check below never takes effect;
          // FirstOrDefault would be needed for it to matter.
          var group = smsManager.Groups.Groups.First(p => p.GroupID == id);

          if (group != null) {
            smsManager.Groups.RemoveGroup(group);
          }
        }
      }
      // The selection is cleared whether or not the user confirmed, so a "delete all" request
      // never leaves every item selected.
      groupsList.UnselectAll();
    }

    /// <summary>
    /// Expander Expanded, For Group List
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e) {
      var expander = sender as Expander;
      expander.BringIntoView();
    }
  }
}
