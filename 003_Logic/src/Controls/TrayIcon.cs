/*
 * Shows a status window beside the taskbar while the mouse rests on a tray icon and hides it once
 * the cursor leaves. The first MouseMove over the icon starts a 250 ms timer, and every move
 * records the cursor position. Each tick runs HidePopup on the main dispatcher. HidePopup shows
 * the window on the first tick, and once the cursor is away from the last recorded position it
 * hides the window, stops the timer and resets the flags. One lock guards the window and the flags
 * shared by the mouse handler, the dispatcher work and UpdateWindow.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows;
using Logic.WinAPI;
using System.Windows.Interop;
using System.Windows.Threading;
using WMCore.Connection;
using CaslLogic;
using System.Diagnostics;
using Calvalin.SOLDAFEN.Debug;
using System.Timers;
using Point = Logic.WinAPI.Point;
using Rect = Logic.WinAPI.Rect;

namespace Logic.Controls
{
    public class TrayIcon
    {
        #region nesteddata: enum pos
        private enum pos
        {
            top, bottom, left, right
        }
        #endregion

        #region data: members
        private NotifyIcon m_notifyIcon;
        /// <summary>
        /// Fires every 250 ms from the first MouseMove until HidePopup stops it; Elapsed runs on a
        /// pool thread, which is why each tick is handed to m_mainDispatcher.
        /// </summary>
        private System.Timers.Timer m_hidePopupTimer;
        private Window m_statusWindow;
        private Dispatcher m_mainDispatcher;
        /// <summary>
        /// Cursor position at the latest MouseMove over the icon; HidePopup treats any difference
        /// from it as the cursor having left.
        /// </summary>
        private Point m_lastCursorPosition;
        /// <summary>
        /// True from the first MouseMove until the popup is hidden, so further moves only update
        /// the position and do not restart the timer.
        /// </summary>
        private bool m_isCursorOnTray;
        /// <summary>
        /// Stops HidePopup from repositioning and reshowing the window on every tick while it is
        /// already shown.
        /// </summary>
        private bool m_isStatusWindowVisible;
        #endregion

        #region Public Property

        public event MouseOverTrayIconStatusChangedEvent MouseOverChanged;

        public NotifyIcon NotifyIcon
        {
            get { return m_notifyIcon; }
        }

        #endregion

        /// <summary>
        /// Taken by the mouse handler, HidePopup and UpdateWindow, which all read or replace
        /// m_statusWindow and the two flags.
        /// </summary>
        private Object mLockUpdateWindow = new Object();

        /// <summary>
        /// The constructor hooks only MouseMove and leaves the timer stopped; the window is shown
        /// and hidden once here so it has a handle before it is first positioned.
        /// </summary>
        public TrayIcon(Window statusWindow, Dispatcher mainDispatcher)
        {
            m_mainDispatcher = mainDispatcher;
            m_statusWindow = statusWindow;
            m_lastCursorPosition = new Point();
            m_isCursorOnTray = false;
            m_isStatusWindowVisible = false;

            m_notifyIcon = new NotifyIcon();
            m_notifyIcon.MouseMove += new MouseEventHandler(m_notifyIcon_MouseMove);

            InitStatusWindow(m_statusWindow);

            m_hidePopupTimer = new System.Timers.Timer(250);
            m_hidePopupTimer.Elapsed += new ElapsedEventHandler(m_hidePopupTimer_Elapsed);
        }

        /// <summary>
        /// Puts a new status window in place of the current one (after a resume).
        /// </summary>
        public void UpdateWindow(Window p_window)
        {
            // Holding the lock keeps a tick from showing or hiding the old window while it is
            // being closed and swapped; the new window starts hidden, so the next tick that runs
            // shows and positions it.
            lock (mLockUpdateWindow)
            {
                m_statusWindow.Close();
                m_statusWindow = p_window;
                m_isStatusWindowVisible = false;
                InitStatusWindow(m_statusWindow);
            }
        }

        #region EventHandlers

        private void m_notifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            lock (mLockUpdateWindow)
            {
                try
                {
                    // Each move overwrites the stored position, so while the cursor stays on the
                    // icon it matches what HidePopup reads on the next tick.
                    Calls.GetCursorPosFx(ref m_lastCursorPosition);

                    if (m_isCursorOnTray == false)
                    {
                        m_hidePopupTimer.Start();
                        m_isCursorOnTray = true;
                    }
                }
                catch (Exception ex)
                {
                    SoldafenDbg.LogException(ex, Block.Gui, "TrayIcon.m_notifyIcon_MouseMove", "Exception: ");
                }
            }
        }

        private void m_hidePopupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread until HidePopup has run on the dispatcher at
            // background priority.
            m_mainDispatcher.Invoke(DispatcherPriority.Background,
                new System.Threading.ThreadStart(delegate
                {
                    HidePopup();
                }));
        }

        /// <summary>
        /// The first call after the cursor reaches the icon positions and shows the window and
        /// raises MouseOverChanged(true). Any call that finds the cursor away from the last
        /// MouseMove position hides the window, stops the timer and raises false. Both can happen
        /// in one call if the cursor left before the first tick.
        /// </summary>
        private void HidePopup()
        {
            lock (mLockUpdateWindow)
            {
                try
                {
                    Point currentCursorPos = new Point();

                    Calls.GetCursorPosFx(ref currentCursorPos);

                    if (m_isStatusWindowVisible == false)
                    {
                        setStatusWindowLocation(currentCursorPos);
                        ShowStatusWindow(m_statusWindow);
                        m_isStatusWindowVisible = true;
                        OnMouseOverChanged(true);
                    }

                    if (currentCursorPos.x != m_lastCursorPosition.x || currentCursorPos.y != m_lastCursorPosition.y)
                    {
                        m_isStatusWindowVisible = false;
                        m_isCursorOnTray = false;
                        HideStatusWindow(m_statusWindow);
                        m_hidePopupTimer.Stop();
                        OnMouseOverChanged(false);
                    }
                }
                catch (Exception ex)
                {
                    SoldafenDbg.LogException(ex, Block.Gui, "TrayIcon.HidePopup", "Exception: ");
                }
            }
        }



        #endregion

        #region Helpers

        /// <summary>
        /// Without activation or focus, showing the popup leaves focus in the foreground
        /// application; the single show and hide creates the native handle that
        /// setStatusWindowLocation reads through WindowInteropHelper.
        /// </summary>
        private void InitStatusWindow(Window w)
        {
            w.ShowInTaskbar = false;
            w.ShowActivated = false;
            w.Focusable = false;
            w.Top = 5000; //hack, place it out of screen
            w.Left = 5000; //hack, place it out of screen
            w.Show();
            w.Hide();
        }

        private void ShowStatusWindow(Window w)
        {
            w.WindowState = WindowState.Normal;
            w.Topmost = true;
            w.Show();
            SoldafenDbg.Logg(Severity.Debug, Block.Monitor, "TrayIcon",
                "Show Window, IsVisible = {0}, State = {1}",
                m_statusWindow.IsVisible, m_statusWindow.WindowState);
        }

        private void HideStatusWindow(Window w)
        {
            w.Hide();
            SoldafenDbg.Logg(Severity.Debug, Block.Monitor, "TrayIcon",
                "Hide Window, IsVisible = {0}",
                m_statusWindow.IsVisible);
        }

        /// <summary>
        /// Puts the window next to the tray end of the taskbar in device-independent units, then
        /// moves it one full height up, or down for a top taskbar, if it would cover the cursor.
        /// Without an HwndSource or composition target it returns early and the window keeps its
        /// earlier position, which is off-screen at first.
        /// </summary>
        private void setStatusWindowLocation(Point currentCursorPos)
        {
            Rect taskBarRect = Calls.GetTaskBarPosition();
            pos taskbarPosition = getTaskbarPosition(taskBarRect);

            // get a reference to our status window's HWND, then pass it as a HwndSource to work out the DPI
            WindowInteropHelper wih = new WindowInteropHelper(m_statusWindow);
            HwndSource hwdSource = HwndSource.FromHwnd(wih.Handle);

            if (hwdSource == null)
                return;
            if (hwdSource.CompositionTarget == null)
                return;

            // Get the transformation matrix from the composition target.
            // It maps device pixels to device independent units (1/96 inch).
            System.Windows.Media.Matrix m = hwdSource.CompositionTarget.TransformFromDevice;


            // Transform a point using the Matrix struct
            System.Windows.Point taskbarTopLeft = m.Transform(new System.Windows.Point(taskBarRect.left, taskBarRect.top));
            // At 150% scaling the matrix scales by 96/144, so a bottom taskbar from (0, 1040) to
            // (1920, 1080) pixels becomes (0, 693.3) to (1280, 720).
            System.Windows.Point taskbarBottomRight = m.Transform(new System.Windows.Point(taskBarRect.right, taskBarRect.bottom));
            System.Windows.Point cursorDp = m.Transform(new System.Windows.Point(currentCursorPos.x, currentCursorPos.y));

            double corX = 0;
            double corY = 0;

            // For a bottom taskbar the window's right edge meets the taskbar's right end and its
            // bottom rests on the taskbar's top; with a 300 by 200 window and the numbers above,
            // this gives Left 980 and Top 493.3.
            switch (taskbarPosition)
            {
                case pos.top:
                    corX = taskbarBottomRight.X - m_statusWindow.Width;
                    corY = taskbarBottomRight.Y;
                    break;
                case pos.bottom:
                    corX = taskbarBottomRight.X - m_statusWindow.Width;
                    corY = taskbarTopLeft.Y - m_statusWindow.Height;
                    break;
                case pos.left:
                    corX = taskbarBottomRight.X;
                    corY = taskbarBottomRight.Y - m_statusWindow.Height;
                    break;
                case pos.right:
                    corX = taskbarTopLeft.X - m_statusWindow.Width;
                    corY = taskbarBottomRight.Y - m_statusWindow.Height;
                    break;
                default:
                    break;
            }
            SoldafenDbg.Logg(Severity.Debug, Block.Monitor, "TrayIcon",
                "Update Window position, Left = {0}, Top = {1}",
                corX, corY);

            m_statusWindow.Left = corX;
            m_statusWindow.Top = corY;

            // If the cursor is covered by the status window -> move to the another side
            System.Drawing.Rectangle rectWindow =
                new System.Drawing.Rectangle(
                (int)m_statusWindow.Left,
                (int)m_statusWindow.Top,
                (int)m_statusWindow.Width,
                (int)m_statusWindow.Height);
            System.Drawing.Point pntCursor = new System.Drawing.Point((int)cursorDp.X, (int)cursorDp.Y);
            if (rectWindow.Contains(pntCursor))
            {
                switch (taskbarPosition)
                {
                    case pos.top:
                        m_statusWindow.Top += m_statusWindow.Height;
                        break;
                    case pos.bottom:
                    case pos.left:
                    case pos.right:
                        m_statusWindow.Top -= m_statusWindow.Height;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Takes the first screen whose left or right edge the rectangle shares, then tests in
        /// order: a top other than 0 means bottom, a bottom other than the screen height means top,
        /// a left other than the screen's X means right, and anything else means left. On a 1920 by
        /// 1080 screen, (1858, 0, 1920, 1080) gives right. With no matching screen it returns
        /// bottom.
        /// </summary>
        private pos getTaskbarPosition(Rect rec)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (rectOnScreen(rec, screen))
                {
                    if (rec.top != 0)
                        return pos.bottom;
                    if (rec.bottom != screen.Bounds.Height)
                        return pos.top;
                    if (rec.left != screen.Bounds.X)
                        return pos.right;
                    return pos.left;
                }
            }
            return pos.bottom;
        }

        /// <summary>
        /// True when the rectangle's left matches the screen's left edge or its right matches the
        /// screen's right edge; top and bottom are not compared.
        /// </summary>
        private bool rectOnScreen(Rect rec, Screen screen)
        {
            if (rec.left == screen.Bounds.X || rec.right == screen.Bounds.Right)
                return true;
            return false;
        }
        #endregion

        #region event triggers

        /// <summary>
        /// Called from HidePopup on the dispatcher thread while the lock is held, so subscribers
        /// run there as well; nothing is raised when there are no subscribers.
        /// </summary>
        private void OnMouseOverChanged(bool isMouseOver)
        {
            SoldafenDbg.Logg(Severity.Debug, Block.Monitor, "TrayIcon",
                "OnMouseOverChanged, IsMouseOver = {0}",
                isMouseOver);

            if (MouseOverChanged != null)
                MouseOverChanged(isMouseOver);
        }

        #endregion

    }
}
