/*
 * Produces cryptographically random byte arrays, optionally with a first byte that holds the count
 * of random bytes after it.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace MercatorClientServer
{
    public class EncryptionUtils
    {
        public static byte[] GetRandomBytes(int length, bool addByte)
        {
            if (addByte && length > 255) throw new System.ArgumentException("Length must be 1 byte <256");
            byte[] random = new byte[length + (addByte ? 1 : 0)];
            using (RandomNumberGenerator random_generator = RandomNumberGenerator.Create())
            {
                random_generator.GetBytes(random);
            }
            // The count overwrites a random byte, so length 16 gives 17 bytes, with 16 at index 0.
            // The check above caps length at 255 so the count fits in one byte.
            if (addByte) random[0] = (byte)length;
            return random;
        }
    }
}
