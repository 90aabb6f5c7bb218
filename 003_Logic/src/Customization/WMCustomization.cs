/*
 * Holds a single, lazily created set of appearance settings for the main window and tray: brushes,
 * font sizes and weights, styles, images, strings and boolean switches. Instance() builds the
 * object on the first call and at once passes the last stored MCC/MNC value and the object itself
 * to the inherited UpdateCustomization. Assigning WMStatusImageStrip cuts that image into 13 equal
 * frames, and assigning WMTrayImageStrip cuts its image into 9. Each frame becomes a WPF image or
 * a tray Icon kept in a read-only property, some frames are shared by several states, and each
 * store raises OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using Logic.Common;
using System.IO;

using Logic.DataSource;
using Brush = System.Windows.Media.Brush;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
namespace Logic.Customization
{
    public class WMCustomization : Customization
    {
        /// <summary>
        /// The single shared instance, null until the first Instance() call.
        /// </summary>
        private static WMCustomization m_instance;

        private ImageSource imageInit;
        private ImageSource imageModuleNotFound;
        private ImageSource imageModuleNotResponding;
        private ImageSource imageWarning;
        private ImageSource imageWDisabled;
        private ImageSource imageNoRadio;
        private ImageSource imageNoService;
        private ImageSource imageNoProfile;
        private ImageSource imageSimError;
        private ImageSource imageNoSim;
        private ImageSource imageSimBlocked;
        private ImageSource imageSimLock;
        private ImageSource imageSimOk;
        private ImageSource imageDisconnected;
        private ImageSource imageConnected;

        private System.Drawing.Icon iconInit;
        private System.Drawing.Icon iconModuleNotFound;
        private System.Drawing.Icon iconModuleNotResponding;
        private System.Drawing.Icon iconWarning;
        private System.Drawing.Icon iconWDisabled;
        private System.Drawing.Icon iconNoRadio;
        private System.Drawing.Icon iconNoService;
        private System.Drawing.Icon iconNoProfile;
        private System.Drawing.Icon iconSim;
        private System.Drawing.Icon iconSimLock;
        private System.Drawing.Icon iconOk;
        private System.Drawing.Icon iconDisconnected;
        private System.Drawing.Icon iconConnected;

        /// <summary>
        /// Protected, so outside code goes through Instance() while derived classes can still
        /// construct.
        /// </summary>
        protected WMCustomization()
        {
        }

        /// <summary>
        /// Runs only after m_instance is assigned, because m_instance is both the target and the
        /// argument of the call.
        /// </summary>
        private static void initialize()
        {
            m_instance.UpdateCustomization(WMConfigurationXmlDataSource.GetLastMccAndMnc(), m_instance);
        }

        /// <summary>
        /// The first call constructs and initializes the object. Later calls return that same
        /// object and do not read the MCC/MNC again.
        /// </summary>
        public static WMCustomization Instance()
        {
            if (m_instance == null)
            {
                m_instance = new WMCustomization();
                initialize();
            }

            return m_instance;
        }

        /// <summary>
        /// Plain settable images. Unlike the Image* and Icon* getters below, these are not cut from
        /// a strip and setting them raises no change notification.
        /// </summary>
        public ImageSource WMApplicationIcon { get; set; }

        public ImageSource WMMainIcon { get; set; }

        public ImageSource WMMobileBroadbandBlack { get; set; }

        public ImageSource WMMobileBroadbandWhite { get; set; }

        public ImageSource WMSmsLinkIcon { get; set; }
        public ImageSource WMGpsLinkIcon { get; set; }

        public ImageSource WMUploadIcon { get; set; }

        public ImageSource WMDownloadIcon { get; set; }

        public ImageSource WMDurationIcon { get; set; }

        public ImageSource WMRoaming { get; set; }

        public ImageSource WMSearchingService { get; set; }

        /// <summary>
        /// Read-only views of frames cut from WMStatusImageStrip. Each stays null until that setter
        /// reaches the assignment for it.
        /// </summary>
        public ImageSource ImageInit { get { return imageInit; } }
        public ImageSource ImageModuleNotFound { get { return imageModuleNotFound; } }
        public ImageSource ImageModuleNotResponding { get { return imageModuleNotResponding; } }
        public ImageSource ImageWarning { get { return imageWarning; } }
        public ImageSource ImageWDisabled { get { return imageWDisabled; } }
        public ImageSource ImageNoRadio { get { return imageNoRadio; } }
        public ImageSource ImageNoService { get { return imageNoService; } }
        public ImageSource ImageNoProfile { get { return imageNoProfile; } }
        public ImageSource ImageSimError { get { return imageSimError; } }
        public ImageSource ImageNoSim { get { return imageNoSim; } }
        public ImageSource ImageSimBlocked { get { return imageSimBlocked; } }
        public ImageSource ImageSimLock { get { return imageSimLock; } }
        public ImageSource ImageSimOk { get { return imageSimOk; } }
        public ImageSource ImageDisconnected { get { return imageDisconnected; } }
        public ImageSource ImageConnected { get { return imageConnected; } }

        /// <summary>
        /// Read-only tray icons cut from WMTrayImageStrip, null until that setter assigns them.
        /// </summary>
        public System.Drawing.Icon IconInit { get { return iconInit; } }
        public System.Drawing.Icon IconModuleNotFound { get { return iconModuleNotFound; } }
        public System.Drawing.Icon IconModuleNotResponding { get { return iconModuleNotResponding; } }
        public System.Drawing.Icon IconWarning { get { return iconWarning; } }
        public System.Drawing.Icon IconWDisabled { get { return iconWDisabled; } }
        public System.Drawing.Icon IconNoRadio { get { return iconNoRadio; } }
        public System.Drawing.Icon IconNoService { get { return iconNoService; } }
        public System.Drawing.Icon IconNoProfile { get { return iconNoProfile; } }
        public System.Drawing.Icon IconSim { get { return iconSim; } }
        public System.Drawing.Icon IconSimLock { get { return iconSimLock; } }
        public System.Drawing.Icon IconOk { get { return iconOk; } }
        public System.Drawing.Icon IconDisonnected { get { return iconDisconnected; } }
        public System.Drawing.Icon IconConnected { get { return iconConnected; } }

        /// <summary>
        /// Keeps the strip exactly as assigned, and the getter returns it unchanged.
        /// </summary>
        private Image m_wmStatusImageStrip = null;
        public Image WMStatusImageStrip
        {
            get { return m_wmStatusImageStrip; }
            set
            {
                // Stored before slicing, so if slicing fails the new strip stays stored while the
                // image fields keep whatever they held before.
                m_wmStatusImageStrip = value;
                List<ImageSource> imageSources = new List<ImageSource>();
                try
                {
                    // This ImageList only sets how many times the loop runs. The loop copies
                    // pixels from the original bitmap rather than using these 24-bit copies.
                    ImageList tempimagelist = new ImageList();
                    tempimagelist.ColorDepth = ColorDepth.Depth24Bit;
                    tempimagelist.TransparentColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
                    // Frame width is the strip width divided by 13 with integer division, and
                    // frame height is the full strip height. A 416-pixel-wide strip gives 32-pixel
                    // frames.
                    tempimagelist.ImageSize = new System.Drawing.Size(m_wmStatusImageStrip.Width / 13, m_wmStatusImageStrip.Height);
                    tempimagelist.Images.AddStrip(m_wmStatusImageStrip);

                    // If the strip is not a Bitmap, bmp is null and the first Clone throws, which
                    // the catch below wraps.
                    Bitmap bmp = m_wmStatusImageStrip as Bitmap;
                    int imageNum = 0;
                    foreach (Image img in tempimagelist.Images)
                    {
                        // Each frame's rectangle starts at its index times the frame width. With
                        // 32-pixel frames, frame 2 starts at x = 64.
                        Rectangle cloneRect = new Rectangle(imageNum * (m_wmStatusImageStrip.Width / 13), 0, m_wmStatusImageStrip.Width / 13, m_wmStatusImageStrip.Height);
                        imageNum++;
                        // Cloning into 32-bit ARGB keeps the alpha channel of the source pixels.
                        Bitmap cloneBitmap = bmp.Clone(cloneRect, PixelFormat.Format32bppArgb);
                        // Turns the GDI bitmap handle into a WPF BitmapSource. IntPtr.Zero means
                        // no palette, and Int32Rect.Empty takes the whole bitmap.
                        imageSources.Add(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                            cloneBitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()));
                    }
                    // Frame mapping: 0 is init; 1 serves both module-not-found and
                    // module-not-responding; 2 is warning; 3 is no profile; 4 serves both disabled
                    // and no radio; 5 is no service; 6 to 12 are SIM error, no SIM, SIM blocked,
                    // SIM lock, SIM OK, disconnected and connected. With fewer than 13 frames an
                    // index throws part way, and the assignments made before it stay in place.
                    // Each OnPropertyChanged name matches its getter, so listeners can re-read it.
                    imageInit = imageSources[0];
                    OnPropertyChanged("ImageInit");

                    imageModuleNotFound = imageSources[1];
                    OnPropertyChanged("ImageModuleNotFound");

                    imageModuleNotResponding = imageSources[1];
                    OnPropertyChanged("ImageModuleNotResponding");

                    imageWarning = imageSources[2];
                    OnPropertyChanged("ImageWarning");

                    imageWDisabled = imageSources[4];
                    OnPropertyChanged("ImageWDisabled");

                    imageNoRadio = imageSources[4];
                    OnPropertyChanged("ImageNoRadio");

                    imageNoService = imageSources[5];
                    OnPropertyChanged("ImageNoService");

                    imageNoProfile = imageSources[3];
                    OnPropertyChanged("ImageNoProfile");

                    imageSimError = imageSources[6];
                    OnPropertyChanged("ImageSimError");

                    imageNoSim = imageSources[7];
                    OnPropertyChanged("ImageNoSim");

                    imageSimBlocked = imageSources[8];
                    OnPropertyChanged("ImageSimBlocked");

                    imageSimLock = imageSources[9];
                    OnPropertyChanged("ImageSimLock");

                    imageSimOk = imageSources[10];
                    OnPropertyChanged("ImageSimOk");

                    imageDisconnected = imageSources[11];
                    OnPropertyChanged("ImageDisconnected");

                    imageConnected = imageSources[12];
                    OnPropertyChanged("ImageConnected");

                }
                catch (Exception exp)
                {
                    // Any failure, including a null strip, comes out as an ApplicationException
                    // naming the runtime type. The inner exception passed on is the caught
                    // exception's own InnerException.
                    throw new ApplicationException(string.Format("Failed to create MainIcons from resource: {0}",
                                        this.GetType().Name), exp.InnerException);
                }
            }
        }

        private Image m_wmTrayImageStrip = null;
        public Image WMTrayImageStrip
        {
            get { return m_wmTrayImageStrip; }
            set
            {
                // As with the status strip, the new value is kept even if the slicing below fails.
                m_wmTrayImageStrip = value;
                List<Icon> trayIcons = new List<Icon>();
                try
                {
                    ImageList tempimagelist = new ImageList();
                    tempimagelist.ColorDepth = ColorDepth.Depth24Bit;
                    // Unlike the status strip, the frames added here are used directly below, so
                    // this ImageList's color depth and transparent color apply to the resulting
                    // icons.
                    tempimagelist.TransparentColor = System.Drawing.Color.Transparent;
                    // Nine equal frames by integer division: a 144-pixel-wide strip gives 16-pixel
                    // frames.
                    tempimagelist.ImageSize = new System.Drawing.Size(m_wmTrayImageStrip.Width / 9, m_wmTrayImageStrip.Height);

                    tempimagelist.Images.AddStrip(m_wmTrayImageStrip);

                    foreach (Image img in tempimagelist.Images)
                    {
                        // Each frame is cast to Bitmap and turned into an icon handle, which
                        // Icon.FromHandle wraps.
                        trayIcons.Add(System.Drawing.Icon.FromHandle(((Bitmap)img).GetHicon()));
                    }

                    // Frame mapping: 0 is not used; 1 serves module-not-found and
                    // module-not-responding; 2 is warning; 3 serves disabled, no radio, no service
                    // and no profile; 4 serves both init and OK; 5 is SIM; 6 is SIM lock; 7 is
                    // disconnected; 8 is connected. The strip needs at least nine frames, or an
                    // index throws part way through.
                    iconInit = trayIcons[4];
                    OnPropertyChanged("IconInit");

                    iconModuleNotFound = trayIcons[1];
                    OnPropertyChanged("IconModuleNotFound");

                    iconModuleNotResponding = trayIcons[1];
                    OnPropertyChanged("IconModuleNotResponding");

                    iconWarning = trayIcons[2];
                    OnPropertyChanged("IconWarning");

                    iconWDisabled = trayIcons[3];
                    OnPropertyChanged("IconWDisabled");

                    iconNoRadio = trayIcons[3];
                    OnPropertyChanged("IconNoRadio");

                    iconNoService = trayIcons[3];
                    OnPropertyChanged("IconNoService");

                    iconNoProfile = trayIcons[3];
                    OnPropertyChanged("IconNoProfile");

                    iconSim = trayIcons[5];
                    OnPropertyChanged("IconSim");

                    iconSimLock = trayIcons[6];
                    OnPropertyChanged("IconSimLock");

                    iconOk = trayIcons[4];
                    OnPropertyChanged("IconOk");

                    iconDisconnected = trayIcons[7];
                    OnPropertyChanged("IconDisconnected");

                    iconConnected = trayIcons[8];
                    OnPropertyChanged("IconConnected");
                }
                catch (Exception exp)
                {
                    // Failures are rethrown as an ApplicationException with the runtime type name
                    // in the message.
                    throw new ApplicationException(string.Format("Failed to create TrayIcons from resource: {0}",
                                        this.GetType().Name), exp.InnerException);
                }
            }
        }

        /// <summary>
        /// The remaining appearance settings are plain auto-properties, so setting them raises no
        /// change notification.
        /// </summary>
        public Brush WMMainBackgroundColor { get; set; }

        public Brush WMSettingsBackgroundColor { get; set; }

        public Brush WMStatusBarConnectedColor { get; set; }

        public Brush WMStatusBarDisconnectedColor { get; set; }

        public Brush WMStatusBarStrokeColor { get; set; }

        public Brush WMMainPanelStrokeColor { get; set; }

        public int WMMainPanelStrokeThickness { get; set; }



        public Brush WMActiveTabBG { get; set; }
        public Brush WMPassiveTabBG { get; set; }
        public Brush WMMouseOverTabBG { get; set; }

        public Brush WMBorderMainTabBG { get; set; }

        public Brush WMPassiveInnerTabBG { get; set; }

        public Brush WMActiveInnerTabBG { get; set; }

        public Brush WMMouseOverInnerTabBG { get; set; }


        public Brush WMGroupBoxBorderBrush { get; set; }

        public Brush WMButtonTextColor { get; set; }
        public int WMButtonTextFontSize { get; set; }
        public FontWeight WMButtonTextFontWeight { get; set; }
        public Brush WMButtonColor { get; set; }
        public Brush WMButtonPressedColor { get; set; }
        public Brush WMButtonMouseOverColor { get; set; }
        public Brush WMButtonDisabledColor { get; set; }
        public Brush WMButtonStrokeColor { get; set; }
        public Brush WMButtonDisabledStrokeColor { get; set; }
        public Brush WMDisabledTextColor { get; set; }

        public Brush WMTextAppTitleColor { get; set; }
        public int WMTextAppTitleFontSize { get; set; }
        public FontWeight WMTextAppTitleFontWeight { get; set; }

        public Brush WMSupportButtonTextColor { get; set; }
        public int WMSupportButtonTextFontSize { get; set; }
        public FontWeight WMSupportButtonTextFontWeight { get; set; }

        public Brush WMTextInfoColor { get; set; }
        public int WMTextInfoFontSize { get; set; }
        public FontWeight WMTextInfoFontWeight { get; set; }
        
        public Brush WMTextLinksColor { get; set; }
        public int WMTextLinksFontSize { get; set; }
        public FontWeight WMTextLinksFontWeight { get; set; }

        public Brush WMTextConnectionStatisticsColor { get; set; }
        public int WMTextConnectionStatisticsFontSize { get; set; }
        public FontWeight WMTextConnectionStatisticsFontWeight { get; set; }
        public Brush WMTextConnectionStatusColor { get; set; }
        public int WMTextConnectionStatusFontSize { get; set; }
        public FontWeight WMTextConnectionStatusFontWeight { get; set; }
        public Brush WMTextOperatorColor { get; set; }
        public int WMTextOperatorFontSize { get; set; }
        public FontWeight WMTextOperatorFontWeight { get; set; }
        public Brush WMTextServiceTypeColor { get; set; }
        public int WMTextServiceTypeFontSize { get; set; }
        public FontWeight WMTextServiceTypeFontWeight { get; set; }
        public Brush WMTextSettingsHeaderColor { get; set; }
        public int WMTextSettingsHeaderFontSize { get; set; }
        public FontWeight WMTextSettingsHeaderFontWeight { get; set; }
        public Brush WMTextSettingsInfoColor { get; set; }
        public int WMTextSettingsInfoFontSize { get; set; }
        public FontWeight WMTextSettingsInfoFontWeight { get; set; }
        public bool WMLoadDarkIcons {get; set;}
        
        public Brush StatusTextHeaderColor { get; set; }
        public int StatusTextHeaderFontSize { get; set; }
        public FontWeight StatusTextHeaderFontWeight { get; set; }

        public Brush StatusTextStatusColor { get; set; }
        public int StatusTextStatusFontSize { get; set; }
        public FontWeight StatusTextStatusFontWeight { get; set; }

        public Brush StatusTextInfoColor { get; set; }
        public int StatusTextInfoFontSize { get; set; }


        public Brush WMMultipleProfilesInfoColor { get; set; }
        public int WMMultipleProfilesFontSize { get; set; }

        public FontWeight WMMultipleProfilesFontWeight { get; set; }
        

        public Brush WMMainTabColor { get; set; }
        public int WMMainTabFontSize { get; set; }
        public FontWeight WMMainTabFontWeight { get; set; }

        public Brush WMInnerTabColor { get; set; }
        public int WMInnerTabFontSize { get; set; }
        public FontWeight WMInnerTabFontWeight { get; set; }

        /// <summary>
        /// Style objects are held by reference, and nothing in this class applies them.
        /// </summary>
        public Style WMMainTabItemStyle { get; set; }
        public Style WMMainTabControlStyle { get; set; }
        public Style WMInnerTabItemStyle { get; set; }
        public Style WMInnerTabControlStyle { get; set; }

        public Style WMButtonStyle { get; set; }
        public Style WMComboBoxStyle { get; set; }
        public Style WMComboBoxSelectedItemStyle { get; set; }

        public ImageSource OperatorLogo { get; set; }

        public bool IsGPSAviable
        {
            get
            {
                // ApplicationPath is joined to the file name without a separator, so it must
                // already end with one. The file system is checked on every read, so the result
                // can change while the program runs.
                string gpsUtilityFilePath = GlobalProperties.ApplicationPath + "GPSUtility.exe";
                return File.Exists(gpsUtilityFilePath);
            }

        }
        #region Strings
        /// <summary>
        /// Text settings that this class only stores, without assigning or formatting them.
        /// </summary>
        public string WMApplicationTitle { get; set; }
        public string AboutCopyrightText { get; set; }
        public string AboutSupportText { get; set; }
        #endregion

        #region customerFlags

        /// <summary>
        /// Boolean switches that stay false until assigned. This class stores them and never reads
        /// them.
        /// </summary>
        public bool WMFunctionPossibleToChooseRAT { get; set; }

        public bool WMFunctionShowRadioSetting { get; set; }

        public bool WMFunctionShowRadioConnectionSetting { get; set; }

        public bool WMFuntionShowAutoConnectionSetting { get; set; }

        public bool WMDisplayHSPAnot3G { get; set; }

        public bool WMCloseConnectionWhenExitWM { get; set; }

        public bool WMShowFrequencyBandSelection { get; set; }

        public bool ShowOperatorLogoInRoaming { get; set; }

        public bool WMIsAllowedToAutoConnectOnWin7 { get; set; }

        public bool WMIsHpCaslEnabled { get; set; }

        public bool WMDoActivationNotification { get; set; }

        public bool WMDisplay3GWithUMTS { get; set; }
        #endregion
    }
}
