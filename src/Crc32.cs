namespace AVGTOOL
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320)
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] table = MakeTable();
        private uint crc = 0xFFFFFFFF;

        private static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        // Adds the first length bytes of data
        public void CrcAdd(byte[] data, int length)
        {
            for (int i = 0; i < length; i++)
                crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
        }

        // CRC of all bytes added so far
        public uint CrcGet()
        {
            return crc ^ 0xFFFFFFFF;
        }
    }
}
