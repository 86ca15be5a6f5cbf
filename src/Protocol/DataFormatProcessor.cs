/*
 * Converts between hex text and byte arrays in both directions. Feeding BytesToHexString output
 * back into HexStringToBytes gives the same bytes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalbeDex.UploadMeterData.Protocol
{
    /// <summary>
    /// 数据格式处理类
    /// </summary>
    public class DataFormatProcessor
    {
        /// <summary>
        /// 16进制字符串转字节数组，主要用于AT指令处理
        /// </summary>
        /// <param name="hexStr">16进制字符串</param>
        /// <returns>字节数组</returns>
        public static byte[] HexStringToBytes(string hexStr)
        {
            if (hexStr != null)
            {
                hexStr = Regex.Replace(hexStr, @"\s", ""); //去空
            }
            byte[] buff = null;
            // Null, fewer than two characters, or an odd count after whitespace is stripped all
            // return null rather than throwing.
            if (hexStr == null || hexStr.Length < 2)
            {
                return buff;
            }
            if (hexStr.Length % 2 == 1)//为奇数
            {
                return buff;
            }
            buff = new byte[hexStr.Length / 2];
            for (int i = 0; i < hexStr.Length / 2; i++)
            {
                // Each pair is read as base 16, so "0A 1f" gives {0x0A, 0x1F}; a non-hex pair
                // makes Convert.ToByte throw FormatException.
                buff[i] = Convert.ToByte(hexStr.Substring(i * 2, 2), 16);
            }
            return buff;
        }
        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <returns>16进制字符串</returns>
        public static string BytesToHexString(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 1)
            {
                // Null and empty arrays both give an empty string; otherwise each byte becomes two
                // uppercase hex digits.
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString("X2"));//X表示十六进制，2表示不足两位补0
            }
            return sb.ToString();
        }
    }
}
