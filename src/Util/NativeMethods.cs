/*
 * P/Invoke declarations for synthesising keyboard input with user32 and for deleting GDI objects
 * with gdi32. INPUT follows the Win32 layout: a type tag followed by a union in which the mouse
 * and keyboard data overlap at offset 0. The cbSize passed to SendInput must be the marshalled
 * size of INPUT.
 */
using System;
using System.Runtime.InteropServices;

namespace Zaltetec.Monitoring.View.Util
{
    /// <summary>
    /// 用到的Win32函数和结构：SimulateKeyboard的键盘输入，图标转换后释放GDI位图
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The type tag that tells SendInput to read the keyboardInput member of the union.
        /// </summary>
        public const int INPUT_KEYBOARD = 1;
        public const int KEYEVENTF_EXTENDEDKEY = 0x0001;
        public const int KEYEVENTF_KEYUP = 0x0002;
        /// <summary>
        /// These are bit flags for KEYBDINPUT.dwFlags and are combined with OR. For example, KEYUP
        /// | SCANCODE = 0x000A releases a key that was identified by its scan code.
        /// </summary>
        public const int KEYEVENTF_SCANCODE = 0x0008;

        [StructLayout(LayoutKind.Sequential)]
        public struct INPUT
        {
            public int type;
            public INPUTUNION union;
        }

        /// <summary>
        /// 鼠标输入是联合体中最大的成员，保证结构大小与Win32的INPUT一致
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct INPUTUNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mouseInput;
            [FieldOffset(0)]
            public KEYBDINPUT keyboardInput;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public int dwFlags;
            public int time;
            /// <summary>
            /// Declaring dwExtraInfo as IntPtr keeps the field pointer-sized, so the struct layout
            /// matches on both 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public short wVk;
            public short wScan;
            public int dwFlags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SendInput(int nInputs, ref INPUT pInputs, int cbSize);

        [DllImport("user32.dll")]
        public static extern int MapVirtualKey(int uCode, int uMapType);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern short VkKeyScan(char ch);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
