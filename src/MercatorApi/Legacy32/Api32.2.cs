/*
 * Emulates unsigned 32-bit bit operations on long values by turning them into 32-character binary
 * strings and back, then uses those helpers to compute a SHA-1 hex digest of a string. Each helper
 * first cuts its inputs to the low 32 bits through Int64ToInt32, so results are signed ints
 * widened to long and may be negative. Xsha1 pads the message, hashes it in 64-character blocks
 * and keeps its sums as long, with 32-bit wraparound coming from later truncation.
 */
using System;

namespace MercatorApi.Legacy32
{
    public class Api32
    {
        const long INT32_MAXVEALUE = 0x7FFFFFFF;

        public static string Int32ToBinaryString(long l)
        {
            return Int32ToBinaryString(Int64ToInt32(l));
        }
        public static string Int32ToBinaryString(int n)
        {
            // Convert.ToString gives two's complement for negative ints, so -1 yields 32 ones, and
            // PadLeft fills short positive values: 5 becomes 29 zeros then 101.
            return Convert.ToString(n, 2).PadLeft(32, '0');
        }

        public static int BinaryStringToInt32(string s)
        {
            // Shorter strings are accepted. A 32-digit string starting with 1 parses as negative:
            // 1 followed by 31 zeros gives -2147483648.
            if (s.Length > 32)
            {
                throw new ApplicationException("Invalid Binary String [Int32]");
            }

            return (int)Convert.ToInt32(s, 2);
        }

        private static int Int64ToInt32(long l)
        {
            // Keeps only the low 32 bits of the 64-bit form. 0x100000005 gives 5, and 0xEFCDAB89
            // gives -271733879 because its bit 31 becomes the sign.
            string s = Convert.ToString(l, 2).PadLeft(64, '0');
            return BinaryStringToInt32(s.Substring(32, 32));
        }

        public static long BitLShift(long l, int n)
        {
            string s = Int32ToBinaryString(l);

            int len = s.Length;
            string sh = s.Substring(n, 32 - n);
            string r = Api.Replicate("0", n);
            
            // Drops the first n digits and appends n zeros, a logical left shift inside 32 bits. n
            // must be 0 to 32 or Substring throws. Example: l=1, n=31 gives -2147483648.
            return BinaryStringToInt32(s.Substring(n, 32 - n) + Api.Replicate("0", n));
        }

        public static long BitRShift(long l, int n)
        {
            string s = Int32ToBinaryString(l);
            // Prepends zeros, so the shift is unsigned: -1 shifted by 28 gives 15.
            return BinaryStringToInt32(Api.Replicate("0", n) + s.Substring(0, 32-n));
        }

        /// <summary>
        /// BitAnd(0xFFFFFFFF, 0xFF) gives 255, but any result with bit 31 set comes back negative.
        /// </summary>
        public static long BitAnd(long l1, long l2)
        {

            int i32_1 = Int64ToInt32(l1);
            int i32_2 = Int64ToInt32(l2);

            return i32_1 & i32_2;
        }
        public static long BitOr(long l1, long l2)
        {

            int i32_1 = Int64ToInt32(l1);
            int i32_2 = Int64ToInt32(l2);

            return i32_1 | i32_2;
        }
        public static long BitOr(long l1, long l2, long l3)
        {

            int i32_1 = Int64ToInt32(l1);
            int i32_2 = Int64ToInt32(l2);
            int i32_3 = Int64ToInt32(l3);

            return i32_1 | i32_2 | i32_3;
        }
        public static long BitXor(long l1, long l2)
        {

            int i32_1 = Int64ToInt32(l1);
            int i32_2 = Int64ToInt32(l2);

            return i32_1 ^ i32_2;
        }
        public static long BitXor(long l1, long l2, long l3)
        {

            int i32_1 = Int64ToInt32(l1);
            int i32_2 = Int64ToInt32(l2);
            int i32_3 = Int64ToInt32(l3);

            return i32_1 ^ i32_2 ^ i32_3;
        }
        public static long BitXor(long l1, long l2, long l3, long l4)
        {

            int i32_1 = Int64ToInt32(l1);
            int i32_2 = Int64ToInt32(l2);
            int i32_3 = Int64ToInt32(l3);
            int i32_4 = Int64ToInt32(l4);

            return i32_1 ^ i32_2 ^ i32_3 ^ i32_4;
        }

