/*
 * Drives two storyboards from the manager's ModuleState. The radio-wave animation runs only while
 * the state is Connecting, and the initializing animation runs only while it is Initializing. The
 * constructor subscribes to PropertyChanged and then calls the handler itself with a synthetic
 * "ModuleState" argument, so the current state takes effect immediately.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Logic;
using Logic.Enums;
 
namespace WMClient.UserControls
{
    /// <summary>
    /// Interaction logic for InfoControl.xaml
    /// </summary>
    public partial class InfoControl : UserControl
    {
        private Storyboard m_initAnimation;
        private Storyboard m_radioWaveStoryBoard;
        /// <summary>
        /// These flags record whether each storyboard was started here, so Stop is only called on
        /// one that is running.
        /// </summary>
        private bool m_isRadioAnimationOn = false;
        private bool m_isInitAnimationOn = false;
        private WMInterface m_wmManager = null;

        public InfoControl(WMInterface p_wmManager)
        {
            this.InitializeComponent();
            theGrid.DataContext = p_wmManager;
            m_wmManager = p_wmManager;
            m_radioWaveStoryBoard = this.Resources["RadioWavesAnimation"] as Storyboard;
            m_initAnimation = this.Resources["InitializingAnimation"] as Storyboard;
            p_wmManager.PropertyChanged += new PropertyChangedEventHandler(InfoControl_PropertyChanged);
            // A null sender is enough because the handler reads only the property name and the
            // manager field.
            InfoControl_PropertyChanged(null, new PropertyChangedEventArgs("ModuleState"));
        }

        private void InfoControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("ModuleState"))
            {
                if (m_wmManager.ModuleState == ModuleState.Connecting)
                {
                    this.RadioWaves.Visibility = Visibility.Visible;
                    // Begin is called again on every Connecting notification, which restarts the
                    // storyboard from its start.
                    m_radioWaveStoryBoard.Begin();
                    m_isRadioAnimationOn = true;
                }
                else if(m_isRadioAnimationOn)
                {
                    m_radioWaveStoryBoard.Stop();
                    m_isRadioAnimationOn = false;
                    // Hidden, unlike Collapsed, keeps the waves' layout space, so the surrounding
                    // layout does not shift.
                    this.RadioWaves.Visibility = Visibility.Hidden;
                }

                if (m_wmManager.ModuleState == ModuleState.Initializing)
                {
                    m_initAnimation.Begin();
                    m_isInitAnimationOn = true;
                }
                else
                {
                    if (m_isInitAnimationOn)
                    {
                        m_initAnimation.Stop();
                        m_isInitAnimationOn = false;
                    }
                }
            }
        }
    }
}
