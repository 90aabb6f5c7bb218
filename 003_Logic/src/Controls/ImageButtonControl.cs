/*
 * A WPF Button whose content is a StackPanel holding one Image and one TextBlock. When Toggle is
 * true it shows ImageTrue and TextTrue, otherwise ImageFalse and TextFalse. The constructor
 * installs the panel and seeds local values. The children are built once, either in EndInit after
 * XAML loading or earlier if Toggle changes during loading. After that only a Toggle change
 * rebuilds them, each time discarding the old children and reading every styling property afresh,
 * so changes to other properties appear only at the next rebuild.
 */
namespace Logic.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ImageButtonControl : System.Windows.Controls.Button
    {
        /// <summary>
        /// The button's Content for its whole lifetime; only its children are ever replaced.
        /// </summary>
        private StackPanel panel;
        /// <summary>
        /// Set by the first build, so EndInit does not build a second time when a Toggle callback
        /// during loading has already done so.
        /// </summary>
        private bool initButton;

        public ImageButtonControl():base()
        {
            // Created before SetDefaultProperties because that method writes to the panel.
            panel = new StackPanel();
            SetDefaultProperties();
            this.Content = panel;
        }

        /// <summary>
        /// These are assigned as local values on the dependency properties, so attributes set later
        /// in XAML overwrite them. For example, an ImageWidth of 24 in markup replaces the 16 here.
        /// </summary>
        private void SetDefaultProperties()
        {
            // This orientation is replaced by StackPanelOrientation at the first build; that
            // property's default, Horizontal, matches it.
            panel.Orientation = Orientation.Horizontal;
            panel.HorizontalAlignment = HorizontalAlignment.Left;
            ImageWidth = 16;
            ImageHeight = 16;
            ImageSnapsToDevicePixels = true;
            ImageMargin = new Thickness(10, 0, 0, 0);
            TextMargin = new Thickness(10, 5, 5, 5);
        }

        /// <summary>
        /// Runs after XAML has assigned all attributes, so a build here sees the final ImageWidth,
        /// TextMargin and the other styling values.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            // If markup set Toggle to true, OnToggleChanged has already built the children during
            // loading, using only the properties assigned before Toggle, and this build is
            // skipped.
            if (!initButton)
            {
                UpDateImageAndText();
            }
        }

        #region UpDateStackPanelEtc

        /// <summary>
        /// Rebuilds from scratch with a fresh Image and TextBlock on every call, so nothing from a
        /// previous build carries over.
        /// </summary>
        private void UpDateImageAndText()
        {
            initButton = true;
            // Clearing first keeps exactly two children; without it each Toggle change would
            // append another image and text pair.
            panel.Children.Clear();
            panel.Orientation = StackPanelOrientation;
            Image image = GetImage();
            TextBlock text = GetTextBlock();
            // Only the pair matching the current Toggle value is applied; the other pair stays
            // stored until Toggle flips.
            if (Toggle)
            {
                image.Source = ImageTrue;
                text.Text = TextTrue;
            }
            else
            {
                image.Source = ImageFalse;
                text.Text = TextFalse;
            }
            panel.Children.Add(image);
            panel.Children.Add(text);
        }

        /// <summary>
        /// Copies the four image properties onto a new Image. With the constructor defaults this
        /// gives a 16 by 16 image, snapped to device pixels, with a left margin of 10.
        /// </summary>
        private Image GetImage()
        {
            Image image = new Image();
            image.Width = ImageWidth;
            image.Height = ImageHeight;
            image.SnapsToDevicePixels = ImageSnapsToDevicePixels;
            image.Margin = ImageMargin;
            return image;
        }

        private TextBlock GetTextBlock()
        {
            TextBlock text = new TextBlock();
            text.Margin = TextMargin;
            // TextFontSize defaults to 0, which is treated as unset so the TextBlock keeps its
            // inherited font size; WPF rejects a FontSize of 0.
            if (TextFontSize > 0)
            {
                text.FontSize = TextFontSize;
            }
            // Always assigned as a local value, so the TextBlock does not inherit the button's own
            // font weight.
            text.FontWeight = TextFontWeight;
            return text;
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Registered to bind two-way by default, so a binding on Toggle writes back to its source
        /// unless another mode is given.
        /// </summary>
        public bool Toggle
        {
            get { return (bool)GetValue(ToggleProperty); }
            set { SetValue(ToggleProperty, value); }
        }

        public static readonly DependencyProperty ToggleProperty =
            DependencyProperty.Register("Toggle", typeof(bool), typeof(ImageButtonControl),
            new FrameworkPropertyMetadata() { DefaultValue = false, IsNotDataBindable = false, BindsTwoWayByDefault = true, PropertyChangedCallback = new PropertyChangedCallback(OnToggleChanged) });

        /// <summary>
        /// Runs only when the effective value actually changes, so assigning Toggle its current
        /// value does not rebuild.
        /// </summary>
        private static void OnToggleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ImageButtonControl button = (ImageButtonControl)sender;
            button.UpDateImageAndText();
        }

        public string TextTrue
        {
            get { return (string)GetValue(TextTrueProperty); }
            set { SetValue(TextTrueProperty, value); }
        }

        public static readonly DependencyProperty TextTrueProperty =
            DependencyProperty.Register("TextTrue", typeof(string), typeof(ImageButtonControl),
            new UIPropertyMetadata(""));

        public ImageSource ImageTrue
        {
            get { return (ImageSource)GetValue(ImageTrueProperty); }
            set { SetValue(ImageTrueProperty, value); }
        }

        public static readonly DependencyProperty ImageTrueProperty =
            DependencyProperty.Register("ImageTrue", typeof(ImageSource), typeof(ImageButtonControl),
            new UIPropertyMetadata(null));

        public string TextFalse
        {
            get { return (string)GetValue(TextFalseProperty); }
            set { SetValue(TextFalseProperty, value); }
        }

        public static readonly DependencyProperty TextFalseProperty =
            DependencyProperty.Register("TextFalse", typeof(string), typeof(ImageButtonControl),
            new UIPropertyMetadata(""));

        public ImageSource ImageFalse
        {
            get { return (ImageSource)GetValue(ImageFalseProperty); }
            set { SetValue(ImageFalseProperty, value); }
        }

        public static readonly DependencyProperty ImageFalseProperty =
            DependencyProperty.Register("ImageFalse", typeof(ImageSource), typeof(ImageButtonControl),
            new UIPropertyMetadata(null));

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Registers 0 as the default; the 16 used in practice comes from the constructor, and
        /// ImageHeight works the same way.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(double)));

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(double)));

        public Thickness ImageMargin
        {
            get { return (Thickness)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }

        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(Thickness)));

        public bool ImageSnapsToDevicePixels
        {
            get { return (bool)GetValue(ImageSnapsToDevicePixelsProperty); }
            set { SetValue(ImageSnapsToDevicePixelsProperty, value); }
        }

        public static readonly DependencyProperty ImageSnapsToDevicePixelsProperty =
            DependencyProperty.Register("ImageSnapsToDevicePixels", typeof(bool), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(bool)));

        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        public static readonly DependencyProperty TextMarginProperty =
            DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(Thickness)));

        public Brush TextForeground
        {
            get { return (Brush)GetValue(TextForegroundProperty); }
            set { SetValue(TextForegroundProperty, value); }
        }

        public static readonly DependencyProperty TextForegroundProperty =
            DependencyProperty.Register("TextForeground", typeof(Brush), typeof(ImageButtonControl),
            new UIPropertyMetadata(null));

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }

        public static readonly DependencyProperty TextFontSizeProperty =
            DependencyProperty.Register("TextFontSize", typeof(double), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(double)));

        public FontFamily TextFontFamily
        {
            get { return (FontFamily)GetValue(TextFontFamilyProperty); }
            set { SetValue(TextFontFamilyProperty, value); }
        }

        public static readonly DependencyProperty TextFontFamilyProperty =
            DependencyProperty.Register("TextFontFamily", typeof(FontFamily), typeof(ImageButtonControl),
            new UIPropertyMetadata(null));

        public FontWeight TextFontWeight
        {
            get { return (FontWeight)GetValue(TextFontWeightProperty); }
            set { SetValue(TextFontWeightProperty, value); }
        }

        public static readonly DependencyProperty TextFontWeightProperty =
            DependencyProperty.Register("TextFontWeight", typeof(FontWeight), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(FontWeight)));

        /// <summary>
        /// Applied to the panel on each build; Vertical places the text below the image.
        /// </summary>
        public Orientation StackPanelOrientation
        {
            get { return (Orientation)GetValue(StackPanelOrientationProperty); }
            set { SetValue(StackPanelOrientationProperty, value); }
        }

        public static readonly DependencyProperty StackPanelOrientationProperty =
            DependencyProperty.Register("StackPanelOrientation", typeof(Orientation), typeof(ImageButtonControl),
            new UIPropertyMetadata(default(Orientation)));
        #endregion DependencyProperties
    }
}
