/*
 * Hosts a settings user control in a window bound to the given manager. A help command opens the
 * "WMSettings" help topic, and a "CloseSettingsDialog" core event closes the window. Closing rolls
 * back pending connection, radio, network-selection, profile and SIM changes.
 */
using System.Windows;
using System.Windows.Input;
using Logic;
using Logic.Common;
using Logic.Controls;
using Logic.Events;

namespace WMClient
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : System.Windows.Window
    {

        private WMInterface m_wmManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public DialogWindow(System.Windows.Controls.UserControl p_dialogContent, WMInterface p_wmManager)
        {
            InitializeComponent();
            // Event subscriptions and rollback calls go through the WMManager singleton, while
            // p_wmManager is used only as the DataContext for bindings.
            m_wmManager = WMManager.Instance();
            DataContext = p_wmManager;
            this.DialogContent.Content = p_dialogContent;
            
            this.CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));

            m_wmManager.WMCoreEvent += new WMCoreEventHandler(m_wmManager_WMCoreEvent);
            this.Closed += new System.EventHandler(DialogWindow_Closed);
        }

        private void DialogWindow_Closed(object sender, System.EventArgs e)
        {
            // Rollback runs only when a connection configuration exists; the radio config is
            // skipped while it is being applied, so an apply in progress is not undone.
            if( m_wmManager.Connection.Config != null )
            {
                m_wmManager.Connection.Config.RejectConnectionConfig();
                if (!m_wmManager.Connection.Config.IsApplyingRadioConfig)
                {
                    m_wmManager.Connection.Config.RejectRadioConfig();
                }
                m_wmManager.Connection.NetworkSelection.RejectSelection();
                m_wmManager.Connection.Profiles.RejectChanges();
                m_wmManager.SIM.RejectChanges();
            }
        }

        private void m_wmManager_WMCoreEvent(object sender, WMCoreEventArgs e)
        {
            if (e.Message.Equals("CloseSettingsDialog"))
            {
                // Close is posted to the window's dispatcher at background priority, so it runs on
                // the UI thread after this handler returns.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
                    {
                        Close();
                    }));
            }
        }
        private void OnHelpPressedHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            m_wmManager.HelpCommand.Execute("WMSettings");
        }

        private void CloseDialogButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
