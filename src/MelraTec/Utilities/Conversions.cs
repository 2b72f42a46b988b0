/*
 * Packs unsigned integers into fixed-width big-endian byte arrays and reads them back, either as
 * raw bytes or as BCD with two decimal digits per byte. It also decodes a 7-byte BCD timestamp and
 * converts between byte arrays and hex text. The TLV classes use these helpers to fill and read
 * element values. A size argument sets the width of each array, and callers must agree on it in
 * both directions.
 */
using System;

namespace MelraTec.Utilities
{
    static class Conversions
    {
        public static byte[] UInt16ToHex(System.UInt16 value, int size = 2)
        {
            return UInt64ToHex(value, size);
        }
        public static byte[] UInt32ToHex(System.UInt32 value, int size = 4)
        {
            return UInt64ToHex(value, size);
        }
        /// <summary>
        /// Fills the array from the last byte backward, taking the low 8 bits on each pass, so the
        /// most significant byte comes first. For example, UInt32ToHex(300) gives 00 00 01 2C. If
        /// size is too small, the high bytes are dropped without any error.
        /// </summary>
        public static byte[] UInt64ToHex(System.UInt64 value, int size = 8)
        {
            byte[] data = new byte[size];
            for (int i = size - 1; i >= 0; i--)
            {
                data[i] = (byte)value;
                value >>= 8;
            }
            return data;
        }
        /// <summary>
        /// Reads the first size bytes as big-endian. Sizes above the type's width are cut to that
        /// width, and any extra bytes in data are ignored, so { 0x01, 0x2C, 0xFF } gives 300.
        /// </summary>
        public static System.UInt16 HexToUInt16(byte[] data, int size = 2)
        {
            if (size > 2)
            {
                size = 2;
            }
            System.UInt16 value = 0;
            for (int i = 0; i != size; i++)
            {
                value <<= 8;
                value |= (System.UInt16)((int)data[i] & 0xFF);
            }
            return value;
        }
        public static System.UInt32 HexToUInt32(byte[] data, int size = 4)
        {
            if (size > 4)
            {
                size = 4;
            }
            System.UInt32 value = 0;
            for (int i = 0; i != size; i++)
            {
                value <<= 8;
                value |= (System.UInt32)((int)data[i] & 0xFF);
            }
            return value;
        }
        public static System.UInt64 HexToUInt64(byte[] data, int size = 8)
        {
            if (size > 8)
            {
                size = 8;
            }
            System.UInt64 value = 0;
            for (int i = 0; i != size; i++)
            {
                value <<= 8;
                value |= (System.UInt64)((int)data[i] & 0xFF);
            }
            return value;
        }
        /// <summary>
        /// Puts the tens digit in the high nibble and the units digit in the low one, so 42 becomes
        /// 0x42. Values of 100 or more are encoded as 0x00.
        /// </summary>
        public static byte UInt8ToBcd(byte value)
        {
            if (value >= 100)
            {
                value = 0;
            }
            byte bcd = 0;
            bcd |= (byte)((value / 10 << 4) & 0xF0);
            bcd |= (byte)((value % 10) & 0x0F);
            return bcd;
        }
        public static byte[] UInt16ToBcd(System.UInt16 value, int size = 2)
        {
            return UInt64ToBcd(value, size);
        }
        public static byte[] UInt32ToBcd(System.UInt32 value, int size = 4)
        {
            return UInt64ToBcd(value, size);
        }
        /// <summary>
        /// Takes two decimal digits per byte, starting from the right, so UInt16ToBcd(1234) gives {
        /// 0x12, 0x34 }. Digits beyond 2 × size are lost: UInt16ToBcd(65535) gives { 0x55, 0x35 }.
        /// </summary>
        public static byte[] UInt64ToBcd(System.UInt64 value, int size = 8)
        {
            byte[] data = new byte[size];
            for (int i = size - 1; i >= 0; i--)
            {
                data[i] = Conversions.UInt8ToBcd((byte)(value % 100));
                value /= 100;
            }
            return data;
        }
        /// <summary>
        /// The reverse of UInt8ToBcd: 0x42 becomes 42.
        /// </summary>
        public static byte BcdToUInt8(byte bcd)
        {
            int bcdHigh = (bcd >> 4) & 0x0F;
            int bcdLow = bcd & 0x0F;
            return (byte)(bcdHigh * 10 + bcdLow);
        }
        public static System.UInt16 BcdToUInt16(byte[] data, int size = 2)
        {
            // Each byte adds two decimal digits, so { 0x12, 0x34 } gives 12 × 100 + 34 = 1234. The
            // largest value, 9999, fits in a UInt16.
            System.UInt16 value = 0;
            if (size > 2)
            {
                size = 2;
            }
            for (int i = 0; i != size; i++)
            {
                value *= 100;
                value += Conversions.BcdToUInt8(data[i]);
            }
            return value;
        }
        public static System.UInt32 BcdToUInt32(byte[] data, int size = 4)
        {
            System.UInt32 value = 0;
            if (size > 4)
            {
                size = 4;
            }
            for (int i = 0; i != size; i++)
            {
                value *= 100;
                value += Conversions.BcdToUInt8(data[i]);
            }
            return value;
        }
        public static System.UInt64 BcdToUInt64(byte[] data, int size = 8)
        {
            System.UInt64 value = 0;
            if (size > 8)
            {
                size = 8;
            }
            for (int i = 0; i != size; i++)
            {
                value *= 100;
                value += Conversions.BcdToUInt8(data[i]);
            }
            return value;
        }
        /// <summary>
        /// Layout: bytes 0 and 1 hold the four year digits, followed by month, day, hour, minute
        /// and second, one BCD byte each. Any other length throws FormatException, and out-of-range
        /// fields make the DateTime constructor throw.
        /// </summary>
        public static DateTime BcdToDateTime(byte[] data)
        {
            if (data.Length != 7)
            {
                throw new FormatException("Wrong length");
            }
            int second = ((data[6] & 0xF0) >> 4) * 10
                + (data[6] & 0x0F);
            int minute = ((data[5] & 0xF0) >> 4) * 10
                + (data[5] & 0x0F);
            int hour = ((data[4] & 0xF0) >> 4) * 10
                + (data[4] & 0x0F);
            int day = ((data[3] & 0xF0) >> 4) * 10
                + (data[3] & 0x0F);
            int month = ((data[2] & 0xF0) >> 4) * 10
                + (data[2] & 0x0F);
            int year = ((data[0] & 0xF0) >> 4) * 1000
                + (data[0] & 0x0F) * 100
                + ((data[1] & 0xF0) >> 4) * 10
                + (data[1] & 0x0F);
            return new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Strips "-", "0x", "," and spaces anywhere in the text, then parses each pair of hex
        /// digits. For example, "0x12, 0xAB" becomes "12AB", which gives { 0x12, 0xAB }.
        /// </summary>
        public static byte[] HexStringToByteArray(String hex)
        {
            hex = hex.Replace("-", "");
            hex = hex.Replace("0x", "");
            hex = hex.Replace(",", "");
            hex = hex.Replace(" ", "");

            int numChars = hex.Length;
            byte[] bytes = new byte[numChars / 2];
            for (int i = 0; i < numChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// BitConverter writes uppercase pairs joined by dashes, such as "12-AB"; each dash is then
        /// replaced by separator, so " " gives "12 AB".
        /// </summary>
        public static String ByteArrayToHexString(byte[] bytes, string separator = "")
        {
            return BitConverter.ToString(bytes).Replace("-", separator);
        }
    }
}
