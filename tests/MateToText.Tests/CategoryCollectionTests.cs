/*
 * Exercises CategoryCollection, which keeps defined and undefined category lists for both expense
 * and income. Each test builds a fresh collection with Add, runs one operation, then compares name
 * lists in order. The tests show that name lookups add unknown names to the undefined list of the
 * chosen side, and how deletion and cleanup reshape the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneyMate2.Settings.MateFileCommon;
using Xunit;

namespace MateToText.Tests
{
    /// <summary>ジョブ 3: CategoryCollection で費目一覧を保持します。</summary>
    public class CategoryCollectionTests
    {
        /// <summary>
        /// Turns items into a name array so Assert.Equal checks both contents and order in one
        /// comparison.
        /// </summary>
        private static string[] Names(IEnumerable<CategoryCollectionItem> items)
        {
            return items.Select(item => item.Name).ToArray();
        }

        [Fact]
        public void CheckDefined_RecordsUnknownNameOnceAsUndefined()
        {
            var categories = new CategoryCollection();
            categories.Add(CategoryType.DefinedExpenseCategory, "食費");

            Assert.True(categories.CheckDefined(true, "食費"));
            Assert.False(categories.CheckDefined(true, "雑費"));
            // Asking again for the same unknown name adds nothing: one undefined entry remains,
            // and it sits on the expense side because the first argument is true.
            Assert.False(categories.CheckDefined(true, "雑費"));

            Assert.Equal(new[] { "雑費" }, Names(categories.UndefinedExpense));
            // Same requires the stored item itself, not an equal copy carrying the same name.
            Assert.Same(categories.UndefinedExpense[0], categories.GetCategoryCollectionItem(CategoryType.UndefinedExpenseCategory, "雑費"));
            Assert.Empty(categories.UndefinedIncome);
        }

        [Fact]
        public void GetCategoryIndex_GivesIndexInDefinedOrUndefinedList()
        {
            var categories = new CategoryCollection();
            categories.Add(CategoryType.DefinedIncomeCategory, "給与");
            categories.Add(CategoryType.DefinedIncomeCategory, "賞与");
            categories.Add(CategoryType.UndefinedIncomeCategory, "臨時");

            Assert.Equal(1, categories.GetCategoryIndex(false, "賞与"));
            Assert.Equal(0, categories.GetCategoryIndex(false, "臨時"));
            // Indexes count within whichever list holds the name: 賞与 is 1 in defined income and 臨時
            // is 0 in undefined income. The unknown 還付 is appended after 臨時, so it also gets 1.
            Assert.Equal(1, categories.GetCategoryIndex(false, "還付"));
            Assert.Equal(new[] { "臨時", "還付" }, Names(categories.UndefinedIncome));
        }

        [Fact]
        public void DeleteCheckdCategoryCollectionItem_RemovesCheckedItems_AndRefusesUnknownType()
        {
            var categories = new CategoryCollection();
            foreach (string name in new[] { "食費", "日用品", "交通費", "雑費" })
            {
                categories.Add(CategoryType.DefinedExpenseCategory, name);
            }
            categories.Expense[1].IsChecked = true;
            categories.Expense[2].IsChecked = true;

            categories.DeleteCheckdCategoryCollectionItem(CategoryType.DefinedExpenseCategory);

            Assert.Equal(new[] { "食費", "雑費" }, Names(categories.Expense));
            // Unknown selects no list, so deletion throws rather than doing nothing.
            Assert.Throws<InvalidOperationException>(() => categories.DeleteCheckdCategoryCollectionItem(CategoryType.Unknown));
        }

        [Fact]
        public void CleanCategoryCollection_DropsBlanksRepeatsAndUndefinedTwins()
        {
            var categories = new CategoryCollection();
            foreach (string name in new[] { "食費", " ", "日用品", "食費" })
            {
                categories.Add(CategoryType.DefinedExpenseCategory, name);
            }
            foreach (string name in new[] { "日用品", "", "交際費", "交際費" })
            {
                categories.Add(CategoryType.UndefinedExpenseCategory, name);
            }
            categories.Add(CategoryType.DefinedIncomeCategory, "給与");
            categories.Add(CategoryType.UndefinedIncomeCategory, "給与");

            // Expected: blank names and repeats go, and 日用品 and 給与 leave the undefined lists
            // because the defined lists already hold them.
            categories.CleanCategoryCollection();

            Assert.Equal(new[] { "食費", "日用品" }, Names(categories.Expense));
            Assert.Equal(new[] { "交際費" }, Names(categories.UndefinedExpense));
            Assert.Equal(new[] { "給与" }, Names(categories.Income));
            Assert.Empty(categories.UndefinedIncome);
        }
    }
}
