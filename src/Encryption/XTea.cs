using System;
using System.Text;

namespace Encryption
{
    /// <summary>
    /// The XTEA block cipher: 64-bit blocks, a 128-bit key, 32 cycles (64 Feistel rounds), words read
    /// big-endian. The text is taken as UTF-8 and padded with zero bytes to whole blocks; the key is the
    /// first 16 bytes of the key text, padded with zero bytes when shorter.
    /// </summary>
    public class XTea
    {
        private const uint Delta = 0x9E3779B9;
        private const int Cycles = 32;

        public byte[] Encrypt(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            Array.Resize(ref data, (data.Length + 7) / 8 * 8);
            uint[] k = new uint[4];
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            Array.Resize(ref keyBytes, Math.Max(16, keyBytes.Length));
            for (int i = 0; i < 4; i++)
                k[i] = ReadWord(keyBytes, i * 4);
            for (int block = 0; block < data.Length; block += 8)
            {
                uint v0 = ReadWord(data, block), v1 = ReadWord(data, block + 4), sum = 0;
                for (int i = 0; i < Cycles; i++)
                {
                    v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + k[sum & 3]);
                    sum += Delta;
                    v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + k[(sum >> 11) & 3]);
                }
                WriteWord(data, block, v0);
                WriteWord(data, block + 4, v1);
            }
            return data;
        }

        private static uint ReadWord(byte[] b, int at)
        {
            return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
        }

        private static void WriteWord(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }
    }
}
