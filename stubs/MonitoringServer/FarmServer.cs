// Stand-in for the monitoring server's network side: listens on loopback (60502 live, 60503
// history), reads the frames of lib/Zaltetec.Monitoring.Client/Wire.cs and answers each request
// from the Farm's state under the request's identify code. Requests are parsed and replies written
// here, independently of the client library's message classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Zaltetec.Monitoring.Client;

namespace Zaltetec.Monitoring.Server
{
    public class FarmServer
    {
        #region 连接
        private class Conn
        {
            public TcpClient Client;
            public Account Account;
            public bool WfReport;

            public void Send(MessageType type, uint code, byte[] payload)
            {
                byte[] frame = Wire.Frame((ushort)type, code, payload);
                NetworkStream s = Client.GetStream();
                lock (s)
                {
                    s.Write(frame, 0, frame.Length);
                }
            }

            public void Notice(uint code, MessageType about, int type, int reason, int value = 0)
            {
                Send(MessageType.HWNTP_NEW_NOTICE, code, Wire.Build(w => { w.Write(type); w.Write(reason); w.Write((ushort)about); w.Write(value); }));
            }
        }

        private readonly Farm farm;
        private readonly string cfgDir;
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly List<Conn> conns = new List<Conn>();
        private Timer reportTimer;

        public FarmServer(Farm farm, string cfgDir)
        {
            this.farm = farm;
            this.cfgDir = cfgDir;
        }

        /// <summary>
        /// 开始监听；有端口被占用时不监听任何端口并抛出 SocketException
        /// </summary>
        public void Start(IPAddress ip, params int[] ports)
        {
            try
            {
                foreach (int port in ports)
                {
                    TcpListener l = new TcpListener(ip, port);
                    l.Start();
                    listeners.Add(l);
                }
            }
            catch (SocketException)
            {
                Stop();
                throw;
            }
            listeners.ForEach(l => new Thread(() => Accept(l)) { IsBackground = true }.Start());
            reportTimer = new Timer(o => PushReports(), null, 2000, 2000);
        }

        public void Stop()
        {
            if (reportTimer != null) reportTimer.Dispose();
            listeners.ForEach(l => l.Stop());
            listeners.Clear();
            lock (conns)
            {
                conns.ForEach(c => c.Client.Close());
            }
        }

