/*
 * Derives a machine identifier from the system volume serial number, hashes strings into uppercase
 * hex SHA-256 codes, and stores such a code in Localcode.dat in the program directory. A second
 * part encrypts and decrypts configuration bytes with AES under a fixed 16-byte ASCII key and IV,
 * so DecryptOldCfgFile reverses what EncryptOldCfg produced.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Zaltetec.Monitoring.Utility
{
    /// <summary>
    /// 本机授权码与配置文件加解密
    /// </summary>
    public static class EncryptUtil
    {
        #region 本机授权码
        /// <summary>
        /// 本机授权码文件，在程序目录下
        /// </summary>
        public static string LocalcodeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localcode.dat");

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>
        /// 系统盘的卷序列号；不是Windows时用机器名代替
        /// </summary>
        public static string GetDiskID()
        {
            try
            {
                uint serial, maxLen, flags;
                string root = Path.GetPathRoot(Environment.SystemDirectory);
                // Null buffers and zero sizes because only the serial number is wanted.
                if (GetVolumeInformation(root, null, 0, out serial, out maxLen, out flags, null, 0))
                {
                    // Eight uppercase hex digits, e.g. serial 0x1A2B3C4D gives "1A2B3C4D".
                    return serial.ToString("X8");
                }
            }
            catch (Exception)
            {
            }
            // Used when the call fails or throws, such as when kernel32 cannot be loaded.
            return Environment.MachineName;
        }

        /// <summary>
        /// 授权码：明文的SHA256摘要(十六进制)
        /// </summary>
        public static string Encrypt(string plain)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(plain ?? string.Empty));
                // BitConverter gives "AB-CD-..."; dropping the dashes leaves 64 uppercase hex
                // characters. A null input hashes the same as an empty string.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        public static bool EncrypeFileExsist()
        {
            return File.Exists(LocalcodeFile);
        }

        public static void SaveLocalcode(string code)
        {
            // Overwrites any existing file.
            File.WriteAllText(LocalcodeFile, code);
        }

        public static string GetLocalcode()
        {
            // Throws when the file is missing, so check EncrypeFileExsist first; Trim drops
            // surrounding whitespace and newlines.
            return File.ReadAllText(LocalcodeFile).Trim();
        }
        #endregion

        #region 配置文件加解密
        /// <summary>
        /// 16-byte key and IV, so this is AES-128.
        /// </summary>
        private static readonly byte[] CfgKey = Encoding.ASCII.GetBytes("HopeCfgFileKey16");
        private static readonly byte[] CfgIV = Encoding.ASCII.GetBytes("HopeCfgFileIV016");

        /// <summary>
        /// 加密保存的配置/记录文件内容(AES)
        /// </summary>
        public static byte[] EncryptOldCfg(byte[] plain)
        {
            // Uses Aes.Create defaults (CBC, PKCS7 padding), so the output length is the next
            // multiple of 16.
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(CfgKey, CfgIV))
            {
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        /// <summary>
        /// 读出并解密EncryptOldCfg写的文件；不是这种文件时抛出异常
        /// </summary>
        public static byte[] DecryptOldCfgFile(string path)
        {
            byte[] cipher = File.ReadAllBytes(path);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(CfgKey, CfgIV))
            {
                // A file not written this way usually fails the padding check with a
                // CryptographicException.
                return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
        }
        #endregion
    }
}
