/*
 * Shows information about the application by binding its grid to the wireless manager it is given;
 * it has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Logic;
using WirelessManager.Properties;
 
namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for AboutControl.xaml
    /// </summary>
    public partial class AboutControl : UserControl
    {
        private WMInterface m_wmManager;

        public AboutControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager;
            theGrid.DataContext = m_wmManager;
        }
    }

 }
