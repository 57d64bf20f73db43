// Stand-in for the third-party WPF.DazzleUI2 library (not served by any registry): only
// WindowBehaviorHelper.SendMessage, which hands a file name to another program's window.
using System;
using System.Runtime.InteropServices;

namespace WPF.DazzleUI2.Util
{
    /// <summary>
    /// 窗口消息帮助类
    /// </summary>
    public static class WindowBehaviorHelper
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// 用WM_COPYDATA把字符串(UTF-16)发给窗口，command放在dwData中
        /// </summary>
        public static void SendMessage(IntPtr hWnd, string message, uint command)
        {
            IntPtr text = Marshal.StringToHGlobalUni(message);
            try
            {
                COPYDATASTRUCT data = new COPYDATASTRUCT();
                data.dwData = (IntPtr)command;
                data.cbData = (message.Length + 1) * 2;
                data.lpData = text;
                SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }
    }
}
