using System;
using System.Data;
using System.Resources;

namespace LS
{
    public static class Password
    {
        /// <summary>
        /// This function prepares a password for encrypting, session state etc...
        /// </summary>
        /// <param name="password">Password in clear text</param>
        /// <returns>'Encrypted' password, which is an XTea encrypted byte string</returns>
        /// <remarks>XTea is also symmetric, so consider just a trouble saver. No
        /// rocket science here...</remarks>
        public static string Encrypt(string password)
        {
            string salt = string.Empty;
            string decider;
            string salt2 = string.Empty;
            Random r = new Random();

            // Static part of salt
            for (int counter = 0; counter <= 50; counter++)
            {
                // The counter runs from 0 to 50 inclusive and each pass adds two characters, so
                // this part is 102 characters long and identical on every call.
                salt += Convert.ToChar((40 - counter + (counter * 2 + counter) - 1));
                salt += Convert.ToChar((counter + 15 + counter));
            }
            // Dynamic part of salt
            for (int counter = 0; counter < 8; counter++)
            {
                r.Next();
                // Eight characters with codes 63 to 125, so salt2 stays within ASCII and becomes
                // one byte per character in ToAsciiBytes.
                salt2 += Convert.ToChar((63 + r.Next(0, 63)));
            }
            // Encrypt all with a symmetric cipher
            Encryption.XTea textencryptor = new Encryption.XTea();
            // The key is salt2 followed by the static salt, so the same password encrypts
            // differently on each call.
            byte[] encrypted = textencryptor.Encrypt(password, salt2 + salt);
            if (password.Length % 2 == 0)
                decider = "I*40da3!wf";
            else
                decider = "8er2gf3";
            // Perform bytemagic so that XTea encrypted password is 'readable'
            byte[] pwdarray2 = ToAsciiBytes(decider + salt2);
            // The header is the decider plus salt2: 18 bytes for even-length passwords and 15 for
            // odd ones. The cipher bytes are copied in after it.
            int header = pwdarray2.Length;
            Array.Resize(ref pwdarray2, encrypted.Length + header);
            for (int w = 0; w < encrypted.Length; w++)
                pwdarray2[w + header] = encrypted[w];
            // Free memory, although not really needed...
            textencryptor = null;
            return Convert.ToBase64String(pwdarray2);
        }

        private static byte[] ToAsciiBytes(string text)
        {
            // Convert string 'eg_423_dD' to array of bytes, easy, because we use simple ASCII encoding
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            return ascii.GetBytes(text);
        }
    }
}
