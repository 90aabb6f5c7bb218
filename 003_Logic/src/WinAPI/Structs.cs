using System;
using System.Runtime.InteropServices;

namespace Logic.WinAPI
{
    /// <summary>
    /// Win32 POINT, filled by GetCursorPos.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Win32 RECT, in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Win32 APPBARDATA for SHAppBarMessage. Only rc is read; the other fields keep the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AppBarData
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public Rect rc;
        public IntPtr lParam;
    }
}
