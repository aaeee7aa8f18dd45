using System;
using System.Text;

namespace Encryption
{
    /// <summary>
    /// The XTEA block cipher (64-bit blocks, 128-bit key, 32 cycles), as Password.Encrypt uses it.
    /// </summary>
    public class XTea
    {
        const uint Delta = 0x9E3779B9;

        /// <summary>
        /// Encrypts the UTF-8 bytes of data, padded with zeros to whole blocks, under the first 16 bytes
        /// of key (padded with zeros when shorter).
        /// </summary>
        public byte[] Encrypt(string data, string key)
        {
            byte[] k = new byte[16];
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            Array.Copy(keyBytes, k, Math.Min(16, keyBytes.Length));
            uint[] kw = new uint[4];
            for (int i = 0; i < 4; i++) kw[i] = BitConverter.ToUInt32(k, i * 4);

            byte[] plain = Encoding.UTF8.GetBytes(data);
            byte[] result = new byte[Math.Max(8, (plain.Length + 7) / 8 * 8)];
            Array.Copy(plain, result, plain.Length);
            for (int b = 0; b < result.Length; b += 8)
            {
                uint v0 = BitConverter.ToUInt32(result, b), v1 = BitConverter.ToUInt32(result, b + 4), sum = 0;
                for (int round = 0; round < 32; round++)
                {
                    v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + kw[sum & 3]);
                    sum += Delta;
                    v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + kw[(sum >> 11) & 3]);
                }
                Array.Copy(BitConverter.GetBytes(v0), 0, result, b, 4);
                Array.Copy(BitConverter.GetBytes(v1), 0, result, b + 4, 4);
            }
            return result;
        }
    }
}
