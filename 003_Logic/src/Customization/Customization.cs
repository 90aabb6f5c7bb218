/*
 * Fills the settable public properties of a customization object through reflection, taking each
 * value from up to three layers. The first layer is an operator folder inside an optional Resource
 * assembly, then that assembly's "OEMGeneric" folder, then the generic XML and images embedded in
 * this assembly. Image-typed properties are located through the ImageNames table and converted to
 * a WPF ImageSource, an Icon or a System.Drawing.Image. Other properties are read from an XML
 * element named after the property and parsed by type, with WPF objects built from XAML text. The
 * operator folder is chosen by matching an MCC+MNC string against the operator mapping XML, and
 * each stored value raises PropertyChanged so bound views refresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Logic.Customization
{
    /// <summary>
	/// A build time customization class that contains default values for
    /// customization options 
	/// </summary>
	/// 
    public class Customization : INotifyPropertyChanged
	{	
		/// <summary>
		/// Embedded resource name of the generic cust XML in this assembly; it is the last layer
		/// searched for non-image values and must exist, otherwise the null stream makes the
		/// StreamReader constructor throw.
		/// </summary>
		public const string GENERIC_CUST_XML_PATH     = "Logic.Customization.Customization.xml";
        /// <summary>
        /// Prefix for default images in this assembly; the ImageNames value is appended to it, e.g.
        /// "Logic.Resources." + "WM.roaming.ico".
        /// </summary>
        public const string GENERIC_RESOURCE_ROOT_PATH = "Logic.Resources.";

        /// <summary>
        /// File name looked up inside each folder of the Resource assembly, as
        /// "OEMGeneric.cust.xml" or "&lt;folder&gt;.cust.xml".
        /// </summary>
        public const string CUST_XML_NAME             = "cust.xml";
        public const string CUST_XML_ROOT_TAG         = "Customization";
        public const string CUST_XML_GENERIC_TAG      = "GenericCustomization";
        public const string CUST_XML_WM_TAG           = "WMCustomization";
        public const string CUST_XML_GPS_TAG          = "GPSCustomization";
        public const string CUST_XML_SMS_TAG          = "SMSCustomization";

        /// <summary>
        /// Resource name of the operator mapping XML in the Resource assembly. Its Operator
        /// elements carry a Folder attribute and ImsiRef children whose MCC, MNC and ThreeDigitMNC
        /// attributes GetOperatorFolderName compares against the requested code.
        /// </summary>
        public const string OPERATOR_MAPPPING_XML_NAME              = "OM.xml";
        public const string OPERATOR_MAPPPING_XML_ROOT_TAG          = "OperatorMapping";
        public const string OPERATOR_MAPPPING_XML_OPERATOR_TAG      = "Operator";
        public const string OPERATOR_MAPPPING_XML_OPERATOR_FOLDER_ATTRIBUTE = "Folder";
        public const string OPERATOR_MAPPPING_XML_OPERATOR_NAME_ATTRIBUTE = "Name";
        public const string OPERATOR_MAPPPING_XML_IMSIREF_TAG       = "ImsiRef";
        public const string OPERATOR_MAPPPING_XML_IMSIREF_MCC_ATTRIBUTE = "MCC";
        public const string OPERATOR_MAPPPING_XML_IMSIREF_MNC_ATTRIBUTE = "MNC";
        public const string OPERATOR_MAPPPING_XML_IMSIREF_THREEDIGITS_ATTRIBUTE = "ThreeDigitMNC";


        // The Image names and their resource names in the resource folder
		static private Dictionary<string, string> m_imagePropertyResourceNameLookup;

        // Indicates that the generic customization has been updated one time
        private bool m_haveUpdatedGenericCustOnce;

        /// <summary>
        /// Releases the GDI bitmap handle produced by Bitmap.GetHbitmap; the handle is not owned by
        /// the managed Bitmap, so it has to be freed explicitly after each PNG conversion.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Protected so only subclasses create instances; a new instance has default property
        /// values until UpdateCustomization fills it.
        /// </summary>
        protected Customization()
        {

        }

		/// <summary>
		/// Built on first read. Keys are property names and values are resource-name suffixes that
		/// UpdateCustomization appends to a folder prefix.
		/// </summary>
		static public Dictionary<string, string> ImageNames
		{
			get
			{
                if(m_imagePropertyResourceNameLookup == null)
				{
					initImages();
				}
				return m_imagePropertyResourceNameLookup;
			}
		}

		/// <summary>
		/// Every image property of a customization class needs a key here spelled exactly like the
		/// property, because UpdateCustomization indexes this table with the property name and a
		/// missing key throws KeyNotFoundException. Dictionary.Add throws on a duplicate key, so
		/// each key appears once, but values may repeat, e.g. WMSmsLinkIcon and SMSApplicationIcon
		/// point at the same file. A segment such as "WM." places the file in that subfolder of
		/// whichever root is being searched.
		/// </summary>
		static void initImages()
		{
			m_imagePropertyResourceNameLookup = new Dictionary<string,string>();
			m_imagePropertyResourceNameLookup.Add("WMApplicationIcon", "WM.wm_application_icon.ico");
			m_imagePropertyResourceNameLookup.Add("WMMainIcon", "WM.wm_main_icon.png");
            m_imagePropertyResourceNameLookup.Add("WMMobileBroadbandBlack", "mobile_broadband_black.png");
            m_imagePropertyResourceNameLookup.Add("WMMobileBroadbandWhite", "mobile_broadband_white.png");
			m_imagePropertyResourceNameLookup.Add("WMSmsLinkIcon", "SMS.sms_application_icon.ico");
			m_imagePropertyResourceNameLookup.Add("WMGpsLinkIcon", "GPS.gps_application_icon.ico");
			m_imagePropertyResourceNameLookup.Add("WMUploadIcon", "WM.upload_icon.png");
			m_imagePropertyResourceNameLookup.Add("WMDownloadIcon", "WM.download_icon.png");
			m_imagePropertyResourceNameLookup.Add("WMDurationIcon", "WM.clock_icon.png");
			m_imagePropertyResourceNameLookup.Add("WMComputerDisconnected", "WM.wm_computer_disconnected.ico");
			m_imagePropertyResourceNameLookup.Add("WMComputerConnected", "WM.wm_computer_connected.ico");
			m_imagePropertyResourceNameLookup.Add("WMRoaming", "WM.roaming.ico");
			// OperatorLogo is the only image with a fallback: when no layer provides it,
			// UpdateCustomization substitutes emptyLogo.png.
			m_imagePropertyResourceNameLookup.Add("OperatorLogo", "OperatorLogo.png");
			m_imagePropertyResourceNameLookup.Add("WMStatusImageStrip", "mainIcons.png");
			m_imagePropertyResourceNameLookup.Add("WMTrayImageStrip", "trayIcon.png");
			m_imagePropertyResourceNameLookup.Add("WMSearchingService", "WM.wm_service.png");

			m_imagePropertyResourceNameLookup.Add("SMSApplicationIcon", "SMS.sms_application_icon.ico");
			m_imagePropertyResourceNameLookup.Add("SMSMainIcon", "SMS.sms_main_icon.png");
			m_imagePropertyResourceNameLookup.Add("SMSInboxIcon", "SMS.sms_menu_inbox.png");
			m_imagePropertyResourceNameLookup.Add("SMSDraftIcon", "SMS.sms_menu_draft.png");
			m_imagePropertyResourceNameLookup.Add("SMSOutboxIcon", "SMS.sms_menu_outbox.png");
			m_imagePropertyResourceNameLookup.Add("SMSSentIcon", "SMS.sms_menu_sent.png");
            m_imagePropertyResourceNameLookup.Add("SMSNewSms", "SMS.sms_new_sms.png");
            m_imagePropertyResourceNameLookup.Add("SMSNewSmsAnimation", "SMS.sms_new_sms_animation.png");
			m_imagePropertyResourceNameLookup.Add("SMSHomeIcon", "SMS.sms_home.png");
			m_imagePropertyResourceNameLookup.Add("SMSOfficeIcon", "SMS.sms_office.png");
			m_imagePropertyResourceNameLookup.Add("SMSMobileIcon", "SMS.sms_mobile.png");
			m_imagePropertyResourceNameLookup.Add("SMSEmailIcon", "SMS.sms_email.png");
			m_imagePropertyResourceNameLookup.Add("SMSSavedOnSimIcon", "SMS.sms_saved_on_sim.png");
			m_imagePropertyResourceNameLookup.Add("SMSNotSavedOnSimIcon", "SMS.sms_not_saved_on_sim.png");
			m_imagePropertyResourceNameLookup.Add("SMSDeleteIcon", "SMS.sms_delete.png");
			m_imagePropertyResourceNameLookup.Add("SMSSaveIcon", "SMS.sms_save.png");
			m_imagePropertyResourceNameLookup.Add("SMSSendIcon", "SMS.sms_send_sms.png");
			m_imagePropertyResourceNameLookup.Add("SMSForwardIcon", "SMS.sms_forward_sms.png");
			m_imagePropertyResourceNameLookup.Add("SMSReplyIcon", "SMS.sms_reply_to_sms.png");
			m_imagePropertyResourceNameLookup.Add("SMSResendIcon", "SMS.sms_resend_sms.png");
			m_imagePropertyResourceNameLookup.Add("SMSOtherIcon", "SMS.sms_other.png");
			m_imagePropertyResourceNameLookup.Add("SMSRestoreIcon", "SMS.sms_restore.png");
			m_imagePropertyResourceNameLookup.Add("SMSSearchIcon", "SMS.sms_search.png");
			m_imagePropertyResourceNameLookup.Add("SMSClearIcon", "SMS.sms_clear.png");
			m_imagePropertyResourceNameLookup.Add("SMSCloseIcon", "SMS.sms_cancel.png");
			m_imagePropertyResourceNameLookup.Add("SMSEditIcon", "SMS.sms_edit.png");
            m_imagePropertyResourceNameLookup.Add("SMSContactsIcon", "SMS.sms_contacts.png");
            m_imagePropertyResourceNameLookup.Add("SMSContactsAddIcon", "SMS.sms_contacts_add.png");
            m_imagePropertyResourceNameLookup.Add("SMSGroupsIcon", "SMS.sms_groups.png");
            m_imagePropertyResourceNameLookup.Add("SMSGroupsAddIcon", "SMS.sms_groups_add.png");
			m_imagePropertyResourceNameLookup.Add("SMSRadioOffIcon", "SMS.sms_radio_off.png");
			m_imagePropertyResourceNameLookup.Add("SMSRadioOnIcon", "SMS.sms_radio_on.png");
			m_imagePropertyResourceNameLookup.Add("SMSNoSIMAvailable", "SMS.sms_noSIMAvailable.png");
			m_imagePropertyResourceNameLookup.Add("SMSLockedSIM", "SMS.sms_lockedSIM.png");
			m_imagePropertyResourceNameLookup.Add("SMSUpdating", "SMS.sms_updating.png");

			m_imagePropertyResourceNameLookup.Add("GPSConnectedImage", "GPS.GPSConnected.png");
			m_imagePropertyResourceNameLookup.Add("GPSDisconnectedImage", "GPS.GPSDisconnected.png");
			m_imagePropertyResourceNameLookup.Add("GPSMainIcon", "GPS.gps_main_icon.png");
            m_imagePropertyResourceNameLookup.Add("GPSApplicationIcon", "GPS.gps_application_icon.ico");
			m_imagePropertyResourceNameLookup.Add("GPSLogoBlack", "mobile_broadband_black.png");
			m_imagePropertyResourceNameLookup.Add("GPSLogoWhite", "mobile_broadband_white.png");
			m_imagePropertyResourceNameLookup.Add("GPSAnimGlobe", "GPS.earth_bw.png");
			m_imagePropertyResourceNameLookup.Add("GPSAnimSatellite", "GPS.satellite.png");
            m_imagePropertyResourceNameLookup.Add("GPSLicenseImage", "GPS.exclamation.png");

			m_imagePropertyResourceNameLookup.Add("SAApplicationIcon", "SAApplicationIcon.ico");

            m_imagePropertyResourceNameLookup.Add("WMHelpIcon", "help.png");

			m_imagePropertyResourceNameLookup.Add("InitImage", "initializing.png");
			
			m_imagePropertyResourceNameLookup.Add("MessageBoxExclamationImage", "MessageBoxExclamationImage.png");
			m_imagePropertyResourceNameLookup.Add("MessageBoxForbiddenImage", "MessageBoxForbiddenImage.png");
			m_imagePropertyResourceNameLookup.Add("MessageBoxInfoImage", "MessageBoxInfoImage.png");
			m_imagePropertyResourceNameLookup.Add("MessageBoxQuestionImage", "MessageBoxQuestionImage.png");
			m_imagePropertyResourceNameLookup.Add("MessageBoxWarningImage", "MessageBoxWarningImage.png");
        }

        // The rest of this file consists mostly of "property declarations". Each customizable parameter 
		// is associated with a corresponding member variable (i.e. property) and corresponding default 
		// value (which are handles as variables i.e. properties). Additional customizable parameter can 
		// easily be added here. Note: Each parameter needs to have a corresponding getter/setter pairs 
		// implemented across Customization and its subclasses.
		
		// Default values for general parameters in the Company and OperatorCustomization
        public bool   RunInSingleAppMode                 { get; set; }
		
		/// <summary>
		/// Image properties like these are resolved through the ImageNames entry of the same name,
		/// not through the XML.
		/// </summary>
		public ImageSource InitImage                     { get; set; }

        public ImageSource WMHelpIcon                    { get; set; }

		public ImageSource MessageBoxExclamationImage    { get; set; }
		public ImageSource MessageBoxForbiddenImage      { get; set; }
		public ImageSource MessageBoxInfoImage           { get; set; }
		public ImageSource MessageBoxQuestionImage       { get; set; }
		public ImageSource MessageBoxWarningImage        { get; set; }

		/// <summary>
		/// Boolean values are read with Boolean.Parse, so the element text must be "true" or
		/// "false" in any letter case; other text throws and aborts the whole update.
		/// </summary>
		public bool   WMShowHelpLink                     { get; set; }
		public bool   WMShowGpsLink                      { get; set; }

        public bool NeverDisplayNoNetwork { get; set; }
		public bool   WMShowRoamingAgreed                { get; set; }

		public bool   GPSShowNoFixTimerPopUp             { get; set; }

		/// <summary>
		/// Strings are taken verbatim from the element's text.
		/// </summary>
		public string SMSApplicationTitle                { get; set; }

        /// <summary>
        /// Public entry point that fills this instance. The code must equal MCC followed by the MNC
        /// padded to the operator's stated length, e.g. "00101"; an empty string never matches an
        /// operator, so only the OEMGeneric and generic layers apply.
        /// </summary>
        public void UpdateOperatorCustomization(String mccAndMnc, object cust)
        {
            UpdateCustomization(mccAndMnc, cust);
        }

        /// <summary>
        /// method for update customization.
        /// </summary>
        /// <param name="mccAndMnc"> MCC and MNC code. For example: 00101 </param>
        /// <param name="cust"> Cust object. Eg GPSCustomiztion.m_instance </param>
        
        protected void UpdateCustomization(String mccAndMnc, object cust)
        {
            // Stays null when Resource.dll is absent, which limits the update to the generic
            // layer.
            Assembly resAssembly = null;

            // The file name is appended directly to ApplicationPath, so that path has to end with
            // a separator for the check to find the file; Assembly.Load then resolves "Resource"
            // by assembly name rather than by this path.
            if (File.Exists(GlobalProperties.ApplicationPath + "Resource.dll"))
            {
                resAssembly = Assembly.Load("Resource");
            }

            // Without a Resource assembly the result can only come from the embedded generic
            // layer, so once it has been applied, further calls on the same instance return
            // immediately.
            if (resAssembly == null && m_haveUpdatedGenericCustOnce)
            {
                return;
            }
            
            //Indicates that the generic customization has been updated one time
            m_haveUpdatedGenericCustOnce = true;

            // The generic XML is parsed again on each call that passes the early return.
            Assembly currentlyExecutingAssembly = Assembly.GetExecutingAssembly();
            Stream genericCustStream = currentlyExecutingAssembly.GetManifestResourceStream(GENERIC_CUST_XML_PATH);
            XElement genericCustRoot = XElement.Load(new StreamReader(genericCustStream));

            // The protocol root resource
            XElement protocolCustRoot = null;

            // Remains null when there is no Resource assembly, no operator matches, or the matched
            // folder has no cust.xml; lookups then start at the protocol layer.
            XElement operatorCustRoot = null;

            // For operator folder name
            string operatorFolderName = String.Empty;

            // Only use protocol cust if the resource assembly is available
            if (resAssembly != null)
            {
                // Get the protocol cust xml file
                Stream protocolCustStream =
                    resAssembly.GetManifestResourceStream("OEMGeneric." + CUST_XML_NAME);
                
                // Parse it to an XElement if the stream is valid
                if (protocolCustStream != null)
                {
                    // Protocol layer: "OEMGeneric.cust.xml" in the Resource assembly; a missing
                    // resource just leaves this null.
                    protocolCustRoot = XElement.Load(new StreamReader(protocolCustStream));
                }

                // Get the operator folder name
                operatorFolderName = GetOperatorFolderName(mccAndMnc, resAssembly);

                // Get the operator cust xml file
                if(!operatorFolderName.Equals(String.Empty))
                {
                    // For a folder "Foo" the resource name is "Foo.cust.xml".
                    Stream operatorCustStream =
                        resAssembly.GetManifestResourceStream(operatorFolderName + "." + CUST_XML_NAME);

                    // Parse it to an XElement if the stream is valid
                    if (operatorCustStream != null)
                    {
                        operatorCustRoot = XElement.Load(new StreamReader(operatorCustStream));
                    }
                }
            }



            // Populate it with generic customization values from the customization xml file
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(cust))
            {
                // TypeDescriptor returns inherited properties too, so a subclass instance also
                // receives base values such as RunInSingleAppMode; properties without a setter are
                // skipped.
                if (!property.IsReadOnly)
                {
                    // The customization value that is going to be evaluated and set
                    object cust_value = null;

                    // If this is an image
                    if (property.PropertyType == typeof(ImageSource) || property.PropertyType == typeof(Icon) || property.PropertyType == typeof(System.Drawing.Image))
                    {
                        // Images are searched in operator folder, then OEMGeneric, then this
                        // assembly's Logic.Resources, stopping at the first non-null stream.
                        Stream imageStream = null;


                        // Try to find it in the resource DLL

                        if (resAssembly != null)
                        {
                            // For OperatorLogo with folder "Foo" the name is
                            // "Foo.OperatorLogo.png"; with no operator folder the name starts with
                            // a bare dot, e.g. ".OperatorLogo.png".
                            imageStream = resAssembly.GetManifestResourceStream(operatorFolderName + "." + ImageNames[property.DisplayName]);
                        }

                        // If no valid image stream is found
                        if (imageStream == null)
                        {
                            // Look for a protocol customizable image
                            if (resAssembly != null)
                            {
                                // The same file name looked up in the protocol folder, e.g.
                                // "OEMGeneric.WM.roaming.ico".
                                imageStream = resAssembly.GetManifestResourceStream("OEMGeneric." + ImageNames[property.DisplayName]);
                            }
                            // Still not found, use default
                            if (imageStream == null)
                            {
                                // Not found? Then it's not customizable (get from Logic.Resources)
                                imageStream = currentlyExecutingAssembly.GetManifestResourceStream(GENERIC_RESOURCE_ROOT_PATH + ImageNames[property.DisplayName]);
                            }
                        }

                        // Is the image stream valid?
                        if (imageStream != null)
                        {
                            // Decoding here reads the stream forward, which is why the Icon and
                            // .ico branches rewind before reading it again.
                            System.Drawing.Image img = System.Drawing.Image.FromStream(imageStream);

                            // A System.Drawing.Image property receives the decoded object itself,
                            // so it is not disposed in this branch.
                            if( property.PropertyType == typeof(System.Drawing.Image) )
                            {
                                cust_value = img;
                            }
                            else
                            {
                                if (property.PropertyType == typeof(Icon))
                                {
                                    // Rewound because FromStream has advanced the position and the
                                    // Icon constructor reads from the current position.
                                    imageStream.Seek(0, SeekOrigin.Begin);
                                    cust_value = new Icon(imageStream);
                                }
                                // Is the image an .ico file?
                                else if (ImageNames[property.Name].EndsWith(".ico"))
                                {
                                    // Icon files, selected by the ".ico" suffix of the ImageNames
                                    // value, are decoded by WPF's BitmapFrame from the rewound
                                    // stream instead of through a GDI bitmap.
                                    imageStream.Seek(0, SeekOrigin.Begin);

                                    // ico is handled differently
                                    cust_value = BitmapFrame.Create(imageStream);
                                }
                                else
                                {
                                    // Other formats are cast to Bitmap, copied into a GDI bitmap
                                    // handle and turned into a WPF BitmapSource; the finally frees
                                    // the handle even when the conversion throws.
                                    IntPtr hBitmap = ((System.Drawing.Bitmap)img).GetHbitmap();
                                    try
                                    {
                                        cust_value =
                                            Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                                    }
                                    finally
                                    {
                                        DeleteObject(hBitmap);
                                    }
                                }
                                // The GDI+ image is released once a WPF or Icon value has been
                                // built from it.
                                img.Dispose();
                            }

                            // Listeners of image properties are notified here, before the value is
                            // stored, and again after SetValue below.
                            OnPropertyChanged(property.DisplayName);
                        }
                        else // the cust image stream is not valid
                        {
                            // We don't want to show an empty operator logo, show it "undefined" (empty) instead
							if(property.Name.Equals("OperatorLogo"))
							{
                                // With no stream in any layer, OperatorLogo gets emptyLogo.png
                                // from this assembly; any other image stays null and is logged as
                                // missing.
                                Assembly currAssembly = Assembly.GetExecutingAssembly();
                                Stream imgStream = currAssembly.GetManifestResourceStream(GENERIC_RESOURCE_ROOT_PATH + "emptyLogo.png");
                                cust_value = BitmapFrame.Create(imgStream);
							}
                        }

                    }
					else
					{
                        // The element, could be a single value or a block value
                        XElement cust_elem = null;

                        // if an operator xml element exists, pick the parameters from there
                        if (operatorCustRoot != null)
                        {
                            // The element is found by the property name as a direct child of the
                            // root; the first element with that name wins.
                            cust_elem = operatorCustRoot.Element((XName)property.DisplayName);
                        }

                        // The protocol layer is consulted only when the operator layer lacks the
                        // element, and the generic layer only when both lack it.
                        if (cust_elem == null)
                        {
                            // if a protocol xml element exists, pick the parameters from there
                            if (protocolCustRoot != null)
                            {
                                cust_elem = protocolCustRoot.Element((XName)property.DisplayName);
                            }
                            if (cust_elem == null)
                            {
                                // If no element, use generic.
                                cust_elem = genericCustRoot.Element((XName)property.DisplayName);
                            }
                        }

                        // Is the element valid?
                        if (cust_elem != null)
                        {
                            // Int32.Parse throws on non-numeric text, which ends the whole update
                            // and leaves later properties unset. A property type not listed below
                            // leaves the value null, and it is logged as missing.
                            if (property.PropertyType == typeof(int))
                            {
                                cust_value = Int32.Parse(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(bool))
                            {
                                cust_value = Boolean.Parse(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(string))
                            {
                                cust_value = cust_elem.Value;
                            }
                            else if (property.PropertyType == typeof(System.Windows.Media.FontFamily))
                            {
                                // The element text is used as a font family name.
                                cust_value = new System.Windows.Media.FontFamily(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(System.Windows.Media.Brush))
                            {
                                // XElement.Value returns only the element's text content, so XAML
                                // has to be stored as escaped text or CDATA rather than as child
                                // XML; a XAML parse failure yields null here and is logged below.
                                cust_value = (System.Windows.Media.Brush)convertXamlToWPFObject(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(FontWeight))
                            {
                                cust_value = (FontWeight)convertXamlToWPFObject(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(Style))
                            {
                                cust_value = (Style)convertXamlToWPFObject(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(System.Windows.Controls.Grid))
                            {
                                cust_value = (System.Windows.Controls.Grid)convertXamlToWPFObject(cust_elem.Value);
                            }
                            else if (property.PropertyType == typeof(System.Windows.Controls.ControlTemplate))
                            {
                                cust_value = (System.Windows.Controls.ControlTemplate)convertXamlToWPFObject(cust_elem.Value);
                            }
                        }
                    }

                    // OK if value is valid set the customization properties.
                    if (cust_value != null)
                    {
                        // Values are stored on this instance while the property list comes from
                        // cust; the shown caller passes the same object for both.
                        property.SetValue(this, cust_value);
                        OnPropertyChanged(property.DisplayName);
                    }
                    else
                    {
                        // A property without a value keeps what it already held, its default on a
                        // fresh instance.
                        SoldafenDbg.Logg(Severity.ERROR, Block.LOGIC_CUSTOMIZATION, "Customization.UpdateCustomization", "Couldn't find Custimization: " + property.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Scans every Operator/ImsiRef pair and returns the Folder of the first operator whose MCC
        /// plus zero-padded MNC equals the code. For MCC "001", MNC "1" and ThreeDigitMNC "false"
        /// the MNC becomes "01" and the key "00101"; with "true" it becomes "001" and the key
        /// "001001". Each ImsiRef needs all three attributes, since a missing one throws when its
        /// Value is read.
        /// </summary>
        private String GetOperatorFolderName(String mccAndmnc, Assembly res)
        {
            // No resource assembly means no operator folder; an empty string makes the caller skip
            // the operator layer.
            if (res == null)
            {
                return String.Empty;
            }

            // A Resource assembly without the mapping XML also yields no folder.
            Stream operatorMappingXmlStream = res.GetManifestResourceStream(OPERATOR_MAPPPING_XML_NAME);
            if (operatorMappingXmlStream == null)
            {
                return String.Empty;
            }

            XElement operatorMappingRoot = XElement.Load(new StreamReader(operatorMappingXmlStream));
            string imsiMcc, imsiMnc;
            int imsiMncLengthInNetworkFormat;

            foreach (XElement operatorElement in operatorMappingRoot.Elements(OPERATOR_MAPPPING_XML_OPERATOR_TAG))
            {
                foreach (XElement imsiRef in operatorElement.Elements(OPERATOR_MAPPPING_XML_IMSIREF_TAG))
                {
                    imsiMcc = imsiRef.Attribute(OPERATOR_MAPPPING_XML_IMSIREF_MCC_ATTRIBUTE).Value;
                    imsiMnc = imsiRef.Attribute(OPERATOR_MAPPPING_XML_IMSIREF_MNC_ATTRIBUTE).Value;
                    imsiMncLengthInNetworkFormat = Boolean.Parse(imsiRef.Attribute(
                        OPERATOR_MAPPPING_XML_IMSIREF_THREEDIGITS_ATTRIBUTE).Value) ? 3 : 2;
                    // Pads to the network length; an MNC already at or above it is left as is.
                    while (imsiMnc.Length < imsiMncLengthInNetworkFormat)
                    {
                        imsiMnc = "0" + imsiMnc;
                    }
                    if (mccAndmnc.Equals(imsiMcc + imsiMnc))
                    {
                        // A matching operator without a Folder attribute does not end the search;
                        // later entries can still match.
                        if (operatorElement.Attribute(OPERATOR_MAPPPING_XML_OPERATOR_FOLDER_ATTRIBUTE) != null)
                        {
                            return operatorElement.Attribute(
                                OPERATOR_MAPPPING_XML_OPERATOR_FOLDER_ATTRIBUTE).Value;
                        }
                    }
                }
            }
            
            // Reached when nothing matched, so operator-specific values are not used.
            return String.Empty;
        }

		/// <summary>
		/// Removes the default WPF presentation namespace wherever it appears and inserts it once
		/// into the first tag, so XamlReader.Parse can resolve element names whether or not the
		/// snippet declared it.
		/// </summary>
		private object convertXamlToWPFObject(String xaml)
		{
			String namespace_string = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"";
			xaml = xaml.Replace(namespace_string, "");

			// For "<SolidColorBrush Color=\"Red\"/>" the first ">" is the one inside "/>", so it
			// lies after selfCloseIndex and the namespace goes just before "/>".
			int firstCloseIndex = xaml.IndexOf(">");
			int selfCloseIndex = xaml.IndexOf("/>");
			int insertIndex = 0;
			// For "<Style ...>...</Style>" the first ">" ends the opening tag and comes before any
			// "/>", or there is none (-1), so the namespace goes before that ">".
			if( firstCloseIndex < selfCloseIndex && firstCloseIndex > 0 )
			{
				insertIndex = firstCloseIndex;
			}
            else
            {
				insertIndex = (selfCloseIndex > 0) ? selfCloseIndex : firstCloseIndex;
			}

			xaml = xaml.Insert(insertIndex, " " + namespace_string + " ");

			// Any parse failure returns null, which callers treat as a missing value and log.
			try
			{
				return System.Windows.Markup.XamlReader.Parse(xaml);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Raised with the property name each time UpdateCustomization stores a value, and on
		/// request through the two public raise methods.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising when nobody has subscribed; handlers run on the calling
        /// thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

		// Method to be used when you dont need to iterate the list and you want to
		// update a single property inside Customization
		public void RaisePropertyChanged(String propertyName)
		{
			// Raises the notification for one named property, e.g. after a listener attaches later
			// and needs a refresh.
			OnPropertyChanged( propertyName );
		}
		
		// The method will update all the properties inside Customization
		public void RaisePropertyChangedAll()
		{
			// Uses DisplayName, the same name used for XML lookup, and includes read-only
			// properties because nothing filters them out.
			IEnumerable<string> properties = TypeDescriptor.GetProperties(this).Cast<PropertyDescriptor>()
				.Select(property => property.DisplayName);
			
			foreach ( string currentPropertyName in properties )
			{
				OnPropertyChanged( currentPropertyName );
			}
		}
    }
}
