/*
 * Usage view that binds its XAML grid to the manager passed to the constructor. It also subscribes
 * to the manager's property change notifications. Of these, only ModuleState is acted on, by
 * queuing work on the UI dispatcher at DataBind priority.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Logic;

namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for UsageControl.xaml
    /// </summary>
    public partial class UsageControl : UserControl
    {
        private WMInterface m_wmManager;

        public UsageControl(WMInterface p_wmManager)
        {
            InitializeComponent();
            m_wmManager = p_wmManager;
            // Only theGrid gets the manager as data context, so bindings outside it do not see the
            // manager.
            theGrid.DataContext = m_wmManager;
            m_wmManager.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(m_wmManager_PropertyChanged);
        }

        private void m_wmManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ModuleState"))
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind,
                    new System.Threading.ThreadStart( () =>
                    {
                        return;
                    }
                ));
            }
        }
    }
}
