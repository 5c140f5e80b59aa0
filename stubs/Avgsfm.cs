// Stand-in for the project-protection and licence library x6rsfm.dll (not available here).
// The project-info block is real work on the bytes: 0-3 "AVGP", byte 4 flags (bit 0 free),
// 8-15 owner id (this user on this machine), 16-19 payload length, 20-23 CRC-32 of the payload.
// The payload is everything after the block and its 4-byte length. The activation calls stand
// for the licence server and always refuse.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AVGTOOL.Other
{
    public class Avgsfm
    {
        /// <summary>The answer the licence server stand-in always gives: 2, serial invalid.</summary>
        public const int REFUSED = 2;

        private const int BLOCK = 32;

        public int project_new(byte[] gameCode, byte[] ret)
        {
            Array.Clear(gameCode, 0, gameCode.Length);
            Encoding.ASCII.GetBytes("AVGP").CopyTo(gameCode, 0);
            gameCode[4] = 1;
            OwnerId().CopyTo(gameCode, 8);
            return 0;
        }

        /// <summary>Stamps the payload's length and checksum into the block at the start of data.</summary>
        public int project_save_binary(byte[] data, byte[] ret)
        {
            if (data.Length < BLOCK + 4 || !HasTag(data))
            {
                return 1;
            }
            int length = data.Length - BLOCK - 4;
            BitConverter.GetBytes(length).CopyTo(data, 16);
            BitConverter.GetBytes(Checksum(data)).CopyTo(data, 20);
            return 0;
        }

        /// <summary>Returns 0 when block, lengths and checksum match the data, else non-zero.</summary>
        public int project_load_binary(byte[] data, int length, byte[] ret)
        {
            if (length != data.Length || length < BLOCK + 4 || !HasTag(data))
            {
                return 1;
            }
            int payload = length - BLOCK - 4;
            if (BitConverter.ToInt32(data, 16) != payload || BitConverter.ToInt32(data, BLOCK) != payload)
            {
                return 2;
            }
            if (BitConverter.ToUInt32(data, 20) != Checksum(data))
            {
                return 3;
            }
            return 0;
        }

        public bool project_is_own(byte[] gameCode)
        {
            byte[] owner = OwnerId();
            for (int i = 0; i < owner.Length; i++)
            {
                if (gameCode[8 + i] != owner[i])
                {
                    return false;
                }
            }
            return HasTag(gameCode);
        }

        public bool project_is_free(byte[] gameCode)
        {
            return HasTag(gameCode) && (gameCode[4] & 1) != 0;
        }

        public int activate_vip(string serial, byte[] recv, int recvSize, ref uint recvLength)
        {
            recvLength = 0;
            return REFUSED;
        }

        public int activate_free(string key, byte[] recv, int recvSize, ref uint recvLength)
        {
            recvLength = 0;
            return REFUSED;
        }

        private static bool HasTag(byte[] data)
        {
            return data.Length >= BLOCK && Encoding.ASCII.GetString(data, 0, 4) == "AVGP";
        }

        private static uint Checksum(byte[] data)
        {
            Crc32 crc = new Crc32();
            byte[] payload = new byte[data.Length - BLOCK - 4];
            Array.Copy(data, BLOCK + 4, payload, 0, payload.Length);
            crc.CrcAdd(payload, payload.Length);
            return crc.CrcGet();
        }

        private static byte[] OwnerId()
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserName + "@" + Environment.MachineName));
                byte[] id = new byte[8];
                Array.Copy(hash, id, 8);
                return id;
            }
        }
    }
}
