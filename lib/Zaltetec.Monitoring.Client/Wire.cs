/*
 * Builds and reads the frames TcpChannel sends, plus the length-prefixed field encodings used
 * inside payloads. Frame writes header and payload into one array through Build; ReadFrame reads
 * the fixed header, checks the length, then reads exactly that many payload bytes. ReadExactly
 * loops because one Stream.Read may return fewer bytes than asked. Each payload writer has a
 * reader that consumes the prefix it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zaltetec.Monitoring.Client
{
    /// <summary>
    /// 报文格式（客户端库、clientcomm 与监控服务器共用，只在此处定义一次）
    ///
    /// 帧：  int32 长度(仅载荷字节数) | uint16 报文类型 | uint32 识别码 | 载荷
    ///       帧头共10字节，全部小端(BinaryReader/BinaryWriter 的字节序)。
    /// 识别码：请求方为每个请求取一个会话内不重复的非0值，应答带回同一识别码；
    ///       服务器主动上报(版权状态、风场数据上报)的识别码为0。
    /// 应答的报文类型与请求相同；失败或确认一律用通知报文 HWNTP_NEW_NOTICE(1)：
    ///       int32 nNoticeType(0成功，1失败，2处理中) | int32 lNoticeReason(失败时为错误码，见 CldTcpProvider.ErrorDic)
    ///       | uint16 所应答的报文类型 | int32 附加值(登录成功时为账户角色)。
    /// 载荷：按类中字段声明顺序逐个写出：
    ///       整数/枚举按声明宽度；bool 1字节；
    ///       string = uint16 字节数 + UTF-8；byte[] 及其他数组、列表 = int32 个数 + 元素；
    ///       IPAddress = 4字节(a.b.c.d)；uint 型IP地址 = (a&lt;&lt;24)|(b&lt;&lt;16)|(c&lt;&lt;8)|d。
    /// 时间：1970-01-01 起的秒数。识别码通道和事件记录为本地时间，不做时区转换；
    ///       TcpChannel 的日/月/年历史数据为 UTC。
    /// 端口：60502 实时，60503 历史；两个端口上可收发任何报文。
    /// </summary>
    public static class Wire
    {
        #region 帧
        /// <summary>
        /// 4-byte length, 2-byte type and 4-byte code.
        /// </summary>
        public const int HeaderLength = 10;

        /// <summary>
        /// payload must not be null, since its Length is written first.
        /// </summary>
        public static byte[] Frame(ushort msgType, uint identifyCode, byte[] payload)
        {
            return Build(w =>
            {
                w.Write(payload.Length);
                w.Write(msgType);
                w.Write(identifyCode);
                w.Write(payload);
            });
        }

        /// <summary>
        /// 读一帧；连接正常关闭时返回false
        /// </summary>
        public static bool ReadFrame(Stream s, out ushort msgType, out uint identifyCode, out byte[] payload)
        {
            // On a false result the caller sees zeros and a null payload.
            msgType = 0; identifyCode = 0; payload = null;
            byte[] head = ReadExactly(s, HeaderLength);
            if (head == null)
            {
                return false;
            }
            int len = BitConverter.ToInt32(head, 0);
            msgType = BitConverter.ToUInt16(head, 4);
            identifyCode = BitConverter.ToUInt32(head, 6);
            // 64 << 20 is 67,108,864 bytes; a negative or larger length throws, which ends
            // TcpChannel's read loop.
            if (len < 0 || len > 64 << 20)
            {
                throw new InvalidDataException("报文长度非法: " + len);
            }
            // A length of 0 yields an empty array, not null, so the frame still counts as read.
            payload = ReadExactly(s, len);
            return payload != null;
        }

        /// <summary>
        /// Null when the stream ends before len bytes arrive, even partway through; len 0 returns
        /// an empty array without reading.
        /// </summary>
        private static byte[] ReadExactly(Stream s, int len)
        {
            byte[] buff = new byte[len];
            for (int got = 0; got < len; )
            {
                int n = s.Read(buff, got, len - got);
                if (n <= 0)
                {
                    return null;
                }
                got += n;
            }
            return buff;
        }
        #endregion

        #region 载荷
        public static byte[] Build(Action<BinaryWriter> write)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                write(w);
                w.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Null is written as an empty string, with a 0 byte count.
        /// </summary>
        public static void WriteString(BinaryWriter w, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
            w.Write((ushort)b.Length);
            w.Write(b);
        }

        public static string ReadString(BinaryReader r)
        {
            return Encoding.UTF8.GetString(r.ReadBytes(r.ReadUInt16()));
        }

        public static void WriteBytes(BinaryWriter w, byte[] b)
        {
            // Null and empty both encode as count 0, and ReadBytes gives back an empty array for
            // either.
            w.Write(b == null ? 0 : b.Length);
            if (b != null)
            {
                w.Write(b);
            }
        }

        public static byte[] ReadBytes(BinaryReader r)
        {
            return r.ReadBytes(r.ReadInt32());
        }

        /// <summary>
        /// The callback writes each item itself, normally through the same writer.
        /// </summary>
        public static void WriteList<T>(BinaryWriter w, ICollection<T> items, Action<T> write)
        {
            w.Write(items == null ? 0 : items.Count);
            if (items != null)
            {
                foreach (T item in items)
                {
                    write(item);
                }
            }
        }

        public static List<T> ReadList<T>(BinaryReader r, Func<T> read)
        {
            int n = r.ReadInt32();
            List<T> list = new List<T>(n);
            for (int i = 0; i < n; i++)
            {
                list.Add(read());
            }
            return list;
        }
        #endregion
    }
}