        private void Accept(TcpListener l)
        {
            try
            {
                while (true)
                {
                    Conn c = new Conn { Client = l.AcceptTcpClient() };
                    lock (conns) conns.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Serve(Conn c)
        {
            try
            {
                ushort type;
                uint code;
                byte[] payload;
                while (Wire.ReadFrame(c.Client.GetStream(), out type, out code, out payload))
                {
                    using (BinaryReader r = new BinaryReader(new MemoryStream(payload)))
                    {
                        try
                        {
                            lock (farm) Handle(c, (MessageType)type, code, r);
                        }
                        catch (Exception ex) when (!(ex is IOException))
                        {
                            Console.WriteLine("报文{0}处理失败: {1}", type, ex.Message);
                            c.Notice(code, (MessageType)type, 1, 50);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (conns) conns.Remove(c);
            c.Client.Close();
        }

        private void PushReports()
        {
            List<Conn> to;
            lock (conns) to = conns.Where(c => c.WfReport).ToList();
            if (to.Count == 0) return;
            byte[] data;
            lock (farm) data = ViewParams();
            foreach (Conn c in to)
            {
                try { c.Send(MessageType.HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE, 0, data); } catch (Exception) { }
            }
        }
        #endregion

        #region 报文处理
        private void Handle(Conn c, MessageType type, uint code, BinaryReader r)
        {
            int off = Farm.LocalOffset;
            switch (type)
            {
                case MessageType.HWNTP_LOGIN_USER_INFO:
                    {
                        r.ReadInt32(); Wire.ReadList(r, r.ReadInt32); r.ReadByte();
                        string name = Wire.ReadString(r);
                        Wire.ReadString(r);
                        string pwd = Encoding.UTF8.GetString(Wire.ReadBytes(r));
                        Account a = farm.Accounts.Find(x => x.Name == name);
                        // 54 手机号码无效；52 验证失败
                        if (a == null || a.Password != pwd)
                        {
                            c.Notice(code, type, 1, a == null ? 54 : 52);
                            return;
                        }
                        c.Account = a;
                        Console.WriteLine("{0} 登录", a.Name);
                        c.Notice(code, type, 0, 0, a.Role);
                        return;
                    }
                case MessageType.CHANNEL_LOGIN:
                    {
                        string pwd = Wire.ReadString(r);
                        c.Account = farm.Accounts.Find(x => x.Password == pwd);
                        if (c.Account == null)
                        {
                            c.Notice(code, type, 1, 52);
                            return;
                        }
                        c.Send(MessageType.HWNTP_SERVER_FEEDBACK_COPYRIGHT_STATUS, 0, Copyright());
                        c.Notice(code, type, 0, 0, c.Account.Role);
                        return;
                    }
                case MessageType.HWNTP_REGISTER_USER_INFO:
                    {
                        string phone = Wire.ReadString(r);
                        r.ReadInt16(); Wire.ReadString(r);
                        byte[] pwd = Wire.ReadBytes(r);
                        r.ReadInt32();
                        List<int> roles = Wire.ReadList(r, r.ReadInt32);
                        if (string.IsNullOrEmpty(phone) || farm.Accounts.Any(x => x.Name == phone))
                        {
                            c.Notice(code, type, 1, string.IsNullOrEmpty(phone) ? 54 : 53);
                            return;
                        }
                        farm.Accounts.Add(new Account { Name = phone, Password = Encoding.UTF8.GetString(pwd), Role = roles.Count > 0 ? roles[0] : 1 });
                        c.Notice(code, type, 0, 101);
                        return;
                    }
                case MessageType.HWNTP_NEW_NOTICE_ACK:
                    return;
            }
            if (c.Account == null)
            {
                // 52 快速验证码失效：未登录的连接
                c.Notice(code, type, 1, 52);
                return;
            }
            switch (type)
            {
                case MessageType.HWNTP_HEARTBEAT:
                case MessageType.ENABLE_INV_REPORT:
                    c.Notice(code, type, 0, 0);
                    break;
                case MessageType.HWNTP_CFG_GET_SERVERSOFTWAREVER:
                    c.Send(type, code, Wire.Build(w => Wire.WriteString(w, typeof(FarmServer).Assembly.GetName().Version.ToString())));
                    break;
                case MessageType.ENABLE_WFDATA_REPORT:
                    c.WfReport = true;
                    c.Notice(code, type, 0, 0);
                    break;
                case MessageType.HWNTP_LOGOUT_INFO:
                    Console.WriteLine("{0} 注销", c.Account.Name);
                    c.Account = null;
                    c.Notice(code, type, 0, 0);
                    break;
                case MessageType.HWNTP_SET_USER_INFO:
                    {
                        string name = Wire.ReadString(r);
                        string pwd = Encoding.UTF8.GetString(Wire.ReadBytes(r));
                        Account a = farm.Accounts.Find(x => x.Name == name);
                        if (a == null)
                        {
                            c.Notice(code, type, 1, 54);
                        }
                        else if (pwd.Length == 0 || (a != c.Account && c.Account.Role < 3))
                        {
                            c.Notice(code, type, 1, 55);
                        }
                        else
                        {
                            a.Password = pwd;
                            c.Notice(code, type, 0, 0);
                        }
                        break;
                    }
                case MessageType.HWNTP_GET_LICENSE_INFO:
                    c.Send(MessageType.HWNTP_SERVER_FEEDBACK_COPYRIGHT_STATUS, code, Copyright());
                    break;
                case MessageType.HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE:
                    c.Send(type, code, ViewParams());
                    break;
                case MessageType.HWNTP_GET_EVENLOG:
                    {
                        r.ReadInt64();
                        int from = r.ReadInt32() - off, to = r.ReadInt32() - off;
                        sbyte kind = r.ReadSByte();
                        short conv = r.ReadInt16();
                        r.ReadInt16();
                        int limit = r.ReadInt16();
                        List<FarmEvent> evs = Query(from, to, conv, e => kind < 0 || e.Kind == kind, limit);
                        c.Send(type, code, Wire.Build(w =>
                        {
                            w.Write(evs.Count > limit ? 3 : 0);
                            Wire.WriteList(w, evs.Take(limit).ToList(), e =>
                            {
                                w.Write(e.Dev.Id); w.Write(e.Code); w.Write((byte)0); w.Write(e.Start + off); w.Write(e.End == 0 ? 0 : e.End + off);
                                w.Write((short)1); w.Write(e.Kind); w.Write((byte)(e.End == 0 ? 1 : 2)); w.Write(e.Source);
                            });
                        }));
                        break;
                    }
                case MessageType.EVENT_RECORD_DATA:
                    {
                        int from = r.ReadInt32() - off, to = r.ReadInt32() - off;
                        sbyte kind = r.ReadSByte();
                        short conv = r.ReadInt16();
                        List<FarmEvent> evs = Query(from, to, conv, e => kind < 0 || e.Kind == kind, 5000);
                        c.Send(type, code, Wire.Build(w =>
                        {
                            w.Write((short)0);
                            Wire.WriteList(w, evs.Take(5000).ToList(), e =>
                            {
                                w.Write((byte)e.Dev.Id); w.Write(e.Code); w.Write(true); w.Write(e.Start + off); w.Write(e.End == 0 ? 0 : e.End + off);
                                w.Write((byte)(e.Kind | (e.End == 0 ? 1 : 2) << 3 | e.Source << 5));
                            });
                        }));
                        break;
                    }
                case MessageType.HWNTP_GET_FAULTOSC_LIST:
                    {
                        r.ReadInt64();
                        int from = r.ReadInt32() - off, to = r.ReadInt32() - off;
                        sbyte ftype = r.ReadSByte();
                        short conv = r.ReadInt16();
                        short wfid = r.ReadInt16();
                        int limit = r.ReadInt32();
                        List<FarmEvent> evs = Query(from, to, conv, e => e.Kind == 0 && (ftype < 0 || Farm.WaveType(e) == ftype), limit);
                        c.Send(type, code, Wire.Build(w =>
                        {
                            w.Write(evs.Count > limit ? 3 : 0);
                            w.Write(wfid);
                            Wire.WriteList(w, evs.Take(limit).ToList(), e =>
                            {
                                w.Write(e.Dev.Id); w.Write(Farm.WaveSize(e)); w.Write(e.Id); w.Write(e.Start + off); w.Write(Farm.WaveType(e)); w.Write(e.Source);
                            });
                        }));
                        break;
                    }
                case MessageType.HWNTP_GET_FAULTOSC_DATA:
                    {
                        short wfid = r.ReadInt16();
                        FarmEvent e = farm.EventById(r.ReadInt32());
                        if (e == null || e.Kind != 0)
                        {
                            c.Notice(code, type, 1, 400);
                            break;
                        }
                        c.Send(type, code, Wire.Build(w => { w.Write(0); w.Write(wfid); Wire.WriteBytes(w, farm.WaveData(e)); }));
                        break;
                    }
                case MessageType.HWNTP_GET_DIAGNOSIS_LIST:
                    {
                        int from = r.ReadInt32() - off, to = r.ReadInt32() - off;
                        short dtype = r.ReadInt16();
                        short conv = r.ReadInt16();
                        List<FarmEvent> evs = Query(from, to, conv, e => Diagnosed(e) && (dtype < 0 || Farm.DiagnosisType(e) == dtype), 5000);
                        c.Send(type, code, Wire.Build(w => { w.Write(0); Wire.WriteList(w, evs.Take(5000).ToList(), e => WriteDiagnosis(w, e, off)); }));
                        break;
                    }
                case MessageType.HWNTP_GET_DIAGNOSIS_DATA:
                    {
                        r.ReadInt16();
                        short conv = r.ReadInt16();
                        short qtype = r.ReadInt16();
                        r.ReadInt16();
                        int qcode = r.ReadInt32();
                        // 0 该设备最近一条，1 按识别码，2 按故障时间
                        FarmEvent e = qtype == 1 ? farm.EventById(qcode)
                            : Query(qtype == 2 ? qcode - off : farm.Epoch, qtype == 2 ? qcode - off : Farm.Now, conv, Diagnosed, 1).FirstOrDefault();
                        if (e == null || !Diagnosed(e))
                        {
                            c.Notice(code, type, 1, 2002);
                            break;
                        }
                        c.Send(type, code, Wire.Build(w => { w.Write(0); WriteDiagnosis(w, e, off); }));
                        break;
                    }
                case MessageType.HWNTP_SET_DIAGNOSIS_USER_CONFIRM:
                    {
                        r.ReadInt16();
                        short right = r.ReadInt16();
                        int id = r.ReadInt32();
                        string comment = Encoding.UTF8.GetString(Wire.ReadBytes(r));
                        FarmEvent e = farm.EventById(id);
                        if (e == null || !Diagnosed(e))
                        {
                            c.Notice(code, type, 1, 2002);
                            break;
                        }
                        farm.Confirmed[id] = new KeyValuePair<short, string>(right, comment);
                        c.Notice(code, type, 0, 0);
                        break;
                    }
                case MessageType.HWNTP_GET_FAULT_STAT:
                    {
                        r.ReadInt16();
                        int year = r.ReadInt32();
                        FaultRecordType qtype = (FaultRecordType)r.ReadInt16();
                        int idx = r.ReadInt32();
                        DateTime start = qtype == FaultRecordType.HalfMonth ? new DateTime(year, 1 + idx / 2, idx % 2 == 0 ? 1 : 16)
                            : new DateTime(year, 1 + idx * (qtype == FaultRecordType.HalfYear ? 6 : qtype == FaultRecordType.Quarter ? 3 : 1), 1);
                        DateTime end = qtype == FaultRecordType.Year ? start.AddYears(1) : qtype == FaultRecordType.HalfYear ? start.AddMonths(6)
                            : qtype == FaultRecordType.Quarter ? start.AddMonths(3) : qtype == FaultRecordType.Month || idx % 2 == 1 ? new DateTime(year, start.Month, 1).AddMonths(1) : start.AddDays(15);
                        int from = (int)(start - new DateTime(1970, 1, 1)).TotalSeconds - off, to = (int)(end - new DateTime(1970, 1, 1)).TotalSeconds - off - 1;
                        var rows = farm.Events(from, to).Where(e => e.Kind == 0).GroupBy(e => new { e.Code, e.Dev.Id, e.Source }).ToList();
                        c.Send(type, code, Wire.Build(w =>
                        {
                            w.Write(0);
                            Wire.WriteList(w, rows, g => { w.Write((int)g.Key.Code); w.Write(g.Key.Id); w.Write(g.Key.Source); w.Write(g.Count()); });
                        }));
                        break;
                    }
                case MessageType.HISTORYSERVER_GET_HIST_TENDENCY_CHART:
                    {
                        r.ReadInt64(); r.ReadInt16();
                        short freq = r.ReadInt16();
                        int start = r.ReadInt32(), end = r.ReadInt32();
                        r.ReadInt16();
                        short limit = r.ReadInt16();
                        var chans = Wire.ReadList(r, () => new { No = r.ReadInt16(), Dev = farm.Find(r.ReadInt16()), Param = r.ReadInt16() });
                        int step = new[] { 10, 600, 3600, 7200, 21600, 86400 }[freq >= 0 && freq <= 5 ? freq : 1];
                        int n = Math.Max(0, Math.Min(limit > 0 ? limit : 5000, (end - start) / step + 1));
                        var data = new List<uint[]> { Enumerable.Range(0, n).Select(i => (uint)(start + i * step)).ToArray() };
                        data.AddRange(chans.Select(ch => Enumerable.Range(0, n).Select(i => ch.Dev == null ? Farm.NoValue : farm.Value(ch.Dev, ch.Param, start + i * step - off)).ToArray()));
                        c.Send(type, code, Wire.Build(w =>
                        {
                            w.Write(freq); w.Write(start); w.Write(end); w.Write((short)data.Count); w.Write((short)n);
                            Wire.WriteList(w, data, a => Wire.WriteList(w, a, w.Write));
                        }));
                        break;
                    }
                case MessageType.HIST_DATA_DAY:
                case MessageType.HIST_DATA_MONTH:
                case MessageType.HIST_DATA_YEAR:
                    {
                        int min = r.ReadInt32(), max = r.ReadInt32();
                        r.ReadByte();
                        var points = Wire.ReadList(r, () => new { Inv = r.ReadByte(), Param = r.ReadByte() });
                        // 日：10分钟×144，月：6小时×124，年：2天×183
                        int step = type == MessageType.HIST_DATA_DAY ? 600 : type == MessageType.HIST_DATA_MONTH ? 21600 : 172800;
                        int n = Math.Max(0, Math.Min(type == MessageType.HIST_DATA_DAY ? 144 : type == MessageType.HIST_DATA_MONTH ? 124 : 183, (max - min) / step + 1));
                        c.Send(type, code, Wire.Build(w =>
                        {
                            w.Write(min); w.Write(max); w.Write(points.Count); w.Write(n);
                            Wire.WriteList(w, points, p =>
                            {
                                Device d = farm.Find(p.Inv);
                                w.Write(p.Inv); w.Write(p.Param);
                                Wire.WriteList(w, Enumerable.Range(0, n).Select(i => d == null ? Farm.NoValue : farm.Value(d, p.Param - 1, min + i * step)).ToList(), v => w.Write(v));
                            });
                        }));
                        break;
                    }
                case MessageType.HWNTP_GET_ACTIVEPOWER_CURVE:
                    {
                        r.ReadInt16();
                        short conv = r.ReadInt16();
                        int now = Farm.Now, midnight = (now + off) / 86400 * 86400 - off;
                        if (conv != 0 && farm.Find(conv) == null)
                        {
                            c.Notice(code, type, 1, 50);
                            break;
                        }
                        List<int> curve = Enumerable.Range(0, (now - midnight) / 600 + 1).Select(i => farm.Power(conv, midnight + i * 600)).ToList();
                        c.Send(type, code, Wire.Build(w => Wire.WriteList(w, curve, w.Write)));
                        break;
                    }
                case MessageType.HWNTP_GET_WFADAPTER:
                case MessageType.GET_ADAPTER_CFG:
                    c.Send(type, code, Wire.Build(w =>
                    {
                        Wire.WriteString(w, farm.Name);
                        Wire.WriteList(w, farm.Devices, d => { w.Write(d.Id); w.Write(d.Enable); Wire.WriteString(w, d.Name); w.Write(d.Ip.GetAddressBytes()); });
                    }));
                    break;
                case MessageType.HWNTP_SET_WFADAPTER:
                case MessageType.SET_ADAPTER_CFG:
                    {
                        string name = null;
                        if (type == MessageType.SET_ADAPTER_CFG)
                        {
                            r.ReadUInt32(); r.ReadInt16(); r.ReadInt16();
                            name = Wire.ReadString(r);
                        }
                        else
                        {
                            r.ReadInt64(); r.ReadInt16(); r.ReadInt16(); r.ReadInt16();
                        }
                        List<Device> list = Wire.ReadList(r, () =>
                        {
                            Device d = new Device { Id = r.ReadInt16(), Enable = r.ReadInt16(), Name = Wire.ReadString(r) };
                            d.Ip = type == MessageType.SET_ADAPTER_CFG ? new IPAddress(r.ReadBytes(4)) : IPAddress.Parse(IntToIp(r.ReadUInt32()));
                            return d;
                        });
                        // 74 插入数据库失败：设备号、名称或IP非法或重复
                        if (list.Count == 0 || list.Any(d => d.Id <= 0 || d.Id > 15 || string.IsNullOrEmpty(d.Name))
                            || list.Select(d => d.Id).Distinct().Count() < list.Count || list.Select(d => d.Ip.ToString()).Distinct().Count() < list.Count)
                        {
                            c.Notice(code, type, 1, 74);
                            break;
                        }
                        foreach (Device d in list)
                        {
                            Device old = farm.Find(d.Id);
                            if (old != null)
                            {
                                d.Model = old.Model;
                                d.Protocol = old.Protocol;
                            }
                        }
                        farm.Devices = list;
                        if (!string.IsNullOrEmpty(name)) farm.Name = name;
                        farm.AdapterVersion++;
                        c.Send(type, code, BitConverter.GetBytes((int)farm.AdapterVersion));
                        break;
                    }
                case MessageType.HWNTP_CFG_GET_WFCFGFILE:
                case MessageType.SERVER_FILE_CONF:
                case MessageType.SERVER_CFG_VERSION:
                    {
                        if (type == MessageType.HWNTP_CFG_GET_WFCFGFILE)
                        {
                            r.ReadInt16();
                        }
                        int ftype = type == MessageType.HWNTP_CFG_GET_WFCFGFILE ? r.ReadByte() : r.ReadInt32();
                        uint version;
                        byte[] file = ConfigFile(ftype, out version);
                        if (file == null)
                        {
                            // 76 打开服务器中的配置文件失败
                            c.Notice(code, type, 1, 76);
                        }
                        else
                        {
                            c.Send(type, code, type == MessageType.SERVER_CFG_VERSION ? BitConverter.GetBytes(version) : Wire.Build(w => Wire.WriteBytes(w, file)));
                        }
                        break;
                    }
                default:
                    c.Notice(code, type, 1, 50);
                    break;
            }
        }

        private static string IntToIp(uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", ip >> 24, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF);
        }

        private List<FarmEvent> Query(int from, int to, short conv, Func<FarmEvent, bool> match, int limit)
        {
            return farm.Events(from, to).Where(e => (conv < 0 || e.Dev.Id == conv) && match(e)).Take((limit > 0 ? limit : 5000) + 1).ToList();
        }

        private bool Diagnosed(FarmEvent e)
        {
            return Farm.DiagnosisType(e) != 0 && farm.SaveTime(e) <= Farm.Now;
        }

        private void WriteDiagnosis(BinaryWriter w, FarmEvent e, int off)
        {
            int at = e.Start;
            short result = (short)(e.Kind == 0 ? 100 + e.Code : 200 + e.Code - 100);
            w.Write(e.Dev.Id);
            w.Write(farm.Confirmed.ContainsKey(e.Id) ? HANDLE_FLAG.IS_HANDLE_FLAG : HANDLE_FLAG.NOT_HANDLE_FLAG);
            Wire.WriteList(w, new short[] { result, 0, 0, 0 }, w.Write);
            Wire.WriteList(w, new short[] { (short)(60 + e.Id % 35), 0, 0, 0 }, w.Write);
            Wire.WriteList(w, new[] { 1, 5, 0, 4 }.Select(p => (short)(int)farm.Value(e.Dev, p, at)).ToList(), w.Write);
            Wire.WriteList(w, new[] { 1, 2, 3 }.Select(s => e.Kind == 0 && s == e.Source ? e.Id : 0).ToList(), w.Write);
            Wire.WriteList(w, new[] { e.Kind == 0 ? e.Id : 0, 0, 0 }, w.Write);
            w.Write(e.Id);
            w.Write(farm.SaveTime(e) + off);
            w.Write(e.Start + off);
            w.Write(Farm.DiagnosisType(e));
        }

        private byte[] Copyright()
        {
            return Wire.Build(w => { w.Write(Farm.LicenceStatus); w.Write(0); });
        }

        private byte[] ViewParams()
        {
            int now = Farm.Now, k = farm.PeriodOf(now);
            return Wire.Build(w =>
            {
                Wire.WriteList(w, farm.FarmParams(), w.Write);
                w.Write(farm.Devices.Count);
                Wire.WriteList(w, farm.Devices, d =>
                {
                    byte s = farm.StateAt(d, k), comm = Farm.CommState(d, s);
                    w.Write(d.Id); w.Write(comm); w.Write(comm == Farm.StsComOK ? s : (byte)0);
                    w.Write((2 << 20) | (1 << 10) | 5); w.Write(1234); w.Write(d.Protocol); w.Write(d.Model);
                    Wire.WriteList(w, Enumerable.Range(0, Farm.PointCount).Select(p => farm.Value(d, p, now)).ToList(), v => w.Write(v));
                });
            });
        }

        /// <summary>
        /// 配置文件：1 变流器参数表(配置目录下的 CenterBasicParamCfg.xml)；2 产品定义包(配置目录下 Products 的zip，
        /// 条目名为 大类/小类/协议/槽号_名称.xml)；4 适配器配置(由当前设备生成)
        /// </summary>
        private byte[] ConfigFile(int type, out uint version)
        {
            version = type == 4 ? farm.AdapterVersion : 1;
            if (type == 4)
            {
                XElement x = new XElement("params", new XAttribute("Version", version), new XAttribute("WFname", farm.Name),
                    farm.Devices.Select(d => new XElement("param", new XAttribute("invid", d.Id), new XAttribute("name", d.Name), new XAttribute("Enabled", d.Enable),
                        new XAttribute("ip", d.Ip), new XAttribute("DeviceModel", d.Model), new XAttribute("MntrProtocal", d.Protocol))));
                return Encoding.UTF8.GetBytes(x.ToString());
            }
            string dir = Path.Combine(cfgDir, "Products");
            if (type == 2 && Directory.Exists(dir))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    {
                        foreach (string f in Directory.GetFiles(dir, "*.xml", SearchOption.AllDirectories))
                        {
                            using (Stream s = zip.CreateEntry(f.Substring(dir.Length + 1).Replace('\\', '/')).Open())
                            {
                                byte[] b = File.ReadAllBytes(f);
                                s.Write(b, 0, b.Length);
                            }
                        }
                    }
                    return ms.ToArray();
                }
            }
            string path = Path.Combine(cfgDir, "CenterBasicParamCfg.xml");
            if (type != 1 || !File.Exists(path))
            {
                return null;
            }
            XElement protocols = XDocument.Load(path).Descendants("Protocols").FirstOrDefault();
            uint.TryParse(protocols == null ? null : (string)protocols.Attribute("version"), out version);
            return File.ReadAllBytes(path);
        }
        #endregion
    }
}
