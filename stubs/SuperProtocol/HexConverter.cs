// Stand-in for SuperProtocol.Analyzer.Common's hex converter (no registry serves that library).
using System.Text;

namespace SuperProtocol.Analyzer.Common.Converter
{
    public class HexConverter
    {
        /// <summary>Two upper-case hex digits a byte, no separators.</summary>
        public string ByteToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
