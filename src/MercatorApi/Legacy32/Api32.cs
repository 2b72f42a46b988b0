/*
 * Computes a SHA-1 style hex digest of a string, doing all 32-bit arithmetic through helpers that
 * work on binary digit strings and keep results in long values. cropToInt32 keeps the low 32 bits
 * of any long. The shift, logic and rotate helpers crop their inputs first and return signed
 * 32-bit results widened to long, so sums in the rounds may grow past 32 bits until the next
 * helper or the final crop trims them. Xsha1 pads the message, splits it into 64-character blocks,
 * expands each block to 80 words and runs four rounds of twenty steps.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.SqlClient;
using JalreDex;
using Ionic.Zip;
using ValreZo;
using static MercatorApi.Api;
using System.Windows.Forms;
using MercatorApi;
using System.IO.Ports;

namespace MercatorApi.Legacy32
{
	/// <summary>
	/// Opérations binaires sur 32 bits et calcul SHA-1 reproduisant le comportement de l'ancienne version 32 bits.
	/// </summary>
	public class Api32
	{
		const long maxint = 2147483647;

		/// <summary>
		/// return bits 32 of long number, or convert int32 to binary string
		/// </summary>
		public static string Int32ToBinaryString(long l)
		{
			int i = cropToInt32(l);
			return Int32ToBinaryString(i);
		}
		/// <summary>
		/// return bits 32 of int32 value
		/// </summary>
		public static string Int32ToBinaryString(int n)
		{ return Convert.ToString(n, 2).PadLeft(32, '0'); }

		/// <summary>
		/// convert to string of bits to int32
		/// </summary>
		public static int BinaryStringToInt32(string s)
		{
			// Exactly 32 digits are read as two's complement, so "1" followed by 31 zeros gives
			// int.MinValue.
			if (s.Length > 32)
				throw new System.ApplicationException("Parameter string should not exceed 32 char length");
			return Convert.ToInt32(s, 2);
		}

		/// <summary>
		/// convert LONG to Int32 keeping the 32 significant bits of Long
		/// </summary>
		private static int cropToInt32(long l)
		{
			// Convert.ToString gives the two's-complement bits of a negative long, so the last 32
			// digits are the low 32 bits. Example: 4294967301 (2^32 + 5) gives 5, and 4023233417
			// gives a negative int.
			string s = Convert.ToString(l, 2).PadLeft(64, '0');
			return BinaryStringToInt32(s.Substring(32, 32));
		}


		public static long BitLShift(long l, int n)
		{
			string s = Int32ToBinaryString(l);
			// Drops the top n digits and pads n zeros on the right. n must be between 0 and 32,
			// and n = 32 gives 0.
			return BinaryStringToInt32(s.Substring(n, 32 - n) + Replicate("0", n));
		}

		public static long BitRShift(long l, int n)
		{
			string s = Int32ToBinaryString(l);
			// This is a logical shift: zeros enter on the left, so the sign bit is not copied.
			return BinaryStringToInt32(Replicate("0", n) + s.Substring(0, 32 - n));
		}

		public static long BitAnd(long l1, long l2)
		{
			int i1 = cropToInt32(l1);
			int i2 = cropToInt32(l2);
			return (i1 & i2);
		}

		public static long BitOr(long l1, long l2)
		{
			int i1 = cropToInt32(l1);
			int i2 = cropToInt32(l2);
			return (i1 | i2);
		}

		public static long BitOr(long l1, long l2, long l3)
		{
			int i1 = cropToInt32(l1);
			int i2 = cropToInt32(l2);
			int i3 = cropToInt32(l3);
			return (i1 | i2 | i3);
		}

		public static long BitXor(long l1, long l2)
		{
			int i1 = cropToInt32(l1);
			int i2 = cropToInt32(l2);
			return (i1 ^ i2);
		}
		public static long BitXor(long l1, long l2, long l3)
		{
			int i1 = cropToInt32(l1);
			int i2 = cropToInt32(l2);
			int i3 = cropToInt32(l3);
			return (i1 ^ i2 ^ i3);
		}

		public static long BitXor(long l1, long l2, long l3, long l4)
		{
			int i1 = cropToInt32(l1);
			int i2 = cropToInt32(l2);
			int i3 = cropToInt32(l3);
			int i4 = cropToInt32(l4);
			return (i1 ^ i2 ^ i3 ^ i4);
		}
		public static long BitNot(long l)
		{
			int i = cropToInt32(l);
			return ~i;
		}
		public static long BitLRotate(int nBits, long nWord)
		{
			// The two shifted parts share no set bits, so adding them equals OR-ing them in the
			// low 32 bits. Example: BitLRotate(1, 0x80000001) adds 2 and 1 to give 3.
			return BitLShift(nWord, nBits) + BitRShift(nWord, 32 - nBits);
		}


		public static string Xsha1(String cMessage)
		{

			// These are the SHA-1 starting words, kept in long so that values above int.MaxValue
			// fit. The leading zero on H3 is ignored, since C# has no octal literals.
			long H0 = 1732584193;
			long H1 = 4023233417;
			long H2 = 2562383102;
			long H3 = 0271733878;
			long H4 = 3285377520;

			//' Pre-processing:
			//' append the bit '1' to the message
			//' append k bits '0', where k is the minimum number >= 0
			//' such that the resulting message length is congruent to 56 (mod 64)
			//' append length of message (before pre-processing), in bits, as 64-bit big-endian integer

			//' string concatenations here replace proper manipulation of booleans
			//' however the speed penalty is substantial for large numbers of iterations

			int nblocks = cMessage.Length / 64; //' number of 512 bit message blocks

			// Both values count characters, each taken as one byte: lenbits is the total character
			// count and imod512 the number of characters in the last partial 64-character block.
			int lenbits = cMessage.Length;
			int imod512 = lenbits % 64;

			//' check for final incomplete block
			if (imod512 > 0 || lenbits == 0)
			{
				nblocks += 1;
				// Padding adds a 0x80 character, zeros and 8 length bytes. When more than 55
				// characters are left they do not fit in one block, so a second block is added.
				// Example: 60 characters left get 0x80, 59 zeros and 8 bytes, 128 in all.
				if (imod512 > 55)
				{
					//'    append ",1" + 64 - imod512 + 55 more zeroes"
					cMessage = cMessage + ChrInternal((int)Math.Pow(2, 7)) + Replicate(ChrInternal(0), 64 - imod512 + 55);
					nblocks += 1;
				}
				else
				{
					// Example: 3 characters get 0x80, 52 zeros and the 8 length bytes, filling one
					// 64-character block.
					cMessage = cMessage + ChrInternal((int)Math.Pow(2, 7)) + Replicate(ChrInternal(0), 55 - imod512);
				}

				// The bit length (characters times 8) is split into high and low 32-bit halves,
				// which are appended big-endian, highest byte first.
				uint numb2 = (uint)(lenbits * 8.0 / Math.Pow(2, 32));
				uint numb1 = (uint)(lenbits * 8.0 % Math.Pow(2, 32));

				cMessage = cMessage + ChrInternal((int)BitAnd(BitRShift(numb2, 24), 255)) + ChrInternal((int)BitAnd(BitRShift(numb2, 16), 255)) + ChrInternal((int)BitAnd(BitRShift(numb2, 8), 255)) + ChrInternal((int)BitAnd(numb2, 255)) + ChrInternal((int)BitAnd(BitRShift(numb1, 24), 255)) + ChrInternal((int)BitAnd(BitRShift(numb1, 16), 255)) + ChrInternal((int)BitAnd(BitRShift(numb1, 8), 255)) + ChrInternal((int)BitAnd(numb1, 255));
			}

			//' process the message in successive 512-bit chunks **: 
			for (int iBlock = 1; iBlock <= nblocks; iBlock++)
			{
				//' break chunk into sixteen 32-bit words w(j), 0 = j = 15 **:
				string CurrChunk = cMessage.Substring(64 * (iBlock - 1), 64);
				// Index 0 is unused; w[1] to w[80] match the one-based loop counters.
				long[] w = new long[81];

				for (int t = 1; t <= 16; t++)
				{
					// Each word packs four characters big-endian by their Asc codes, with the
					// first character in the top byte.
					w[t] = BitLShift(Asc(CurrChunk.Substring((t - 1) * 4, 1)), 24) + BitLShift(Asc(CurrChunk.Substring((t - 1) * 4 + 1, 1)), 16) + BitLShift(Asc(CurrChunk.Substring((t - 1) * 4 + 2, 1)), 8) + Asc(CurrChunk.Substring((t - 1) * 4 + 3, 1));
				}

				//' extend the sixteen 32-bit words into eighty 32-bit words:
				for (int t = 17; t <= 80; t++)
				{
					// Words 17 to 80 are the XOR of four earlier words, rotated left by one bit.
					w[t] = BitLRotate(1, BitXor(w[t - 3], w[t - 8], w[t - 14], w[t - 16]));
				}

				//' Initialize hash value for this chunk:
				long A = H0;
				long B = H1;
				long C = H2;
				long D = H3;
				long E = H4;

				for (int t = 1; t <= 20; t++)
				{
					// Each step rotates A by 5 and adds the round function, E, the word and the
					// round constant, then shifts the five registers along. TEMP may exceed 32
					// bits until the next helper crops it.
					long TEMP = BitLRotate(5, A) + BitOr(BitAnd(B, C), BitAnd(BitNot(B), D)) + E + w[t] + 1518500249;
					E = D;
					D = C;
					C = BitLRotate(30, B);
					B = A;
					A = TEMP;
				}

				for (int t = 21; t <= 40; t++)
				{
					long TEMP = BitLRotate(5, A) + BitXor(B, C, D) + E + w[t] + 1859775393;
					E = D;
					D = C;
					C = BitLRotate(30, B);
					B = A;
					A = TEMP;
				}

				for (int t = 41; t <= 60; t++)
				{
					long TEMP = BitLRotate(5, A) + BitOr(BitAnd(B, C), BitAnd(B, D), BitAnd(C, D)) + E + w[t] + 2400959708;
					E = D;
					D = C;
					C = BitLRotate(30, B);
					B = A;
					A = TEMP;
				}

				for (int t = 61; t <= 80; t++)
				{
					long TEMP = BitLRotate(5, A) + (B ^ C ^ D) + E + w[t] + 3395469782;
					E = D;
					D = C;
					C = BitLRotate(30, B);
					B = A;
					A = TEMP;
				}

				//' Add this chunk's hash to result so far:
				H0 += A;
				H1 += B;
				H2 += C;
				H3 += D;
				H4 += E;
			}

			// Each state word is cropped to 32 bits and printed as 8 upper-case hex digits.
			// Negative ints print in two's-complement form, so the result is always 40 hex
			// characters.
			string hh0 = cropToInt32(H0).ToString("X").PadLeft(8, '0');
			string hh1 = cropToInt32(H1).ToString("X").PadLeft(8, '0');
			string hh2 = cropToInt32(H2).ToString("X").PadLeft(8, '0');
			string hh3 = cropToInt32(H3).ToString("X").PadLeft(8, '0');
			string hh4 = cropToInt32(H4).ToString("X").PadLeft(8, '0');

			return hh0 + hh1 + hh2 + hh3 + hh4;

		}
	}
}
