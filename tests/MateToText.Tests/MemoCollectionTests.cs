/*
 * Checks MemoCollection, the list of memo phrases. The tests cover lookup by text, removal of
 * checked items, and cleanup of blank and repeated phrases. Each test fills a fresh collection in
 * order with the Memos helper.
 */
using System.Linq;
using MoneyMate2.Settings.MateFileCommon;
using Xunit;

namespace MateToText.Tests
{
    /// <summary>ジョブ 4: MemoCollection でメモ定型文を保持します。</summary>
    public class MemoCollectionTests
    {
        private static MemoCollection Memos(params string[] phrases)
        {
            var memos = new MemoCollection();
            foreach (string phrase in phrases)
            {
                memos.Add(phrase);
            }
            return memos;
        }

        [Fact]
        public void IndexOf_GivesFirstMatchOrMinusOne()
        {
            var memos = Memos("昼食", "夕食", "昼食");

            Assert.True(memos.Contains("夕食"));
            // IndexOf reports the first of the two 昼食 entries, and -1 for an absent phrase.
            Assert.Equal(0, memos.IndexOf("昼食"));
            Assert.Equal(1, memos.IndexOf("夕食"));
            Assert.Equal(-1, memos.IndexOf("朝食"));
        }

        [Fact]
        public void DeleteCheckdMemoCollectionItem_RemovesCheckedPhrasesSideBySide()
        {
            var memos = Memos("朝食", "昼食", "夕食", "夜食");
            memos[1].IsChecked = true;
            memos[2].IsChecked = true;

            // Items 1 and 2 are adjacent, so this shows that removing one checked item does not
            // cause its neighbour to be skipped.
            memos.DeleteCheckdMemoCollectionItem();

            Assert.Equal(new[] { "朝食", "夜食" }, memos.Select(item => item.Name));
        }

        [Fact]
        public void CleanMemoCollection_DropsBlanksAndRepeatsInFirstOrder()
        {
            var memos = Memos("夕食", " ", "昼食", "夕食", "", "朝食", "昼食");

            memos.CleanMemoCollection();

            // Cleanup keeps each phrase at its first position: the later 夕食 and 昼食 go, and so do
            // the blank entries.
            Assert.Equal(new[] { "夕食", "昼食", "朝食" }, memos.Select(item => item.Name));
        }
    }
}
