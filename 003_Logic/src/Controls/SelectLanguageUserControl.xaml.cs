/*
 * Builds the language-selection view from its XAML and makes the passed SingleAppInterface its
 * DataContext, so the view's bindings resolve against that object.
 */
using System.Windows;
using System.Windows.Controls;

namespace Logic.Controls
{
    /// <summary>
    /// Interaction logic for SelectLanguageUserControl.xaml
    /// </summary>
    public partial class SelectLanguageUserControl : UserControl
    {
        #region Contructor

        public SelectLanguageUserControl(SingleAppInterface p_manager)
        {
            InitializeComponent();
            DataContext = p_manager;

        }

        #endregion
    }
}
