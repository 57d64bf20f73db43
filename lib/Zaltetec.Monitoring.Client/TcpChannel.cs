using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Zaltetec.Monitoring.Client
{
    /// <summary>
    /// Raised in this order by Open and Close: Connected once TCP is up, Open only after login
    /// succeeds, Closed once by the Close call that tears the connection down.
    /// </summary>
    public enum ConnectionState { Closed, Connected, Open }

    public class ConnectionStatesArgs : EventArgs
    {
        public ConnectionState State { get; set; }
    }

    /// <summary>
    /// Carries a decoded message that no waiting request claimed.
    /// </summary>
    public class ReportArgs : EventArgs
    {
        public MessageBase Message { get; set; }
    }

    /// <summary>
    /// Timeout covers both a connect that does not finish in time and a login with no usable reply;
    /// Refused covers any exception thrown while connecting.
    /// </summary>
    public enum ConnectError { Success, Timeout, Refused, LoginFailed }

    /// <summary>
    /// 到监控服务器的一条连接(60502实时，60503历史)。服务器地址取程序配置 ServerIP，缺省127.0.0.1。
    /// Open 连接并以 Pwd 登录；Close/Dispose 断开后可再次 Open。
    /// 同步请求失败或超时返回null；服务器主动上报经 Report 送出，连接状态经 StateChanged 送出。
    /// </summary>
    public class TcpChannel : IDisposable
    {
        #region 字段
        /// <summary>
        /// Milliseconds; bounds both the connect wait and each request's wait for its reply.
        /// </summary>
        private const int Timeout = 6000;
        /// <summary>
        /// Milliseconds; both the first heartbeat delay and the interval between heartbeats.
        /// </summary>
        private const int KeepAlivePeriod = 5000;

        private readonly int port;
        /// <summary>
        /// Guards stream, client and keepAlive across Open and Close; pending uses its own lock.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Requests still waiting for a reply, keyed by the identify code sent with them.
        /// </summary>
        private readonly Dictionary<uint, Pending> pending = new Dictionary<uint, Pending>();
        private TcpClient client;
        private NetworkStream stream;
        private Timer keepAlive;
        /// <summary>
        /// Pre-incremented under the pending lock, so the first request uses code 1 and never
        /// collides with the code 0 of server pushes.
        /// </summary>
        private uint seq;

        /// <summary>
        /// Done is set either by ReadLoop with Reply filled in or by Close with Reply left null.
        /// </summary>
        private class Pending
        {
            public ManualResetEvent Done = new ManualResetEvent(false);
            public MessageBase Reply;
        }
        #endregion

        /// <summary>
        /// Only stores the port; nothing connects until Open.
        /// </summary>
        public TcpChannel(int port)
        {
            this.port = port;
        }

        public event EventHandler<ReportArgs> Report;
        public event EventHandler<ConnectionStatesArgs> StateChanged;

        /// <summary>
        /// Sent in the login request, so it must be set before Open.
        /// </summary>
        public string Pwd { get; set; }

        /// <summary>
        /// 服务器最近上报的授权状态
        /// </summary>
        public int Copyrightstatus { get; private set; }

        #region 连接
        /// <summary>
        /// 连接并登录；keepAlive 为真时每5秒发心跳，无应答即断开
        /// </summary>
        public bool Open(out ConnectError error, bool keepAlive)
        {
            error = ConnectError.Success;
            lock (sync)
            {
                // Already connected: returns true without logging in again, ignores keepAlive and
                // leaves error as Success.
                if (stream != null)
                {
                    return true;
                }
                // Read again on each Open; a missing or empty setting means loopback.
                string ip = ConfigurationManager.AppSettings["ServerIP"];
                TcpClient c = new TcpClient();
                try
                {
                    // Wait returning false means the connect is still pending after Timeout;
                    // closing the client abandons it. A refused or unresolvable address surfaces
                    // as an exception from Wait and is caught below.
                    if (!c.ConnectAsync(string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip, port).Wait(Timeout))
                    {
                        c.Close();
                        error = ConnectError.Timeout;
                        return false;
                    }
                }
                catch (Exception)
                {
                    c.Close();
                    error = ConnectError.Refused;
                    return false;
                }
                // client and stream are published only after a successful connect, so Request
                // never sees a stream that is not connected.
                client = c;
                stream = c.GetStream();
                // The thread receives this particular stream so it can later tell whether the
                // channel still uses it; as a background thread it does not keep the process
                // alive.
                new Thread(ReadLoop) { IsBackground = true, Name = "TcpChannel" + port }.Start(stream);
            }
            RaiseState(ConnectionState.Connected);

            // Login goes through Request, so the reader thread started above must already be
            // running or the reply would never be matched.
            ST_HWNTP_NEW_NOTICE_MSG r = Request(MessageType.CHANNEL_LOGIN, new ChannelLoginRequest { Pwd = Pwd }) as ST_HWNTP_NEW_NOTICE_MSG;
            // Null means no reply within Timeout, a disconnect, or a reply that is not a notice; a
            // notice type other than 0 is a rejected login.
            if (r == null || r.nNoticeType != 0)
            {
                error = r == null ? ConnectError.Timeout : ConnectError.LoginFailed;
                // A failed login therefore raises Connected followed by Closed.
                Close();
                return false;
            }
            if (keepAlive)
            {
                // Runs on a thread-pool thread; a heartbeat with no reply within Timeout, or one
                // sent after a disconnect, closes the channel.
                this.keepAlive = new Timer(o =>
                {
                    if (Request(MessageType.HWNTP_HEARTBEAT, new ST_HWNTP_HEARTBEAT_MSG()) == null) Close();
                }, null, KeepAlivePeriod, KeepAlivePeriod);
            }
            RaiseState(ConnectionState.Open);
            return true;
        }

        /// <summary>
        /// Safe to repeat: a later call finds stream null and returns without raising Closed again,
        /// though it still disposes any timer.
        /// </summary>
        public void Close()
        {
            NetworkStream s;
            lock (sync)
            {
                // Swapping the field out under sync lets only one caller get past the null check,
                // and from then on Request returns null at once.
                s = stream;
                stream = null;
                if (keepAlive != null)
                {
                    keepAlive.Dispose();
                    keepAlive = null;
                }
                if (s == null)
                {
                    return;
                }
                // Closing the client makes the reader thread's blocking read end, so that thread
                // exits.
                client.Close();
            }
            lock (pending)
            {
                // Waking every waiter makes their Request return null now and not after the full
                // timeout.
                foreach (Pending p in pending.Values)
                {
                    p.Done.Set();
                }
            }
            RaiseState(ConnectionState.Closed);
        }

        /// <summary>
        /// Same as Close; the channel can be opened again afterwards.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        private void ReadLoop(object o)
        {
            NetworkStream s = (NetworkStream)o;
            try
            {
                ushort type;
                uint code;
                byte[] payload;
                // Loops until the peer closes (false) or a read throws, for example after Close or
                // on an illegal length.
                while (Wire.ReadFrame(s, out type, out code, out payload))
                {
                    // Unknown types are skipped; their payload has already been read, so the next
                    // frame still starts at the right byte.
                    MessageBase m = CldMessageFactory.CreateMessage(type) as MessageBase;
                    if (m == null)
                    {
                        continue;
                    }
                    using (BinaryReader r = new BinaryReader(new MemoryStream(payload)))
                    {
                        m.Read(r);
                    }
                    // The code from the frame header wins over whatever the payload put into the
                    // message header.
                    m.Header.IdentifyCode = code;
                    Pending p;
                    lock (pending)
                    {
                        pending.TryGetValue(code, out p);
                    }
                    if (p != null)
                    {
                        // Reply is set before Done so the woken Request sees it.
                        p.Reply = m;
                        p.Done.Set();
                        continue;
                    }
                    CopyRightInfoReport cr = m as CopyRightInfoReport;
                    if (cr != null)
                    {
                        Copyrightstatus = cr.Status;
                    }
                    // Handler exceptions are swallowed so one subscriber cannot stop the reader.
                    try
                    {
                        if (Report != null) Report(this, new ReportArgs { Message = m });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            // Closes only if this stream is still the current one; when Close already ran or a new
            // Open replaced it, the old thread exits without touching the new connection.
            if (stream == s)
            {
                Close();
            }
        }

        /// <summary>
        /// Runs on whatever thread calls it (Open's caller, the reader thread or the timer thread);
        /// handler exceptions are swallowed.
        /// </summary>
        private void RaiseState(ConnectionState state)
        {
            try
            {
                if (StateChanged != null) StateChanged(this, new ConnectionStatesArgs { State = state });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 发请求并等待同一识别码的应答；未连接、超时或断开返回null
        /// </summary>
        private MessageBase Request(MessageType type, IGetBuffer request)
        {
            // Works on a snapshot so a concurrent Close only makes the write fail, not a null
            // dereference.
            NetworkStream s = stream;
            if (s == null)
            {
                return null;
            }
            Pending p = new Pending();
            uint code;
            lock (pending)
            {
                // The entry exists before the frame is written, so even a very fast reply finds
                // it.
                code = ++seq;
                pending[code] = p;
            }
            try
            {
                byte[] frame = Wire.Frame((ushort)type, code, request.GetBuffer());
                // Locking on the stream keeps frames from caller threads and the heartbeat timer
                // from interleaving.
                lock (s)
                {
                    s.Write(frame, 0, frame.Length);
                }
                // The WaitOne result is not checked: reply, Close and timeout all end the wait,
                // and only a reply leaves Reply non-null.
                p.Done.WaitOne(Timeout);
                return p.Reply;
            }
            catch (Exception)
            {
                // A write failure, for example on a stream closed meanwhile, also yields null.
                return null;
            }
            finally
            {
                // Removed in every case, so a reply that arrives late for this code goes to
                // Report.
                lock (pending)
                {
                    pending.Remove(code);
                }
            }
        }
        #endregion

        #region 请求
        /// <summary>
        /// The reply, if any, is discarded.
        /// </summary>
        public void EnableWfDataReport(WindfieldDataMessage msg)
        {
            Request(MessageType.ENABLE_WFDATA_REPORT, msg);
        }

        public void EnableInvReport(InvComstsRequest msg)
        {
            Request(MessageType.ENABLE_INV_REPORT, msg);
        }

        /// <summary>
        /// These typed helpers return null when no reply came or the reply is of another type.
        /// </summary>
        public EventRecordDataResponse GetEventRecord(EventRecordDataRequest req)
        {
            return Request(MessageType.EVENT_RECORD_DATA, req) as EventRecordDataResponse;
        }

        public HistDataDayResponse GetHistDayData(HistDataDayRequest req)
        {
            return Request(MessageType.HIST_DATA_DAY, req) as HistDataDayResponse;
        }

        public HistDataMonthResponse GetHisMonthData(HistDataMonthRequest req)
        {
            return Request(MessageType.HIST_DATA_MONTH, req) as HistDataMonthResponse;
        }

        public HistDataYearResponse GetHisYearData(HistDataYearRequest req)
        {
            return Request(MessageType.HIST_DATA_YEAR, req) as HistDataYearResponse;
        }

        public GetServerFileConfResponse GetServerConfigFile(GetServerFileConfRequest req)
        {
            return Request(MessageType.SERVER_FILE_CONF, req) as GetServerFileConfResponse;
        }

        public GetAdapterCfgResponse GetAdaptorCfg(GetAdapterCfgRequest req)
        {
            return Request(MessageType.GET_ADAPTER_CFG, req) as GetAdapterCfgResponse;
        }

        public SetAdapterCfgResponse SetAdaptorCfg(SetAdapterCfgRequest req)
        {
            return Request(MessageType.SET_ADAPTER_CFG, req) as SetAdapterCfgResponse;
        }

        /// <summary>
        /// 服务器配置文件版本：1变流器参数表，4适配器配置
        /// </summary>
        public uint? GetCfgVersion(int type)
        {
            GetServerConfigResponse r = Request(MessageType.SERVER_CFG_VERSION, new GetServerConfigRequest { FileType = type }) as GetServerConfigResponse;
            // A null reply maps to a null version, not 0.
            return r == null ? (uint?)null : r.Version;
        }

        /// <summary>
        /// 当天有功功率曲线，id为0时为全场
        /// </summary>
        public List<int> GetPowerChart(byte id)
        {
            HWNTP_GET_ACTIVEPOWER_CURVE_RESPONSE r = Request(MessageType.HWNTP_GET_ACTIVEPOWER_CURVE, new HWNTP_GET_ACTIVEPOWER_CURVE_REQUEST { nConvID = id }) as HWNTP_GET_ACTIVEPOWER_CURVE_RESPONSE;
            // Copies the reply array into a new list; null when no reply.
            return r == null ? null : r.alDataBuff.ToList();
        }
        #endregion
    }
}
