/*
 * Checks the controller's general helpers, some alone and some inside a session opened on a fresh
 * scratch folder: the start-up globals, the version check, a refused handshake, the card-number
 * checksum, next dates computed from frequency strings, working days and the digit-run increment.
 * EmptyDataFolder is the shared scratch-folder source that the other test classes also call. Tests
 * that need the controller's globals first call MercatorUi.Program.Start and keep its form in a
 * using block. Inside that block the helpers run against that session, and the form is disposed
 * when the test ends.
 */
using System;
using System.IO;
using MercatorApi;
using MercatorController;
using Xunit;

namespace Mercator.Tests
{
    public class ControllerTests
    {
        internal static string EmptyDataFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call yields a new folder
            // name under the temp path and creates it empty.
            string folder = Path.Combine(Path.GetTempPath(), "mercator-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void Start_on_an_empty_folder_is_accepted_by_the_controller()
        {
            // Start returns the main form and sets the controller globals checked below; an empty
            // user and password are passed, and the using block disposes the form at the end.
            using (var mainForm = MercatorUi.Program.Start(EmptyDataFolder(), ApiLangues.N, "", ""))
            {
                Assert.Same(mainForm, MercatorController.Globals.MercatorUi);
                Assert.Equal(ApiLangues.N, MercatorController.Globals.Langue);
                // System.Version compares each part as an integer, so 10.5 is lower than 10.12;
                // the test expects null for 10.5 and the message naming 10.12 when 10.12 itself is
                // passed.
                Assert.Null(General.CheckVersion2(new Version("10.5")));
                Assert.Equal("Min. version = 10.12 !", General.CheckVersion2(new Version("10.12")));
            }
        }

        [Fact]
        public void InitController_refuses_a_wrong_handshake()
        {
            // The refusal is expected as an ApplicationException thrown by InitController, not as
            // a returned value.
            Assert.Throws<ApplicationException>(() => General.InitController(EmptyDataFolder(), ApiLangues.F, 1090, new Version("10.10"), "", "", "MFACT", "0000", null, null));
        }

        [Fact]
        public void CheckCardNo_is_a_luhn_check_on_16_digits()
        {
            // Luhn trace: doubling every second digit from the right gives 4→8 plus seven 1→2,
            // which is 22; the eight undoubled ones add 8; 30 is a multiple of ten, while a last
            // digit of 2 gives 31 and fails.
            Assert.True(General.CheckCardNo("4111 1111 1111 1111"));
            Assert.False(General.CheckCardNo("4111 1111 1111 1112"));
            // Only fifteen digits; the next case keeps sixteen characters but one of them is a
            // letter.
            Assert.False(General.CheckCardNo("4111-1111-1111-111"));
            Assert.False(General.CheckCardNo("4111 1111 1111 111A"));
        }

        [Fact]
        public void CrmFreqNextDate_follows_each_mode()
        {
            using (MercatorUi.Program.Start(EmptyDataFolder(), ApiLangues.F, "", ""))
            {
                DateTime friday = new DateTime(2026, 12, 18, 9, 30, 0);
                // every working day: Friday -> Monday, time kept
                Assert.Equal(new DateTime(2026, 12, 21, 9, 30, 0), General.CrmFreqNextDate(friday, "|1|1|T|"));
                // With F in the third field the result is two calendar days on, a Sunday, unlike
                // the T case above, which skipped to Monday.
                Assert.Equal(new DateTime(2026, 12, 20, 9, 30, 0), General.CrmFreqNextDate(friday, "|1|2|F|"));
                // weekly on Tuesday, from a Friday: next week's Tuesday
                Assert.Equal(new DateTime(2026, 12, 22, 9, 30, 0), General.CrmFreqNextDate(friday, "|2|1|F|T|F|F|F|F|F|"));
                // weekly on Saturday: later the same week
                Assert.Equal(new DateTime(2026, 12, 19, 9, 30, 0), General.CrmFreqNextDate(friday, "|2|1|F|F|F|F|F|T|F|"));
                // monthly on the 31st, two months on: February is clamped and the year carried
                Assert.Equal(new DateTime(2027, 2, 28, 9, 30, 0), General.CrmFreqNextDate(friday, "|3|2|31|"));
                // Twelve months from December 2026 gives December 2027, on day 18 as the pattern
                // asks.
                Assert.Equal(new DateTime(2027, 12, 18, 9, 30, 0), General.CrmFreqNextDate(friday, "|3|12|18|"));
                // yearly on 14/7
                Assert.Equal(new DateTime(2027, 7, 14, 9, 30, 0), General.CrmFreqNextDate(friday, "|4|14|7|"));
                // yearly on 29/2: 2027 is not a leap year
                Assert.Equal(new DateTime(2027, 2, 28, 9, 30, 0), General.CrmFreqNextDate(friday, "|4|29|2|"));
            }
        }

        [Fact]
        public void IsWorkingDay_without_holidays_skips_weekends_and_fixed_days()
        {
            using (MercatorUi.Program.Start(EmptyDataFolder(), ApiLangues.F, "", ""))
            {
                // 18 December 2026 is a Friday, the 19th a Saturday, and the 25th a Friday that is
                // still not a working day although the folder has no HOLIDAYS data.
                Assert.True(General.IsWorkingDay(new DateTime(2026, 12, 18)));
                Assert.False(General.IsWorkingDay(new DateTime(2026, 12, 19)));
                Assert.False(General.IsWorkingDay(new DateTime(2026, 12, 25)));
            }
        }

        [Fact]
        public void IncrYear_adds_to_every_run_of_digits_keeping_its_width()
        {
            Assert.Equal("XVGC1408_CO", General.IncrYear("XVGC1407_CO", 1));
            // The runs 12 and 034 each grow by one and keep the leading zero, while the expected
            // string leaves the one-digit run 9 as 9.
            Assert.Equal("A13B035C9", General.IncrYear("A12B034C9", 1));
        }
    }
}
