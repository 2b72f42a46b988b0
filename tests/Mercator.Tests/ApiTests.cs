/*
 * Fixed-input checks of the MercatorApi helpers, each comparing one call with its expected string
 * or number. The attribute below turns off parallel runs for the whole assembly. Other tests in it
 * change static state such as Api.IsWeb and use a fixed port.
 */
using System;
using MercatorApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mercator.Tests
{
    public class ApiTests
    {
        [Fact]
        public void StrExtract_takes_the_nth_delimited_field_and_needs_the_end_delimiter()
        {
            // Fields are counted from 1 after the start delimiter. The string has only three
            // fields, so asking for the fourth gives an empty string.
            Assert.Equal("2", Api.StrExtract("|2|5|T|", "|", "|", 1));
            Assert.Equal("T", Api.StrExtract("|2|5|T|", "|", "|", 3));
            Assert.Equal("", Api.StrExtract("|2|5|T|", "|", "|", 4));
            // App= is found, but no end delimiter follows, so nothing is returned; the next line
            // has one.
            Assert.Equal("", Api.StrExtract("App=Tool", "App=", ";"));
            Assert.Equal("Tool", Api.StrExtract("Server=S;App=Tool;", "App=", ";"));
        }

        [Fact]
        public void Transform_uses_a_point_and_the_given_format()
        {
            // The decimal separator is a point, and a format string is applied when given.
            Assert.Equal("12.5", Api.Transform(12.5));
            Assert.Equal("1234.50", Api.Transform(1234.5, "0.00"));
        }

        [Fact]
        public void Iif_langue_picks_the_text_of_the_language()
        {
            Assert.Equal("Abandon", Api.Iif_langue(ApiLangues.F, IifLangueEnum.Cancel));
            // An int index is accepted where the enum is.
            Assert.Equal("Annuleren", Api.Iif_langue(ApiLangues.N, 1));
            // With four texts, D takes the first. With fewer texts than languages, D takes the
            // first of three and N the second of two.
            Assert.Equal("d", Api.Iif_langue(ApiLangues.D, "d", "e", "n", "f"));
            Assert.Equal("e", Api.Iif_langue(ApiLangues.D, "e", "n", "f"));
            Assert.Equal("other", Api.Iif_langue(ApiLangues.N, "f", "other"));
        }

        [Fact]
        public void Path_helpers_split_both_kinds_of_separator()
        {
            // AddBS keeps the kind of separator the path already uses and adds one only when it is
            // missing.
            Assert.Equal("/data/rep/", Api.AddBS("/data/rep"));
            Assert.Equal(@"C:\rep\", Api.AddBS(@"C:\rep\"));
            Assert.Equal(@"sql:\docs\", Api.AddBS(@"sql:\docs"));
            // JustExt gives only the last extension, and a dot in a folder name isn't taken for
            // one.
            Assert.Equal(@"C:\rep\sub", Api.JustPath(@"C:\rep\sub\file.tar.gz"));
            Assert.Equal("file.tar.gz", Api.JustFName("/rep/file.tar.gz"));
            Assert.Equal("gz", Api.JustExt("/rep/file.tar.gz"));
            Assert.Equal("", Api.JustExt("/rep.d/file"));
        }

        [Fact]
        public void CryptStr_is_its_own_inverse_and_depends_on_the_key()
        {
            // The key is made of control characters. Applying CryptStr twice with the same key
            // gives the input back, and a different key gives a different result.
            string key = Api.Chr(1) + Api.Chr(2) + Api.Chr(1) + Api.Chr(0);
            string crypted = Api.CryptStr("MERCDB", key);
            Assert.NotEqual("MERCDB", crypted);
            Assert.Equal("MERCDB", Api.CryptStr(crypted, key));
            Assert.NotEqual(crypted, Api.CryptStr("MERCDB", Api.Chr(3)));
        }

        [Fact]
        public void Xsha1_gives_the_sha1_in_upper_case_hex()
        {
            Assert.Equal("A94A8FE5CCB19BA61C4C0873D391E987982FBBD3", Api.Xsha1("test"));
            Assert.Equal("84983E441C3BD26EBAAE4AA1F95129E5E54670F1", Api.Xsha1("abcdbcdecdefdefgefghfghighijhijkijkljklmklmnlmnomnopnopq"));
        }

        [Fact]
        public void Date_helpers_count_sunday_as_one_and_know_month_lengths()
        {
            // Dow numbers Sunday as 1 and Saturday as 7. MonthLength gives February of 2028 its 29
            // days.
            Assert.Equal(1, Api.Dow(new DateTime(2026, 12, 20)));
            Assert.Equal(7, Api.Dow(new DateTime(2026, 12, 19)));
            Assert.Equal(29, Api.MonthLength(2, 2028));
        }

        [Fact]
        public void Ident_is_unique()
        {
            // Two calls in a row differ, and each result is ten characters long.
            Assert.NotEqual(Api.Ident(), Api.Ident());
            Assert.Equal(10, Api.Ident().Length);
        }
    }
}
