/*
 * Hosts the wireless manager's main view in a window. The constructor builds the XAML tree, binds
 * the window to the shared WMInterface, places a WmMainUserControl in its content area, and sends
 * the help command to the manager's help command.
 */
using System.Windows.Input;

using Logic;
using Logic.Common;

using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;


namespace WMClient
{
    /// <summary>
    /// Interaction logic for WMWindow.xaml
    /// </summary>
    public partial class WMWindow
    {
        private WMInterface m_wmManager;

        public WMWindow(WMInterface p_wmManager)
        {
            this.InitializeComponent();

            m_wmManager = p_wmManager;
            DataContext = m_wmManager;

            content.Content = new WirelessManager.WmMainUserControl(m_wmManager);

            CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));
        }

        private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_wmManager.HelpCommand.Execute("WirelessManager");
        }
    }
}
