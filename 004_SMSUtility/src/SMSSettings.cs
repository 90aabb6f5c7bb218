namespace SMSUtility
{
  using System;
  using System.Windows;
  using Logic;

  /// <summary>
  /// Interaction logic for SMSSettings.xaml
  /// </summary>
  public partial class SMSSettings : Window
  {
    SMSInterface m_smsManager = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="SMSSettings"/> class.
    /// </summary>
    /// <param name="p_dialogContent">Content of the _dialog.</param>
    /// <param name="p_smsManager">The p_sms manager.</param>
    public SMSSettings(System.Windows.Controls.UserControl p_dialogContent, SMSInterface p_smsManager)
    {
      m_smsManager = p_smsManager;
      InitializeComponent();
      this.DataContext = p_smsManager;
      // Setting Content replaces the ContentControl declared in XAML, so ConfigurationTabContent
      // is no longer in the tree.
      this.Content = p_dialogContent;
      this.Closed += new EventHandler(SMSSettings_Closed);
    }

    /// <summary>
    /// Handles the Closed event of the DialogWindow control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void SMSSettings_Closed(object sender, EventArgs e)
    {
      // Every close, however triggered, calls RejectPopUpChanges, so pending popup edits are
      // discarded. Configuration can be null, so it is checked first.
      if (m_smsManager.Configuration != null)
      {
        m_smsManager.Configuration.RejectPopUpChanges();
      }
    }
  }
}
