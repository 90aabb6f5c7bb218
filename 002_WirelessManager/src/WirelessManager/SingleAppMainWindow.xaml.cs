/*
 * Hosts the WM, SMS, GPS and settings views in one borderless window. It lets the user drag the
 * window by its top strip and closes the window when the manager raises a "CloseMainWindow" core
 * event. When the window gets its handle, and on each state change, it reads the work area of the
 * nearest monitor, converts it to device-independent units and caps MaxWidth and MaxHeight to it.
 * If the manager is a SingleAppManager, it also receives those limits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Logic.Events;
using Logic;

namespace WirelessManager
{
    /// <summary>
    /// Interaction logic for SingleAppMainWindow.xaml
    /// </summary>
    public partial class SingleAppMainWindow : Window
    {
        private SingleAppInterface m_saManager;
        const int MONITOR_DEFAULTTONEAREST = 2;
        #region //Dll imports
        /// <summary>
        /// Managed layout of the Win32 monitor-information block; cbSize must hold its marshaled
        /// size before GetMonitorInfo fills it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice;
        }

         public struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(HandleRef hmonitor, [In(), Out()] MONITORINFOEX monitorInfo);
        #endregion
        public SingleAppMainWindow(SingleAppInterface p_saManager)
        {
            InitializeComponent();
            m_saManager = p_saManager;
            this.DataContext = m_saManager;
            WMWindowControl.Content = new WmMainUserControl(m_saManager.WMManager);
            SMSControl.Content = new SMSUtility.SmsMainUserControl(m_saManager.SMSManager);
            // Without a manager the GPS control creates its own GPSManager when it is loaded.
            GPSControl.Content = new GPSUtility.GpsMainUserControl(null);
            SettingsControl.Content = new WirelessManager.UserControls.SingleAppSettingsControl(m_saManager);
            // Dragging is limited to clicks in the top strip, as OnMouseDown checks.
            this.MouseLeftButtonDown += OnMouseDown;
 
            m_saManager.WMCoreEvent += new WMCoreEventHandler(m_saManager_WMCoreEvent);
            // SourceInitialized is the first point at which the window has an HWND, so the monitor
            // lookup can work.
            this.SourceInitialized += new EventHandler(UpdateMaxHeightAndMaxWidth);
            this.StateChanged += new EventHandler(UpdateMaxHeightAndMaxWidth);
        }
        void  m_saManager_WMCoreEvent(object sender, WMCoreEventArgs e)
        {
            if (e.Message.Equals("CloseMainWindow"))
            {
                this.Close();
            }
                
        }
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // GetPosition returns device-independent units relative to the window, so only clicks
            // within the top 40 units start DragMove.
            if (e.GetPosition(this).Y < 40) { 
                this.DragMove();
            }
                
        }

        private void UpdateMaxHeightAndMaxWidth(object sender, EventArgs e)
        {
           //Read more: http://www.codeproject.com/Articles/23224/WPF-Window-on-Multiple-Screen-Environment#ixzz1vIlhRfZT
            var interop = new System.Windows.Interop.WindowInteropHelper(this);
            // MONITOR_DEFAULTTONEAREST picks the monitor nearest the window even when the window
            // is off-screen, so a monitor handle is returned in that case too.
            IntPtr hMonitor = MonitorFromWindow(interop.Handle, MONITOR_DEFAULTTONEAREST);
 
            MONITORINFOEX monitorInfo = new MONITORINFOEX();
            monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
            GetMonitorInfo(new HandleRef(this, hMonitor), monitorInfo);
 
            System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(interop.Handle);
            // Without a composition target there is no device-to-DIP transform, so the size limits
            // are left unchanged.
            if (source == null ||  source.CompositionTarget == null)
                return;
            System.Windows.Media.Matrix m = source.CompositionTarget.TransformFromDevice;
            
            // rcWork excludes areas such as the taskbar; width and height come from subtracting
            // its edges, still in physical pixels.
            var workAreaPixels = new System.Windows.Point(monitorInfo.rcWork.Right - monitorInfo.rcWork.Left, monitorInfo.rcWork.Bottom - monitorInfo.rcWork.Top);
        
            // For example, at 150% scaling a work area of 1920 by 1040 pixels becomes 1280 by
            // about 693.3 device-independent units.
            Point workAreaSize = m.Transform(workAreaPixels);
 
            // We convert it to Device-independent unit, which is default unit for WPF
 
            // Then we update the MaxWidth and MaxHeight of the window accordingly
            this.MaxWidth = workAreaSize.X;
            this.MaxHeight = workAreaSize.Y;
            // Only the concrete SingleAppManager has SetMaxHeightAndWidth, so other
            // implementations of the interface do not get the limits.
            var singleAppManager = m_saManager as SingleAppManager;
            if (singleAppManager != null)
            {
                singleAppManager.SetMaxHeightAndWidth(workAreaSize.Y, workAreaSize.X);
            }
           
        }
    }
}
