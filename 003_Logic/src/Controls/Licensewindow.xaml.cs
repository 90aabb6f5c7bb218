/*
 * A window bound to a GPSInterface as its DataContext; the two click handlers record the user's
 * choice in HasAgreed and then close the window.
 */
using System.Windows;
using System.Windows.Controls;
using Logic.Objects;


namespace Logic.Controls
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {
       

        /// <summary>
        /// Stays false if the window is closed without either button being clicked.
        /// </summary>
        public bool HasAgreed
        {
            get;
            set;
        }

        public LicenseWindow(GPSInterface p_gpsInterface)
        {
            InitializeComponent();
            this.DataContext = p_gpsInterface;
        }

        private void AgreeClick(object sender, RoutedEventArgs e)
        {
            HasAgreed = true;
            this.Close();
            
        }

        private void DeclineClick(object sender, RoutedEventArgs e)
        {
            HasAgreed = false;
            this.Close();
        }
    }
}
