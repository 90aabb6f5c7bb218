/*
 * Holds the GPS view's customization values as a single shared instance created on first request.
 * Creation runs the base UpdateCustomization with an empty MCC/MNC, so values come only from the
 * OEMGeneric layer of an available Resource assembly or the embedded generic defaults. Each
 * property name must match an element in the customization XML or, for images, a key in the base
 * ImageNames table, because the base loader looks values up by property name. Inherited base
 * properties are filled in the same pass.
 */
using System.Windows;
using System.Windows.Media;
using Calvalin.SOLDAFEN.Debug;

namespace Logic.Customization
{
	/// <summary>
	/// A build time customization class that is banked by Customization class.
    /// This class is using Singleton pattern
	/// </summary>
	/// 
	public class GPSCustomization : Customization
	{
        //Instance
        static private GPSCustomization m_instance;
        
        //get default values
        // Initializes this instance by updating generic customizations 
        static private void initialize()
        {
            // An empty code matches no operator mapping; the instance is passed as the property
            // source and is also the object the values are stored on.
            m_instance.UpdateCustomization("", m_instance);
            SoldafenDbg.Logg(Severity.INFO, Block.LOGIC_CUSTOMIZATION, "GPSCustomization.initialize", "Inititializing GPS Customization...");
        }

        //Constructor
        protected GPSCustomization()
        {

        }

        // Use this method to retrieve the instance of this class.
        static public GPSCustomization Instance()
        {
            // The field is assigned before initialize runs because initialize works through
            // m_instance; later calls return the same object without reloading.
            if (m_instance == null)
            {
                m_instance = new GPSCustomization();
                initialize();
            }
            return m_instance;
        }
       
		/// <summary>
		/// Each image property here has a matching ImageNames key; GPSLogoBlack and GPSLogoWhite
		/// share their files with the WM mobile broadband images.
		/// </summary>
		public ImageSource GPSConnectedImage       { get; set; }     
		public ImageSource GPSDisconnectedImage    { get; set; }    
		public ImageSource GPSMainIcon             { get; set; }  
		public ImageSource GPSApplicationIcon      { get; set; }
        public ImageSource GPSLogoBlack            { get; set; }
        public ImageSource GPSLogoWhite            { get; set; }
		public ImageSource GPSAnimGlobe            { get; set; }
		public ImageSource GPSAnimSatellite        { get; set; }
        public ImageSource GPSLicenseImage         { get; set; }

		/// <summary>
		/// Brushes are parsed from XAML text; one that fails to parse stays null and is logged as
		/// missing.
		/// </summary>
		public Brush GPSApplicationBackground  { get; set; }
		public Brush GPSFallbackBG             { get; set; }
		public Brush GPSActiveTabBG            { get; set; }
		public Brush GPSPassiveTabBG           { get; set; }
		public Brush GPSMouseOverTabBG         { get; set; }
		public Brush GPSBorderMainTabBG        { get; set; }
		public Brush GPSActiveInnerTabBG       { get; set; }
		public Brush GPSPassiveInnerTabBG      { get; set; }
		public Brush GPSMouseOverInnerTabBG    { get; set; }
		public Brush GPSNotificationBoxBG      { get; set; }
		public Brush GPSOtherWindowsBG         { get; set; }
        public Brush GPSGroupBoxBorderBrush    { get; set; }

		public Brush GPSButtonTextColor        { get; set; }
        /// <summary>
        /// Font sizes are read with Int32.Parse, so non-numeric element text stops the whole
        /// update.
        /// </summary>
        public int GPSButtonTextFontSize       { get; set; }
        /// <summary>
        /// Font weights are built by parsing XAML from the element text.
        /// </summary>
        public FontWeight GPSButtonTextFontWeight { get; set; }
		public Brush GPSButtonColor            { get; set; }
		public Brush GPSButtonPressedColor     { get; set; }
		public Brush GPSButtonMouseOverColor   { get; set; }
		public Brush GPSButtonDisabledColor    { get; set; }
		public Brush GPSButtonStrokeColor      { get; set; }
		public Brush GPSButtonDisabledStrokeColor      { get; set; }
		public Brush GPSDisabledTextColor      { get; set; }

		public Brush GPSApplicationTitleColor  { get; set; }
        public int GPSApplicationTitleFontSize { get; set; }
        public FontWeight GPSApplicationTitleFontWeight { get; set; }

		public Brush GPSStatusMessageColor     { get; set; }
        public int GPSStatusMessageFontSize    { get; set; }
        public FontWeight GPSStatusMessageFontWeight    { get; set; }

		public Brush GPSFixMessageColor        { get; set; }
        public int GPSFixMessageFontSize       { get; set; }
        public FontWeight GPSFixMessageFontWeight       { get; set; }

		public Brush GPSFallbackMessageColor   { get; set; }
        public int GPSFallbackMessageFontSize  { get; set; }
        public FontWeight GPSFallbackMessageFontWeight  { get; set; }

        public Brush GPSTabColor               { get; set; }
        public int GPSTabFontSize              { get; set; }
        public FontWeight GPSTabFontWeight              { get; set; }

        public Brush GPSInnerTabColor          { get; set; }
        public int GPSInnerTabFontSize         { get; set; }
        public FontWeight GPSInnerTabFontWeight         { get; set; }

        public Brush GPSTextHeaderColor        { get; set; }
        public int GPSTextHeaderFontSize       { get; set; }
        public FontWeight GPSTextHeaderFontWeight       { get; set; }

        public Brush GPSTextInfoColor          { get; set; }
        public int GPSTextInfoFontSize         { get; set; }
        public FontWeight GPSTextInfoFontWeight         { get; set; }

        public Brush GPSLogColor               { get; set; }
        public int GPSLogFontSize              { get; set; }
        public FontWeight GPSLogFontWeight              { get; set; }

        public Brush GPSSuplPopUpColor         { get; set; }
        public int GPSSuplPopUpFontSize        { get; set; }
        public FontWeight GPSSuplPopUpFontWeight        { get; set; }

        /// <summary>
        /// Styles are parsed from XAML text; the namespace is inserted into the first tag by the
        /// base conversion.
        /// </summary>
        public Style GPSMainTabItemStyle        { get; set; }
       
        public Style GPSMainTabControlStyle     { get; set; }

        public Style GPSInnerTabItemStyle       { get; set; }

        public Style GPSInnerTabControlStyle    { get; set; }

        public Style GPSButtonStyle             { get; set; }

		public Style GPSComboBoxStyle		    { get; set; }

		public Style GPSComboBoxSelectedItemStyle { get; set; }

		/// <summary>
		/// Taken verbatim from the XML element's text.
		/// </summary>
		public string  GPSApplicationTitle     { get; set; }
	}
}
