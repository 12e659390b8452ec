/*
 * Builds the byte sequences of test .mate files. Strings become UTF-16LE, integers are cut to a
 * given width, and parts are joined or prefixed with their length, so a test can describe a whole
 * file as nested calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace MateToText.Tests
{
    /// <summary>テスト用の .mate ファイルのバイト列を組み立てます。</summary>
    internal static class MateBytes
    {
        /// <summary>UTF-16LE の文字列。</summary>
        public static byte[] Text(string text)
        {
            return Encoding.Unicode.GetBytes(text);
        }

        /// <summary>リトルエンディアンの整数の下位 size バイト。</summary>
        public static byte[] Int(long value, int size)
        {
            // BitConverter follows machine byte order. On a little-endian machine the first size
            // bytes are the low-order ones, so Int(1200, 2) gives B0 04.
            return BitConverter.GetBytes(value)[..size];
        }

        public static byte[] Join(params byte[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }

        /// <summary>長さ (lengthSize バイト) を前に付けたデータ。</summary>
        public static byte[] Sized(int lengthSize, params byte[][] parts)
        {
            byte[] content = Join(parts);
            // The prefix counts bytes, not characters: the 6-character 昼食\r\n夕食 is 12 bytes,
            // giving 0C 00 00 with lengthSize 3. Sized(3) with no parts gives three zero bytes.
            return Join(Int(content.Length, lengthSize), content);
        }

        /// <summary>日・収支・金額の種別を表すフラグバイト。</summary>
        public static byte Flag(int day, bool isExpense, int amountKind = 0)
        {
            // The day sits from bit 3 up, bit 2 marks income, and amountKind fills the low bits,
            // e.g. Flag(10, false, 1) = 80 | 4 | 1 = 85.
            return (byte)((day << 3) | (isExpense ? 0 : 0x04) | amountKind);
        }

        /// <summary>一か月分の登録データ: 月、件数 (countSize バイト)、各データ。</summary>
        public static byte[] Month(int month, int countSize, params byte[][] entries)
        {
            return Join(new[] { (byte)month }, Int(entries.Length, countSize), Join(entries));
        }

        /// <summary>一時ファイルに保存してパスを返します。</summary>
        public static string Save(byte[] bytes)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
