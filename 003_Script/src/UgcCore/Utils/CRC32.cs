using System.Text;

namespace UgcCore.Utils
{
    /// <summary>
    /// Standard CRC-32 (reflected polynomial 0xEDB88320, start and final xor 0xFFFFFFFF) of the
    /// UTF-8 bytes of a string: "123456789" gives 0xCBF43926. The result is unsigned, so a
    /// negated CRC is never positive.
    /// </summary>
    public static class CRC32
    {
        private static readonly uint[] table = CreateTable();

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i;
                for (int j = 0; j < 8; j++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }

                result[i] = crc;
            }

            return result;
        }

        public static uint GetCRC32(string text)
        {
            return GetCRC32(Encoding.UTF8.GetBytes(text));
        }

        public static uint GetCRC32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes)
            {
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            return crc ^ 0xFFFFFFFFu;
        }
    }
}
