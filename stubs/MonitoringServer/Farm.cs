// Stand-in for the monitoring server's farm: the devices it commands, its accounts and what they
// report. Statuses follow a pseudo-random schedule per device and period, point values are
// functions of time and status, so live data, history, events, wave files, diagnoses and
// statistics are all computed from the same state. Times here are UTC seconds since 1970.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Zaltetec.Monitoring.Server
{
    public class Device
    {
        public short Id;
        public string Name;
        public IPAddress Ip;
        public short Enable = 1;
        /// <summary>型号码：高6位设备种类(1风能双馈)</summary>
        public int Model = (1 << 26) | 1;
        /// <summary>监控协议版本 001.000.000</summary>
        public int Protocol = 1 << 20;
    }

    public class Account
    {
        public string Name;
        public string Password;
        public int Role;
    }

    /// <summary>
    /// 一段非正常运行状态：故障(0)、告警(1)或事件(2)
    /// </summary>
    public class FarmEvent
    {
        public Device Dev;
        public int Period;
        public int Start;
        /// <summary>0为未结束</summary>
        public int End;
        public byte State;
        public byte Kind;
        public ushort Code;
        public sbyte Source;
        /// <summary>录波文件/诊断的识别码</summary>
        public int Id { get { return Period * 16 + Dev.Id; } }
    }

    public class Farm
    {
        #region 状态
        /// <summary>运行状态(ucConvRunState)，CommFail 为通讯故障</summary>
        public const byte Stop = 1, Run = 2, Alarm = 3, Warn = 4, WarnStop = 5, CommFail = 9;
        /// <summary>FanSts 数值</summary>
        public const byte StsFail = 2, StsComOK = 6, StsDisable = 11;
        public const uint NoValue = 0x80000000;
        /// <summary>服务器授权状态：0无授权（从不为4）</summary>
        public const int LicenceStatus = 0;
        public const int PointCount = 8;

        public readonly int Period;
        public readonly int Epoch;
        public string Name = "演示风场";
        public uint AdapterVersion = 1;
        public List<Device> Devices = new List<Device>();
        public List<Account> Accounts = new List<Account>
        {
            new Account { Name = "admin", Password = "admin123", Role = 4 },
            new Account { Name = "operator", Password = "operator123", Role = 2 },
            new Account { Name = "guest", Password = "guest123", Role = 1 },
        };
        /// <summary>已确认的诊断：识别码 → 是否正确、备注</summary>
        public Dictionary<int, KeyValuePair<short, string>> Confirmed = new Dictionary<int, KeyValuePair<short, string>>();

        public Farm(int period, int devices = 4, int days = 7)
        {
            Period = Math.Max(1, period);
            Epoch = (Now - days * 86400) / Period * Period;
            for (short i = 1; i <= devices; i++)
            {
                Devices.Add(new Device { Id = i, Name = i + "#风机", Ip = IPAddress.Parse("192.168.1." + (100 + i)) });
            }
        }

        public static int Now
        {
            get { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }
        }

        /// <summary>本地时间秒数与UTC秒数之差</summary>
        public static int LocalOffset
        {
            get { return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds; }
        }

        public int PeriodOf(int t)
        {
            return (int)Math.Floor((t - (double)Epoch) / Period);
        }

        public Device Find(int id)
        {
            return Devices.FirstOrDefault(d => d.Id == id);
        }

        private static uint Hash(int a, int b, int c)
        {
            unchecked
            {
                uint h = (uint)a * 0x9E3779B1u ^ (uint)b * 0x85EBCA77u ^ (uint)c * 0xC2B2AE3Du;
                h ^= h >> 15; h *= 0x2C1B3C6Du; h ^= h >> 12; h *= 0x297A2D39u; h ^= h >> 15;
                return h;
            }
        }

        public byte StateAt(Device d, int k)
        {
            uint h = Hash(d.Id, k, 1) % 100;
            return h < 82 ? Run : h < 87 ? Warn : h < 89 ? WarnStop : h < 94 ? Stop : h < 98 ? Alarm : CommFail;
        }
        #endregion

        #region 事件
        /// <summary>
        /// 从第k期开始的事件(该期为一段非运行状态的第一期时)
        /// </summary>
        private FarmEvent EventAt(Device d, int k, int nowK)
        {
            byte s = StateAt(d, k);
            if (s == Run || (k > 0 && StateAt(d, k - 1) == s))
            {
                return null;
            }
            int end = k + 1;
            while (end <= nowK && StateAt(d, end) == s)
            {
                end++;
            }
            uint h = Hash(d.Id, k, 2);
            FarmEvent e = new FarmEvent { Dev = d, Period = k, State = s, Start = Epoch + k * Period, End = end > nowK ? 0 : Epoch + end * Period };
            // 故障 1-2网侧 3-4机侧 5-6外围接口；告警 101-102网侧 103机侧 104外围接口；201停机(机侧)；301通讯中断(外围接口)
            switch (s)
            {
                case Alarm: e.Kind = 0; e.Code = (ushort)(1 + h % 6); e.Source = (sbyte)((e.Code + 1) / 2); break;
                case Warn:
                case WarnStop: e.Kind = 1; e.Code = (ushort)(101 + h % 4); e.Source = (sbyte)Math.Max(1, e.Code - 101); break;
                case Stop: e.Kind = 2; e.Code = 201; e.Source = 2; break;
                default: e.Kind = 2; e.Code = 301; e.Source = 3; break;
            }
            return e;
        }

        /// <summary>
        /// 开始时间在[from,to]内的事件，新的在前
        /// </summary>
        public IEnumerable<FarmEvent> Events(int from, int to)
        {
            int nowK = PeriodOf(Now);
            for (int k = Math.Min(nowK, PeriodOf(to)); k >= Math.Max(0, PeriodOf(from)); k--)
            {
                foreach (Device d in Devices)
                {
                    FarmEvent e = EventAt(d, k, nowK);
                    if (e != null && e.Start >= from && e.Start <= to)
                    {
                        yield return e;
                    }
                }
            }
        }

        public FarmEvent EventById(int id)
        {
            Device d = Find(id % 16);
            int k = id / 16;
            return d == null || k > PeriodOf(Now) ? null : EventAt(d, k, PeriodOf(Now));
        }

        /// <summary>
        /// 故障段生成录波文件：网侧故障为电网故障录波(2)，其余为故障录波(1)
        /// </summary>
        public static sbyte WaveType(FarmEvent e)
        {
            return (sbyte)(e.Source == 1 ? 2 : 1);
        }

        /// <summary>
        /// 录波数据：文件头(识别码、故障时间、通道数、采样数)后为各采样点的 int16 通道值
        /// </summary>
        public byte[] WaveData(FarmEvent e)
        {
            const int channels = 3;
            int samples = Samples(e);
            short[] data = new short[channels * samples];
            for (int i = 0; i < samples; i++)
            {
                double amp = i < samples / 2 ? 1.0 : 1.0 + 2.0 * Math.Exp(-(i - samples / 2) / 40.0);
                for (int c = 0; c < channels; c++)
                {
                    data[i * channels + c] = (short)(1000 * amp * Math.Sin(2 * Math.PI * i / 20.0 + c * 2 * Math.PI / 3));
                }
            }
            byte[] buff = new byte[WaveSize(e)];
            BitConverter.GetBytes(e.Id).CopyTo(buff, 0);
            BitConverter.GetBytes(e.Start).CopyTo(buff, 4);
            BitConverter.GetBytes(channels).CopyTo(buff, 8);
            BitConverter.GetBytes(samples).CopyTo(buff, 12);
            Buffer.BlockCopy(data, 0, buff, 16, data.Length * 2);
            return buff;
        }

        private static int Samples(FarmEvent e)
        {
            return 400 + (int)(Hash(e.Dev.Id, e.Period, 3) % 200);
        }

        public static int WaveSize(FarmEvent e)
        {
            return 16 + 3 * 2 * Samples(e);
        }

        /// <summary>
        /// 故障生成故障诊断(1)，告警运行生成故障预测(2)；诊断在事件开始60秒后保存
        /// </summary>
        public static short DiagnosisType(FarmEvent e)
        {
            return (short)(e.State == Alarm ? 1 : e.State == Warn ? 2 : 0);
        }

        public int SaveTime(FarmEvent e)
        {
            return e.Start + 60;
        }
        #endregion

        #region 点值
        /// <summary>
        /// 设备第p点在t时刻的原始值：0风速(0.1m/s) 1有功功率(kW) 2无功功率(kvar) 3发电机转速(rpm)
        /// 4电网电压(V) 5 IGBT温度(0.1℃) 6故障字 7告警字
        /// </summary>
        public uint Value(Device d, int p, int t)
        {
            int k = PeriodOf(t);
            if (k < 0 || t > Now || p < 0 || p >= PointCount)
            {
                return NoValue;
            }
            byte s = StateAt(d, k);
            bool running = s == Run || s == Warn;
            double wind = 7 + 4 * Math.Sin(2 * Math.PI * t / 900 + d.Id) + 1.5 * Math.Sin(2 * Math.PI * t / 97 + 2 * d.Id);
            double power = running ? 2000 * Math.Pow(Math.Max(0, Math.Min(1, (wind - 3) / 9)), 2) : 0;
            double v;
            switch (p)
            {
                case 0: v = wind * 10; break;
                case 1: v = power; break;
                case 2: v = power * 0.1 * Math.Sin(t / 300.0 + d.Id); break;
                case 3: v = running ? 1000 + 60 * wind : 0; break;
                case 4: v = 690 + 6 * Math.Sin(t / 50.0 + d.Id); break;
                case 5: v = (30 + power / 80 + 2 * Math.Sin(t / 200.0 + d.Id)) * 10; break;
                default:
                    int k0 = k;
                    while (k0 > 0 && StateAt(d, k0 - 1) == s) k0--;
                    FarmEvent e = EventAt(d, k0, k);
                    v = e == null ? 0 : p == 6 && e.Kind == 0 ? 1 << (e.Code - 1) : p == 7 && e.Kind == 1 ? 1 << (e.Code - 101) : 0;
                    break;
            }
            return (uint)(int)Math.Round(v);
        }

        /// <summary>
        /// 全场(0)或单台设备的有功功率
        /// </summary>
        public int Power(int convId, int t)
        {
            return Devices.Where(d => convId == 0 || d.Id == convId).Select(d => (int)Value(d, 1, t)).Where(v => v != int.MinValue).Sum();
        }

        /// <summary>
        /// 全场统计：0总有功 1平均风速 2正常 3停机 4故障 5通讯故障 6告警运行 7告警停机 8日发电量(kWh) 9总无功 10设备数 11累计发电量(MWh)
        /// </summary>
        public uint[] FarmParams()
        {
            int now = Now, k = PeriodOf(now);
            uint[] p = new uint[12];
            List<Device> on = Devices.Where(d => d.Enable != 0).ToList();
            foreach (Device d in on)
            {
                switch (StateAt(d, k))
                {
                    case Run: p[2]++; break;
                    case Stop: p[3]++; break;
                    case Alarm: p[4]++; break;
                    case CommFail: p[5]++; break;
                    case Warn: p[6]++; break;
                    case WarnStop: p[7]++; break;
                }
                p[0] += Value(d, 1, now);
                p[1] += Value(d, 0, now);
                p[9] += Value(d, 2, now);
            }
            p[1] = on.Count == 0 ? 0 : p[1] / (uint)on.Count;
            int midnight = (now + LocalOffset) / 86400 * 86400 - LocalOffset;
            for (int t = Math.Max(midnight, Epoch); t <= now; t += 600)
            {
                p[8] += (uint)(Power(0, t) / 6);
            }
            double total = 0;
            for (int t = Epoch; t <= now; t += 3600)
            {
                total += Power(0, t) / 1000.0;
            }
            p[10] = (uint)on.Count;
            p[11] = 50000 + (uint)total;
            return p;
        }

        public static byte CommState(Device d, byte state)
        {
            return d.Enable == 0 ? StsDisable : state == CommFail ? StsFail : StsComOK;
        }
        #endregion
    }
}
