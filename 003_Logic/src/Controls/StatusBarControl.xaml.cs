/*
 * Draws a five-bar signal meter as a lookless control whose template supplies a StackPanel named
 * PART_Container. OnApplyTemplate fetches that panel, fills it with five bottom-aligned rectangles
 * and draws them once. After that, each dependency property's change callback redraws through
 * SetVisual. IsConnected picks one fill for every bar, and SignalStrength decides how many bars
 * stand at full height while the rest shrink to a 3-unit stub. Before a template is applied there
 * are no bars, so property changes only store their values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Logic.Controls
{
    [TemplatePart(Name = "PART_Container", Type = typeof(StackPanel))]
    public class StatusBarControl : Control
    {

        #region members and dependency properties

        private StackPanel m_container;
        /// <summary>
        /// The five bars, with index 0 the shortest; this stays null until the template is applied,
        /// and SetVisual checks for that before drawing.
        /// </summary>
        private Rectangle[] m_bars;

        /// <summary>
        /// Chooses whether ConnectedFill or DisconnectedFill paints all bars; bindings to it, as to
        /// every property here, are two-way unless the binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty = DependencyProperty
            .Register("IsConnected", typeof(bool), typeof(StatusBarControl),
             new FrameworkPropertyMetadata()
             {
                 DefaultValue = false,
                 IsNotDataBindable = false,
                 BindsTwoWayByDefault = true,
                 PropertyChangedCallback = new PropertyChangedCallback(OnIsConnectedChanged)
             });
        public bool IsConnected
        {
            get { return (bool)GetValue(IsConnectedProperty); }
            set { SetValue(IsConnectedProperty, value); }
        }
        /// <summary>
        /// Runs after each change of IsConnected and redraws the bars with SetVisual; the four
        /// callbacks below follow the same pattern for their properties.
        /// </summary>
        private static void OnIsConnectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (StatusBarControl)sender;
            control.IsConnected = (bool)e.NewValue;
            control.SetVisual();
        }


        /// <summary>
        /// Number of bars drawn at full height: 0 or less leaves all five as stubs and 5 or more
        /// raises all five, while 2 raises only bars 0 and 1.
        /// </summary>
        public static readonly DependencyProperty SignalStrengthProperty = DependencyProperty
            .Register("SignalStrength", typeof(int), typeof(StatusBarControl),
             new FrameworkPropertyMetadata()
             {
                 DefaultValue = 0,
                 IsNotDataBindable = false,
                 BindsTwoWayByDefault = true,
                 PropertyChangedCallback = new PropertyChangedCallback(OnSignalStrengthChanged)
             });
        public int SignalStrength
        {
            get { return (int)GetValue(SignalStrengthProperty); }
            set { SetValue(SignalStrengthProperty, value); }
        }
        private static void OnSignalStrengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (StatusBarControl)sender;
            control.SignalStrength = (int)e.NewValue;
            control.SetVisual();
        }



        /// <summary>
        /// Fill for every bar while IsConnected is true; this, DisconnectedFill and Stroke all
        /// default to blue.
        /// </summary>
        public static readonly DependencyProperty ConnectedFillProperty = DependencyProperty
            .Register("ConnectedFill", typeof(Brush), typeof(StatusBarControl),
             new FrameworkPropertyMetadata()
             {
                 DefaultValue = Brushes.Blue,
                 IsNotDataBindable = false,
                 BindsTwoWayByDefault = true,
                 PropertyChangedCallback = new PropertyChangedCallback(OnConnectedFillChanged)
             });
        public Brush ConnectedFill
        {
            get { return (Brush)GetValue(ConnectedFillProperty); }
            set { SetValue(ConnectedFillProperty, value); }
        }
        private static void OnConnectedFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (StatusBarControl)sender;
            control.ConnectedFill = (Brush)e.NewValue;
            control.SetVisual();
        }


        public static readonly DependencyProperty DisconnectedFillProperty = DependencyProperty
            .Register("DisconnectedFill", typeof(Brush), typeof(StatusBarControl),
             new FrameworkPropertyMetadata()
             {
                 DefaultValue = Brushes.Blue,
                 IsNotDataBindable = false,
                 BindsTwoWayByDefault = true,
                 PropertyChangedCallback = new PropertyChangedCallback(OnDisconnectedFillChanged)
             });
        public Brush DisconnectedFill
        {
            get { return (Brush)GetValue(DisconnectedFillProperty); }
            set { SetValue(DisconnectedFillProperty, value); }
        }
        private static void OnDisconnectedFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (StatusBarControl)sender;
            control.DisconnectedFill = (Brush)e.NewValue;
            control.SetVisual();
        }


        /// <summary>
        /// Outline brush for the bars; InitVisual copies onto each rectangle the value it has when
        /// the template is applied.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty
            .Register("Stroke", typeof(Brush), typeof(StatusBarControl),
             new FrameworkPropertyMetadata()
             {
                 DefaultValue = Brushes.Blue,
                 IsNotDataBindable = false,
                 BindsTwoWayByDefault = true,
                 PropertyChangedCallback = new PropertyChangedCallback(OnStrokeChanged)
             });
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
        private static void OnStrokeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (StatusBarControl)sender;
            control.Stroke = (Brush)e.NewValue;
            control.SetVisual();
        }

        #endregion

        public StatusBarControl()
        {}

        /// <summary>
        /// Sets the default style key to this type, so WPF looks up the style, and with it the
        /// template holding PART_Container, that is keyed by StatusBarControl.
        /// </summary>
        static StatusBarControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StatusBarControl), new FrameworkPropertyMetadata(typeof(StatusBarControl)));
        }

        /// <summary>
        /// InitVisual has to run before SetVisual, because SetVisual does nothing while m_bars is
        /// still null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //ensure visual tree is initialized
            m_container = EnforceInstance<StackPanel>("PART_Container");

            InitVisual();
            SetVisual();
        }

        #region visual

        /// <summary>
        /// Builds five rectangles 10 wide with heights 10, 20, 30, 40 and 50, each with a 2-unit
        /// margin, bottom-aligned in a 60-high panel, and appends them to the panel's children.
        /// </summary>
        private void InitVisual()
        {
            m_bars = new Rectangle[5];
            m_container.Height = 60;
                  
            for (int i = 0; i < 5; i++)
            {
                m_bars[i] = new Rectangle();
                m_bars[i].Width = 10;
                m_bars[i].Height = (i + 1) * 10;
                m_bars[i].Margin = new Thickness(2);
                m_bars[i].StrokeThickness = 1.5;
                m_bars[i].Stroke = Stroke;
                m_bars[i].VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                m_container.Children.Add(m_bars[i]);
            }
        }

        /// <summary>
        /// Repaints in three passes: one fill for all bars from IsConnected, then every height
        /// reset to 3, then bar i restored to (i + 1) * 10 when SignalStrength exceeds i. With
        /// SignalStrength 3, bars 0 to 2 become 10, 20 and 30 high and bars 3 and 4 stay at 3.
        /// </summary>
        public void SetVisual()
        {
            if (m_bars != null)
            {
                if (IsConnected)
                {
                    foreach (Rectangle bar in m_bars)
                    {
                        bar.Fill = ConnectedFill;
                    }
                }
                else
                {
                    foreach (Rectangle bar in m_bars)
                    {
                        bar.Fill = DisconnectedFill;
                    }
                }

                // Resetting every height first lets a lower SignalStrength shrink bars that an
                // earlier call raised.
                foreach (Rectangle bar in m_bars)
                {
                    bar.Height = 3;
                }
                for (int i = 0; i < 5; i++)
                {
                    if (SignalStrength > i)
                    {
                        m_bars[i].Height = ((i + 1) * 10);
                    }
                }
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Returns the named template part when it exists and is a T; otherwise it returns a new T
        /// that belongs to no visual tree, so callers never get null.
        /// </summary>
        private T EnforceInstance<T>(string partName)
            where T : FrameworkElement, new()
        {
            T element;

            if ((element = GetTemplateChild(partName) as T) == null)
            {
                element = new T();
            }

            return element;
        }

        #endregion
    }
}
