/*
 * Lets the user start a connection: it binds its grid to the manager and sends the button click to
 * the manager's Connection.Connect.
 */
using System.Windows;
using System.Windows.Controls;
using Logic;
 
namespace WMClient.UserControls
{
    /// <summary>
    /// Interaction logic for ConnectUserControl.xaml
    /// </summary>
    public partial class ConnectUserControl : UserControl
    {
        WMInterface m_wmManager;

        public ConnectUserControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager; 
            theGrid.DataContext = m_wmManager; 
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            m_wmManager.Connection.Connect();
        }
    }
}
