/*
 * Shows an about dialog that hosts a caller-supplied user control and binds to the given manager.
 * The help command opens the manager's help with the "WMAbout" topic. The window closes from its
 * button, or when the manager raises a core event whose message is "CloseSettingsDialog".
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Logic.DictionaryProvider;
using Logic.Common;
using Logic;
using System.Windows.Threading;
using Logic.Events;

namespace WMClient
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        private Logic.WMInterface m_wmManager;

        public AboutWindow(UserControl p_dialogContent, WMInterface p_wmManager)
        {
            InitializeComponent();
            // Event subscription and help go through the instance from WMManager.Instance(), while
            // bindings use the passed p_wmManager.
            m_wmManager = WMManager.Instance();
            this.DataContext = p_wmManager;
            this.AboutContent.Content = p_dialogContent;

            CommandBindings.Add(new CommandBinding(HelpCommand.HelpPressed, OnHelpPressedHandler));

            m_wmManager.WMCoreEvent += new Logic.Events.WMCoreEventHandler(m_wmManager_WMCoreEvent);
        }

        void m_wmManager_WMCoreEvent(object sender, WMCoreEventArgs e)
        {
            // The close is queued on the window's dispatcher at Background priority, so it runs on
            // the UI thread whatever thread raised the event.
            if (e.Message.Equals("CloseSettingsDialog"))
                Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    (ThreadStart)delegate()
                {
                    this.Close();
                });
        }

        private void OnHelpPressedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_wmManager.HelpCommand.Execute("WMAbout");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
