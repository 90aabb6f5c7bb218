/*
 * Loads the SIM toolkit markup only; no data context or handlers are set in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Logic;
using Logic.Objects;

namespace WirelessManager.UserControls
{
    /// <summary>
    /// Interaction logic for SimToolkitControl.xaml
    /// </summary>
    public partial class SimToolkitControl : UserControl
    {
        public SimToolkitControl()
        {
            InitializeComponent();
        }
    }
}
