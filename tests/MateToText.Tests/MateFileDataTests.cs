/*
 * Checks MateFileData.TryLoadMateFileAsync on files built byte by byte with MateBytes. The cases
 * are a full file with every amount kind, a text amount under a culture with swapped separators,
 * and short or damaged files. The call returns a MateFileLoadInfoType directly and fills
 * CategoryLists, MemoList and DayItem, which the asserts then read back.
 */
using System;
using System.Globalization;
using System.Linq;
using MoneyMate2.Settings;
using MoneyMate2.Settings.MateFileCommon;
using Xunit;
using static MateToText.Tests.MateBytes;

namespace MateToText.Tests
{
    /// <summary>ジョブ 2: MateFileData.TryLoadMateFileAsync で .mate ファイルを読み込みます。</summary>
    public class MateFileDataTests
    {
        [Fact]
        public void TryLoad_Layout1_ReadsEveryAmountKindCategoryAndMemo()
        {
            // The entries pair amount kinds with widths: kind 0 with a 2-byte amount, 1 with 4
            // bytes, 2 with 8, and 3 with UTF-16 text led by its byte count, 10 for the five
            // characters of 98765.
            byte[] file = Join(new byte[] { 0x6D, 0x41, 0x74, 0x45, 0x01, 0x01 },
                Sized(3, Text("食費\r\n\t給与\r\n日用品")),
                new byte[] { 0x02 }, Sized(3, Text("昼食\r\n夕食")),
                new byte[] { 0x03, 1, 125, 1 },
                Month(12, 3,
                    Sized(3, new[] { Flag(1, true, 0) }, Int(1200, 2), new byte[] { 1, 0 }),
                    Sized(3, new[] { Flag(10, false, 1) }, Int(250000, 4), new byte[] { 0, 0x80 }, Text("手当")),
                    Sized(3, new[] { Flag(20, true, 2) }, Int(5000000000, 8), new byte[] { 0x80 | 4 }, Text("医療"), new byte[] { 1 }),
                    Sized(3, new[] { Flag(31, true, 3), (byte)10 }, Text("98765"), new byte[] { 0, 0x80 })));
            var data = new MateFileData();

            Assert.Equal(MateFileLoadInfoType.Correct, data.TryLoadMateFileAsync(Save(file)));

            // The tab before 給与 in the category text puts it in the income list. That leaves 食費
            // and 日用品 as expense categories 0 and 1, so category byte 1 in the first entry gives
            // 日用品.
            Assert.Equal(new[] { "給与" }, data.CategoryLists.Income.Select(item => item.Name));
            // Category byte 0x80 | 4 in the third entry is followed by the 4-byte name 医療, which
            // becomes an undefined expense.
            Assert.Equal(new[] { "医療" }, data.CategoryLists.UndefinedExpense.Select(item => item.Name));
            // Memo byte 0x80 takes the text ending the entry as the memo: 手当 in the second entry
            // and nothing in the last, hence that row's trailing space.
            Assert.Equal(
                new[]
                {
                    "2025/12/1 True 日用品 1200 昼食",
                    "2025/12/10 False 給与 250000 手当",
                    "2025/12/20 True 医療 5000000000 夕食",
                    "2025/12/31 True 食費 98765 ",
                },
                data.DayItem.Select(item => $"{item.Year}/{item.Month}/{item.Day} {item.IsExpense} {item.Category} {item.Amount} {item.Memo}"));
        }

        [Fact]
        public void TryLoad_Layout1_ReadsTextAmountWithDotUnderCommaCulture()
        {
            byte[] file = Join(new byte[] { 0x6D, 0x41, 0x74, 0x45, 0x01, 0x01 },
                Sized(3, Text("食費")), new byte[] { 0x02 }, Sized(3), new byte[] { 0x03, 1, 125, 1 },
                Month(12, 3, Sized(3, new[] { Flag(31, true, 3), (byte)12 }, Text("1234.5"), new byte[] { 0, 0x80 })));
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // Under this culture, a parse of 1234.5 that followed the current culture would not
            // give 1234.5m, so the assert shows the text amount is read without the current
            // culture.
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            try
            {
                var data = new MateFileData();

                Assert.Equal(MateFileLoadInfoType.Correct, data.TryLoadMateFileAsync(Save(file)));
                Assert.Equal(1234.5m, data.DayItem.Single().Amount);
            }
            finally
            {
                // Restored in finally so a failing assert cannot leave the altered culture on this
                // thread.
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Theory]
        [InlineData("6D41744502", MateFileLoadInfoType.NotMateFile)]
        [InlineData("6D4174580200", MateFileLoadInfoType.NotMateFile)]
        [InlineData("6D417445010100000002000000", MateFileLoadInfoType.NotMateFile)]
        [InlineData("6D4174450300", MateFileLoadInfoType.UnknownError)]
        [InlineData("6D41744502010900000000", MateFileLoadInfoType.UnknownError)]
        [InlineData("6D4174450201010A000000", MateFileLoadInfoType.UnknownError)]
        [InlineData("6D417445010100000002000000030103", MateFileLoadInfoType.UnknownError)]
        [InlineData("6D4174450200", MateFileLoadInfoType.Correct)]
        public void TryLoad_ReportsStatusOfShortBrokenOrEmptyFiles(string hex, MateFileLoadInfoType expected)
        {
            var data = new MateFileData();

            Assert.Equal(expected, data.TryLoadMateFileAsync(Save(Convert.FromHexString(hex))));

            // Whatever status a case reports, even Correct, all three lists must still be empty
            // afterwards.
            Assert.Empty(data.DayItem);
            Assert.Empty(data.CategoryLists.Expense);
            Assert.Empty(data.MemoList);
        }
    }
}
