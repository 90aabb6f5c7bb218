/*
 * Shows a looping indicator for two module states. It listens to the manager's PropertyChanged and
 * reacts only to "ModuleState". It first stops and hides any animation that is running, then
 * starts the storyboard and image for SearchingForSIM or Updating. The two flags record which
 * storyboard is running, so only that one is stopped.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Logic;
using Logic.Enums;

namespace SMSUtility.UserControls {
  /// <summary>
  /// Interaction logic for SMSUtilityStateControl.xaml
  /// </summary>
  public partial class SMSUtilityStateControl : UserControl {
    private readonly SMSInterface m_smsManager;

    private readonly Storyboard m_updatingUtility;
    private bool m_isUpdatingUtilityAnimationOn;

    private readonly Storyboard m_searchingSIM;
    private bool m_isSearchingSIMAnimationOn;

    /// <summary>
    /// Constructor for SMSUtilityStateControl
    /// </summary>
    /// <param name="p_smsManager"></param>
    public SMSUtilityStateControl(SMSInterface p_smsManager) {
      InitializeComponent();
      m_smsManager = p_smsManager;
      DataContext = m_smsManager;

      // Both storyboards are looked up by key in this control's resources; the as-cast leaves the
      // field null if the resource is not a Storyboard.
      m_updatingUtility = Resources["UpdatingUtility"] as Storyboard;
      m_searchingSIM = Resources["SearchingSIM"] as Storyboard;

      m_smsManager.PropertyChanged += m_smsManager_PropertyChanged;
    }

    /// <summary>
    /// OnPropertyChange, Module State
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_smsManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // ModuleState is read from the concrete SMSManager, so the handler does nothing for any
      // other SMSInterface implementation.
      var smsManager = m_smsManager as SMSManager;
      if (smsManager == null) {
        return;
      }

      if (e.PropertyName.Equals("ModuleState")) {
        // Stopping first means that a move from SearchingForSIM to Updating never leaves both
        // images visible.
        if (m_isUpdatingUtilityAnimationOn) {
          UpdatingImage.Visibility = System.Windows.Visibility.Hidden;
          m_updatingUtility.Stop();
          m_isUpdatingUtilityAnimationOn = false;
        }
        if (m_isSearchingSIMAnimationOn) {
          SearchingImage.Visibility = System.Windows.Visibility.Hidden;
          m_searchingSIM.Stop();
          m_isSearchingSIMAnimationOn = false;
        }
        // Normal, WaitingForSIM and GUIDAreadUpdating show no animation, so both images stay
        // hidden.
        switch (smsManager.ModuleState) {
          case SMSUtilityState.Normal:
            break;
          case SMSUtilityState.WaitingForSIM:
            break;
          case SMSUtilityState.SearchingForSIM:
            SearchingImage.Visibility = System.Windows.Visibility.Visible;
            m_searchingSIM.Begin();
            m_isSearchingSIMAnimationOn = true;
            break;
          case SMSUtilityState.Updating:
            UpdatingImage.Visibility = System.Windows.Visibility.Visible;
            m_updatingUtility.Begin();
            m_isUpdatingUtilityAnimationOn = true;
            break;
          case SMSUtilityState.GUIDAreadUpdating:
            break;
        }
      }
    }
  }
}
