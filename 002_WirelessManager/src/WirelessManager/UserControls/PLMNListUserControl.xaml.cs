/*
 * Shows the list of available networks (PLMNs) and lets the user refresh it, save a choice, or
 * call Connect. An initializing animation plays while NetworkSelection reports
 * IsUpdatingNetworkList. The constructor starts the animation if an update is already running.
 * Later changes arrive through PropertyChanged and are queued onto the dispatcher captured at
 * construction, so the storyboard is only touched on that thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Logic;
using Logic.Enums;
using Logic.Command;
using Logic.Lang;
using WirelessManager.Properties;
 
namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for PLMNListUserControl.xaml
    /// </summary>
    public partial class PLMNListUserControl : UserControl
    {
        private WMInterface m_wmManager = null;
        private Storyboard m_initAnimation = null;
        private bool m_isInitAnimationOn = false;
        private Dispatcher m_dispatcher;

        public PLMNListUserControl(WMInterface p_wmManager)
        {
            this.InitializeComponent();
            // Captures the dispatcher of the thread that builds the control, normally the UI
            // thread, so events from other threads can be passed back to it.
            m_dispatcher = Dispatcher.CurrentDispatcher;
            m_wmManager = p_wmManager;
            this.DataContext = m_wmManager; 
            m_initAnimation = this.Resources["InitializingAnimation"] as Storyboard;
            // The subscription and the initial check are skipped when no NetworkSelection exists
            // yet, so such an instance never animates.
            if (m_wmManager.Connection.NetworkSelection != null)
            {
                m_wmManager.Connection.NetworkSelection.PropertyChanged += new PropertyChangedEventHandler(NetworkSelection_PropertyChanged);
            }
            if (m_wmManager.Connection.NetworkSelection != null && m_wmManager.Connection.NetworkSelection.IsUpdatingNetworkList)
            {
                m_initAnimation.Begin();
                m_isInitAnimationOn = true;
            }

        }

        void NetworkSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
                // BeginInvoke is asynchronous, and the flag is read when the delegate runs, so the
                // animation follows the state at that moment rather than when the event was
                // raised.
                m_dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate
                {
                    if (e.PropertyName.Equals("IsUpdatingNetworkList"))
                    {
                        if (m_wmManager.Connection.NetworkSelection.IsUpdatingNetworkList)
                        {
                            m_initAnimation.Begin();
                            m_isInitAnimationOn = true;
                        }
                        else
                        {
                            // The flag stops Stop from being called on a storyboard this control
                            // never started.
                            if (m_isInitAnimationOn)
                            {
                                m_initAnimation.Stop();
                                m_isInitAnimationOn = false;
                            }
                        }
                    }
                } );
        }

        private void DisconnectButtonClick(object sender, RoutedEventArgs e)
        {
            // Sends the click to Connection.Connect, the same call ConnectUserControl's button
            // makes.
            m_wmManager.Connection.Connect();
        }

        private void UpdatePLMNListButtonClick(object sender, RoutedEventArgs e)
        {
            // The animation is driven by IsUpdatingNetworkList notifications, not by this click.
            m_wmManager.Connection.NetworkSelection.UpdateNetworkList();
        }

        private void SetPLMNButtonClick(object sender, RoutedEventArgs e)
        {
            m_wmManager.Connection.NetworkSelection.SaveSelection();
        }

    }
}
