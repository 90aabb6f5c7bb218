/*
 * Holds a single, lazily created set of window settings: title, icon, button brushes, font size
 * and weight, a button style and a content Grid. Instance() builds the object on the first call
 * and at once passes the last stored MCC/MNC value and the new object to the inherited
 * UpdateCustomization. Later calls return the same object.
 */
using System.Windows.Media;
using System.Windows;

using System.Drawing;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Drawing.Imaging;

using Logic.DataSource;
using Brush = System.Windows.Media.Brush;

namespace Logic.Customization
{
    public class SACustomization : Customization
    {
        private static SACustomization m_instance;
        
        protected SACustomization ()
        {
            
        }
        #region properties (flags)

        public string SAApplicationTitle { get; set; }

        public ImageSource SAApplicationIcon { get; set; }


        public Brush SAButtonTextColor { get; set; }
        public int SAButtonTextFontSize { get; set; }
        public FontWeight SAButtonTextFontWeight { get; set; }
        public Brush SAButtonColor { get; set; }
        public Brush SAButtonPressedColor { get; set; }
        public Brush SAButtonMouseOverColor { get; set; }
        public Brush SAButtonDisabledColor { get; set; }
        public Brush SAButtonStrokeColor { get; set; }
        public Brush SAButtonDisabledStrokeColor { get; set; }
        public Style SAButtonStyle{get;set;}
        public System.Windows.Controls.Grid SAMainWindowContent { get; set; }

        #endregion

        /// <summary>
        /// Must run only after m_instance is assigned, since it dereferences it and also passes it
        /// as the argument.
        /// </summary>
        private static void initialize()
        {
            m_instance.UpdateCustomization(WMConfigurationXmlDataSource.GetLastMccAndMnc(), m_instance);
        }

        public static SACustomization Instance()
        {
            if (m_instance == null)
            {
                m_instance = new SACustomization();
                initialize();
            }

            return m_instance;
        }
    }
}
