/*
 * Checks MateReader.ReadText end to end, first on a file in the second layout, where every block,
 * group and entry carries a 4-byte length and amounts are 8-byte doubles. It then checks inputs
 * that do not load. The helpers wrap MateBytes so the file reads as tagged blocks, category groups
 * and entries.
 */
using System;
using System.IO;
using MoneyMate2.Settings.MateFileCommon;
using Xunit;
using static MateToText.Tests.MateBytes;

namespace MateToText.Tests
{
    /// <summary>ジョブ 1: ボタンが呼ぶ MateReader.ReadText で .mate ファイルをテキストにします。</summary>
    public class MateReaderTests
    {
        private static byte[] Block(byte tag, params byte[][] content)
        {
            return Join(new[] { tag }, Sized(4, content));
        }

        private static byte[] Group(CategoryType type, string names)
        {
            return Join(new[] { (byte)type }, Sized(4, Text(names)));
        }

        private static byte[] Entry(int day, bool isExpense, double amount, byte category, byte memo, string inlineMemo = "")
        {
            // The flag keeps amount kind 0, and the inline memo text closes the entry after the
            // category and memo bytes.
            return Sized(4, new[] { Flag(day, isExpense) }, BitConverter.GetBytes(amount), new[] { category, memo }, Text(inlineMemo));
        }

        [Fact]
        public void ReadText_Layout2_WritesHeaderAndOneRowPerEntry()
        {
            byte[] file = Join(new byte[] { 0x6D, 0x41, 0x74, 0x45, 0x02, 0x03 },
                Block(0x01, new byte[] { 4 },
                    Group(CategoryType.DefinedExpenseCategory, "食費\r\n日用品"),
                    Group(CategoryType.DefinedIncomeCategory, "給与"),
                    Group(CategoryType.UndefinedExpenseCategory, "交際費"),
                    Group(CategoryType.UndefinedIncomeCategory, "臨時")),
                Block(0x02, Text("昼食\r\n夕食")),
                Block(0x03, new byte[] { 1, 126, 2 },
                    Month(1, 4,
                        Entry(5, true, 1500, 1, 0),
                        Entry(25, false, 300000, 0x80, 0x80, "賞与")),
                    Month(2, 4,
                        Entry(3, true, 4800, 0x80, 1),
                        Entry(25, false, 250000, 0, 0x80))));

            string text = new MateReader().ReadText(Save(file));

            // Category byte 1 picks 日用品, the second defined expense. Byte 0x80 picks the first
            // entry of the undefined list on the entry's own side: 臨時 for income, 交際費 for expense.
            // Expense amounts are written negative, e.g. -1500.
            Assert.Equal(
                "年\t月\t日\t費目\t金額\tメモ\r\n"
                + "2026\t1\t5\t日用品\t-1500\t昼食\r\n"
                + "2026\t1\t25\t臨時\t300000\t賞与\r\n"
                + "2026\t2\t3\t交際費\t-4800\t夕食\r\n"
                + "2026\t2\t25\t給与\t250000\t\r\n",
                text);
        }

        [Fact]
        public void ReadText_FileThatDoesNotLoad_Throws()
        {
            var reader = new MateReader();

            // Assert.Throws needs exactly Exception, so a derived exception type would fail this
            // check.
            var error = Assert.Throws<Exception>(() => reader.ReadText(Save(Text("not a mate file"))));
            Assert.Equal("Mate ファイルを正常に読み込めませんでした。", error.Message);

            // A missing file surfaces as FileNotFoundException rather than as the generic load
            // failure.
            Assert.Throws<FileNotFoundException>(() => reader.ReadText(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mate")));
        }
    }
}
