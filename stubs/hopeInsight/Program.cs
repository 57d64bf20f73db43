// Stand-in for the companion analysis program hopeInsight.exe (another program, not served by any
// registry). The client starts it from <program folder>\hopeInsight\hopeInsight.exe with the
// device as comma separated arguments and then sends it a file name by WM_COPYDATA
// (WindowBehaviorHelper.SendMessage). This window only shows both; it analyses nothing.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace hopeInsight
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(string.Join(" ", args)));
        }
    }

    /// <summary>
    /// 显示启动参数和收到的文件名
    /// </summary>
    class MainForm : Form
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        private readonly TextBox text = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

        public MainForm(string arguments)
        {
            Text = "hopeInsight";
            Width = 600;
            Height = 300;
            Controls.Add(text);
            // 参数：机型,协议版本,风场ID,风机ID,风机名称,用户权限
            text.AppendText("启动参数：" + arguments + Environment.NewLine);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                var data = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                // UTF-16文本，dwData为录波文件类型
                string file = Marshal.PtrToStringUni(data.lpData, data.cbData / 2).TrimEnd('\0');
                text.AppendText(string.Format("收到文件：{0}（类型{1}）{2}", file, data.dwData, Environment.NewLine));
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
