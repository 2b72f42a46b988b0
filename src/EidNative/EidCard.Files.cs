/*
 * The identity, address and photo files of the eID card, read through ReadRaw on first use. The
 * identity and address files are sequences of tag, length, value; a length byte of FF continues
 * in the next byte. Texts are UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EidNative
{
    public partial class EidCard
    {
        private Identity m_identity;
        private Address m_address;
        private byte[] m_picture;

        /// <summary>
        /// Each file is read from the card only on the first access and then kept in its field; if
        /// ReadRaw throws, nothing is stored and the next access reads the card again.
        /// </summary>
        public Identity Identity => m_identity ?? (m_identity = new Identity(Tlv(ReadRaw(EidFile.Id))));
        public Address Address => m_address ?? (m_address = new Address(Tlv(ReadRaw(EidFile.Address))));
        public byte[] Picture => m_picture ?? (m_picture = ReadRaw(EidFile.Photo));

        /// <summary>
        /// Walks the file as tag, length, value records into a map keyed by tag. Reading stops at a
        /// zero tag byte or when fewer than two bytes remain, so an empty file gives an empty map,
        /// and a tag seen twice keeps its last value.
        /// </summary>
        internal static Dictionary<int, byte[]> Tlv(byte[] file)
        {
            Dictionary<int, byte[]> fields = new Dictionary<int, byte[]>();
            int i = 0;
            while (i + 1 < file.Length && file[i] != 0)
            {
                int tag = file[i++];
                int length = 0;
                byte b;
                // Each FF length byte adds 255 and pulls in the next byte: tag 05 followed by FF
                // 03 gives a length of 255 + 3 = 258.
                do { b = file[i++]; length += b; } while (b == 0xFF && i < file.Length);
                // A length that runs past the end is cut to the bytes left, so a truncated last
                // field yields a shorter value instead of an exception.
                length = Math.Min(length, file.Length - i);
                byte[] value = new byte[length];
                Array.Copy(file, i, value, 0, length);
                fields[tag] = value;
                i += length;
            }
            return fields;
        }

        /// <summary>
        /// A missing tag gives an empty string, and trailing NUL and space padding is trimmed from
        /// a present one.
        /// </summary>
        internal static string Text(Dictionary<int, byte[]> fields, int tag) => fields.TryGetValue(tag, out byte[] v) ? Encoding.UTF8.GetString(v).TrimEnd('\0', ' ') : "";
    }

    public enum Gender { Male, Female }

    public class Identity
    {
        internal Identity(Dictionary<int, byte[]> f)
        {
            CardNr = EidCard.Text(f, 1);
            // The chip number is kept as raw bytes, an empty array when tag 2 is absent.
            ChipNr = f.TryGetValue(2, out byte[] chip) ? chip : new byte[0];
            ValidityBeginDate = NumericDate(EidCard.Text(f, 3));
            ValidityEndDate = NumericDate(EidCard.Text(f, 4));
            NationalNr = EidCard.Text(f, 6);
            Surname = EidCard.Text(f, 7);
            FirstNames = EidCard.Text(f, 8);
            FirstLetterOfThirdGivenName = EidCard.Text(f, 9);
            Nationality = EidCard.Text(f, 10);
            LocationOfBirth = EidCard.Text(f, 11);
            DateOfBirth = BirthDate(EidCard.Text(f, 12));
            // Any text not starting with M, including an empty one, gives Female.
            Gender = EidCard.Text(f, 13).StartsWith("M") ? Gender.Male : Gender.Female;
        }

        public string CardNr { get; }
        public byte[] ChipNr { get; }
        public DateTime ValidityBeginDate { get; }
        public DateTime ValidityEndDate { get; }
        public string NationalNr { get; }
        public string Surname { get; }
        public string FirstNames { get; }
        public string FirstLetterOfThirdGivenName { get; }
        public string Nationality { get; }
        public string LocationOfBirth { get; }
        public DateTime DateOfBirth { get; }
        public Gender Gender { get; }

        /// <summary>dd.mm.yyyy (or dd-mm-yyyy); 1900-01-01 when unreadable.</summary>
        internal static DateTime NumericDate(string s)
        {
            // "31.12.2030" splits into 31, 12 and 2030 and gives 31 December 2030; fewer than
            // three parts or a part that is not a number throws inside the try and falls back to
            // 1900-01-01.
            string[] p = s.Split('.', '-', '/', ' ');
            try { return new DateTime(int.Parse(p[2]), int.Parse(p[1]), int.Parse(p[0])); }
            catch { return new DateTime(1900, 1, 1); }
        }

        /// <summary>Month names as the card writes them in French, Dutch and German.</summary>
        static readonly string[][] months =
        {
            new[] { "JAN" }, new[] { "FEV", "FEB" }, new[] { "MARS", "MAAR", "MÄR", "MAR" }, new[] { "AVR", "APR" },
            new[] { "MAI", "MEI" }, new[] { "JUIN", "JUN" }, new[] { "JUIL", "JUL" }, new[] { "AOUT", "AUG" },
            new[] { "SEPT", "SEP" }, new[] { "OCT", "OKT" }, new[] { "NOV" }, new[] { "DEC", "DEZ" }
        };

        /// <summary>"dd MMM yyyy" with a month name, or dd.mm.yyyy; 1900-01-01 when unreadable.</summary>
        internal static DateTime BirthDate(string s)
        {
            string[] p = s.Split(new[] { ' ', '.', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 3) return new DateTime(1900, 1, 1);
            // FindIndex gives the month row whose spellings contain the upper-cased middle part,
            // so "15 MAAR 1985" hits row 2 and month 3; no match gives -1 + 1 = 0.
            int month = Array.FindIndex(months, m => Array.IndexOf(m, p[1].ToUpperInvariant()) >= 0) + 1;
            // A numeric middle part, as in "15.03.1985", matches no month name and is handed to
            // NumericDate.
            if (month == 0) return NumericDate(s);
            try { return new DateTime(int.Parse(p[2]), month, int.Parse(p[0])); }
            catch { return new DateTime(1900, 1, 1); }
        }
    }

    public class Address
    {
        internal Address(Dictionary<int, byte[]> f)
        {
            StreetAndNumber = EidCard.Text(f, 1);
            Zip = EidCard.Text(f, 2);
            Municipality = EidCard.Text(f, 3);
        }

        public string StreetAndNumber { get; }
        public string Zip { get; }
        public string Municipality { get; }
    }
}