        public static long BitNot(long l)
        {

            int i32 = Int64ToInt32(l);

            return ~i32;
        }


        /// <summary>
        /// The two shifted parts share no set bits, so their long sum has the same low 32 bits as
        /// their OR, even when BitLShift is negative. Rotating 0x40000000 by 1 gives -2147483648 +
        /// 0, which is 0x80000000. nBits must be 0 to 32.
        /// </summary>
        public static long BitLRotate(int nBits,  long nWord)
        {
            if (nBits == 30)
            {
                long a, b;
                a = BitLShift(nWord, nBits);
                b = BitRShift(nWord, 32 - nBits);
            }
            return BitLShift(nWord, nBits) + BitRShift(nWord, 32 - nBits);
        }

        #region SHA1

        public static string Xsha1(string cMessage)
        {
            long H0, H1, H2, H3, H4;
            int a, b, c, d, e;
            int k;
            uint i, j;
            int nBlks;

            string cBlk;
            long[] W = new long[80 + 1];
            int t, t2, t3, t4;
            long nA, nB, nC, nD, nE;
            long TEMP;

            // These are the SHA-1 initial hash values. They are held in long so additions cannot
            // overflow before truncation.
            H0 = 0x67452301; H1 = 0xEFCDAB89;
            H2 = 0x98BADCFE; H3 = 0x10325476;
            H4 = 0xC3D2E1F0;

            // Padding happens only for an empty message or a length that is not a multiple of 64.
            // Otherwise the blocks are hashed with no 0x80 marker and no length bytes.
            nBlks = cMessage.Length / 64;
            int len = cMessage.Length;
            int rem = len % 64;
            if ((rem) > 0 || (cMessage.Length == 0))
            {
                nBlks = nBlks + 1;
                // The marker and 8 length bytes must fit. rem=60 gives 60+1+59+8=128 characters,
                // two blocks. rem=10 gives 10+1+45+8=64.
                if (rem > 55)
                {
                    cMessage = cMessage + Api.Chr((int)Math.Pow(2, 7)) + Api.Replicate(Api.Chr(0), 64 - rem + 55);
                    nBlks = nBlks + 1;
                }
                else
                    cMessage = cMessage + Api.Chr((int)Math.Pow(2, 7)) + Api.Replicate(Api.Chr(0), 55 - rem);
               
                // i and j are the high and low 32 bits of the bit length, appended as eight
                // big-endian bytes; len=3 gives i=0 and j=24.
                i = (uint)(len * 8 / (System.Math.Pow(2, 32)));
                j = (uint)(len * 8 % (System.Math.Pow(2, 32)));

                cMessage = cMessage +
                    Api.Chr((int)Api32.BitAnd(Api32.BitRShift(i, 24), 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(Api32.BitRShift(i, 16), 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(Api32.BitRShift(i, 8), 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(i, 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(Api32.BitRShift(j, 24), 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(Api32.BitRShift(j, 16), 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(Api32.BitRShift(j, 8), 0xFF)) +
                    Api.Chr((int)Api32.BitAnd(j, 0xFF));
            }
            for (k = 1; k <= nBlks; k++)
            {
                cBlk = cMessage.Substring(64 * (k - 1), 64);

                // W runs from 1 to 80, and slot 0 is unused. Each of the first 16 words packs four
                // characters big-endian.
                for (int rword = 1; rword <= 16; rword++)
                    W[rword] = Api32.BitLShift(Api.Asc(cBlk.Substring((rword - 1) * 4, 1)), 24) +
                            Api32.BitLShift(Api.Asc(cBlk.Substring((rword - 1) * 4 + 1, 1)), 16) +
                            Api32.BitLShift(Api.Asc(cBlk.Substring((rword - 1) * 4 + 2, 1)), 8) +
                            (Api.Asc(cBlk.Substring((rword - 1) * 4 + 3, 1)));

                for (int rword = 17; rword <= 80; rword++)
                    W[rword] = Api32.BitLRotate(1, Api32.BitXor(W[rword - 3], W[rword - 8], W[rword - 14], W[rword - 16]));

                nA = H0;
                nB = H1;
                nC = H2;
                nD = H3;
                nE = H4;
                // TEMP is an unreduced long sum, cut to 32 bits when the next helper reads it. ~nB
                // flips the whole long, but BitAnd keeps only its low 32 bits.
                for (t = 1; t <= 20; t++) //0 <= t <= 19)
                {
                    TEMP = (Api32.BitLRotate(5, nA) + (Api32.BitOr(Api32.BitAnd(nB, nC), Api32.BitAnd(~nB, nD))) + nE + W[t] + 0x5A827999);
                    long a1 = Api32.BitAnd(nB, nC);
                    long a2 = Api32.BitOr(Api32.BitAnd(nB, nC), Api32.BitAnd(~nB, nD));
                    nE = nD;
                    nD = nC;
                    nC = Api32.BitLRotate(30, nB);
                    nB = nA;
                    nA = TEMP;
                }

                // The rounds are 21 to 40 with XOR, 41 to 60 with majority and 61 to 80 with XOR,
                // each using its SHA-1 constant.
                for (t2 = 21; t2 <= 40; t2++) //(20 <= t2 && t2 <= 39)
                {
                    TEMP = (Api32.BitLRotate(5, nA) + (Api32.BitXor(nB, nC, nD)) + nE + W[t2] + 0x6ED9EBA1);
                    nE = nD;
                    nD = nC;
                    nC = Api32.BitLRotate(30, nB);
                    nB = nA;
                    nA = TEMP;
                }

                for (t3 = 41; t3 <= 60; t3++) //(40 <= t <= 59)
                {
                    TEMP = (Api32.BitLRotate(5, nA) + (Api32.BitOr(Api32.BitAnd(nB, nC), Api32.BitAnd(nB, nD), Api32.BitAnd(nC, nD))) + nE + W[t3] + 0x8F1BBCDC);
                    
                    nE = nD;
                    nD = nC;
                    nC = Api32.BitLRotate(30, nB);
                    nB = nA;
                    nA = TEMP;
                }

                for (t4 = 61; t4 <= 80; t4++) //60 <= t4 <= 79
                {
                    TEMP = (Api32.BitLRotate(5, nA) + (nB ^ nC ^ nD) + nE + W[t4] + 0xCA62C1D6);
                    nE = nD;
                    nD = nC;
                    nC = Api32.BitLRotate(30, nB);
                    nB = nA;
                    nA = TEMP;
                }

                H0 = H0 + nA;
                H1 = H1 + nB;
                H2 = H2 + nC;
                H3 = H3 + nD;
                H4 = H4 + nE;

            }
            a = Api32.Int64ToInt32(H0);
            b = Api32.Int64ToInt32(H1);
            c = Api32.Int64ToInt32(H2);
            d = Api32.Int64ToInt32(H3);
            e = Api32.Int64ToInt32(H4);

            // x8 prints a negative int as two's complement, so -271733879 becomes efcdab89.
            string s0 = a.ToString("x8").PadLeft(8, '0');
            string s1 = b.ToString("x8").PadLeft(8, '0');
            string s2 = c.ToString("x8").PadLeft(8, '0');
            string s3 = d.ToString("x8").PadLeft(8, '0');
            string s4 = e.ToString("x8").PadLeft(8, '0');
            return s0 + s1 + s2 + s3 + s4;
        }
        #endregion
    }
}
