using System;
using System.Linq;

using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Input;
using System.Runtime.InteropServices;

namespace Zaltetec.Monitoring.View.Util
{
    /// <summary>
    /// 模拟真实键盘输入等消息，通过向Win32的输入队列中插入WM_KEYDOWN和WM_KEYUP消息来模拟用户按下和释放按键。
    /// </summary>
    public static class SimulateKeyboard
    {
        /// <summary>
        /// These keys share scan codes with other keys and need the extended flag to be told apart,
        /// e.g. Right Ctrl from Left Ctrl, or the arrow keys from the numeric keypad.
        /// </summary>
        static readonly Key[] ExtendedKeys = new[] { Key.RightAlt, Key.RightCtrl, Key.NumLock, Key.Insert, Key.Delete, Key.Home, Key.End, Key.Prior, Key.Next, Key.Up, Key.Down, Key.Left, Key.Right, Key.Apps, Key.RWin, Key.LWin };

        #region statics
        /// <summary>
        /// 模拟输入按键
        /// </summary>
        public static void Press(Key key)
        {
            SendKeyboardInput(key, true);
        }
        /// <summary>
        /// 释放按键
        /// </summary>
        public static void Release(Key key)
        {
            SendKeyboardInput(key, false);
        }
        public static void Reset()
        {
            // Releases every key WPF reports as down, so no simulated key is left stuck; Key.None
            // has no virtual key and is skipped.
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key != Key.None)
                    if ((Keyboard.GetKeyStates(key) & KeyStates.Down) > 0)
                        Release(key);
            }
        }
        public static void Type(Key key)
        {
            Press(key);
            Release(key);
        }
        public static void Type(string text)
        {
            foreach (char character in text)
            {
                // The low byte is the virtual key and the high byte the shift state; only the
                // Shift bit 0x0100 is honoured here, while the Ctrl and Alt bits are ignored.
                short vkkey = NativeMethods.VkKeyScan(character);
                bool shift = (vkkey & 0x0100) == 0x0100;
                Key key = KeyInterop.KeyFromVirtualKey(vkkey & 0xff);
                if (shift)
                    Type(key, new Key[] { Key.LeftShift });
                else
                    Type(key);
            }
        }
        static void Type(Key key, Key[] modifierKeys)
        {
            foreach (Key modifierKey in modifierKeys)
                Press(modifierKey);
            Type(key);
            // Modifiers are released in reverse order of pressing, so they nest like a real key
            // chord.
            foreach (Key modifierKey in modifierKeys.Reverse())
                Release(modifierKey);
        }
        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        static void SendKeyboardInput(Key key, bool press)
        {
            PermissionSet permissions = new PermissionSet(PermissionState.Unrestricted);
            permissions.Demand();
            NativeMethods.INPUT inputData = new NativeMethods.INPUT();
            inputData.type = NativeMethods.INPUT_KEYBOARD;
            inputData.union.keyboardInput.wVk = (short)KeyInterop.VirtualKeyFromKey(key);
            // Map type 0 converts a virtual key to a scan code; 0 means the key has none.
            inputData.union.keyboardInput.wScan = (short)NativeMethods.MapVirtualKey(inputData.union.keyboardInput.wVk, 0);
            int dwFlags = 0;
            // When a scan code exists, SendInput uses it and ignores wVk; otherwise the key is
            // sent by virtual key.
            if (inputData.union.keyboardInput.wScan > 0)
                dwFlags |= NativeMethods.KEYEVENTF_SCANCODE;
            if (!press)
                dwFlags |= NativeMethods.KEYEVENTF_KEYUP;
            inputData.union.keyboardInput.dwFlags = dwFlags;
            // 多数按键的扩展标志为 0
            // 但以下按键需要设 KEYEVENTF_EXTENDEDKEY
            if (ExtendedKeys.Contains(key))
                inputData.union.keyboardInput.dwFlags |= NativeMethods.KEYEVENTF_EXTENDEDKEY;
            inputData.union.keyboardInput.time = 0;
            inputData.union.keyboardInput.dwExtraInfo = (IntPtr)0;
            // SendInput returns the number of events it inserted, so 0 means the input was
            // blocked.
            if (NativeMethods.SendInput(1, ref inputData, Marshal.SizeOf(inputData)) == 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }
        #endregion
    }
}
