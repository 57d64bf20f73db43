/*
 * Static helpers for the wire conventions: seconds since Origin with no time zone conversion, IPv4
 * addresses packed into a uint with the first octet in the high byte, copying a struct's marshaled
 * bytes, and naming a device from the top bits of its model code. IntToIp and IpToInt use the same
 * byte order, so a valid IPv4 string survives a round trip.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Zaltetec.Monitoring.Utility
{
    /// <summary>
    /// 通用工具：时间、IP、结构体转换和设备类型解析
    /// </summary>
    public static class HopeTools
    {
        #region 时间
        /// <summary>
        /// Kind is Unspecified, so both conversions ignore time zones.
        /// </summary>
        private static readonly DateTime Origin = new DateTime(1970, 1, 1);

        /// <summary>
        /// 时间转为1970-01-01起的秒数(不做时区转换)
        /// </summary>
        public static int ConvertDateTime2Int(DateTime time)
        {
            // The cast truncates fractions: one day and 30.9 seconds after Origin gives 86430.
            return (int)(time - Origin).TotalSeconds;
        }

        /// <summary>
        /// 1970-01-01起的秒数转为时间(不做时区转换)；-1表示最早时间
        /// </summary>
        public static DateTime ConvertInt2DateTime(int time)
        {
            // -1 maps to Origin itself and not to one second before it.
            if (time == -1)
            {
                return Origin;
            }
            return Origin.AddSeconds(time);
        }
        #endregion

        #region IP
        /// <summary>
        /// 整数(网络字节序按a.b.c.d高位在前)转为IP字符串
        /// </summary>
        public static string IntToIp(uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 0xFF, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF);
        }

        /// <summary>
        /// IP字符串转为整数，非法IP返回0
        /// </summary>
        public static uint IpToInt(string ip)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip, out address))
            {
                return 0;
            }
            byte[] b = address.GetAddressBytes();
            // IPv6 addresses give 16 bytes and so return 0 as well.
            if (b.Length != 4)
            {
                return 0;
            }
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }
        #endregion

        #region 结构体
        /// <summary>
        /// 结构体按内存布局转为字节数组
        /// </summary>
        public static byte[] StructToBytes(object structure, int size)
        {
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // fDeleteOld is false because the buffer was just allocated and holds no old
                // structure; size must be at least the marshaled size of the struct.
                Marshal.StructureToPtr(structure, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }
        #endregion

        #region 设备类型
        /// <summary>
        /// 设备型号码的高6位(>>26)为设备种类：1风能双馈，2风能全功率，3太阳能
        /// </summary>
        public static string ParseFanType(int fanType)
        {
            // E.g. 0x08000000 >> 26 is 2; a negative code shifts to a negative value and falls to
            // the default case.
            switch (fanType >> 26)
            {
                case 1:
                    return "风能双馈变流器";
                case 2:
                    return "风能全功率变流器";
                case 3:
                    return "太阳能逆变器";
                default:
                    return "未知设备";
            }
        }
        #endregion
    }
}
