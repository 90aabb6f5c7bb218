/*
 * Slices two horizontal image strips into equal-width frames and hands them out as status
 * pictures: WPF ImageSource values for the main window and System.Drawing Icons for the tray. The
 * main strip comes from an embedded resource by default, or from a file set through
 * LoadCustomizedMainIconsFromFolder or LoadMainIconFromFolder. The tray strip is always the
 * embedded one. Callers share one object from GetImageDataHolderInstance, and a property getter
 * runs LoadImages when nothing has loaded yet; LoadImages fetches both strips and passes them to
 * InitIcons. InitIcons fills the fields and sets the shared loaded flag only after both strips
 * convert, so a failed load is tried again on the next property read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calvalin.SOLDAFEN.Debug;
using Logic.Controls;


using Logic.Lang;

namespace Logic.Customization
{
    public class ImageDataHolder
    {
        /// <summary>
        /// Manifest resource names looked up in the executing assembly. MainIcon also acts as a
        /// marker: LoadImages reads from resources only while mainIconsSource equals it.
        /// </summary>
        private const string MainIcon = "Logic.Resources.mainIcons.png";
        private const string TrayIcon = "Logic.Resources.trayIcon.png";

        /// <summary>
        /// Static, so it is shared across instances even though the images are instance fields. It
        /// becomes true only at the end of a successful InitIcons and is never reset, so after that
        /// the fields change only through the two public load methods.
        /// </summary>
        private static bool isImagesLoaded;

        #region MainImages
        /// <summary>
        /// Holds either the MainIcon resource name or a file path. It is set in the constructor and
        /// changed only by LoadCustomizedMainIconsFromFolder when given a non-empty path.
        /// </summary>
        private string mainIconsSource;

        /// <summary>
        /// Filled by InitIcons from the 13-frame main strip; several of these share the same frame,
        /// so they are not all distinct pictures.
        /// </summary>
        private ImageSource imageInit, imageModuleNotFound, imageModuleNotResponding,
            imageWarning, imageWDisabled,
            imageNoRadio, imageNoService, imageNoProfile,
            imageSimError, imageNoSim, imageSimBlocked, imageSimLock, imageSimOk,
            imageDisconnected, imageConnected;
        #endregion

        #region TrayIcons
        /// <summary>
        /// Filled by InitIcons from the 9-frame tray strip, where several states share one icon.
        /// </summary>
        private Icon iconInit, iconModuleNotFound, iconModuleNotResponding,
            iconWarning, iconWDisabled,
            iconNoRadio, iconNoService, iconNoProfile,
            iconSim, iconSimLock, iconOk,
            iconDisconnected, iconConnected;
        #endregion

        #region images

        /// <summary>
        /// Every getter here and in the icons region follows one pattern: if nothing has loaded
        /// yet, load both strips, then return the field. The first read of any property therefore
        /// pays the cost for all of them and may throw ApplicationException from InitIcons.
        /// </summary>
        public ImageSource ImageInit
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageInit; }
        }
        public ImageSource ImageModuleNotFound
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageModuleNotFound; }
        }
        public ImageSource ImageModuleNotResponding
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageModuleNotResponding; }
        }
        public ImageSource ImageWarning
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageWarning; }
        }
        public ImageSource ImageWDisabled
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageWDisabled; }
        }
        public ImageSource ImageNoRadio
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageNoRadio; }
        }
        public ImageSource ImageNoService
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageNoService; }
        }
        public ImageSource ImageNoProfile
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageNoProfile; }
        }
        public ImageSource ImageSimError
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageSimError; }
        }
        public ImageSource ImageNoSim
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageNoSim; }
        }
        public ImageSource ImageSimBlocked
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageSimBlocked; }
        }
        public ImageSource ImageSimLock
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageSimLock; }
        }
        public ImageSource ImageSimOk
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageSimOk; }
        }
        public ImageSource ImageDisonnected
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageDisconnected; }
        }
        public ImageSource ImageConnected
        {
            get { if (!isImagesLoaded) { LoadImages(); } return imageConnected; }
        } 
        
        #endregion

        #region icons

        public Icon IconInit
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconInit; }
        }
        public Icon IconModuleNotFound
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconModuleNotFound; }
        }
        public Icon IconModuleNotResponding
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconModuleNotResponding; }
        }
        public Icon IconWarning
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconWarning; }
        }
        public Icon IconWDisabled
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconWDisabled; }
        }
        public Icon IconNoRadio
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconNoRadio; }
        }
        public Icon IconNoService
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconNoService; }
        }
        public Icon IconNoProfile
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconNoProfile; }
        }
        public Icon IconSim
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconSim; }
        }
        public Icon IconSimLock
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconSimLock; }
        }
        public Icon IconOk
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconOk; }
        }
        public Icon IconDisonnected
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconDisconnected; }
        }
        public Icon IconConnected
        {
            get { if (!isImagesLoaded) { LoadImages(); } return iconConnected; }
        }

        #endregion

        #region constructors
        /// <summary>
        /// Private, so the only instance comes from GetImageDataHolderInstance. It starts pointing
        /// at the embedded main strip, and nothing loads until a property or a load method is used.
        /// </summary>
        private ImageDataHolder()
        {
            mainIconsSource = MainIcon;
        }

        private static ImageDataHolder imageDataHolder = null;
        /// <summary>
        /// Creates the holder on the first call and returns that same object on every later call.
        /// </summary>
        public static ImageDataHolder GetImageDataHolderInstance()
        {
            if (imageDataHolder == null)
            {
                imageDataHolder = new ImageDataHolder();
            }
            return imageDataHolder;
        } 
        #endregion

         #region private methods

        /// <summary>
        /// Loads the main strip from mainIconsSource and the tray strip from the embedded resource, then
        /// rebuilds every image and icon.
        /// </summary>
        private void LoadImages()
        {
            // mainIconsSource may hold a file path after LoadCustomizedMainIconsFromFolder, which is
            // read from disk; a null result makes InitIcons throw.
            Image mImage = mainIconsSource == MainIcon ? GetEmbeddedImage(mainIconsSource) : OpenImageFile(mainIconsSource);
            // The tray strip is always taken from the assembly, whatever source the main strip
            // uses.
            Image tImage = GetEmbeddedImage(TrayIcon);
            InitIcons(mImage, tImage);
        }

        private void InitIcons(Image mainImg, Image trayImg)
        {
            List<Icon> wmTrayIconsList = new List<Icon>();
            List<ImageSource> wmMainIconsList = new List<ImageSource>();
            try
            {
                // get main icons

                ImageList mainIcons = new ImageList();
                mainIcons.ColorDepth = ColorDepth.Depth24Bit;
                // The strip is cut into 13 frames of equal width and full height; for example, a
                // 416 by 32 strip gives 13 frames of 32 by 32.
                mainIcons.ImageSize = new Size(mainImg.Width / 13, mainImg.Height);
                mainIcons.Images.AddStrip(mainImg);
                foreach (Image img in mainIcons.Images)
                {
                    // Each frame goes through a GDI bitmap handle into a WPF BitmapSource;
                    // Int32Rect.Empty keeps the whole frame.
                    wmMainIconsList.Add(Imaging.CreateBitmapSourceFromHBitmap(
                                ((System.Drawing.Bitmap)img).GetHbitmap(),
                                IntPtr.Zero,
                                System.Windows.Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions())
                    );
                }

                // Frame positions in the strip decide which state shows which picture. Frame 1
                // serves both module states, frame 4 serves both WDisabled and NoRadio, and
                // NoProfile takes frame 3 while NoService takes frame 5, so reordering the strip
                // changes these mappings.
                imageInit = wmMainIconsList[0];
                imageModuleNotFound = wmMainIconsList[1];
                imageModuleNotResponding = wmMainIconsList[1];
                imageWarning = wmMainIconsList[2];
                imageWDisabled = wmMainIconsList[4];
                imageNoRadio = wmMainIconsList[4];
                imageNoService = wmMainIconsList[5];
                imageNoProfile = wmMainIconsList[3];
                imageSimError = wmMainIconsList[6];
                imageNoSim = wmMainIconsList[7];
                imageSimBlocked = wmMainIconsList[8];
                imageSimLock = wmMainIconsList[9];
                imageSimOk = wmMainIconsList[10];
                imageDisconnected = wmMainIconsList[11];
                imageConnected = wmMainIconsList[12];

            }
            catch (Exception e)
            {
                // Any failure in this block, including a null mainImg failing on Width, is
                // rethrown as ApplicationException, and the loaded flag stays false.
                throw new ApplicationException(
                        string.Format("Failed to create MainIcons from resource: {0}",
                        MainIcon), e.InnerException);
            }

            // create new tray icon list and add all tray icons from the embedded resource

            try
            {
                ImageList trayIcons = new ImageList();
                trayIcons.ColorDepth = ColorDepth.Depth24Bit;
                // Uses the same slicing as the main strip, but cuts the tray strip into 9 equal
                // frames.
                trayIcons.ImageSize = new Size(trayImg.Width / 9, trayImg.Height);
                trayIcons.Images.AddStrip(trayImg);
                foreach (Image img in trayIcons.Images)
                {
                    // Each frame becomes an Icon built from a GDI icon handle.
                    wmTrayIconsList.Add(Icon.FromHandle(((System.Drawing.Bitmap)img).GetHicon()));
                }

                // Frame 4 serves both Init and Ok, frame 1 serves both module states, and frame 3
                // serves the four WDisabled, NoRadio, NoService and NoProfile states.
                iconInit = wmTrayIconsList[4];
                iconModuleNotFound = wmTrayIconsList[1];
                iconModuleNotResponding = wmTrayIconsList[1];
                iconWarning = wmTrayIconsList[2];
                iconWDisabled = wmTrayIconsList[3];
                iconNoRadio = wmTrayIconsList[3];
                iconNoService = wmTrayIconsList[3];
                iconNoProfile = wmTrayIconsList[3];
                iconSim = wmTrayIconsList[5];
                iconSimLock = wmTrayIconsList[6];
                iconOk = wmTrayIconsList[4];
                iconDisconnected = wmTrayIconsList[7];
                iconConnected = wmTrayIconsList[8];

            }
            catch (Exception e)
            {
                // If this block fails, the main image fields already hold the new frames but the
                // loaded flag stays false, so the next property read runs LoadImages again.
                throw new ApplicationException(
                        string.Format("Failed to create TrayIcons from resource: {0}",
                        TrayIcon), e.InnerException);
            }

            // Reached only when both strips have converted.
            isImagesLoaded = true;
           
        }

        /// <summary>
        /// Reads a named manifest resource into a Bitmap. A missing resource or any exception is
        /// logged under the GUI block and returns null instead of throwing, which leaves the null
        /// to fail later in InitIcons.
        /// </summary>
        private Image GetEmbeddedImage(string name)
        {
            try
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                {
                    if (stream != null)
                    {
                        return new Bitmap(stream);
                    }
                    else
                    {
                        SoldafenDbg.Logg(Severity.ERROR, Block.BLOCK_GUI,
                                        "ImageDataHolder.GetEmbeddedImage",
                                        "Could not load image from resources: {0}", name);
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.LogException(e, Block.BLOCK_GUI,
                                        "ImageDataHolder.GetEmbeddedImage",
                                        "Exception when try to load resource image: {0}", name);
                return null;                
            }
        } 
        #endregion


        /// <summary>
        /// A non-empty path replaces the main strip source for this load and every later one. An
        /// empty string keeps the current source, whether embedded or an earlier file, and still
        /// reloads. A null path throws on Length before anything loads. The reload happens
        /// regardless of the loaded flag.
        /// </summary>
        public void LoadCustomizedMainIconsFromFolder(string mainIconsPath)
        {
            if (mainIconsPath.Length > 0)
            {
                mainIconsSource = mainIconsPath;
            }
            LoadImages();
        }
        /// <summary>
        /// Applies a main strip file once without changing mainIconsSource, so it lasts only until
        /// the next LoadImages call. A missing file shows the localized IconMissing message with
        /// the path and leaves the images as they were. Any exception, including
        /// ApplicationException from InitIcons, is logged and not rethrown.
        /// </summary>
        public void LoadMainIconFromFolder(string file)
        {
            try
            {
                Image mImage = OpenImageFile(file);
                if (mImage != null)
                {
                    Image tImage = GetEmbeddedImage(TrayIcon);
                    InitIcons(mImage, tImage);
                }
                else
                {
                    Logic.Controls.MessageBox.Show(WMMessage.Instance().IconMissing + " " + file, WMMessage.Instance().Error, Logic.Controls.MessageBoxButtons.OK, Logic.Controls.MessageBoxImage.Error, Logic.Controls.MessageBoxIcon.WM);
                }
            }
            catch (Exception e)
            {
                SoldafenDbg.LogException(e, Block.BLOCK_GUI,
                                        "ImageDataHolder.LoadMainIconFromFolder",
                                        "Exception when try to load icons image: {0}", file);
            }

        }
        /// <summary>
        /// Returns null for a path that does not exist and leaves callers to decide how to report
        /// it; Image.FromFile still throws for an existing file it cannot decode.
        /// </summary>
        private Image OpenImageFile(string file)
        {
            if (File.Exists(file))
            {
                return Image.FromFile(file);
            }
            else
            {
                return null;
            }
        }
    }//class

}//namespace
