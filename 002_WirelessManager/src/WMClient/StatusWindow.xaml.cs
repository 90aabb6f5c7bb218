/*
 * Keeps a status window in step with the wireless manager's module state by showing one of two
 * panels. The constructor subscribes to the manager's PropertyChanged, binds the grid to the
 * manager and applies the current state once. After that, each "ModuleState" notification is
 * passed to the window's dispatcher, which calls setModuleState on the UI thread. Every step
 * catches its own exceptions and logs them, so a failure never reaches the caller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Calvalin.SOLDAFEN.Debug;
using Logic;
using Block = Calvalin.SOLDAFEN.Debug.Block;

namespace WMClient
{
    public partial class StatusWindow : Window
    {
        /// <summary>
        /// Holds setModuleState as a delegate so the dispatcher can invoke it without allocating a
        /// new delegate on every notification.
        /// </summary>
        delegate void myDelegate();
        private myDelegate showDelegate;

        private WMInterface m_wmManager;

        public StatusWindow(WMInterface p_wmManager)
        {
            try
            {
                InitializeComponent();
                showDelegate = new myDelegate(setModuleState);
                m_wmManager = p_wmManager;
                m_wmManager.PropertyChanged += new PropertyChangedEventHandler(m_wmManager_PropertyChanged);
                theGrid.DataContext = m_wmManager;
                // Applies the state that exists at construction, because the handler only reacts
                // to later changes.
                setModuleState();
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE,"StatusWindow.StatusWindow","Exception Initializing: ");
            }
        }

        void m_wmManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals("ModuleState"))
                {
                    // Invoke is synchronous, so the thread raising the event waits until the
                    // panels are updated, even though it runs at Background priority.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, showDelegate);
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "StatusWindow.m_wmManager_PropertyChanged", "Exception PropertyChanged: ");
            }
        }

        private void setModuleState()
        {
            try
            {
                // Relies on the enum's ordering: Connected and every state declared after it show
                // the connected panel, and all earlier states show the not-ready panel.
                if (m_wmManager.ModuleState >= Logic.Enums.ModuleState.Connected)
                {
                    SimNotReadyStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                    ConnectedStackPanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SimNotReadyStackPanel.Visibility = System.Windows.Visibility.Visible;
                    ConnectedStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "StatusWindow.setModuleState", "Exception Updating Module State: ");
            }
        }
    
    }
}
